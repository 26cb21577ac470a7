using CefSharp;
using Commonlib;
using log4net;
using Newtonsoft.Json;
using Slogan.Model;
using Slogan.View;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows;

namespace Slogan.WebSdk
{
    /// <summary>
    /// The object a login page's script reaches as "jsFun" (registered by the login window). The
    /// page hands over the account cookies once the user has signed in: they are kept encrypted
    /// where the start of the program restores the login from (ConstDefine.CookiePath), and the
    /// account info is fetched, which makes the home window show the user and close the page.
    /// </summary>
    public class CefSharpManager
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(CefSharpManager));

        /// <summary>
        /// The cookie that carries the access token.
        /// </summary>
        private const string TokenCookieName = "pcconnectkey";

        /// <summary>
        /// The window that shows the login page.
        /// </summary>
        protected readonly Window loginWindow;

        public CefSharpManager(WebviewLoginCef loginWindow) : this((Window)loginWindow)
        {
        }

        protected CefSharpManager(Window loginWindow)
        {
            this.loginWindow = loginWindow;
        }

        /// <summary>
        /// Called by the page after the sign-in: cookies is the JSON list of the account cookies
        /// (name, value, domain, expires in Unix seconds, ...), ssoId the account's SSO id.
        /// </summary>
        public void LoginSuccess(string cookies, string ssoId)
        {
            try
            {
                List<CookieData> cookieList = JsonHelper.DeserializeJsonToList<CookieData>(cookies);
                CookieData token = cookieList?.Find(p => TokenCookieName.Equals(p.name));
                if (token == null || string.IsNullOrEmpty(token.value))
                {
                    log.Info("LoginSuccess without " + TokenCookieName);
                    return;
                }
                long expires;
                ConstDefine.TokenExpires = long.TryParse(token.expires, out expires) ? CommonMethodEx.UnixToDataTime(expires) : DateTime.Now.AddMinutes(29);
                token.expires = CommonMethodEx.DataTimeToUnix(ConstDefine.TokenExpires.Value);

                string iv = "";
                string encrypted = EncryptionMethod.AesEncrypt(JsonHelper.SerializeObject1(cookieList), EncryptionMethod.cookieKey, ref iv);
                ConfigDataInfoHelper.SaveCookieIV(iv);
                File.WriteAllText(ConstDefine.CookiePath, encrypted);

                // The sign-in holds for a month from the first login (CheckUserLoginState ends it).
                if (!File.Exists(ConstDefine.FirstLoginTimePath))
                {
                    DateTime now = DateTime.Now;
                    File.WriteAllText(ConstDefine.FirstLoginTimePath, JsonConvert.SerializeObject(new Dictionary<string, DateTime>
                    {
                        { "FirstLoginDateTime", now },
                        { "ExpiresDateTime", now.AddMonths(1) }
                    }));
                    ConstDefine.FirstLoginDateTime = now;
                    ConstDefine.ExpiresDateTime = now.AddMonths(1);
                }

                ConstDefine.ssoId = ssoId ?? string.Empty;
                string accessToken = token.value;
                Task.Run(() =>
                {
                    ConstDefine.GetUserInfo(accessToken, ConstDefine.ssoId, ConstDefine.domain, 1);
                    OnLoggedIn();
                });
            }
            catch (Exception ex)
            {
                log.Error("LoginSuccess error:" + ex.ToString());
            }
        }

        /// <summary>
        /// Runs once the account info of a sign-in has been fetched.
        /// </summary>
        protected virtual void OnLoggedIn()
        {
        }
    }

    /// <summary>
    /// The "jsFun" object of LoginCef: as CefSharpManager, and it raises OpenOwork after a
    /// sign-in, for the home window to open the office app the user asked for.
    /// </summary>
    public class CefSharpManagerExt : CefSharpManager
    {
        public event Action OpenOwork;

        public CefSharpManagerExt(LoginCef loginWindow) : base(loginWindow)
        {
        }

        protected override void OnLoggedIn()
        {
            OpenOwork?.Invoke();
        }
    }

    /// <summary>
    /// The login windows' popup handling: the browser's defaults.
    /// </summary>
    public class CefLifeSpanHandler : ILifeSpanHandler
    {
    }
}
