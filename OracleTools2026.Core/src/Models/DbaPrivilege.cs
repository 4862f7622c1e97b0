/*
 * Defines the privilege levels a login can request.
 */
namespace OracleTools2026.Models;

/// <summary>Administrative privilege requested when opening a session.</summary>
public enum DbaPrivilege
{
    Normal,
    SysDba,
    SysOper,
}
