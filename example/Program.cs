// The RIS client's part, in short: start SpeechMagic for a user with the sample profile and
// grammars beside this program, print what it loaded, then dictate a report in the Word stand-in
// from a recording (a WAV with its transcript), move on by a spoken command, save it and print
// what was written.
using System;
using System.IO;
using System.Windows.Forms;
using Velneto.RISr2.DictationControl;
using Velneto.RISr2.r2Common.Reporting;
using Velneto.RISr2.r2SmControl;
using WordProxy;

namespace r2SmControl.Example
{
    public static class Program
    {
        /// <summary>
        /// Returns 0 after a full run and 1 when the profile does not load.
        /// </summary>
        public static int Main()
        {
            string here = AppDomain.CurrentDomain.BaseDirectory;
            // The trailing separator matters because grammar names from the profile are appended
            // to this path as they are.
            ReportingSettings.ReportingGrammarPath = Path.Combine(here, "grammars") + Path.DirectorySeparatorChar;
            // RecognizerChangedEvent is static, so the handler is attached on the class before
            // getInstance is called and is in place for every change after this line.
            speechMagicInterface.RecognizerChangedEvent += name => Console.WriteLine("Recognizer changed to: " + name);

            speechMagicInterface sm = speechMagicInterface.getInstance();
            // The profile goes in as the XML text of profile.xml together with the user name, and
            // a false result ends the program with exit code 1.
            if (!sm.LoadProfile(File.ReadAllText(Path.Combine(here, "profile.xml")), "drsmith"))
                return 1;
            sm.initialize();
            sm.InitRecognizers();
            sm.InitAudio();
            Console.WriteLine("Active recognizer: " + sm.ActiveRecognizer);

            GrammarForm grammars = new GrammarForm();
            // Both calls fill the same form, once with true and once with false; the loop below
            // tells active concepts from the rest by their Checked state.
            sm.AddGrammarsToGrammarForm(grammars, true);
            sm.AddGrammarsToGrammarForm(grammars, false);
            Console.WriteLine("Grammars loaded:");
            // The form's tree has grammars at the top and their concepts below them, and the child
            // nodes of each concept are counted as its commands.
            foreach (TreeNode grammar in grammars.Nodes)
                foreach (TreeNode concept in grammar.Nodes)
                    Console.WriteLine("  {0} / {1}: {2} commands{3}", grammar.Text, concept.Text, concept.Nodes.Count, concept.Checked ? "" : " (not active)");

            // The work folder is wiped and made anew on each run. File.Copy below does not
            // overwrite and would throw on a chest.doc left from an earlier run. The final listing
            // also shows only this run's files.
            string work = Path.Combine(Path.GetTempPath(), "r2SmControl.Example");
            if (Directory.Exists(work))
                Directory.Delete(work, true);
            Directory.CreateDirectory(work);
            File.Copy(Path.Combine(here, "report", "chest.doc"), Path.Combine(work, "chest.doc"));
            // CHEST1 names this document in every later call, from ActivateDictation through to
            // close.
            sm.openNew(Path.Combine(work, "chest.wav"), "CHEST1");
            WordReport report = new WordReport(Path.Combine(work, "chest.doc"));
            sm.ReportingSystem = report;
            sm.ActivateDictation("CHEST1", 1, "DOC");
            // Newlines become " | " so the report text prints on one line.
            Console.WriteLine("Dictating with the {0} recognizer into: {1}", sm.ActiveRecognizer, ((RichTextBox)report.Document).Text.Replace("\n", " | "));

            sm.record("CHEST1");
            // The recording is fed in between record and stop, in place of live microphone input.
            sm.RecordFromFile(Path.Combine(here, "report", "dictation.wav"));
            sm.stop("CHEST1");
            while (sm.RecordingState != RecordingState.Stopped)
                Application.DoEvents(); //the engine reports the stop through the message loop
            Console.WriteLine("Recorded {0} ms of audio.", sm.getStreamLength("CHEST1"));

            speechMagicInterface.MoveToFieldEvent += forward => { };
            speechMagicInterface.ShowCommandEvent += command => Console.WriteLine("Spoken command: " + command);
            // With the command recognizer active, next_field.wav is meant to be taken as a command
            // rather than dictated text; the selection printed below shows where the cursor ended
            // up.
            sm.SetActiveRecognizer(Recognizer.Command);
            sm.RecordFromFile(Path.Combine(here, "report", "next_field.wav"));
            RichTextBox box = (RichTextBox)report.Document;
            Console.WriteLine("The cursor is now in the field [{0}] at {1}.", box.SelectedText, box.SelectionStart);

            // The saved report file is then printed as text, and the listing after it gives every
            // file in the work folder with its size in bytes.
            sm.save("", "CHEST1");
            sm.close("CHEST1");
            Console.WriteLine("Saved report text:");
            Console.Write(File.ReadAllText(Path.Combine(work, "chest.doc")));
            foreach (string file in Directory.GetFiles(work))
                Console.WriteLine("  wrote {0} ({1} bytes)", Path.GetFileName(file), new FileInfo(file).Length);

            sm.Dispose();
            return 0;
        }
    }
}
