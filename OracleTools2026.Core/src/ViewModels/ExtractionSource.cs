/*
 * Lists where an extraction takes its names from: the checked rows, the whole grid, or
 * manual entry.
 */
namespace OracleTools2026.ViewModels;

/// <summary>Where the list of users to extract from comes from.</summary>
public enum ExtractionSource
{
    /// <summary>The users selected (checked) in the user selection grid.</summary>
    Checked,

    /// <summary>Every user of the grid, in the configured order.</summary>
    All,

    Manual,
}
