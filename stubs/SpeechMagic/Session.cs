// Stand-in for the SpeechMagic InterActive speech engine, SpeechMagic.Interop.SmIaCore (see README.md).
// The engine is not rebuilt: events fire on the caller's thread; Stop() reports sstStopping and leaves
// the session stopped, and the report of the stop (audio state, sstStopped) arrives after it returns,
// through the thread's WinForms message loop, as a COM event does; a Record() or Play() delivers it first.
// The engine "hears" what a recording is: RecordFromFile(wav) takes the words of the transcript
// beside the WAV (<wav>.txt). Words that are a command of the active recognizer's active grammars raise
// OnCommand (dictation grammars hold commands too, e.g. named fields); with a dictation recognizer
// active other words are written into the active document's text at the cursor, with their audio.
using System;
using System.Collections.Generic;
using System.Linq;
using SpeechMagic.Interop.SmIa;

namespace SpeechMagic.Interop.SmIaCore
{
    public enum SessionState { sstStopped = 0, sstIdle = 0, sstRecording, sstPlaying, sstStopping, Running, Stopping, Idle, Closing }
    public enum DocumentEditMode { dmAuthoring, dmCorrection }

    public delegate void _ISessionEvents_OnCommandEventHandler(string grammar, string symbol, string commandText, double confidence,
        ref SSemanticAttribute[] semanticAttributes, ref string[] textNonterminalTexts, ICommandManipulation commandManipulator);
    public delegate void _ISessionEvents_OnStateChangedEventHandler(SessionState state);
    public delegate void _ISessionEvents_OnPreviewEventHandler(string text);
    public delegate void _ISessionEvents_OnErrorEventHandler(int error);
    public delegate void _ISessionEvents_OnWarningEventHandler(int warning);
    public delegate void _ISessionEvents_OnAudioStateChangedEventHandler(AudioState newAudioState);
    public delegate void _ISessionEvents_OnNonVocalCommandEventHandler(int commandIdentifier);

    public interface Session
    {
        event _ISessionEvents_OnCommandEventHandler OnCommand;
        event _ISessionEvents_OnStateChangedEventHandler OnStateChanged;
        event _ISessionEvents_OnPreviewEventHandler OnPreview;
        event _ISessionEvents_OnErrorEventHandler OnError;
        event _ISessionEvents_OnWarningEventHandler OnWarning;
        event _ISessionEvents_OnAudioStateChangedEventHandler OnAudioStateChanged;
        event _ISessionEvents_OnNonVocalCommandEventHandler OnNonVocalCommand;

        SessionState State { get; }
        IDocument ActiveDocument { get; set; }
        IRecognizer ActiveRecognizer { get; set; }
        DocumentEditMode DocumentEditMode { get; set; }
        object CreateComponent(ref Guid interfaceId);
        void Close();
    }

    public class InterActiveCoreClass
    {
    }

    public class SessionClass : Session, IAudio
    {
        public const int WarningTooLoud = -2144206742;
        public const int WarningTooNoisy = -2144206743;
        public const int WarningTooQuiet = -2144206741;
        public const int ErrorUnreadableAudio = -2144206700;

        /// <summary>The session whose document was activated last: the shared SmAudio device works on it.</summary>
        internal static SessionClass Current;

        private SessionState mState = SessionState.sstStopped;
        private IRecognizer mActiveRecognizer;
        private IDocument mActiveDocument;
        private bool mStopReportPending;
        private readonly System.Windows.Forms.Control mEvents = new System.Windows.Forms.Control();

        public SessionClass()
        {
            //the engine's events reach the thread that created the session through its message loop
            IntPtr handle = mEvents.Handle;
        }

