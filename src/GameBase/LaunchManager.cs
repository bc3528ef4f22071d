/*
 * Provides the login parameters supplied at launch, plus a symmetric password encoding. Startup
 * values are read lazily and only once from ApplicationEntry, and only when the app was started
 * from the command line; callers get copies through GetLoginParams. Passwords are DES-encrypted to
 * Base64 and back, using the class's constant key and the default encoding from SysImport.
 */
using System.Text;
using Crypto.Utl;

namespace GameBase
{
    public class LaunchManager
    {
        private const string csSSOKey = "YOUR_SSO_KEY";

        static TLoginStartupParams g_StartupParams;
        /// <summary>
        /// Set after the first read even when nothing was found, so a launch that is not from the
        /// command line leaves g_StartupParams null for good.
        /// </summary>
        static bool g_StartupParamsReaded = false;

        static LaunchManager()
	    {

	    }

        static void ProcessReadStartupParams()
        {
            if (!g_StartupParamsReaded)
            {
                if (ApplicationEntry.instance().isExecutedByCommandLine)
                {
                    // next_app_start is not filled in here and keeps its empty default.
                    g_StartupParams = new TLoginStartupParams();
                    g_StartupParams.user_name = ApplicationEntry.instance().sharedUserName_UTF8;
                    g_StartupParams.sso_string = ApplicationEntry.instance().sharedPassword_UTF8;
                }
                g_StartupParamsReaded = true;
            }
        }

        /// <summary>
        /// Because &amp;&amp; short-circuits, startEntranceApplication is called only when the app
        /// was launched from the command line.
        /// </summary>
        public static bool StartPreviousApplication()
        {
            return (IsExecutedByCommandLine && ApplicationEntry.instance().startEntranceApplication());
        }

        public static bool IsExecutedByCommandLine
        {
            get
            {
                return ApplicationEntry.instance().isExecutedByCommandLine;
            }
        }

        public static bool GetLoginParams(out TLoginStartupParams startupParams)
        {
            ProcessReadStartupParams();
            startupParams = null;
            if (g_StartupParams != null)
            {
                // Copies the three fields into a new object, so callers cannot change the stored
                // parameters.
                startupParams = new TLoginStartupParams();
                startupParams.sso_string = g_StartupParams.sso_string;
                startupParams.user_name = g_StartupParams.user_name;
                startupParams.next_app_start = g_StartupParams.next_app_start;
                return true;
            }
            return false;
        }

        public static void Init()
        {
            ProcessReadStartupParams();
        }

        public static string EncryptPassword(string password)
        {
            string retValue;

            retValue = CryptoMemoryStream.desEncryptToBase64String(password, csSSOKey, SysImport.getDefaultEncoding(), string.Empty);

            return retValue;
        }

        public static bool DecryptPassword(string encryptText, out string password)
        {
            bool retValue;
            Encoding defaultEncoding;
            string hashFlag;

            defaultEncoding = SysImport.getDefaultEncoding();
            // Returns the library's success flag; the hash flag output is discarded.
            retValue = CryptoMemoryStream.desDecryptFromBase64String(encryptText, csSSOKey, defaultEncoding, out password, out hashFlag, string.Empty);
        
            return retValue;
        }
    }
}
