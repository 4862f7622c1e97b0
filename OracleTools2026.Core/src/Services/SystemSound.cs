/*
 * Plays the plainest system beep.
 */
namespace OracleTools2026.Services;

public static class SystemSound
{
    public static void Beep() => Console.Beep();
}
