/*
 * Wraps a database object for a checkable list, passing its fields through and adding single-line
 * date and error text plus invalid and error flags.
 */
using OracleTools2026.Formatting;
using OracleTools2026.Models;

namespace OracleTools2026.ViewModels.ExtractDdl;

public sealed class DatabaseObjectItem(DatabaseObject databaseObject) : CheckableItem
{
    public DatabaseObject Object { get; } = databaseObject;

    public string Owner => Object.Owner;

    public string Name => Object.Name;

    public string Type => Object.Type;

    public DateTime? CreatedAt => Object.CreatedAt;

    public string CreatedAtText => DisplayFormat.Date(Object.CreatedAt);

    public DateTime? LastDdlAt => Object.LastDdlAt;

    public string LastDdlAtText => DisplayFormat.Date(Object.LastDdlAt);

    public string Status => Object.Status;

    /// <summary>
    /// Each line break becomes " | ", keeping multi-line errors on one line.
    /// </summary>
    public string ErrorText => Object.ErrorMessage.ReplaceLineEndings(" | ");

    public string QualifiedName => Object.QualifiedName;

    /// <summary>
    /// Any status other than exactly "VALID", including empty or lowercase, counts as invalid.
    /// </summary>
    public bool IsInvalid => Object.Status != "VALID";

    public bool HasError => Object.ErrorMessage.Length > 0;
}
