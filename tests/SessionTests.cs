/*
 * Tests follow the shared speechMagicInterface instance through its life: loading a profile, then
 * initialize, InitRecognizers and InitAudio in that order, then recording, audio settings, the
 * audio wizard and finally CleanUp or Dispose. Several tests call CleanUp first and take a fresh
 * instance from getInstance, because the instance and its static events outlive a single test.
 * Engine.Start(initialize: false) leaves a loaded profile and lets the test run the later steps
 * itself. Recording tests start with record, end with stop, and wait for the session to report
 * stopped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SpeechMagic.Interop.SmIaCore;
using Velneto.RISr2.DictationControl;
using Velneto.RISr2.Peripherals;
using Velneto.RISr2.r2Common.Login;
using Velneto.RISr2.r2SmControl;
using Xunit;

namespace r2SmControl.Tests
{
    /// <summary>Starting the speech engine for a user: profile, session, recognizers, audio, audio wizard, clean-up.</summary>
    public class SessionTests
    {
        [Fact]
        public void LoadProfileStartsASessionWithTheGrammarsPrefixed()
        {
            Engine engine = Engine.Start(initialize: false);

            // Before initialize, the instance already reports stopped, and every grammar path
            // carries the configured grammar folder as its prefix.
            Assert.True(engine.Sm.isStopped());
            Assert.All(engine.Sm.mUserProfile.commandGrammars.Concat(engine.Sm.mUserProfile.dictationGrammars),
                g => Assert.StartsWith(Velneto.RISr2.r2Common.Reporting.ReportingSettings.ReportingGrammarPath, g));
            Assert.Equal(Engine.User, engine.Sm.User);
        }

        [Fact]
        public void BadProfileXmlIsReportedAndRefused()
        {
            Engine.Start(initialize: false);
            bool loaded = true;

            // Malformed XML makes LoadProfile return false, show one dialog and log the exception.
            int dialogs = Engine.ClosingDialogs(() => loaded = speechMagicInterface.getInstance().LoadProfile("<SMProfile><Language>x", Engine.User));

            Assert.False(loaded);
            Assert.Equal(1, dialogs);
            Assert.Contains("LoadProfile - Exception", Engine.Log);
        }

        [Fact]
        public void InitializeHooksTheFootPedalOnceAndCreatesASession()
        {
            Engine.Start(initialize: false);
            speechMagicInterface.getInstance().CleanUp();
            speechMagicInterface sm = speechMagicInterface.getInstance();
            int recordings = 0;
            speechMagicInterface.BeforeRecording += (s, e) => recordings++;

            // initialize runs once before and once after the profile is loaded, and the single
            // BeforeRecording for one pedal press shows the pedal is hooked only once.
            sm.initialize();
            Assert.True(sm.isStopped());
            sm.LoadProfile(Engine.Profile, Engine.User);
            sm.initialize();
            sm.InitRecognizers();
            sm.InitAudio();
            PeripheralControl.RecordPressed();
            PeripheralControl.RecordReleased();

            Assert.Equal(1, recordings);
            // The stop comes after the pedal release without the test waiting for it, so the state
            // is polled.
            Assert.True(Engine.WaitFor(() => sm.RecordingState == RecordingState.Stopped));
        }

        [Fact]
        public void SessionStateChangesReachTheRecordingStateAndEvents()
        {
            Engine engine = Engine.Start();
            engine.Open("Findings: [none]");
            List<RecordingState> states = new List<RecordingState>();
            engine.Sm.RecordingStateChanged += (s, e) => states.Add(engine.Sm.RecordingState);
            int stops = 0;
            engine.Sm.OnStop += (s, e) => stops++;

            engine.Sm.record("R1");
            Assert.True(engine.Sm.IsRecording());
            engine.Sm.stop("R1");
            engine.WaitForStop();

            // One record and stop go through Recording, Stopping and Stopped, and each raises
            // RecordingStateChanged once.
            Assert.Equal(new[] { RecordingState.Recording, RecordingState.Stopping, RecordingState.Stopped }, states.ToArray());
            Assert.Equal(1, stops);
            Assert.False(speechMagicInterface.IsRecordingOn);
            SessionClass session = new SessionClass();
            // The handler object is not kept; the test only needs Record to raise no exception.
            new CoreStateChangeHandler(session);
            session.Record(); //a state change before anyone listens to the handler
        }

        [Fact]
        public void CorrectionModeReachesTheSessionSoDictationStaysOff()
        {
            Engine.Start(initialize: false);
            speechMagicInterface.getInstance().CleanUp();
            speechMagicInterface sm = speechMagicInterface.getInstance();
            // The edit mode is set before the profile and recognizers are loaded, so opening a
            // report keeps Command active instead of switching to Dictation.
            sm.EditMode = EditModeType.Correction;
            sm.LoadProfile(Engine.Profile, Engine.User);
            sm.initialize();
            sm.InitRecognizers();
            // Engine is built around this prepared instance, and its folder is created by hand
            // before Open.
            Engine engine = new Engine { Sm = sm };
            System.IO.Directory.CreateDirectory(engine.Folder);

            engine.Open("Findings: [none]");

            Assert.Equal(Recognizer.Command, sm.ActiveRecognizer);
            // In correction mode, PhoneticTranscribe returns null.
            Assert.Null(sm.PhoneticTranscribe("lung"));
        }

        [Fact]
        public void RecognizersAreOpenedWithTheProfileAndCommandIsActive()
        {
            List<string> changes = new List<string>();
            Engine engine = Engine.Start(initialize: false);
            // The event passes the recognizer name as a string, and InitRecognizers is expected to
            // raise just one change, to Command.
            speechMagicInterface.RecognizerChangedEvent += changes.Add;
            engine.Sm.initialize();
            engine.Sm.InitRecognizers();

            Assert.Equal(Recognizer.Command, engine.Sm.ActiveRecognizer);
            Assert.Equal(new[] { "Command" }, changes);
            // With dictation enabled in the profile, opening a report switches to Dictation.
            engine.Open("Findings: [none]");
            Assert.Equal(Recognizer.Dictation, engine.Sm.ActiveRecognizer);
            engine.Sm.SetActiveRecognizer(Recognizer.Spelling);
            Assert.Equal(Recognizer.Spelling, engine.Sm.ActiveRecognizer);

            engine.Sm.CleanUp();
            speechMagicInterface commandOnly = speechMagicInterface.getInstance();
            // Replace relies on the profile text containing <DictationRecognizer>true; once that
            // is set to false, the instance stays on Command.
            commandOnly.LoadProfile(Engine.Profile.Replace("<DictationRecognizer>true", "<DictationRecognizer>false"), Engine.User);
            commandOnly.initialize();
            commandOnly.InitRecognizers();
            Assert.Equal(Recognizer.Command, commandOnly.ActiveRecognizer);
        }

        [Fact]
        public void ClosedRecognizersRecordNothing()
        {
            Engine engine = Engine.Start();
            engine.Open("Findings: [none]");

            // With the recognizers closed, record finds no active recognizer, logs it and stays
            // stopped.
            engine.Sm.CloseRecognizers();
            engine.Sm.record("R1");

            Assert.True(engine.Sm.isStopped());
            Assert.Contains("record active recognizer is null", Engine.Log);
        }

        [Fact]
        public void AudioGetsTheSettingsAndTheVolumeTimerReportsLevelsWhileRecording()
        {
            Engine engine = Engine.Start(initialize: false);
            engine.Sm.initialize();
            engine.Sm.InitRecognizers();
            // These are set before InitAudio: WindingSpeed must still be 7 afterwards, and
            // VORLevel 5 is the second value the volume events carry.
            engine.Sm.VORLevel = 5;
            engine.Sm.WindingSpeed = 7;
            engine.Sm.InputMasterVolume = 60;
            engine.Sm.InputChannelVolume = 40;
            List<int[]> levels = new List<int[]>();
            // OnSetVolume may fire off the test thread, so the list is locked both where it is
            // filled and where it is read.
            engine.Sm.OnSetVolume += (signal, vor) => { lock (levels) levels.Add(new[] { signal, vor }); };

            engine.Sm.InitAudio();
            engine.Open("Findings: [none]");
            engine.Sm.record("R1");
            engine.Sm.RecordFromFile(engine.Wav("normal lungs"));

            Assert.Equal(7, engine.Sm.WindingSpeed);
            Assert.True(Engine.WaitFor(() => { lock (levels) return levels.Any(l => l[0] > 0 && l[1] == 5); }));
            engine.Sm.stop("R1");
            engine.WaitForStop();
            // After the stop, the last report is zero for both values.
            lock (levels) Assert.Equal(new[] { 0, 0 }, levels.Last());
        }

        [Fact]
        public void AudioWizardStartsWithoutVolumesOnlyForAGrantedUser()
        {
            int wizards = 0;
            Engine engine = Engine.Start(initialize: false);
            speechMagicInterface.AudioWizardCompleteEvent += (s, e) => wizards++;
            engine.Sm.initialize();
            engine.Sm.InitRecognizers();
            engine.Sm.InputMasterVolume = 60;
            engine.Sm.InputChannelVolume = 40;
            engine.Sm.InitAudio();
            // Without the AudioWizard right, InitAudio runs no wizard.
            Assert.Equal(0, wizards);

            // Granting the right makes the next InitAudio run the wizard once, and the volumes set
            // before it are kept.
            AuthorizationManager.CurrentUserRights.Add("UI.Navigation.MenuItems.Tools.AudioWizard");
            engine.Sm.InitAudio();
            Assert.Equal(1, wizards);
            Assert.Equal(60, engine.Sm.InputMasterVolume);
            Assert.Equal(40, engine.Sm.InputChannelVolume);
        }

        [Fact]
        public void AudioWizardWaitsForTheStopAndRecordingIsRefusedWhileItRuns()
        {
            Engine engine = Engine.Start();
            engine.Open("Findings: [none]");
            engine.Sm.InputMasterVolume = 60;
            engine.Sm.InputChannelVolume = 40;
            List<string> events = new List<string>();
            // The handler runs while the wizard is open and tries to record, which must be
            // refused.
            speechMagicInterface.StartAudioWizardEvent += (s, e) =>
            {
                events.Add("start open=" + engine.Sm.isAudioWizardOpen);
                engine.Sm.record("R1");
                events.Add("recording=" + engine.Sm.IsRecording());
            };
            speechMagicInterface.AudioWizardCompleteEvent += (s, e) => events.Add("complete open=" + engine.Sm.isAudioWizardOpen);

            engine.Sm.record("R1");
            engine.Sm.StartAudioWizard();
            // The wizard opens after the recording above has stopped, and at the end nothing is
            // recording.
            engine.WaitForStop();

            Assert.Equal(new[] { "start open=True", "recording=False", "complete open=False" }, events);
            Assert.Equal(60, engine.Sm.InputMasterVolume);
            Assert.Equal(40, engine.Sm.InputChannelVolume);
            Assert.True(engine.Sm.isStopped());
        }

        [Fact]
        public void SettingsReachTheEngine()
        {
            Engine engine = Engine.Start();
            engine.Open("Findings: [none]");

            engine.Sm.WindingSpeed = 3;
            engine.Sm.Tone = 4;
            engine.Sm.PlaybackSpeed = 70;
            engine.Sm.AutoBackspaceIntreval = 2;
            engine.Sm.OutputWaveVolume = 30;
            engine.Sm.AcousticFeedback = true;
            engine.Sm.AutoPunctuation = true;

            // The audio object is reached through SmAudioProvider.Instance to read the global
            // tone, speed and wave volume that the setters wrote.
            SpeechMagic.Interop.SmXAudioLib.SmAudio audio = (SpeechMagic.Interop.SmXAudioLib.SmAudio)SmAudioProvider.Instance.SmAudio;
            Assert.Equal(3, engine.Sm.WindingSpeed);
            Assert.Equal(4, audio.GlobalTone);
            Assert.Equal(70, audio.GlobalPlaybackSpeed);
            Assert.Equal(30, audio.GlobalWaveVolume);
            Assert.Equal(2, engine.Sm.AutoBackspaceIntreval);
            // The private mAudio field is read by reflection, where AutoBackspaceIntreval 2 shows
            // up as 2000, a thousand times the value set.
            Assert.Equal(2000, ((SpeechMagic.Interop.SmIa.IAudio)typeof(speechMagicInterface).GetField("mAudio", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(engine.Sm)).AutoBackspaceInterval);
            Assert.True(engine.Sm.AcousticFeedback);
        }

        [Fact]
        public void CleanUpClosesEverythingAndForgetsTheInstance()
        {
            Engine engine = Engine.Start();

            engine.Sm.Dispose();

            // After Dispose there is no session, so isStopped is false, the recognizer is None,
            // and getInstance makes a new instance.
            Assert.False(engine.Sm.isStopped());
            Assert.Equal(Recognizer.None, engine.Sm.ActiveRecognizer);
            Assert.NotSame(engine.Sm, speechMagicInterface.getInstance());
            Assert.Equal(new[] { true, true }, engine.Sm.DependencyCheck());
            // These calls on the disposed instance must not throw, and the missing session is
            // logged.
            engine.Sm.play("R1");
            engine.Sm.record("R1");
            engine.Sm.rewind("R1");
            engine.Sm.fastForward("R1");
            engine.Sm.seekToPos(0, "R1");
            engine.Sm.ActivateDictation("R1", 1, "DOC");
            Assert.Contains("stop session is null.", Engine.Log);
        }
    }
}
