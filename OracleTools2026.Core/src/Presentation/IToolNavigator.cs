namespace OracleTools2026.Presentation;

/// <summary>
/// Opens another application tool from inside a tool, e.g. source extraction bringing
/// up the details of the user whose DDL was just extracted.
/// </summary>
public interface IToolNavigator
{
    /// <summary>Opens the tool registered for <paramref name="command"/>.</summary>
    /// <param name="argument">Optional argument handed to the tool, when it can take one.</param>
    void Open(string command, string? argument = null);
}
