/*
 * Exercises r2SmControl through the Engine test helper, which is used here, not shown. Each test
 * starts an Engine, usually opens a report text, and feeds it spoken phrases (Say), audio files
 * (RecordFromFile) or direct calls on Sm. It then checks the report box's text and selection, the
 * recognizer state, or the events raised. Most of those events are static events of
 * speechMagicInterface, which the reflection in WorkflowCommandsRaiseTheirEvents shows to be
 * static. Handlers added to them therefore stay on the class, not on one engine.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using SpeechMagic.Interop.SmIa;
using Velneto.RISr2.DictationControl;
using Velneto.RISr2.Peripherals;
using Velneto.RISr2.r2SmControl;
using Xunit;

namespace r2SmControl.Tests
{
    /// <summary>Voice commands, non-vocal commands, engine warnings and the foot pedal.</summary>
    public class CommandTests
    {
        /// <summary>
        /// "Findings: " is ten characters, so the first field's '[' is at 10, its inside "clear
        /// lungs" runs from 11 to 21 and its ']' is at 22. The second field's inside is "normal".
        /// The positions asserted in FieldCommandsMoveTheReportCursor and the selection in
        /// WordCommandsRunInTheReport rest on these offsets.
        /// </summary>
        private const string Template = "Findings: [clear lungs] Impression: [normal]";

        /// <summary>
        /// Opens the text and switches to the command recognizer, so that the phrases said
        /// afterwards are taken as commands. ScratchThatByVoiceTakesBackTheLastDictation dictates
        /// first and switches only later.
        /// </summary>
        private static Engine InCommandMode(string text = Template)
        {
            Engine engine = Engine.Start();
            engine.Open(text);
            engine.Sm.SetActiveRecognizer(Recognizer.Command);
            return engine;
        }

        [Fact]
        public void ACommandIsShownAndItsAudioKeptOnlyWhenAudible()
        {
            Engine engine = InCommandMode();
            List<string> shown = new List<string>();
            speechMagicInterface.ShowCommandEvent += shown.Add;

            // Both commands are shown, but only the second keeps its audio. After "scratch that"
            // the stream R1 is still empty, and after "keep that" it is 500 long.
            engine.Say("scratch that");
            Assert.Equal(0, engine.Sm.getStreamLength("R1"));
            engine.Say("keep that");

            Assert.Equal(new[] { "scratch that", "keep that" }, shown);
            Assert.Equal(500, engine.Sm.getStreamLength("R1"));
        }

        [Fact]
        public void RecognizerSwitchesByVoice()
        {
            Engine engine = InCommandMode();
            engine.Say("start dictation");
            Assert.Equal(Recognizer.Dictation, engine.Sm.ActiveRecognizer);
            // The switch back is made through the API before subscribing, so the list holds only
            // the change made by the spoken "command mode".
            engine.Sm.SetActiveRecognizer(Recognizer.Command);
            List<string> changes = new List<string>();
            speechMagicInterface.RecognizerChangedEvent += changes.Add;

            engine.Say("command mode");

            Assert.Equal(new[] { "Command" }, changes);
        }

        [Fact]
        public void FieldCommandsMoveTheReportCursor()
        {
            Engine engine = InCommandMode();
            // Only the next-end and delete events are counted; the other field events get empty
            // handlers.
            speechMagicInterface.MoveToFieldEvent += forward => { };
            speechMagicInterface.MoveToStartOfFieldEvent += (s, e) => { };
            speechMagicInterface.MoveToEndEvent += (s, e) => { };
            int nextEnds = 0, deletes = 0;
            speechMagicInterface.MoveToNextEndEvent += (s, e) => nextEnds++;
            speechMagicInterface.DeleteFieldEvent += (s, e) => deletes++;

            engine.Say("next field");
            Assert.Equal("normal", engine.Box.SelectedText);
            engine.Say("previous field");
            Assert.Equal("clear lungs", engine.Box.SelectedText);
            engine.Say("end of field");
            // "end of field" puts the cursor on the first field's ']' at 22, and "start of field"
            // puts it just after its '[' at 11.
            Assert.Equal(22, engine.Box.SelectionStart);
            engine.Say("start of field");
            Assert.Equal(11, engine.Box.SelectionStart);
            engine.Say("next end of field");
            engine.Say("delete field");
            Assert.Equal(1, nextEnds);
            Assert.Equal(1, deletes);
        }

        [Fact]
        public void NamedFieldAutotextAndNormalCommandsReachTheClient()
        {
            // The field names equal their bracketed texts, so "go to impression" is expected to
            // name the field "Impression".
            Engine engine = InCommandMode("Findings: [Findings] Impression: [Impression]");
            List<string> heard = new List<string>();
            speechMagicInterface.InsertAutoText += key => heard.Add("autotext " + key);
            speechMagicInterface.InsertNormal += key => heard.Add("normal " + key);
            speechMagicInterface.MoveToNamedFieldEvent += name => heard.Add("field " + name);

            engine.Say("insert chest template");
            engine.Say("insert chest normal");
            // The named-field command is said with the dictation recognizer active, while the
            // autotext and normal commands before it were said with the command recognizer.
            engine.Sm.SetActiveRecognizer(Recognizer.Dictation);
            engine.Say("go to impression");

            Assert.Equal(new[] { "autotext CHEST", "normal NCHEST", "field Impression" }, heard);
        }

        [Fact]
        public void SelectAndSayFindsTheWordsOfTheReport()
        {
            Engine engine = InCommandMode("one two one two");
            // "one two one two" has "one" at 0 and 8 and "two" at 4 and 12. SetTextNonTerminal is
            // called before any select command is said.
            engine.Sm.SetTextNonTerminal();

            // "select two" takes the first "two" at 4, "select again" takes the next at 12,
            // "select previous one" takes the "one" before it at 8, and "select next two" takes
            // the "two" after that at 12. "delete that" then removes that word but leaves the
            // space before it.
            engine.Say("select two");
            Assert.Equal(4, engine.Box.SelectionStart);
            engine.Say("select again");
            Assert.Equal(12, engine.Box.SelectionStart);
            engine.Say("select previous one");
            Assert.Equal(8, engine.Box.SelectionStart);
            engine.Say("select next two");
            Assert.Equal(12, engine.Box.SelectionStart);
            engine.Say("delete that");
            Assert.Equal("one two one ", engine.Box.Text);
            engine.Say("undo that");
            Assert.Equal("one two one two", engine.Box.Text);
            engine.Say("redo that");
            Assert.Equal("one two one ", engine.Box.Text);
        }

        [Fact]
        public void ScratchThatByVoiceTakesBackTheLastDictation()
        {
            Engine engine = Engine.Start();
            engine.Open("");
            engine.Say("clear lungs");
            int lengthChanges = 0;
            // Subscribing after the dictation means only the scratch and its undo can add to the
            // count, and the assertion expects exactly one change.
            engine.Sm.OnLengthChange += (s, e) => lengthChanges++;
            engine.Sm.SetActiveRecognizer(Recognizer.Command);

            engine.Say("scratch that");
            Assert.Equal("", engine.Box.Text);
            engine.Say("undo scratch that");

            Assert.Equal("clear lungs", engine.Box.Text);
            Assert.Equal(1, lengthChanges);
            // Ends by recording "microphone off" from a file and waiting for the engine to stop,
            // so the test leaves no recording running.
            engine.Sm.record("R1");
            engine.Sm.RecordFromFile(engine.Wav("microphone off"));
            engine.WaitForStop();
        }

        [Fact]
        public void WorkflowCommandsRaiseTheirEvents()
        {
            Engine engine = InCommandMode();
            List<string> fired = new List<string>();
            // Every public static EventHandler event of speechMagicInterface gets a handler that
            // records the event's name. One list therefore catches whichever workflow event a
            // command raises.
            foreach (EventInfo ev in typeof(speechMagicInterface).GetEvents(BindingFlags.Static | BindingFlags.Public).Where(e => e.EventHandlerType == typeof(EventHandler)))
                ev.AddEventHandler(null, new EventHandler((s, e) => fired.Add(ev.Name)));
            List<string> keys = new List<string>();
            speechMagicInterface.SendKeysEvent += keys.Add;
            var commands = new Dictionary<string, string>
            {
                { "sign report", "SignReportEvent" }, { "sign and next", "SignNextReportEvent" },
                { "sign one report", "SignOneReportEvent" }, { "sign one and next", "SignOneNextReportEvent" },
                { "sign two report", "SignTwoReportEvent" }, { "sign two and next", "SignTwoNextReportEvent" },
                { "sign three report", "SignThreeReportEvent" }, { "sign three and next", "SignThreeNextReportEvent" },
                { "next report", "NextReportEvent" }, { "previous report", "PreviousReportEvent" },
                { "show report", "ShowReportEvent" }, { "show data window", "ShowDataWindowEvent" },
                { "dictated report", "DictatedReportEvent" }, { "dictated next", "DictatedNextEvent" },
                { "diagnose", "DiagnoseEvent" }, { "cancel report", "CancelReportEvent" }, { "apply report", "ApplyReportEvent" },
                { "okay report", "OKReportEvent" }, { "addendum", "AddendReportEvent" }, { "insert images", "InsertImagesEvent" },
                { "transcribed worklist", "TranscribedWorklistEvent" }, { "exam done worklist", "ExamDoneWorklistEvent" },
                { "scheduled worklist", "ScheduledWorklistEvent" }, { "ordered worklist", "OrderedWorklistEvent" },
                { "dictated worklist", "DictatedWorklistEvent" }, { "what can i say", "WCISEvent" },
                { "reporting helper", "ReportingHelperEvent" }, { "audio wizard", "AudioWizardCompleteEvent" },
            };

            foreach (var command in commands)
            {
                fired.Clear();
                engine.Say(command.Key);
                // The list is cleared before each command and only its last entry is compared.
                // Other EventHandler events raised earlier by the same command therefore don't
                // fail the check.
                Assert.Equal(command.Value, fired.LastOrDefault());
            }
            foreach (string key in new[] { "backspace", "key up", "key down", "key left", "key right", "page up", "page down", "tab key", "enter key" })
                engine.Say(key);
            // The key commands arrive as SendKeys-style key codes, in the order they were said.
            Assert.Equal(new[] { "{BACKSPACE}", "{UP}", "{DOWN}", "{LEFT}", "{RIGHT}", "{PGUP}", "{PGDN}", "{TAB}", "{ENTER}" }, keys);
        }

        [Fact]
        public void WordCommandsRunInTheReport()
        {
            Engine engine = InCommandMode();
            // Selects "clear", the five characters from 11 in the template.
            engine.Box.Select(11, 5);

            Assert.True(engine.Sm.HandleWordCommand(new[] { new SSemanticAttribute { name = "cmd", value = "Bold" } }));
            Assert.True(engine.Box.SelectionFont.Bold);
            // An unknown Word command gives false rather than an exception.
            Assert.False(engine.Sm.HandleWordCommand(new[] { new SSemanticAttribute { name = "cmd", value = "Shout" } }));
        }

        [Fact]
        public void PreviewWarningsAndErrorsOfTheEngineAreHandedOn()
        {
            Engine engine = Engine.Start();
            engine.Open("");
            // The threshold is set to 2 here. The asserted counts are 0 after the first warning
            // and 2 at the end.
            engine.Sm.mAudioWarningThreshold = 2;
            List<string> previews = new List<string>(), warnings = new List<string>();
            speechMagicInterface.ShowPreviewEvent += previews.Add;
            speechMagicInterface.RaiseWarningEvent += warnings.Add;
            int exceeded = 0;
            speechMagicInterface.AudioErrorThresholdExceededEvent += (s, e) => exceeded++;
            // The fixed seed makes the noise samples the same on every run.
            Random random = new Random(1);

            // 32767 is the largest 16-bit sample value.
            engine.Sm.RecordFromFile(engine.Wav("too loud", amplitude: 32767));
            Assert.Equal(0, exceeded);
            engine.Sm.RecordFromFile(engine.Wav("too quiet", amplitude: 10));
            // Writes 8000 random samples, each between -8000 and 7999.
            Engine.WriteWav(System.IO.Path.Combine(engine.Folder, "noise.wav"), Enumerable.Range(0, 8000).Select(i => (short)random.Next(-8000, 8000)));
            engine.Sm.RecordFromFile(System.IO.Path.Combine(engine.Folder, "noise.wav"));
            // A text file under a .wav name is recorded, so that the engine fails on it.
            System.IO.File.WriteAllText(System.IO.Path.Combine(engine.Folder, "bad.wav"), "not audio");
            engine.Sm.RecordFromFile(System.IO.Path.Combine(engine.Folder, "bad.wav"));

            // Only the two spoken files give previews. The noise gives just a warning, and the
            // non-audio file gives neither.
            Assert.Equal(new[] { "too loud", "too quiet" }, previews);
            Assert.Equal(new[] { "SM - Input sound too loud", "SM - Input sound too quiet", "SM - Input sound too noisey" }, warnings);
            Assert.Equal(2, exceeded);
            // The engine's failure on the non-audio file reaches the log with this error code.
            Assert.Contains("mSession_OnError aError = -2144206700", Engine.Log);
        }

        [Fact]
        public void AudioStatesRaiseSeekPlayAndRecordButNoRecordAfterAVorPlayStop()
        {
            Engine engine = Engine.Start();
            engine.Open("");
            // Dictates "one" so that the stream R1 holds audio to rewind and play.
            engine.Say("one");
            List<string> events = new List<string>();
            engine.Sm.OnSeek += (s, e) => events.Add("seek");
            engine.Sm.OnPlay += (s, e) => events.Add("play");
            engine.Sm.OnRecord += (s, e) => events.Add("record");

            engine.Sm.rewind("R1");
            engine.Sm.record("R1");
            engine.Sm.stop("R1");
            engine.WaitForStop();
            // The VOR level is set before the second round. Per the test's name, the record after
            // the VOR play stop raises no OnRecord event.
            engine.Sm.VORLevel = 5;
            engine.Sm.play("R1");
            engine.Sm.record("R1");
            engine.Sm.stop("R1");
            engine.WaitForStop();

            // Seek events are checked only as the first event, and the rest are compared with
            // seeks removed. This way the check does not depend on how many seeks are raised, and
            // the remaining events must be exactly one record and one play.
            Assert.Equal("seek", events[0]);
            Assert.Equal(new[] { "record", "play" }, events.Where(e => e != "seek"));
        }

        [Fact]
        public void NonVocalCommandsRunOnceWhetherRecordingOrIdle()
        {
            Engine engine = Engine.Start();
            engine.Open("Findings: [x] Impression: [y]");
            speechMagicInterface.MoveToFieldEvent += forward => { };
            speechMagicInterface.MoveToStartOfFieldEvent += (s, e) => { };
            speechMagicInterface.MoveToEndEvent += (s, e) => { };
            // The three dictated words go into the first field, replacing "x".
            engine.Say("one");
            engine.Say("two");
            engine.Say("three");

            // Two scratches take back "three" and then "two". The single undo below restores only
            // "two".
            engine.Sm.ScratchThat();
            engine.Sm.ScratchThat();
            engine.WaitForStop();
            Assert.Equal("Findings: [one] Impression: [y]", engine.Box.Text);
            engine.Sm.UndoScratch();
            engine.WaitForStop();
            Assert.Equal("Findings: [one two] Impression: [y]", engine.Box.Text);
            // The move is requested while recording and checked after the stop. It selects the
            // next field's "y" once. The later moves are made while idle.
            engine.Sm.record("R1");
            engine.Sm.MoveToField(true);
            engine.Sm.stop("R1");
            engine.WaitForStop();
            Assert.Equal("y", engine.Box.SelectedText);
            engine.Sm.MoveToField(false);
            engine.WaitForStop();
            Assert.Equal("one two", engine.Box.SelectedText);
            engine.Sm.MoveToEndOfField();
            engine.WaitForStop();
            // In "Findings: [one two]" the '[' is at 10, the inside runs from 11 to 17, and the
            // ']' is at 18, so end of field is 18 and start of field is 11.
            Assert.Equal(18, engine.Box.SelectionStart);
            engine.Sm.MoveToStartOfField();
            engine.WaitForStop();
            Assert.Equal(11, engine.Box.SelectionStart);
        }

        [Fact]
        public void FootPedalRecordsCommandsOnlyWithoutADocument()
        {
            Engine engine = Engine.Start();
            int nextReports = 0;
            speechMagicInterface.NextReportEvent += (s, e) => nextReports++;

            // No report is open yet, so the pedal press starts recording. The "next report" heard
            // before the release is expected to raise NextReportEvent exactly once.
            PeripheralControl.RecordPressed();
            Assert.True(engine.Sm.IsRecording());
            engine.Sm.RecordFromFile(engine.Wav("next report"));
            PeripheralControl.RecordReleased();
            engine.WaitForStop();
            Assert.Equal(1, nextReports);

            // Once a report is open and the command recognizer is active, the same press leaves
            // the control stopped.
            engine.Open("");
            engine.Sm.SetActiveRecognizer(Recognizer.Command);
            PeripheralControl.RecordPressed();
            Assert.True(engine.Sm.isStopped());
        }
    }
}