        public event _ISessionEvents_OnCommandEventHandler OnCommand;
        public event _ISessionEvents_OnStateChangedEventHandler OnStateChanged;
        public event _ISessionEvents_OnPreviewEventHandler OnPreview;
        public event _ISessionEvents_OnErrorEventHandler OnError;
        public event _ISessionEvents_OnWarningEventHandler OnWarning;
        public event _ISessionEvents_OnAudioStateChangedEventHandler OnAudioStateChanged;
        public event _ISessionEvents_OnNonVocalCommandEventHandler OnNonVocalCommand;

        public SessionState State { get { return mState; } }
        public DocumentEditMode DocumentEditMode { get; set; }
        public int VORLevel { get; set; }
        public int WindingSpeed { get; set; }
        public bool AcousticFeedback { get; set; }
        public int AutoBackspaceInterval { get; set; }
        public int SignalLevel { get; private set; }

        public IDocument ActiveDocument
        {
            get { return mActiveDocument; }
            set
            {
                mActiveDocument = value;
                if (value != null)
                    Current = this;
            }
        }

        public IRecognizer ActiveRecognizer
        {
            get { return mActiveRecognizer; }
            set
            {
                if (value != null && !(value is RecognizerBase))
                    throw new ArgumentException("Not a recognizer of this session.");
                mActiveRecognizer = value;
            }
        }

        private StandardDocument Document { get { return ActiveDocument as StandardDocument; } }

        public object CreateComponent(ref Guid interfaceId)
        {
            if (interfaceId == typeof(IDictationRecognizer).GUID) return new DictationRecognizer();
            if (interfaceId == typeof(ICommandRecognizer).GUID) return new CommandRecognizer();
            if (interfaceId == typeof(ISpellingRecognizer).GUID) return new SpellingRecognizer();
            if (interfaceId == typeof(IStandardDocument).GUID) return new StandardDocument();
            if (interfaceId == typeof(ISpeechAccuracyTrainer).GUID) return new SpeechAccuracyTrainer(this);
            if (interfaceId == typeof(IPersonalLexiconManager).GUID) return new PersonalLexiconManager();
            throw new ArgumentException("No component for interface " + interfaceId);
        }

        public void Close()
        {
            Stop();
            Stopped();
            ActiveDocument = null;
            ActiveRecognizer = null;
        }

        private void SetState(SessionState state)
        {
            mState = state;
            if (OnStateChanged != null)
                OnStateChanged(state);
        }

        private void SetAudioState(AudioState state)
        {
            if (OnAudioStateChanged != null)
                OnAudioStateChanged(state);
        }

        public void Record()
        {
            if (mState != SessionState.sstStopped)
                throw new InvalidOperationException("The session is not stopped.");
            Stopped();
            SetState(SessionState.sstRecording);
            SetAudioState(AudioState.stVORRecording);
        }

        public void Stop()
        {
            if (mState != SessionState.sstRecording && mState != SessionState.sstPlaying)
                return;
            SetState(SessionState.sstStopping);
            mState = SessionState.sstStopped;
            mStopReportPending = true;
            mEvents.BeginInvoke(new Action(Stopped));
        }

        /// <summary>The report of the stop, delivered once, after Stop() has returned.</summary>
        private void Stopped()
        {
            if (!mStopReportPending)
                return;
            mStopReportPending = false;
            SetAudioState(VORLevel > 0 ? AudioState.stVORStop : AudioState.stInactive);
            SetState(SessionState.sstStopped);
        }

        /// <summary>Plays from the audio position to the end; in VOR mode the end of play is a VOR play-stop.</summary>
        public void Play()
        {
            if (Document == null || mState != SessionState.sstStopped)
                throw new InvalidOperationException("Nothing to play.");
            Stopped();
            SetState(SessionState.sstPlaying);
            SetAudioState(AudioState.stPlaying);
            Document.AudioPosition = Document.AudioFileLength;
            SetAudioState(VORLevel > 0 ? AudioState.stVORPlayStop : AudioState.stInactive);
            SetState(SessionState.sstStopped);
        }

        public void FastRewind()
        {
            Wind(AudioState.stRewinding, 0);
        }

