/*
 * Turns strings into Base64 AES-CBC ciphertext and back. The 256-bit key comes from PBKDF2-SHA1
 * over the constant password and salt, and the IV is the ASCII bytes of a constant.
 */
using System.Security.Cryptography;
using System.Text;

namespace OracleTools2026.Settings;

public static class LegacyCipher
{
    private const string PasswordHash = "<PASSWORD-PLACEHOLDER>";
    private const string SaltKey = "<SALT-PLACEHOLDER>";
    private const string IvKey = "<IV-PLACEHOLDER>";
    private const int Iterations = 1000;

    public static string Encrypt(string plainText)
    {
        var bytes = Encoding.UTF8.GetBytes(plainText);
        using var aes = CreateAes();
        // Zero padding fills the last block with NULs, which Decrypt trims off, so trailing NUL
        // characters in the plain text do not survive a round trip.
        return Convert.ToBase64String(aes.EncryptCbc(bytes, Iv, PaddingMode.Zeros));
    }

    public static string Decrypt(string cipherText)
    {
        var bytes = Convert.FromBase64String(cipherText);
        using var aes = CreateAes();
        // No padding is removed here, so input whose length is not a multiple of 16 bytes throws
        // CryptographicException, and bad Base64 has already thrown FormatException.
        var result = aes.DecryptCbc(bytes, Iv, PaddingMode.None);
        return Encoding.UTF8.GetString(result).TrimEnd('\0');
    }

    private static byte[] Iv => Encoding.ASCII.GetBytes(IvKey);

    private static Aes CreateAes()
    {
        var aes = Aes.Create();
        aes.Key = Rfc2898DeriveBytes.Pbkdf2(PasswordHash, Encoding.ASCII.GetBytes(SaltKey),
            Iterations, HashAlgorithmName.SHA1, 32);
        return aes;
    }
}
