using System;

namespace OracleTools2026.Models;

/// <summary>
/// Represents a property (name/value-pair) of a database object or database setting.
/// </summary>
/// <param name="Group">Type of property group.</param>
/// <param name="Name">Name/identification of property.</param>
/// <param name="Value">The value of the property.</param>
public sealed record DatabaseProperty(
    string Group,
    string Name,
    string Value)
{
}
