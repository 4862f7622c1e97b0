/*
 * Defines the node kinds of the user details tree, one per kind of account fact it shows.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using OracleTools2026.Models;

namespace OracleTools2026.ViewModels.UserDetails;

/// <summary>Kind of node of the user details tree - drives its icon.</summary>
public enum UserTreeNodeKind
{
    Info,
    User,
    Profile,
    Quotas,
    SystemPrivileges,
    Role,
    ObjectGrant,
}
