/*
 * Holds the settings of one speech recognition profile as public fields, and rewrites its grammar
 * file names into full paths using the reporting grammar path.
 */
using Velneto.RISr2.r2Common.Reporting;

namespace Velneto.RISr2.r2SmControl
{
    public class SMProfile
    {
        public int Language = 3;
        public string Context = "";
        public int InputChannelType = -1;
        public int InputChannelBandWidth = -1;
        public int InputChannelResolution = -1;
        public global::SpeechMagic.Interop.SmIa.SInputChannel InputChannel;
        public bool DictationRecognizer = false;
        public bool CommandRecognizer = false;
        public bool SpellingRecognizer = false;
        public string[] commandGrammars;
        public string[] dictationGrammars;

        public SMProfile()
        {
        }

        /// <summary>
        /// Prepends the grammar path to every entry of both arrays in place, so calling it twice
        /// adds the prefix twice. Both arrays must be non-null, or the foreach throws. Arrays allow
        /// writing elements inside foreach, and the separate index counter tracks the position
        /// being written.
        /// </summary>
        public void prefixGrammarFiles()
        {
            string grammarPrefix = ReportingSettings.ReportingGrammarPath;

            int grammarIndex = 0;
            foreach (string s in this.commandGrammars) {
                this.commandGrammars[grammarIndex] = grammarPrefix + s;
                grammarIndex++;
            }
            grammarIndex = 0;

            foreach (string s1 in this.dictationGrammars){
                this.dictationGrammars[grammarIndex] = grammarPrefix + s1;
                grammarIndex++;
            }

        }       

    }
}
