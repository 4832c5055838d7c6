/*
 * Defines the abstract base for a recording system. It holds the recording state and the audio
 * settings, and it declares the events that listeners subscribe to. Derived classes raise these
 * events only through the protected Raise helpers. They change the state through
 * SetRecordingState, which stores the new value and then notifies RecordingStateChanged. Each
 * recording operation is abstract and is addressed by an alias string; Main, for example, passes
 * "CHEST1" to openNew, record, stop, save and close.
 */
using System;

namespace Velneto.RISr2.DictationControl
{
    /// <summary>
    /// A recording system of the RIS reporting client (digital dictation or speech recognition).
    /// It keeps the audio settings and the recording state and raises the events that the
    /// reporting UI subscribes to; the recording itself is the work of the derived class.
    /// </summary>
    public abstract class IRecordingSystem
    {
        /// <summary>
        /// Carries two levels, the signal level and the VOR level, to OnSetVolume subscribers.
        /// </summary>
        public delegate void SetVolumeEventHandler(int signalLevel, int vorLevel);

        public event EventHandler OnOpen;
        public event EventHandler OnSeek;
        public event EventHandler OnLengthChange;
        public event EventHandler OnPlay;
        public event EventHandler OnRecord;
        public event EventHandler OnStop;
        public event SetVolumeEventHandler OnSetVolume;
        public event EventHandler ActivateDictationComplete;
        /// <summary>
        /// Raised after every SetRecordingState call, even when the new state equals the old one.
        /// </summary>
        public event EventHandler RecordingStateChanged;

        /// <summary>
        /// Starts as Stopped, and the private setter means only SetRecordingState can change it.
        /// Main polls this property after stop until it reads Stopped again.
        /// </summary>
        public RecordingState RecordingState { get; private set; } = RecordingState.Stopped;
        public bool IsSpeechRecorderOn { get; set; }

        /// <summary>
        /// These virtual settings only store their value unless a derived class overrides them.
        /// </summary>
        public virtual int InputMasterVolume { get; set; }
        public virtual int InputChannelVolume { get; set; }
        public virtual int WindingSpeed { get; set; }
        public virtual int Tone { get; set; }
        public virtual int PlaybackSpeed { get; set; }
        public virtual int VORLevel { get; set; }
        public virtual bool AcousticFeedback { get; set; }
        public virtual int OutputWaveVolume { get; set; }
        /// <summary>
        /// Unlike the settings above it, this one has no stored default, so every derived class
        /// must supply it.
        /// </summary>
        public abstract int AutoBackspaceIntreval { get; set; }

        /// <summary>
        /// The state is assigned before the event fires, so handlers that read RecordingState see
        /// the new value.
        /// </summary>
        public void SetRecordingState(RecordingState state)
        {
            RecordingState = state;
            Raise(RecordingStateChanged);
        }

        protected void RaiseOnOpenEvent() { Raise(OnOpen); }
        protected void RaiseOnSeekEvent() { Raise(OnSeek); }
        /// <summary>
        /// Fires OnLengthChange even though the helper's own name is spelled differently.
        /// </summary>
        protected void RaiseOnLenghChangeEvent() { Raise(OnLengthChange); }
        protected void RaiseOnPlayEvent() { Raise(OnPlay); }
        protected void RaiseOnRecordEvent() { Raise(OnRecord); }
        protected void RaiseOnStopEvent() { Raise(OnStop); }
        protected void RaiseActivateDictationCompleteEvent() { Raise(ActivateDictationComplete); }

        /// <summary>
        /// This uses its own null check because OnSetVolume has a two-int signature rather than
        /// EventHandler.
        /// </summary>
        protected void RaiseOnSetVolumeEvent(int signalLevel, int vorLevel)
        {
            if (OnSetVolume != null)
                OnSetVolume(signalLevel, vorLevel);
        }

        /// <summary>
        /// Shared by the EventHandler events: the sender is this instance, the arguments are
        /// EventArgs.Empty, and nothing happens when there is no subscriber.
        /// </summary>
        private void Raise(EventHandler handler)
        {
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// In Main this runs after LoadProfile succeeds and before InitRecognizers and InitAudio.
        /// </summary>
        public abstract void initialize();
        public abstract void open(string wavFileName, String aAlias);
        public abstract void openNew(string wavFileName, String aAlias);
        public abstract void ActivateDictation(String aAlias, decimal aStatusKey, string aReportFormat);
        public abstract void DeactivateDictation();
        public abstract void close(String aAlias);
        public abstract void save(string aFilename, String aAlias);
        public abstract void play(String aAlias);
        public abstract void record(String aAlias);
        public abstract void stop(String aAlias);
        public abstract void rewind(String aAlias);
        public abstract void fastForward(String aAlias);
        public abstract void seekToPos(int posToSeek, String aAlias);
        /// <summary>
        /// Removes audio from the alias's recording between iStart and iEnd.
        /// </summary>
        public abstract void delete(String aAlias, int iStart, int iEnd);
        public abstract void overwrite(String aAlias);
        public abstract void clear(String aAlias);
        public abstract bool isStopped();
        public abstract bool isDirty(string aAlias);
        public abstract bool isAudioChanged(string aAlias);
        public abstract int getStreamLength(string aAlias);
        public abstract int getStreamPosition(string aAlias);
        public abstract RecordingFormat getRecordingFormat(String aAlias);
        public abstract void setRecordingFormat(String aAlias, RecordingFormat aRecordingFormat);
        public abstract void StartInitialTraining();
        public abstract bool[] DependencyCheck();
        public abstract bool WriteRecovery(String recoveryDir);
    }
}
