using System;

namespace OracleTools2026.Models;

/// <summary>
/// Database link as defined in a database.
/// </summary>
/// <param name="CreatedAt">When the link was created.</param>
/// <param name="Owner">Schema where the link was defined.</param>
/// <param name="Name">Name of the link.</param>
/// <param name="UserName">Name of the database user against which the link will log in.</param>
public sealed record DatabaseLink(
    DateTime? CreatedAt,
    string Owner,
    string Name,
    string UserName,
    string Host)
{
}
