/*
 * Holds one result row as raw values and display strings that share the same positions.
 */
namespace OracleTools2026.ViewModels.LockMonitor;

public sealed class QueryRow
{
    public QueryRow(IReadOnlyList<object> rawValues, List<string> values)
    {
        RawValues = rawValues;
        Values = values;
    }

    public IReadOnlyList<object> RawValues { get; }

    public List<string> Values { get; }
}
