/*
 * Drives the shared speech interface through whole dictation sessions against report files in a
 * temporary folder for each test. Each test checks the text in the report box, the audio lengths
 * and positions the engine reports, and the files written on save. Each test starts a fresh Engine
 * and opens a report through it, which opens the dictation under an alias and activates it. It
 * then records from generated WAV files whose sidecar text stands for the words heard. Audio sizes
 * are checked as 44 header bytes plus 32 bytes per millisecond, the format Engine writes, and
 * tests wait with WaitForStop wherever a stop completes later.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Velneto.RISr2.Configuration;
using Velneto.RISr2.DictationControl;
using Velneto.RISr2.r2Common.Utils;
using Velneto.RISr2.r2SmControl;
using WordProxy;
using Xunit;

namespace r2SmControl.Tests
{
    /// <summary>Dictating into a report: open, activate, record, transport, save, close, recovery.</summary>
    public class DictationTests
    {
        /// <summary>
        /// Two bracketed fields; opening selects the first field's contents, so dictation replaces
        /// "none" and leaves "normal".
        /// </summary>
        private const string Template = "Findings: [none] Impression: [normal]";

        /// <summary>
        /// Path of a file in this engine's own folder, where the alias-named .doc, .wav and .srr
        /// files are written.
        /// </summary>
        private static string File(Engine engine, string name)
        {
            return Path.Combine(engine.Folder, name);
        }

        [Fact]
        public void OpenNewReachesTheFirstFieldAndHooksTheTrainerMenu()
        {
            Engine engine = Engine.Start();

            engine.Open(Template);

            // After openNew and activation with status 1, the first field's contents are selected,
            // the trainer item is on the box's context menu, the fresh report counts as saved and
            // dictation is the active recognizer.
            Assert.Equal("none", engine.Box.SelectedText);
            Assert.Contains(engine.Box.ContextMenu.MenuItems.Cast<MenuItem>(), m => m.Text == WordReport.TrainerMenuText);
            Assert.True(engine.Report.Saved);
            Assert.Equal(Recognizer.Dictation, engine.Sm.ActiveRecognizer);
        }

        [Fact]
        public void DictationIsSavedAndOpenLoadsItAgain()
        {
            Engine engine = Engine.Start();
            engine.Open(Template);
            // 700 ms of audio heard as "clear lungs" replaces the selected first field.
            engine.Sm.RecordFromFile(engine.Wav("clear lungs", 700));
            engine.Sm.save("", "R1");
            engine.Report.Save();
            engine.Sm.close("R1");

            // Reopens from the saved .doc text with open rather than openNew; Open writes that
            // text back to the same file before loading it.
            engine.Open(System.IO.File.ReadAllText(File(engine, "R1.doc")), "R1", openNew: false);

            Assert.Equal("Findings: [clear lungs] Impression: [normal]", engine.Box.Text);
            // The stream length comes back from the saved R1.wav.
            Assert.Equal(700, engine.Sm.getStreamLength("R1"));
            Assert.True(System.IO.File.Exists(File(engine, "R1.srr")));
        }

        [Fact]
        public void SaveWhileRecordingStopsFirstAndKeepsBothPieces()
        {
            Engine engine = Engine.Start();
            engine.Open(Template);
            // Two recordings of 400 and 300 ms with a stop between; the second is still running
            // when save is called.
            engine.Sm.record("R1");
            engine.Sm.RecordFromFile(engine.Wav("clear", 400));
            engine.Sm.stop("R1");
            engine.Sm.record("R1");
            engine.Sm.RecordFromFile(engine.Wav("lungs", 300));

            engine.Sm.save("", "R1");

            Assert.True(engine.Sm.isStopped());
            // Save stops the recording first: 700 ms is 44 + 22400 = 22444 bytes, so both pieces
            // are in the WAV.
            Assert.Equal(44 + 700 * 32, new FileInfo(File(engine, "R1.wav")).Length);
            Assert.Equal("Findings: [clear lungs] Impression: [normal]", System.IO.File.ReadAllText(File(engine, "R1.doc")));

            // A save made from inside the Stopping notification must also keep all the audio: 700
            // + 100 = 800 ms once the stop completes.
            engine.Sm.RecordingStateChanged += (s, e) =>
            {
                if (engine.Sm.RecordingState == RecordingState.Stopping)
                    engine.Sm.save("", "R1");
            };
            engine.Sm.record("R1");
            engine.Sm.RecordFromFile(engine.Wav("clear", 100));
            engine.Sm.stop("R1");
            engine.WaitForStop();
            Assert.Equal(44 + 800 * 32, new FileInfo(File(engine, "R1.wav")).Length);
        }

        [Fact]
        public void RichTextDictationsUseTheirOwnFileNames()
        {
            Engine engine = Engine.Start();
            // With the rich-text document type, the document file is the alias plus .iadRtf, and
            // the audio and recognition files append their own extension to that name.
            engine.Sm._documentType = DocumentType.RichText;
            engine.Sm.myRichTextBox = new RichTextBox();
            engine.Open("free text");

            // Free text has no field, so the words go in at the caret, ahead of the existing text.
            engine.Say("no effusion");
            engine.Sm.save("", "R1");

            Assert.True(System.IO.File.Exists(File(engine, "R1.iadRtf")));
            Assert.True(System.IO.File.Exists(File(engine, "R1.iadRtf.wav")));
            Assert.True(System.IO.File.Exists(File(engine, "R1.iadRtf.srr")));
            Assert.Equal("no effusion free text", System.IO.File.ReadAllText(File(engine, "R1.iadRtf")));
        }

        [Fact]
        public void OpeningAnAliasAlreadyOpenBails()
        {
            Engine engine = Engine.Start();
            WordReport first = engine.Open(Template);

            // A second open under R1 while R1 is open is refused and logged; once the first report
            // is set back, R1's dictation still reaches it.
            engine.Sm.open(File(engine, "R1.wav"), "R1");
            engine.Sm.ReportingSystem = new WordReport(File(engine, "other.doc"));

            Assert.Contains("Open document already contained in document objects container.", Engine.Log);
            engine.Sm.ReportingSystem = first;
            engine.Say("clear");
            Assert.Contains("[clear]", engine.Box.Text);
        }

        [Fact]
        public void ActivationPicksTheRecognizerByStatus()
        {
            // Approved status and sign level activate the command recognizer and status 1
            // activates dictation; marking the report as an addendum lets sign level dictate.
            SystemConfiguration config = (SystemConfiguration)GUIConfiguration.getInstance();
            Engine engine = Engine.Start();
            int opened = 0, completed = 0;
            engine.Sm.OnOpen += (s, e) => opened++;
            engine.Sm.ActivateDictationComplete += (s, e) => completed++;

            engine.Open(Template, "A", statusKey: config.ApprovedStatusKey);
            Assert.Equal(Recognizer.Command, engine.Sm.ActiveRecognizer);
            engine.Open(Template, "B", statusKey: 1);
            Assert.Equal(Recognizer.Dictation, engine.Sm.ActiveRecognizer);
            engine.Open(Template, "C", statusKey: config.SignLevel);
            Assert.Equal(Recognizer.Command, engine.Sm.ActiveRecognizer);
            engine.Sm.MarkDocumentAsAddendum();
            engine.Sm.ActivateDictation("C", config.SignLevel, "DOC");
            Assert.Equal(Recognizer.Dictation, engine.Sm.ActiveRecognizer);
            // Four activations, three through Open and one direct, give four of each event.
            Assert.Equal(4, opened);
            Assert.Equal(4, completed);

            // Switching to the approved alias A while C is recording has to end on the command
            // recognizer once the stop has come through.
            engine.Sm.record("C");
            engine.Sm.ActivateDictation("A", config.ApprovedStatusKey, "DOC"); //waits for the stop
            engine.WaitForStop();
            Assert.Equal(Recognizer.Command, engine.Sm.ActiveRecognizer);
        }

        [Fact]
        public void ActivationSeeksTheAudioToTheCursorAndWaitsForAStop()
        {
            Engine engine = Engine.Start();
            // Two 500 ms utterances in an empty report; the caret at 5 lies in the second word, so
            // activation seeks to where its audio starts, 500 ms.
            engine.Open("");
            engine.Say("one");
            engine.Say("two");
            engine.Box.Select(5, 0);
            // Activation during a recording waits for the stop before it seeks.
            engine.Sm.record("R1");

            engine.Sm.ActivateDictation("R1", 1, "DOC");

            engine.WaitForStop();
            Assert.Equal(500, engine.Sm.getStreamPosition("R1"));
            engine.Sm.DeactivateDictation();
            Assert.False(engine.Sm.isDirty("R1"));
        }

        [Fact]
        public void RecordingOutsideAFieldIsRefusedWithAMessage()
        {
            Engine engine = Engine.Start();
            engine.Open(Template);
            // Position 2 lies in the label "Findings:", outside any bracketed field.
            engine.Box.Select(2, 0);

            // ClosingDialogs closes the message shown; exactly one is expected, and recording must
            // not have started.
            int dialogs = Engine.ClosingDialogs(() => engine.Sm.record("R1"));

            Assert.Equal(1, dialogs);
            Assert.True(engine.Sm.isStopped());
            Assert.Contains("record not in editable region.", Engine.Log);
        }

        [Fact]
        public void RecordingWritesTheWordsHeardAndTheirAudio()
        {
            Engine engine = Engine.Start();
            engine.Open("Findings: [lungs]");
            // In "Findings: [lungs]" index 16 is the closing bracket, so the caret sits just after
            // "lungs"; starting to record inserts a separating space there.
            engine.Box.Select(16, 0);
            int before = 0, stopping = 0;
            // These are static events; Engine.Start sets every static delegate field of the
            // interface type to null, so the counts start at zero.
            speechMagicInterface.BeforeRecording += (s, e) => before++;
            speechMagicInterface.BeforeStopRecording += (s, e) => stopping++;

            engine.Sm.record("R1");
            Assert.True(speechMagicInterface.IsRecordingOn);
            Assert.Equal("Findings: [lungs ]", engine.Box.Text);
            engine.Sm.RecordFromFile(engine.Wav("are clear", 800));
            engine.Sm.stop("R1");

            Assert.Equal("Findings: [lungs are clear]", engine.Box.Text);
            Assert.Equal(800, engine.Sm.getStreamLength("R1"));
            Assert.Equal(1, before);
            Assert.Equal(1, stopping);
            Assert.False(speechMagicInterface.IsRecordingOn);
        }

        [Fact]
        public void AMissingRecordingIsReported()
        {
            Engine engine = Engine.Start();
            StringWriter output = new StringWriter();
            TextWriter console = Console.Out;
            // Console output is captured to read the message and restored in finally, so a throw
            // doesn't leave later tests writing into this StringWriter.
            Console.SetOut(output);
            try
            {
                engine.Sm.RecordFromFile(File(engine, "missing.wav"));
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Contains("File Does NOT Exist", output.ToString());
        }

        [Fact]
        public void PendingWindingSwitchAndCloseRunOnTheStop()
        {
            Engine engine = Engine.Start();
            engine.Open(Template);
            engine.Sm.record("R1");
            engine.Sm.RecordFromFile(engine.Wav("clear lungs", 900));
            // A rewind called while recording is held until the stop.
            engine.Sm.rewind("R1");
            engine.WaitForStop();
            Assert.Equal(0, engine.Sm.getStreamPosition("R1"));
            // Recording 200 ms at position 0 makes the stream 900 + 200 = 1100 ms, the end that
            // fastForward reaches.
            engine.Sm.record("R1");
            engine.Sm.RecordFromFile(engine.Wav("today", 200));
            engine.Sm.fastForward("R1");
            engine.WaitForStop();
            Assert.Equal(1100, engine.Sm.getStreamPosition("R1"));
            Assert.Contains("fastForward exit.", Engine.Log);

            engine.Sm.record("R1");
            // Changing the recognizer while recording also waits for the stop.
            engine.Sm.SetActiveRecognizer(Recognizer.Command);
            engine.WaitForStop();
            Assert.Equal(Recognizer.Command, engine.Sm.ActiveRecognizer);
            engine.Sm.record("R1");
            // A close during recording is logged as pending and carried out on the stop, after
            // which the alias has no audio.
            engine.Sm.close("R1");

            engine.WaitForStop();
            Assert.Equal(0, engine.Sm.getStreamLength("R1"));
            Assert.Contains("close pending.", Engine.Log);
        }

        [Fact]
        public void TransportMovesThroughTheAudio()
        {
            Engine engine = Engine.Start();
            engine.Open("Findings: [x]");
            // 500 ms heard as "one", then 300 ms as "two": 800 ms in all, with positions in
            // milliseconds.
            engine.Say("one");
            engine.Sm.RecordFromFile(engine.Wav("two", 300));
            int plays = 0, seeks = 0;
            engine.Sm.OnPlay += (s, e) => plays++;
            engine.Sm.OnSeek += (s, e) => seeks++;

            engine.Sm.rewind("R1");
            Assert.Equal(0, engine.Sm.getStreamPosition("R1"));
            // Play runs to the end of the audio, 800.
            engine.Sm.play("R1");
            Assert.Equal(800, engine.Sm.getStreamPosition("R1"));
            // 600 ms falls in the audio of "two" (500 to 800), so the caret moves to just before
            // the space ahead of that word.
            engine.Sm.seekToPos(600, "R1");
            Assert.Equal(600, engine.Sm.getStreamPosition("R1"));
            Assert.Equal(" two", engine.Box.Text.Substring(engine.Box.SelectionStart, 4));
            engine.Sm.fastForward("R1");
            Assert.Equal(800, engine.Sm.getStreamPosition("R1"));
            Assert.Equal(new[] { true, true }, engine.Sm.DependencyCheck());
            // Deleting from 100 to 300 ms removes 200 ms of the 800.
            engine.Sm.delete("R1", 100, 300);
            Assert.Equal(600, engine.Sm.getStreamLength("R1"));
            // Overwrite starts recording, which stop then ends.
            engine.Sm.overwrite("R1");
            Assert.True(engine.Sm.IsRecording());
            engine.Sm.stop("R1");

            Assert.Equal(1, plays);
            Assert.True(seeks >= 2);
        }

        [Fact]
        public void ClearDeletesTheDictationToTheEnd()
        {
            Engine engine = Engine.Start();
            engine.Open("Findings: [findings] Impression: [impression]");
            // Indices 34 to 43 are "impression" and 11 to 18 "findings"; the second field is
            // dictated first, so the stream's first 500 ms belong to it.
            engine.Box.Select(34, 10);
            engine.Say("no acute disease");
            engine.Box.Select(11, 8);
            engine.Say("clear lungs");

            // Seeking to 0 puts the caret where the earliest audio's text starts: after dictation
            // the second field's bracket is at 36, so its text starts at 37.
            engine.Sm.seekToPos(0, "R1");
            Assert.Equal(37, engine.Box.SelectionStart);
            // Clear removes audio and text from the caret to the end, the field's closing bracket
            // included, leaving no audio.
            engine.Sm.clear("R1");

            Assert.Equal(0, engine.Sm.getStreamLength("R1"));
            Assert.Equal("Findings: [clear lungs] Impression: [", engine.Box.Text);
        }

        [Fact]
        public void SaveClearsDirtyUntilMoreIsDictated()
        {
            Engine engine = Engine.Start();
            engine.Open(Template);
            // Dictation makes the alias dirty; save plus the report's own Save clear both the
            // dirty and audio-changed flags.
            engine.Say("clear");
            Assert.True(engine.Sm.isDirty("R1"));

            engine.Sm.save("", "R1");
            engine.Report.Save();
            Assert.False(engine.Sm.isDirty("R1"));
            Assert.False(engine.Sm.isAudioChanged("R1"));
            Assert.Equal("Findings: [clear] Impression: [normal]", System.IO.File.ReadAllText(File(engine, "R1.doc")));

            // New dictation sets both flags again.
            engine.Say("lungs");
            Assert.True(engine.Sm.isDirty("R1"));
            Assert.True(engine.Sm.isAudioChanged("R1"));
            // A directory in place of R1.srr makes the save fail, and the failure reaches the
            // caller as an exception.
            System.IO.File.Delete(File(engine, "R1.srr"));
            Directory.CreateDirectory(File(engine, "R1.srr"));
            Assert.ThrowsAny<Exception>(() => engine.Sm.save("", "R1"));
        }

        [Fact]
        public void SaveAsWritesTheDictationUnderTheNewNames()
        {
            Engine engine = Engine.Start();
            engine.Open(Template);
            engine.Say("clear");

            // SaveAs names the audio, recognition and document files after the given WAV path.
            engine.Sm.SaveAs(File(engine, "copy.wav"));

            // (bytes − 44 header) / 32 bytes per ms recovers the 500 ms dictated.
            Assert.Equal(500, (new FileInfo(File(engine, "copy.wav")).Length - 44) / 32);
            Assert.True(System.IO.File.Exists(File(engine, "copy.srr")));
            Assert.Contains("[clear]", System.IO.File.ReadAllText(File(engine, "copy.doc")));
        }

        [Fact]
        public void CloseForgetsTheAlias()
        {
            Engine engine = Engine.Start();
            engine.Open(Template);

            // Close drops the report and audio for R1, so the same alias can be opened again from
            // scratch.
            engine.Sm.close("R1");

            Assert.Null(engine.Sm.ReportingSystem);
            Assert.Equal(0, engine.Sm.getStreamLength("R1"));
            engine.Open(Template);
            Assert.Equal("none", engine.Box.SelectedText);
        }

        [Fact]
        public void RecoveryAndFinalizationExportTheTextAndReopen()
        {
            Engine engine = Engine.Start();
            // The action runs between opening and activating; after recovery loading the report
            // comes back unsaved and reopened in the editor, and after finalization loading it
            // comes back saved.
            engine.Open(Template, beforeComplete: engine.Sm.PostRecoveryLoading);
            Assert.False(engine.Report.Saved);
            Assert.Contains("DoPostRecoveryOrFinalizationLoading ReOpen in editor.", Engine.Log);
            engine.Sm.close("R1");

            engine.Open(Template, "R2", beforeComplete: engine.Sm.PostFinalizationLoading);
            Assert.True(engine.Report.Saved);
        }

        [Fact]
        public void CleanWaveFileKeepsOnlyTheDictatedAudio()
        {
            Engine engine = Engine.Start();
            engine.Open(Template);
            // 1100 ms dictated in three pieces; the expected 400 ms is that total less the 500 ms
            // of the last utterance taken back by ScratchThat and the 200 ms deleted.
            engine.Say("one");
            engine.Sm.RecordFromFile(engine.Wav("two", 100));
            engine.Say("three");
            engine.Sm.ScratchThat();
            engine.WaitForStop();
            engine.Sm.delete("R1", 100, 300);
            engine.Sm.save("", "R1");

            // The clean WAV is expected to hold exactly the 400 ms left: 44 + 12800 bytes.
            engine.Sm.CleanWaveFile(File(engine, "R1.srr"), File(engine, "R1.wav"), File(engine, "clean.wav"));

            Assert.Equal(44 + 400 * 32, new FileInfo(File(engine, "clean.wav")).Length);
        }
    }
}
