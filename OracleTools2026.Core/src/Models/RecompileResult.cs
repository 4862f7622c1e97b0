/*
 * Immutable result pairing a recompiled-anything flag with its report text.
 */
namespace OracleTools2026.Models;

public sealed record RecompileResult(bool AnyRecompiled, string Report);
