/*
 * Carries extraction switches and per-object outcomes, deriving owner, name and file name from the
 * dotted qualified name.
 */
namespace OracleTools2026.Models;

public sealed record DdlExtractionOptions(
    bool IncludeHeader,
    bool InlineCompileErrors);

public sealed record DdlExtractionResult(
    string QualifiedName,
    string ObjectType,
    string Source,
    string? Error)
{
    /// <summary>
    /// Blank source counts as failure even without an error.
    /// </summary>
    public bool Succeeded => Error is null && !string.IsNullOrWhiteSpace(Source);

    /// <summary>
    /// With no dot, Owner and Name both return the whole qualified name.
    /// </summary>
    public string Owner => QualifiedName.Split('.')[0];

    public string Name => QualifiedName.Split('.')[^1];

    public string FileName => DatabaseObject.BuildFileName(Owner, Name, ObjectType);

    public static DdlExtractionResult Failure(string qualifiedName, string error, string objectType = "")
        => new(qualifiedName, objectType, "", error);
}
