using System.Collections.Generic;

namespace Velneto.RISr2.r2Common.Login
{
    public enum AuthLevelEnum { FAILURE, SUCCESS }

    /// <summary>
    /// The RIS sign-in rights, plain: the sign-in of the RIS client fills the rights granted to the
    /// current user (none by default), and each check answers from them.
    /// </summary>
    public static class AuthorizationManager
    {
        public static readonly HashSet<string> CurrentUserRights = new HashSet<string>();

        public static AuthLevelEnum GetAuthLevelCurrentUser(string right)
        {
            return CurrentUserRights.Contains(right) ? AuthLevelEnum.SUCCESS : AuthLevelEnum.FAILURE;
        }
    }
}
