using Velneto.RISr2.r2Common.Utils;

namespace Velneto.RISr2.Configuration
{
    /// <summary>The system-wide part of the settings: report status keys and document content types.</summary>
    public class SystemConfiguration : GUIConfiguration
    {
        public decimal ApprovedStatusKey { get; set; } = 90;
        public decimal SignLevel { get; set; } = 80;
        public decimal DocumentContentAutotext { get; set; } = 1;
        public decimal DocumentContentStandardAnswer { get; set; } = 2;
    }
}
