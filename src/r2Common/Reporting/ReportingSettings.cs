using System.IO;

namespace Velneto.RISr2.r2Common.Reporting
{
    /// <summary>
    /// Static fields read by other classes; Helper captures the cache path once, when its type
    /// first initialises.
    /// </summary>
    public static class ReportingSettings
    {
        /// <summary>Folder of the grammar files, ending in a separator: profile grammar names are appended to it.</summary>
        public static string ReportingGrammarPath = "";
        /// <summary>Folder of the SpeechMagic user cache on this workstation.</summary>
        public static string ReportingSMUserCachePath = Path.Combine(Path.GetTempPath(), "RISr2", "SMUserCache");
    }
}
