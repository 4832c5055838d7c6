/*
 * Sets up the static speech interface for one test. It gives the interface a fresh temporary
 * folder, grammar paths from the example profile, a cleaned singleton with its static handlers
 * removed and a loaded profile. Open ties a .doc file, a dictation alias and a WordReport together
 * and activates them. Wav writes a tone whose words are given in a sidecar .txt file. WaitFor and
 * ClosingDialogs pump Windows messages so that the engine's delayed stops and modal dialogs can
 * run on the test thread, and Log reads what the library wrote to a memory appender cleared at
 * each start.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using log4net.Appender;
using Velneto.RISr2.DictationControl;
using Velneto.RISr2.r2Common.Reporting;
using Velneto.RISr2.r2SmControl;
using WordProxy;

namespace r2SmControl.Tests
{
    /// <summary>Starts SpeechMagic as the RIS client does, with the example's profile and grammars, in a folder of its own.</summary>
    internal class Engine
    {
        public const string User = "drsmith";
        /// <summary>
        /// Memory appender shared by all engines, created once and cleared by each Start.
        /// </summary>
        private static MemoryAppender sLog;
        /// <summary>
        /// A new GUID-named folder for each instance keeps the files of different tests apart.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "r2SmControl.Tests", Guid.NewGuid().ToString("N"));
        public speechMagicInterface Sm;
        public WordReport Report;

        public static string ExampleFolder
        {
            get
            {
                // Walks up from the test binary's directory until it finds a folder holding
                // example/profile.xml.
                string dir = AppDomain.CurrentDomain.BaseDirectory;
                while (!File.Exists(Path.Combine(dir, "example", "profile.xml")))
                    dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
                return Path.Combine(dir, "example");
            }
        }

        public static string Profile { get { return File.ReadAllText(Path.Combine(ExampleFolder, "profile.xml")); } }

        /// <summary>A new instance over a loaded profile; initialized, recognizers and audio too unless told otherwise.</summary>
        public static Engine Start(bool initialize = true)
        {
            Engine engine = new Engine();
            Directory.CreateDirectory(engine.Folder);
            ReportingSettings.ReportingGrammarPath = Path.Combine(ExampleFolder, "grammars") + Path.DirectorySeparatorChar;
            ReportingSettings.ReportingSMUserCachePath = Path.Combine(engine.Folder, "cache");
            SpeechMagic.InterActive.DataSync.Client.ServerRoot = Path.Combine(engine.Folder, "servers");
            Directory.CreateDirectory(Path.Combine(engine.Folder, "servers", "localhost_80")); //the configured sync server, reachable
            Velneto.RISr2.r2Common.Login.AuthorizationManager.CurrentUserRights.Clear();
            // The interface is a singleton; CleanUp, and nulling every static delegate field on it
            // and on PeripheralControl, drop state and handlers left by earlier tests.
            speechMagicInterface.getInstance().CleanUp();
            foreach (FieldInfo field in typeof(speechMagicInterface).GetFields(BindingFlags.Static | BindingFlags.NonPublic)
                .Concat(typeof(Velneto.RISr2.Peripherals.PeripheralControl).GetFields(BindingFlags.Static | BindingFlags.NonPublic))
                .Where(f => typeof(Delegate).IsAssignableFrom(f.FieldType)))
                field.SetValue(null, null);
            // These two events get a no-op handler again after the clearing above, so each one has
            // a subscriber.
            speechMagicInterface.RecognizerChangedEvent += name => { };
            speechMagicInterface.ShowCommandEvent += text => { };
            engine.Sm = speechMagicInterface.getInstance();
            // The profile must load before initialization; a false result throws through Assert
            // below.
            Assert(engine.Sm.LoadProfile(Profile, User));
            // Runs initialize, then recognizers, then audio; Start(false) leaves the engine with
            // only the profile loaded.
            if (initialize)
            {
                engine.Sm.initialize();
                engine.Sm.InitRecognizers();
                engine.Sm.InitAudio();
            }
            // Clearing after start-up leaves Log holding only the test's own messages.
            ClearLog();
            return engine;
        }

        private static void Assert(bool condition)
        {
            if (!condition)
                throw new InvalidOperationException("The engine did not start.");
        }

        /// <summary>A report file with this text, opened as a dictation (its WAV beside it) and activated.</summary>
        public WordReport Open(string text, string alias = "R1", bool openNew = true, decimal statusKey = 1, Action beforeComplete = null)
        {
            // The .doc and .wav share the alias as their base name, which is how the tests find
            // R1.doc and R1.wav.
            string wav = Path.Combine(Folder, alias + ".wav");
            File.WriteAllText(Path.ChangeExtension(wav, ".doc"), text);
            if (openNew)
                Sm.openNew(wav, alias);
            else
                Sm.open(wav, alias);
            // beforeComplete runs after the open but before the report is attached and activated.
            if (beforeComplete != null)
                beforeComplete();
            Report = new WordReport(Path.ChangeExtension(wav, ".doc"));
            Sm.ReportingSystem = Report;
            // The status key passed here decides which recognizer activation picks.
            Sm.ActivateDictation(alias, statusKey, "DOC");
            return Report;
        }

        public RichTextBox Box { get { return (RichTextBox)Report.Document; } }

        /// <summary>A WAV of a tone with the words heard in it beside it; its length in milliseconds.</summary>
        public string Wav(string words, int milliseconds = 500, short amplitude = 8000, string name = null)
        {
            string file = Path.Combine(Folder, (name ?? Guid.NewGuid().ToString("N")) + ".wav");
            // 16 samples per ms at 16000 Hz of a 440 Hz sine: 500 ms gives 8000 samples, 16000
            // data bytes and a 16044-byte file.
            WriteWav(file, Enumerable.Range(0, 16 * milliseconds).Select(i => (short)(amplitude * Math.Sin(i * 2 * Math.PI * 440 / 16000))));
            // The words heard in the audio are kept beside it as the file name plus .txt.
            File.WriteAllText(file + ".txt", words);
            return file;
        }

        public static void WriteWav(string file, IEnumerable<short> samples)
        {
            short[] data = samples.ToArray();
            using (BinaryWriter w = new BinaryWriter(File.Create(file)))
            {
                // 44-byte PCM header: chunk size 36 + data bytes, format 1, one channel, 16000 Hz,
                // 32000 bytes/s, block align 2, 16 bits.
                w.Write("RIFF".ToCharArray()); w.Write(36 + data.Length * 2); w.Write("WAVEfmt ".ToCharArray());
                w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(16000); w.Write(32000); w.Write((short)2); w.Write((short)16);
                w.Write("data".ToCharArray()); w.Write(data.Length * 2);
                foreach (short s in data) w.Write(s);
            }
        }

        /// <summary>Speaks: record, hear the words, stop.</summary>
        public void Say(string words)
        {
            Sm.RecordFromFile(Wav(words));
        }

        /// <summary>Waits for the engine to report a stop, pumping messages as the RIS client's message loop does.</summary>
        public void WaitForStop()
        {
            // Polls for up to 3 s and throws, rather than letting later asserts read a state still
            // in Stopping.
            if (!WaitFor(() => Sm.RecordingState == RecordingState.Stopped))
                throw new TimeoutException("The engine did not report the stop.");
        }

        public static void ClearLog()
        {
            if (sLog == null)
            {
                sLog = new MemoryAppender();
                // Attached to the repository of the interface's assembly, so messages logged there
                // land in this appender.
                log4net.Config.BasicConfigurator.Configure(log4net.LogManager.GetRepository(typeof(speechMagicInterface).Assembly), sLog);
            }
            sLog.Clear();
        }

        public static string Log
        {
            get { return string.Join("\n", sLog.GetEvents().Select(e => e.RenderedMessage)); }
        }

        /// <summary>Runs an action that shows modal dialogs, answering each (by default closing it); gives how many were shown.</summary>
        public static int ClosingDialogs(Action action, Action<Form> answer = null)
        {
            int shown = 0;
            // Forms open before the action are not counted; a tick treats a new form as the last
            // one in OpenForms.
            int before = Application.OpenForms.Count;
            // A Forms timer ticks from the message loop, which a modal dialog runs itself, so
            // ticks keep coming while the action blocks in ShowDialog.
            using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 200 })
            {
                timer.Tick += (s, e) =>
                {
                    if (Application.OpenForms.Count > before)
                    {
                        shown++;
                        Form dialog = Application.OpenForms[Application.OpenForms.Count - 1];
                        if (answer != null)
                            answer(dialog);
                        else
                            dialog.Close();
                    }
                };
                timer.Start();
                action();
            }
            return shown;
        }

        public static bool WaitFor(Func<bool> condition, int milliseconds = 3000)
        {
            // Checks, pumps messages, then sleeps 20 ms; with 3000 ms that is at most 150 rounds,
            // after which the condition is read once more for the result.
            for (int waited = 0; !condition() && waited < milliseconds; waited += 20)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return condition();
        }
    }
}
