/*
 * Holds the states a database link passes through when tested, from untested through pending to
 * the result.
 */
namespace OracleTools2026.ViewModels.DatabaseLinks;

/// <summary>The outcome shown in the Status column and in the test details after a test.</summary>
public enum DatabaseLinkTestState
{
    /// <summary>Never tested.</summary>
    None,

    /// <summary>Being tested right now.</summary>
    Pending,

    Ok,
    Error,
}
