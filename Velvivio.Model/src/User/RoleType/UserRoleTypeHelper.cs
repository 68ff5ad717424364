/*
 * Maps a role-type string to UserRoleTypeEnum by exact, case-sensitive match against three codes.
 * Any other value, including null, empty or differently cased text such as "Administrator",
 * returns Unknown.
 */
namespace Velvivio.Model.User.RoleType
{
    public static class UserRoleTypeHelper
    {
        const string Administrator = "administrator";
        const string Assistant = "assistant";
        const string Repairman = "repairman";
        public static UserRoleTypeEnum ToEnum(string roleType)
        {
            switch (roleType)
            {
                case Administrator: return UserRoleTypeEnum.Administrator;
                case Assistant: return UserRoleTypeEnum.Assistant;
                case Repairman: return UserRoleTypeEnum.Repairman;
                default: return UserRoleTypeEnum.Unknown;
            }
        }
    }
}
