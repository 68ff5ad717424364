/*
 * User roles; Unknown is first, so it is the default value.
 */
using System.ComponentModel.DataAnnotations;

namespace Velvivio.Model.User.RoleType
{
    public enum UserRoleTypeEnum
    {
        Unknown,

        Administrator,

        Assistant,

        Repairman
    }
}
