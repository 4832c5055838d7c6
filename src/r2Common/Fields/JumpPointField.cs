namespace r2Common.Fields
{
    /// <summary>A jump field of a report.</summary>
    public class JumpPointField
    {
        /// <summary>
        /// Plain settable properties with no checks; any string may be null.
        /// </summary>
        public string Name { get; set; }
        public string NamePhonetic { get; set; }
        public bool VoiceEnabled { get; set; }
    }
}
