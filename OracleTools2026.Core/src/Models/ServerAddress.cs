/*
 * Host, port and service name or SID of a database typed in the login dialog's basic mode, written
 * as a data source and read back from one.
 */
using System.Text.RegularExpressions;

namespace OracleTools2026.Models;

public sealed partial class ServerAddress(string host, int port, string serviceName, bool isSid)
{
    public string Host { get; } = host;
    public int Port { get; } = port;
    public string ServiceName { get; } = serviceName;
    public bool IsSid { get; } = isSid;

    public static bool IsValidPort(int port) => port is >= 1 and <= 65535;

    /// <summary>
    /// EZConnect has no SID form, so a SID is written as a one-address connect descriptor.
    /// </summary>
    public string ToDataSource() => IsSid
        ? $"(DESCRIPTION=(ADDRESS=(PROTOCOL=TCP)(HOST={Host})(PORT={Port}))(CONNECT_DATA=(SID={ServiceName})))"
        : $"{Host}:{Port}/{ServiceName}";

    /// <summary>
    /// Accepts exactly what ToDataSource writes; a tnsnames alias or any other descriptor is false.
    /// </summary>
    public static bool TryParse(string text, out ServerAddress address)
    {
        address = null!;
        var value = WhitespacePattern().Replace(text ?? "", "");
        var match = EzConnectPattern().Match(value);
        if (!match.Success)
        {
            match = DescriptorPattern().Match(value);
        }

        if (!match.Success || !int.TryParse(match.Groups["port"].Value, out var port) || !IsValidPort(port))
        {
            return false;
        }

        var isSid = match.Groups["kind"].Value.Equals("SID", StringComparison.OrdinalIgnoreCase);
        address = new ServerAddress(match.Groups["host"].Value, port, match.Groups["service"].Value, isSid);
        return true;
    }

    /// <summary>A connect descriptor, such as "(DESCRIPTION=...)", rather than an alias.</summary>
    public static bool IsDirect(string text) => (text ?? "").TrimStart().StartsWith('(');

    [GeneratedRegex(@"\s+")]
    private static partial Regex WhitespacePattern();

    [GeneratedRegex(@"^(?<host>[^:/()=]+):(?<port>\d{1,5})/(?<service>[^/()=]+)$")]
    private static partial Regex EzConnectPattern();

    [GeneratedRegex(@"^\(DESCRIPTION=\(ADDRESS=\(PROTOCOL=TCP\)\(HOST=(?<host>[^()=]+)\)\(PORT=(?<port>\d{1,5})\)\)" +
                    @"\(CONNECT_DATA=\((?<kind>SID|SERVICE_NAME)=(?<service>[^()=]+)\)\)\)$", RegexOptions.IgnoreCase)]
    private static partial Regex DescriptorPattern();
}