        public void FastForward()
        {
            Wind(AudioState.stFastForwarding, Document == null ? 0 : Document.AudioFileLength);
        }

        private void Wind(AudioState state, int position)
        {
            if (Document == null)
                return;
            SetAudioState(state);
            Document.AudioPosition = position;
            SetAudioState(AudioState.stInactive);
        }

        public void QueueNonVocalCommand(int commandIdentifier)
        {
            if (mState != SessionState.sstRecording)
                throw new InvalidOperationException("Non-vocal commands are queued while recording.");
            if (OnNonVocalCommand != null)
                OnNonVocalCommand(commandIdentifier);
        }

        /// <summary>Records a WAV file as if it were spoken: the words of its transcript are heard; a recording it starts ends at once.</summary>
        public void RecordFromFile(string wavFile)
        {
            Wave wave;
            try
            {
                wave = Wave.Read(wavFile);
            }
            catch (System.IO.InvalidDataException)
            {
                if (OnError != null)
                    OnError(ErrorUnreadableAudio);
                return;
            }
            string transcriptFile = wavFile + ".txt";
            string heard = System.IO.File.Exists(transcriptFile) ? System.IO.File.ReadAllText(transcriptFile).Trim() : "";
            bool startHere = mState != SessionState.sstRecording;
            if (startHere)
                Record();
            try
            {
                Hear(wave, heard);
            }
            finally
            {
                if (startHere)
                {
                    Stop();
                    Stopped();
                }
            }
        }

        private void Hear(Wave wave, string heard)
        {
            SignalLevel = wave.Level();
            foreach (int warning in wave.Warnings())
                if (OnWarning != null)
                    OnWarning(warning);
            if (heard.Length > 0 && OnPreview != null)
                OnPreview(heard);

            RecognizerBase recognizer = ActiveRecognizer as RecognizerBase;
            CommandMatch match = recognizer == null ? null : recognizer.Container.Match(heard);
            if (match != null)
            {
                SSemanticAttribute[] attributes = match.Attributes.ToArray();
                string[] texts = match.Texts.ToArray();
                CommandManipulation manipulation = new CommandManipulation();
                if (OnCommand != null)
                    OnCommand(match.Grammar, match.Symbol, heard, 1.0, ref attributes, ref texts, manipulation);
                if (!manipulation.Discarded && Document != null)
                    Document.AppendAudio(wave);
            }
            else if (recognizer != null && !(recognizer is CommandRecognizer) && Document != null && heard.Length > 0)
            {
                Document.Dictate(heard, wave);
            }
        }

        private class CommandManipulation : ICommandManipulation
        {
            public bool Discarded;
            public void DiscardAudioInformation() { Discarded = true; }
        }
    }

    internal abstract class RecognizerBase : IRecognizer
    {
        internal readonly GrammarContainer Container = new GrammarContainer();
        public IGrammarContainer GrammarContainer { get { return Container; } }

        protected void Open(string user, string[] grammars)
        {
            if (string.IsNullOrEmpty(user))
                throw new ArgumentException("A recognizer is opened for a user.");
            Container.Load(grammars ?? new string[0]);
        }

        public void Close()
        {
            Container.Grammars.Clear();
        }
    }

    internal class DictationRecognizer : RecognizerBase, IDictationRecognizer
    {
        public bool AutoPunctuation { get; set; }

        public void Open2(string user, ref SInputChannel inputChannel, LanguageId language, string context, ref string[] grammars)
        {
            Open(user, grammars);
        }
    }

    internal class CommandRecognizer : RecognizerBase, ICommandRecognizer
    {
        public void Open2(string user, ref SInputChannel inputChannel, LanguageId language, ref string[] grammars)
        {
            Open(user, grammars);
        }
    }

    internal class SpellingRecognizer : RecognizerBase, ISpellingRecognizer
    {
        public void Open2(string user, ref SInputChannel inputChannel, LanguageId language, string context)
        {
            Open(user, null);
        }
    }
}
