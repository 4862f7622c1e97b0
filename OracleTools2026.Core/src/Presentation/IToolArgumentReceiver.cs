/*
 * Defines how a tool receives the argument handed to IToolNavigator.Open when it can accept one.
 */
namespace OracleTools2026.Presentation;

/// <summary>
/// Implemented by tools that can be opened with an invocation argument, e.g. source
/// extraction opening with a user name already filled in and ready to get its DDL.
/// </summary>
public interface IToolArgumentReceiver
{
    void SetToolArgument(string argument);
}
