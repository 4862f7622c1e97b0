/*
 * Defines the filters for listing users by whether they own objects.
 */
namespace OracleTools2026.Models;

public enum UserOwnerFilter
{
    All,

    /// <summary>Users that own objects (tables, views, packages, ...).</summary>
    Owners,

    /// <summary>Users that do not own any object - the ones safe to extract.</summary>
    NonOwners,
}
