/*
 * Static logging front end that formats each message with an OShare_ prefix and hands it to one
 * replaceable callback, which by default discards it. Every level method forwards only while
 * sIsDevolopMode is true; it starts true and nothing in this class changes it.
 */
namespace OShare
{
    public class LogUtils
    {
        private const string LOG_TAG = "OShare_";
        private const string LOG_PANIC = "persist.sys.assert.panic";
        private static bool sIsDevolopMode = true;
        /// <summary>
        /// Replaced by registLogCallback; passing null makes every later log call throw
        /// NullReferenceException.
        /// </summary>
        private static ILogCallback sLogCallback = new DefaultLogCallBack();
        private static int sLevel = -1;

        public static void registLogCallback(ILogCallback callback)
        {
            sLogCallback = callback;
        }

        /// <summary>
        /// Calls getLogLevel, whose body is empty, so sLevel and the mode stay as they are.
        /// </summary>
        public static void reSetLogLevel()
        {
            getLogLevel();
        }

        private static void getLogLevel()
        {
        }

        public static bool isDevelopMode()
        {
            return sIsDevolopMode;
        }

        /// <summary>
        /// All levels build the same text and pass no level: tag "Net" and msg "up" become
        /// "OShare_Net, up", while the overloads without a tag give "OShare_, up".
        /// </summary>
        public static void v(string tag, string msg)
        {
            if (sIsDevolopMode)
            {
                sLogCallback.onMessage(LOG_TAG + tag + ", " + msg);
            }
        }

        public static void v(string msg)
        {
            if (sIsDevolopMode)
            {
                sLogCallback.onMessage(LOG_TAG + ", " + msg);
            }
        }

        public static void d(string tag, string msg)
        {
            if (sIsDevolopMode)
            {
                sLogCallback.onMessage(LOG_TAG + tag + ", " + msg);
            }
        }

        public static void d(string msg)
        {
            if (sIsDevolopMode)
            {
                sLogCallback.onMessage(LOG_TAG + ", " + msg);
            }
        }

        public static void i(string tag, string msg)
        {
            if (sIsDevolopMode)
            {
                sLogCallback.onMessage(LOG_TAG + tag + ", " + msg);
            }
        }

        public static void i(string msg)
        {
            if (sIsDevolopMode)
            {
                sLogCallback.onMessage(LOG_TAG + ", " + msg);
            }
        }

        public static void w(string tag, string msg)
        {
            if (sIsDevolopMode)
            {
                sLogCallback.onMessage(LOG_TAG + tag + ", " + msg);
            }
        }

        public static void w(string msg)
        {
            if (sIsDevolopMode)
            {
                sLogCallback.onMessage(LOG_TAG + ", " + msg);
            }
        }

        public static void e(string tag, string msg)
        {
            if (sIsDevolopMode)
            {
                sLogCallback.onMessage(LOG_TAG + tag + ", " + msg);
            }
        }

        public static void e(string msg)
        {
            if (sIsDevolopMode)
            {
                sLogCallback.onMessage(LOG_TAG + ", " + msg);
            }
        }
    }
}
