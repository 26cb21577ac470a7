/*
 * Plain data holders for user state. CookieData mirrors a browser cookie's fields under lowercase
 * property names. CurrentUserInfo holds a validity flag, user and account names, an avatar, an SSO
 * id, a local head-image path and an error message. Neither class has any logic.
 */
namespace Slogan.Model
{
    /// <summary>
    /// expires is kept as a string and never parsed into a date, and the flags default to false
    /// when not set.
    /// </summary>
    public class CookieData
    {
        public string name { get; set; }

        public string value { get; set; }


        public bool httpOnly { get; set; }

        public bool hostOnly { get; set; }

        public string expires { get; set; }

        public string domain { get; set; }

        public string path { get; set; }

        public string sameSite { get; set; }

        public bool session { get; set; }

        public bool secure { get; set; }
    }



    /// <summary>
    /// Valid defaults to false, so a new instance counts as not valid until code sets it. ErrorMsg
    /// sits alongside it to carry a failure text.
    /// </summary>
    public class CurrentUserInfo
    {

        private bool valid;

        private string userName;

        private string accountName;


        private string avatar;

  
        private string ssoId;
        /// <summary>
        /// HeadLocalPath and Avatar are separate values, and nothing here keeps them in step.
        /// </summary>
        private string headLocalPath;
        private string errorMsg;
        public bool Valid { get => valid; set => valid = value; }

        public string UserName { get => userName; set => userName = value; }

        public string AccountName { get => accountName; set => accountName = value; }


        public string Avatar { get => avatar; set => avatar = value; }

        public string SsoId { get => ssoId; set => ssoId = value; }
        public string ErrorMsg { get => errorMsg; set => errorMsg = value; }
        public string HeadLocalPath { get => headLocalPath; set => headLocalPath = value; }
    }
}
