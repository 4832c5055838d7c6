/*
 * Provides lazily created single instances of the client settings and the user preferences.
 * GUIConfiguration.getInstance always hands out a SystemConfiguration, so callers can cast the
 * result to reach the status keys. Both instances are created on the first call and reused
 * afterwards, and their property initializers supply the defaults.
 */
using Velneto.RISr2.Configuration;

namespace Velneto.RISr2.r2Common.Utils
{
    /// <summary>The RIS client's settings; the one instance is a <see cref="SystemConfiguration"/>.</summary>
    public class GUIConfiguration
    {
        private static GUIConfiguration mInstance;

        public static GUIConfiguration getInstance()
        {
            // The first call decides the concrete type; every later call returns that same object.
            if (mInstance == null)
                mInstance = new SystemConfiguration();
            return mInstance;
        }

        public bool UseSSLForSmSync { get; set; } = false;
        public string SMSyncServer { get; set; } = "localhost";
        /// <summary>
        /// Port 80 is used when UseSSLForSmSync is false, and port 443 when it is true.
        /// </summary>
        public int SMHighLevelSyncServerPort { get; set; } = 80;
        public int SMHighLevelSyncServerSSLPort { get; set; } = 443;
    }

    /// <summary>The signed-in user's preferences.</summary>
    public class UserPreferenceContainer
    {
        private static UserPreferenceContainer mInstance;

        public static UserPreferenceContainer getInstance()
        {
            if (mInstance == null)
                mInstance = new UserPreferenceContainer();
            return mInstance;
        }

        public string ReportTabBodyFont { get; set; } = "Tahoma";
        /// <summary>
        /// 8.25F matches the default size of WinForms fonts.
        /// </summary>
        public float ReportTabBodyFontSize { get; set; } = 8.25F;
        public decimal WorkStation_VORLevel { get; set; } = 0;
    }
}
