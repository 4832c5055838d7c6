// The RIS client's part, in short: start SpeechMagic for a user with the sample profile and
// grammars beside this program, and print what it loaded.
using System;
using System.IO;
using System.Windows.Forms;
using Velneto.RISr2.r2Common.Reporting;
using Velneto.RISr2.r2SmControl;

namespace r2SmControl.Example
{
    public static class Program
    {
        public static int Main()
        {
            string here = AppDomain.CurrentDomain.BaseDirectory;
            ReportingSettings.ReportingGrammarPath = Path.Combine(here, "grammars") + Path.DirectorySeparatorChar;
            speechMagicInterface.RecognizerChangedEvent += name => Console.WriteLine("Recognizer changed to: " + name);

            speechMagicInterface sm = speechMagicInterface.getInstance();
            if (!sm.LoadProfile(File.ReadAllText(Path.Combine(here, "profile.xml")), "drsmith"))
                return 1;
            sm.initialize();
            sm.InitRecognizers();
            sm.InitAudio();
            Console.WriteLine("Active recognizer: " + sm.ActiveRecognizer);

            GrammarForm grammars = new GrammarForm();
            sm.AddGrammarsToGrammarForm(grammars, true);
            sm.AddGrammarsToGrammarForm(grammars, false);
            Console.WriteLine("Grammars loaded:");
            foreach (TreeNode grammar in grammars.Nodes)
                foreach (TreeNode concept in grammar.Nodes)
                    Console.WriteLine("  {0} / {1}: {2} commands{3}", grammar.Text, concept.Text, concept.Nodes.Count, concept.Checked ? "" : " (not active)");

            sm.Dispose();
            return 0;
        }
    }
}
