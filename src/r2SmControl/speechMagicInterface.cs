/*
 * Drives a SpeechMagic session over COM as one shared recording system for dictated reports. A
 * deserialized user profile decides which dictation, command and spelling recognizers are created.
 * Each open report alias maps to a MyDocumentObject that pairs the session's audio and recognition
 * document with an editor text document over the host's report. Open registers the alias and file
 * names, and assigning ReportingSystem then runs completeOpen. A request made while the session
 * records or plays sets a pending flag and calls stop; mSession_OnStateChanged finishes it once
 * the stopped state arrives. Recognized commands are dispatched by numeric id to the host or to
 * static events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Runtime.InteropServices;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using System.Diagnostics;

using SpeechMagic.Interop.SmIa;
using SpeechMagic.Interop.SmIaCore;
using SpeechMagic.Interop.SmXAudioLib;
using SpeechMagic.Interop.SmXAudWizLib;
using SpeechMagic.Interop.SmIaInitialTraining;
using SpeechMagic.Interop.SmIaOnlineSyncClient;
using SpeechMagic.Interop.SmIaDocumentConverter;
using SpeechMagic.InterActive.Editor;
using SpeechMagic.InterActive.Editor.TextInterface;
using r2Common.Fields;

using WordProxyInf;
using WordProxy;
using Velneto.RISr2.DictationControl;
using Velneto.RISr2.Configuration;
using Velneto.RISr2.r2Common.Utils;
using Velneto.RISr2.r2Common.Controls;
using Velneto.RISr2.r2Common.Helpers;
using Velneto.RISr2.r2Common.Login;
using Velneto.RISr2.r2Common.Reporting;
using Velneto.RISr2.r2Common.VolumeControl;
using Velneto.RISr2.r2Common.RISException;
using Velneto.RISr2.r2Common.XmlFile;
using Velneto.RISr2.r2Common.MethodList;
using Velneto.RISr2.r2Common.Event_Handlers;
using static Velneto.RISr2.r2Common.Event_Handlers.EventHandlers;
using Velneto.RISr2.Lib;
using Velneto.RISr2.Lib.GenericUtilities;
using Velneto.RISr2.Lib.util;
using Velneto.RISr2.Lib.MethodList;
using Velneto.RISr2.Lib.Diagnostics;
using Velneto.RISr2.Lib.Reporting;
using Velneto.RISr2.Lib.LogWriter;
using Velneto.RISr2.Lib.Exceptions;
using Velneto.RISr2.Lib.ImageFormat;
using Velneto.RISr2.Peripherals;
using Velneto.RISr2.Logging;
using PhilipsState = SpeechMagic.Interop.SmIaCore.SessionState;

namespace Velneto.RISr2.r2SmControl
{
    /// <summary>
    /// Summary description for speechMagicInterface.
    /// </summary>
    public partial class speechMagicInterface : IRecordingSystem, IDisposable
    {
        /// <summary>
        /// Holds the one instance handed out by getInstance. CleanUp sets it back to null, so the
        /// next getInstance call builds a fresh object whose instance fields start from their
        /// declared defaults. Static members such as mAlias, IsRecordingOn and every static event
        /// keep their values and subscribers.
        /// </summary>
        private static speechMagicInterface mSpeechInstance = null;
        public static log4net.ILog LoggerSM = LogManager.GetCachedLogger("RisSpeechMagic");
        public static readonly log4net.ILog CDPerformanceLogger = LogManager.GetCachedLogger("Performance.CD");

        public static int preferredProcessor = -1;

        /// <summary>
        /// Names of the dictation recognizer's active grammars and all symbols in them, cached by
        /// InitCommandRecognizer. CreateAutoTextCommands scans this cache instead of querying the
        /// recognizer. It does nothing while either array is null, which is the case when the
        /// command recognizer was set up before the dictation recognizer or without one.
        /// </summary>
        private string[] myGrammars;
        private SGrammarSymbol[] myGrammarSymbols;
        /// <summary>
        /// Staging lists for auto text and standard answer terms. CreateAutoTextCommands only adds
        /// to them. SetAutoTextCommandsCategories sends them to the recognizer in the order remove,
        /// append, replace and clears all three after a successful push.
        /// </summary>
        private List<SCategoryMember> myCategoryMembersToAppend = new List<SCategoryMember>();
        private List<SCategoryMember> myCategoryMembersToReplace = new List<SCategoryMember>();
        private List<SCategoryMember> myCategoryMembersToRemove = new List<SCategoryMember>();
        /// <summary>
        /// Grammar and category that carry spoken field names. RebuildNamedFieldGrammar acts only
        /// when the active recognizer owns a grammar with exactly this name.
        /// UpdateNamedFieldCategory then looks for the symbol named by namedFieldCategory inside
        /// it.
        /// </summary>
        private const string namedFieldGrammar = "dictation_navigation";
        private const string namedFieldCategory = "Named_Field_Item";
        /// <summary>
        /// Attribute keys stored on jump point areas. InsertJumpPoint writes them, and
        /// GetJumpPointAreas reads Name and GotoNAME back into the second and third column of each
        /// returned row.
        /// </summary>
        public const string namedFieldGotoName = "GotoNAME";
        public const string namedFieldName = "Name";
        public const string namedFieldPhonTrans = "PhonTrans";
        public const string namedFieldDefaultValue = "SmIaDisplayName";
        /// <summary>
        /// Created and opened on a background task started by InitRecognizers, so both can still be
        /// null for a short time after that method returns. CleanUp closes and drops them.
        /// </summary>
        private ISpeechAccuracyTrainer mSpeechAccuracyTrainer = null;
        private IPersonalLexiconManager mPersonalLexiconManager = null;
        private System.Text.StringBuilder buffer = new System.Text.StringBuilder(128);

        /// <summary>
        /// Declares the Windows multimedia command-string call from winmm.dll. A reply is written
        /// into lpstrReturnString, up to uReturnLength characters, and hwndCallback names a window
        /// to be notified.
        /// </summary>
        [DllImport("winmm.dll")]
        [System.Security.SuppressUnmanagedCodeSecurity] // We won't use this maliciously
        private static extern long mciSendString(string
        lpstrCommand, StringBuilder lpstrReturnString, int
        uReturnLength, int hwndCallback);
        /// <summary>
        /// Type.Missing is the value COM interop takes as an omitted optional argument.
        /// </summary>
        protected object NullType = Type.Missing;

        /// <summary>
        /// Directory passed as the temporary storage path when completeOpen opens the session
        /// document. TempStoragePath reads and replaces it.
        /// </summary>
        private string mTempStoragePath = FolderHelper.getRISDirectoryPath(FolderHelper.RISFolders.TemporaryDirectory);

        #region IRecordingSystem Implementation
        /// <summary>
        /// Command ids. A recognized command carries one of these values in its "id" semantic
        /// attribute, and HandleCommand switches on it. InsertMacro, InsertAutoText and
        /// InsertNormal are also written into the semantic statements of grammar members built by
        /// AutoTextAddCommandToGrammar and CreateAutoTextCommands, so speaking such a term leads
        /// back into HandleCommand. The nonvocal handlers at the end of the class reuse
        /// ScratchThat, UndoScratchThat, NextField, PreviousField, MoveToStart and MoveToEnd.
        /// </summary>
        private const int cmdId_AudioWizard = 2;
        private const int cmdId_ReportingHelper = 3;
        private const int cmdId_Bold = 10;
        private const int cmdId_Italic = 11;
        private const int cmdId_Underline = 12;
        private const int cmdId_Regular = 13;
        private const int cmdId_Backspace = 200;
        private const int cmdId_UpArrow = 210;
        private const int cmdId_DownArrow = 211;
        private const int cmdId_LeftArrow = 212;
        private const int cmdId_RightArrow = 213;
        private const int cmdId_PageUp = 214;
        private const int cmdId_PageDown = 215;
        private const int cmdId_Tab = 220;
        private const int cmdId_Enter = 221;
        private const int cmdId_DeleteField = 661;
        private const int cmdId_DeleteThat = 662;
        private const int cmdId_SelectPrevious = 664;
        private const int cmdId_SelectNext = 665;
        private const int cmdId_Select = 666;
        private const int cmdId_SelectAgain = 663;
        private const int cmdId_SelectArea = 668;
        private const int cmdId_UndoWord = 669;
        private const int cmdId_RedoWord = 670;
        private const int cmdId_MicrophoneOff = 1010;
        private const int cmdId_StartDictation = 1020;
        private const int cmdId_StartCommand = 1025;
        private const int cmdId_ScratchThat = 1040;
        private const int cmdId_UndoScratchThat = 1041;
        private const int cmdId_InsertMacro = 1050;
        private const int cmdId_InsertAutoText = 1051;
        private const int cmdId_InsertNormal = 1052;
        private const int cmdId_NextField = 1060;
        private const int cmdId_PreviousField = 1070;
        private const int cmdId_NamedField = 1080;
        private const int cmdId_MoveToStart = 1085;
        private const int cmdId_MoveToEnd = 1090;
        private const int cmdId_MoveNextEnd = 1095;
        private const int cmdId_SignReport = 2000;
        private const int cmdId_SignNext = 2001;
        private const int cmdId_WhatCanISay = 2004;
        private const int cmdId_ShowDataWindow = 2006;
        private const int cmdId_ShowReport = 2007;
        private const int cmdId_NextReport = 2008;
        private const int cmdId_PreviousReport = 2009;
        private const int cmdId_DictatedReport = 2010;
        private const int cmdId_DictatedNext = 2011;
        private const int cmdId_Diagnose = 2020;
        private const int cmdId_TranscribedWorklist = 2021;
        private const int cmdId_ExamDoneWorklist = 2022;
        private const int cmdId_ScheduledWorklist = 2023;
        private const int cmdId_OrderedWorklist = 2024;
        private const int cmdId_CancelReport = 2025;
        private const int cmdId_ApplyReport = 2026;
        private const int cmdId_OKReport = 2027;
        private const int cmdId_DictatedWorklist = 2028;
        private const int cmdId_InsertImages = 2030;
        private const int cmdId_SignOneReport = 2035;
        private const int cmdId_SignOneNext = 2036;
        private const int cmdId_SignTwoReport = 2031;
        private const int cmdId_SignTwoNext = 2032;
        private const int cmdId_SignThreeReport = 2033;
        private const int cmdId_SignThreeNext = 2034;
        private const int cmdId_AddendReport = 2037;
        public delegate void WCISEventCallBack(object sender, EventArgs e);

        /// <summary>
        /// Static events raised by HandleCommand for the matching command ids, almost all with null
        /// EventArgs. Because they are static, their subscribers outlive CleanUp and apply to any
        /// later instance. SignReportEvent, ShowReportEvent, DiagnoseEvent, the exam done,
        /// transcribed, scheduled and ordered worklist events, WCISEvent and SendKeysEvent are
        /// invoked without a null test. A handler must therefore be attached before those commands
        /// can be recognized.
        /// </summary>
        public static event EventHandler InsertImagesEvent;
        public static event StringEventHandler SendKeysEvent;
        public static event EventHandler SignReportEvent;
        public static event EventHandler SignNextReportEvent;
        public static event EventHandler SignOneReportEvent;
        public static event EventHandler SignOneNextReportEvent;
        public static event EventHandler SignTwoReportEvent;
        public static event EventHandler SignTwoNextReportEvent;
        public static event EventHandler SignThreeReportEvent;
        public static event EventHandler SignThreeNextReportEvent;
        public static event EventHandler NextReportEvent;
        public static event EventHandler PreviousReportEvent;
        public static event EventHandler ShowDataWindowEvent;
        public static event EventHandler ShowReportEvent;
        public static event EventHandler DiagnoseEvent;
        public static event EventHandler ExamDoneWorklistEvent;
        public static event EventHandler TranscribedWorklistEvent;
        public static event EventHandler ScheduledWorklistEvent;
        public static event EventHandler OrderedWorklistEvent;
        public static event EventHandler DictatedWorklistEvent;
        public static event EventHandler CancelReportEvent;
        public static event EventHandler ApplyReportEvent;
        public static event EventHandler OKReportEvent;
        public static event EventHandler AddendReportEvent;
        public static event EventHandler DictatedReportEvent;
        public static event EventHandler DictatedNextEvent;
        /// <summary>
        /// For field navigation, HandleCommand only tests MoveToFieldEvent, MoveToStartOfFieldEvent
        /// and MoveToEndEvent for a subscriber and then moves the cursor through ReportingSystem
        /// itself. MoveToNamedFieldEvent and MoveToNextEndEvent are actually raised.
        /// </summary>
        public static event BooleanEventHandler MoveToFieldEvent;
        public static event StringEventHandler MoveToNamedFieldEvent;
        public static event EventHandler MoveToEndEvent;
        public static event EventHandler MoveToStartOfFieldEvent;
        public static event EventHandler MoveToNextEndEvent;
        public static event EventHandler DeleteFieldEvent;
        public static event EventHandler WCISEvent;
        /// <summary>
        /// Raised by SetActiveRecognizer with the recognizer's enum name, such as "Dictation". It
        /// fires after each switch and also when the requested recognizer is already active. It is
        /// invoked without a null test.
        /// </summary>
        public static event StringEventHandler RecognizerChangedEvent;
        public static event EventHandler AudioWizardCompleteEvent;
        public static event StringEventHandler ShowPreviewEvent;
        public static event StringEventHandler ShowCommandEvent;
        public static event EventHandler AudioErrorThresholdExceededEvent;
        public static event StringEventHandler RaiseWarningEvent;
        public static event StringEventHandler RaiseErrorEvent;
        public static event IRecordingSystem.SetVolumeEventHandler RaiseSetVolumeEvent;
        public static event EventHandler StartAudioWizardEvent;
        public static event EventHandler StateRecording;
        public static event EventHandler StateIdle;
        public static event StringEventHandler InsertAutoText;
        public static event StringEventHandler InsertNormal;
        public static event EventHandler ReportingHelperEvent;

        #region OnSpeechAccuracyTrainerEvent
        /// <summary>
        /// Raised by RunSpeechAccuracyTrainer after Train returns and before the trainer is closed
        /// and reopened.
        /// </summary>
        public event EventHandler OnSpeechAccuracyTrainerEnd;
        #endregion

        #region PersonalLexiconManager
        public event EventHandler OnPersonalLexiconManagerEnd;
        #endregion

        /// <summary>
        /// BeforeRecording fires just before Audio.Record in both paths of record.
        /// BeforeStopRecording fires before Audio.Stop in stop and also when Audio.Record throws,
        /// so listeners see a matching pair even for a failed start.
        /// </summary>
        public static event EventHandler BeforeRecording;
        public static event EventHandler BeforeStopRecording;

        #endregion

        #region Private Members

        #region Private Attributes

        /// <summary>
        /// Host that owns the report text. Assign it through the ReportingSystem property, whose
        /// setter moves the trainer click handler and finishes a pending open.
        /// </summary>
        private WordProxyInf.IReportingSystem _ReportingSystem = null;
        /// <summary>
        /// Set by Open. When true, completeOpen does not load stored recognition and audio files
        /// and places the cursor on the first jump point instead.
        /// </summary>
        private bool mOpenNew = false;
        private Session mSession = null;
        private InterActiveCoreClass mInteractiveCore = null;

        /// <summary>
        /// One entry per report alias. Open adds it, completeOpen fills both documents,
        /// ActivateDictation stores the status key, and close releases the documents and removes
        /// the entry.
        /// </summary>
        private Dictionary<string, MyDocumentObject> mDocumentObjects;

        private Editor mEditor = null;

        private SessionState mSessionState;

        /// <summary>
        /// Chooses the file extensions in RetrieveFileNames and whether completeOpen resets the
        /// selection of myRichTextBox.
        /// </summary>
        public DocumentType _documentType;
        /// <summary>
        /// Stored by the EditMode setter. PhoneticTranscribe returns null while it is Correction.
        /// </summary>
        private EditModeType mEditMode;

        private OnlineSyncClient mSyncClient = null;
        public SMProfile mUserProfile;

        /// <summary>
        /// Opened on the first PhoneticTranscribe call and kept for later calls.
        /// myTranscriptionQuality receives the quality reported with each transcription.
        /// </summary>
        private PhoneticTranscriber myPhoneticTranscriber = null;
        private PhoneticTranscriptionQuality myTranscriptionQuality;

        private IDictationRecognizer myDictationRecognizer = null;
        private ICommandRecognizer myCommandRecognizer = null;
        private ISpellingRecognizer mySpellingRecognizer = null;

        /// <summary>
        /// The session viewed as its audio interface, assigned in InitAudio by casting mSession.
        /// Assign it through the Audio property so settings are pushed on assignment.
        /// </summary>
        IAudio mAudio = null;

        /// <summary>
        /// While this is true and an audio wizard object exists, record logs and refuses to start.
        /// </summary>
        public bool isAudioWizardOpen = false;
        /// <summary>
        /// Set by PostRecoveryLoading and PostFinalizationLoading and read by completeOpen. Open
        /// resets both to false, so they have to be set after Open and before ReportingSystem is
        /// assigned, which is when completeOpen runs.
        /// </summary>
        private bool mPostRecoveryLoading = false;
        private bool mPostFinalizationLoading = false;
        private SmAudio mSmAudio = null;
        private int mGlobalPlaybackSpeed = 50;
        private SmAudioWizard mAudioWizard = null;
        /// <summary>
        /// Created on the first CreateAutoTextCommands call that finds cached grammars.
        /// </summary>
        private List<SCategoryMember> mAutoTextCategoryList = null;
        /// <summary>
        /// Rich text control of the report. completeOpen puts its caret at position zero when the
        /// document type is RichText.
        /// </summary>
        public System.Windows.Forms.RichTextBox myRichTextBox = null;
        /// <summary>
        /// Text and direction of the last select command. SelectAgain repeats the search with both.
        /// </summary>
        private string storedFindText = "";
        private Direction _storedDirection = Direction.Forward;
        /// <summary>
        /// True while mSession_OnCommand runs. SetActiveRecognizer then switches recognizers
        /// immediately even though the session is not stopped, instead of stopping first and
        /// deferring the switch.
        /// </summary>
        private bool bInCommandHandler = false;
        /// <summary>
        /// When set, mSession_OnCommand calls stop once the command handler has finished and then
        /// clears it.
        /// </summary>
        private bool bCallStop = false;
        private bool recognizersInitialized = false;
        /// <summary>
        /// Deferred work. Each flag is set, together with a call to stop, when a request arrives
        /// while the session is not stopped. mSession_OnStateChanged carries the work out when the
        /// session reports sstStopped. pendingRecognizer always holds the last recognizer asked
        /// for.
        /// </summary>
        private bool pendingCloseDocument = false;
        private bool pendingSwitchRecognizer = false;
        private Recognizer pendingRecognizer = Recognizer.None;
        private bool pendingRewind = false;
        private bool pendingFForward = false;
        private bool pendingStartAudioWizard = false;
        private bool pendingSetActiveDocument = false;
        private string pendingActivateAlias = null;
        private decimal pendingStatusKey = 0;
        private bool pendingSave = false;
        private bool mVisualGuardCheck = true;
        /// <summary>
        /// close stops this timer while it tears a document down and starts it again afterwards.
        /// </summary>
        private System.Timers.Timer tVisualGuard = null;
        private bool bPendingRecord = false;
        /// <summary>
        /// Audio length of the active document when it was opened or last saved with
        /// aResetAudioLength true. isDirty and isAudioChanged report a change when the current
        /// length differs, for example 12000 at open and 15000 now.
        /// </summary>
        private int mAudioLengthBegin = 0;
        /// <summary>
        /// Extensions for rich-text reports. RetrieveFileNames builds the document, audio and
        /// recognition file names from mEditorRichTextExt.
        /// </summary>
        public string mEditorWordExt = ".iadDoc";
        public string mEditorRichTextExt = ".iadRtf";
        /// <summary>
        /// Number of audio warnings after which AudioErrorThresholdExceededEvent is raised; zero
        /// turns the check off. mAudioWarnings counts the warnings, and InitAudio resets the count.
        /// </summary>
        public int mAudioWarningThreshold = 0;
        private int mAudioWarnings = 0;
        public bool mDebugMode = false;
        /// <summary>
        /// Highlight colour handed to the visualisation guard of each new text document. -1 is the
        /// default kept when nothing else is set.
        /// </summary>
        public int mAutoTextHighlightColor = -1;
        /// <summary>
        /// Created by InitAudio with a 200 ms interval. It runs while the session records, and each
        /// tick reports signal and VOR level through mSession_SetVolume.
        /// </summary>
        private System.Timers.Timer mVolumeTimer = null;
        /// <summary>
        /// DoAutoTextFileReady sets mAutoTextFileReady when a file event names
        /// mAutoTextCurrentFile. HandleCommand builds that name from the spoken auto text key.
        /// </summary>
        private bool mAutoTextFileReady = false;
        private string mAutoTextCurrentFile = "";
        /// <summary>
        /// Key of the last auto text or standard answer command, passed to InsertAutoText or
        /// InsertNormal.
        /// </summary>
        private string mKey = "";
        private string mUser = "";
        /// <summary>
        /// True from Open until completeOpen finishes or fails to create the text document. The
        /// ReportingSystem setter calls completeOpen only while it is set, so assigning a host does
        /// not reopen a document that is already open.
        /// </summary>
        private bool mOpenInProgress = false;
        private CoreStateChangeHandler coreStateHandler = null;
        /// <summary>
        /// Set while record shows its modal editable-region message. A second record call during
        /// that time, for example from the peripheral record button, returns at once instead of
        /// stacking another message box.
        /// </summary>
        private bool isShowingMustDictateInsideEditableRegionMessageBox = false;
        #endregion

        #region Private Methods

        /// <summary>
        /// Private so that getInstance is the only way to get an object.
        /// </summary>
        private speechMagicInterface()
        {
        }

        /// <summary>
        /// Creates the instance on first use and again after CleanUp has cleared it.
        /// </summary>
        public static speechMagicInterface getInstance()
        {
            if (mSpeechInstance == null)
            {
                mSpeechInstance = new speechMagicInterface();
            }
            return mSpeechInstance;
        }

        private void InitializeSpeechMagicInterface()
        {
        }

        /// <summary>
        /// Assigning a non-null audio object pushes the current VOR level, winding speed and
        /// acoustic feedback into it. base.WindingSpeed is read instead of WindingSpeed because the
        /// override would already ask the new audio object for its own value.
        /// </summary>
        private IAudio Audio
        {
            get
            {
                return mAudio;
            }
            set
            {
                if (value != null)
                {
                    mAudio = value;
                    mAudio.VORLevel = VORLevel;
                    mAudio.WindingSpeed = base.WindingSpeed;
                    mAudio.AcousticFeedback = AcousticFeedback;
                }
                else
                {
                    mAudio = value;
                }
            }
        }

        /// <summary>
        /// Assigning a non-null wizard copies the current input master and channel volumes into it.
        /// </summary>
        private SmAudioWizard AudioWizard
        {
            get
            {
                return mAudioWizard;
            }
            set
            {
                if (value != null)
                {
                    mAudioWizard = value;
                    mAudioWizard.InVolumeMaster = InputMasterVolume;
                    mAudioWizard.InVolumeChannel = InputChannelVolume;

                }
                else
                {
                    mAudioWizard = value;
                }
            }
        }
        public sealed override void open(string wavFileName, String aAlias)
        {
            Open(wavFileName, false, aAlias);
        }

        /// <summary>
        /// openNew differs from open only in the flag. completeOpen then skips loading stored
        /// recognition and audio files and moves to the first jump point.
        /// </summary>
        public sealed override void openNew(string wavFileName, String aAlias)
        {
            Open(wavFileName, true, aAlias);
        }

        /// <summary>
        /// Returns false, not true, when no session exists.
        /// </summary>
        public sealed override bool isStopped()
        {
            if (mSession != null)
            {
                return mSession.State == SessionState.sstStopped;
            }
            else
                return false;
        }

        /// <summary>
        /// First half of opening a report. It resets both post-loading flags, remembers whether the
        /// report is new, stores the alias in the static mAlias and registers a MyDocumentObject
        /// for it. It then stops a running recording and derives the file names. The editor and
        /// session documents are created later by completeOpen, which the ReportingSystem setter
        /// calls while mOpenInProgress is still true. mSession must exist here because its state is
        /// read without a null test.
        /// </summary>
        private void Open(string wavFileName, bool aOpenNew, String aAlias)
        {
            PerformanceLogger.Log("CD - PerformanceLog", "Thread ID: " + Thread.CurrentThread.ManagedThreadId + " " + "speechMagicInterface Open started");
            Stopwatch speechMagicInterface_open_stopwatch = new Stopwatch();
            speechMagicInterface_open_stopwatch.Start();

            try
            {
                Logger.Log(123552, string.Format("Open wavFileName({0}) aOpenNew({1}) aAlias({2})", wavFileName, aOpenNew, aAlias));
                mPostRecoveryLoading = false;
                mPostFinalizationLoading = false;
                mOpenNew = aOpenNew;
                mOpenInProgress = true;
                bool bOldStatus = true;
                mAlias = aAlias;

                // For an alias that is already registered, the existing entry is kept and
                // mOpenInProgress is cleared, so assigning the host will not run completeOpen
                // again. The file names below are still recomputed.
                if (!mDocumentObjects.ContainsKey(mAlias))
                    mDocumentObjects.Add(mAlias, new MyDocumentObject());
                else
                {
                    mOpenInProgress = false; //SM #421 - bail right away
                    Logger.Log(123552, "Open document already contained in document objects container.");
                }

                // A running recording is stopped first. stop only asks the audio to stop; the
                // stopped state arrives later through mSession_OnStateChanged.
                if (mSession.State == SessionState.sstRecording)
                {
                    Logger.Log(123552, "Open state in recording state.");
                    stop("");
                }

                RetrieveFileNames(wavFileName, aAlias);
                Logger.Log(123552, "Open exit.");
            }
            finally
            {
                PerformanceLogger.Log("CD - PerformanceLog", "Thread ID: " + Thread.CurrentThread.ManagedThreadId + " " + "speechMagicInterface Open finished and took: " + speechMagicInterface_open_stopwatch.ElapsedMilliseconds);
                speechMagicInterface_open_stopwatch.Stop();
                speechMagicInterface_open_stopwatch = null;
            }
        }

        /// <summary>
        /// Menu entry point. It runs the trainer when the session allows training on the active
        /// document and otherwise shows the two possible reasons in a message box.
        /// mSpeechAccuracyTrainer has to exist already, and it is created on the background task of
        /// InitRecognizers.
        /// </summary>
        public void IsTrainingPossibleReportingMenu()
        {
            if (mSpeechAccuracyTrainer.IsTrainingPossible(mSession.ActiveDocument))
            {
                RunSpeechAccuracyTrainer(this, EventArgs.Empty);
            }
            else
            {
                MessageBoxCS.Show("Speech accuracy training is not possible: you haven't selected a dictated word or you are not in dictation mode.");
            }
        }

        /// <summary>
        /// Handler for the host's word right-click. It answers only the host currently assigned,
        /// telling it whether training is possible so the host can enable or disable its trainer
        /// entry.
        /// </summary>
        private void IsTrainingPossible(object sender, EventArgs e)
        {
            if ((sender as IReportingSystem) == _ReportingSystem)
            {
                if (mSpeechAccuracyTrainer.IsTrainingPossible(mSession.ActiveDocument))
                {
                    _ReportingSystem.IsSpeechAccuracyTrainerPossible(true);
                }
                else
                {
                    _ReportingSystem.IsSpeechAccuracyTrainerPossible(false);
                }
            }
        }

        /// <summary>
        /// Second half of opening, run from the ReportingSystem setter. It creates the editor text
        /// document and, after recovery or finalization, converts and reopens it. It then creates a
        /// standard session document bound to the text document and makes that the active document.
        /// For an existing report it loads stored recognition and audio. Finally it rewinds
        /// playback, records the baseline audio length and hooks the host's right-click handler.
        /// </summary>
        private void completeOpen(String aAlias)
        {
            PerformanceLogger.Log("CD - PerformanceLog", "Thread ID: " + Thread.CurrentThread.ManagedThreadId + " " + "speechMagicInterface completeOpen started");
            Stopwatch speechMagicInterface_completeOpen_stopwatch = new Stopwatch();
            speechMagicInterface_completeOpen_stopwatch.Start();

            try
            {
                Logger.Log(123552, string.Format("completeOpen entered, aAlias = {0}.", aAlias));

                bool bOldStatus = true;
                // The text document is created before the recovery or finalization step because
                // DoPostRecoveryOrFinalizationLoading exports and removes it. On success it is
                // created a second time over the reopened host document.
                OpenTextDocument(aAlias);

                if (mPostRecoveryLoading || mPostFinalizationLoading)
                {
                    if (DoPostRecoveryOrFinalizationLoading(aAlias))
                    {
                        OpenTextDocument(aAlias);
                        // After recovery bOldStatus becomes false, so the host starts out unsaved
                        // and isDirty reports true. After finalization it stays true.
                        if (mPostRecoveryLoading)
                        {
                            mPostRecoveryLoading = false;
                            bOldStatus = false;
                        }
                        else if (mPostFinalizationLoading)
                        {
                            mPostFinalizationLoading = false;
                            bOldStatus = true;
                        }
                    }
                    else
                    {
                        //SM Any container failures will terminate the load
                        mPostRecoveryLoading = false;
                        mPostFinalizationLoading = false;
                    }
                }

                // The interface GUID of IStandardDocument tells the session which component to
                // create. The result is used both as IDocument and, after casting, as
                // IStandardDocument.
                Guid iaDocid = typeof(IStandardDocument).GUID;
                PerformanceLogger.Log("CD - PerformanceLog", "Thread ID: " + Thread.CurrentThread.ManagedThreadId + " " + "speechMagicInterface completeOpen mSession.CreateComponent started");
                Stopwatch speechMagicInterface_completeOpen_mSessionCreateComponent_stopwatch = new Stopwatch();
                speechMagicInterface_completeOpen_mSessionCreateComponent_stopwatch.Start();
                mDocumentObjects[aAlias].myIDocument = (IDocument)mSession.CreateComponent(ref iaDocid);
                PerformanceLogger.Log("CD - PerformanceLog", "Thread ID: " + Thread.CurrentThread.ManagedThreadId + " " + "speechMagicInterface completeOpen mSession.CreateComponent finished and took: " + speechMagicInterface_completeOpen_mSessionCreateComponent_stopwatch.ElapsedMilliseconds);
                speechMagicInterface_completeOpen_mSessionCreateComponent_stopwatch.Stop();
                speechMagicInterface_completeOpen_mSessionCreateComponent_stopwatch.Reset();

                PerformanceLogger.Log("CD - PerformanceLog", "Thread ID: " + Thread.CurrentThread.ManagedThreadId + " " + "speechMagicInterface completeOpen myIDocument.Open started");
                speechMagicInterface_completeOpen_mSessionCreateComponent_stopwatch.Start();
                // Binds the session document to the editor text document of this alias, with
                // mTempStoragePath as its temporary folder.
                mDocumentObjects[aAlias].myIDocument.Open(
                    mDocumentObjects[aAlias].myITextDocument,
                    mTempStoragePath);  // Optional (default none)
                PerformanceLogger.Log("CD - PerformanceLog", "Thread ID: " + Thread.CurrentThread.ManagedThreadId + " " + "speechMagicInterface completeOpen myIDocument.Open finished and took: " + speechMagicInterface_completeOpen_mSessionCreateComponent_stopwatch.ElapsedMilliseconds);
                speechMagicInterface_completeOpen_mSessionCreateComponent_stopwatch.Stop();

                // Made active before loading, since Load, InitPlayBack and the audio length below
                // all go through ActiveDocument.
                mSession.ActiveDocument = mDocumentObjects[aAlias].myIDocument;

                // An existing report loads its recognition and audio only when both files exist. A
                // missing file leaves an empty session document, and a failing Load is logged
                // while the open carries on.
                if (!mOpenNew)
                {
                    try
                    {
                        if (File.Exists(mDocumentObjects[aAlias].mySrrFileName) && File.Exists(mDocumentObjects[aAlias].myWavFileName))
                        {
                            speechMagicInterface_completeOpen_mSessionCreateComponent_stopwatch.Reset();
                            PerformanceLogger.Log("CD - PerformanceLog", "Thread ID: " + Thread.CurrentThread.ManagedThreadId + " " + "speechMagicInterface completeOpen mSession.ActiveDocument.Load started");
                            speechMagicInterface_completeOpen_mSessionCreateComponent_stopwatch.Start();
                            ((IStandardDocument)mSession.ActiveDocument).Load(mDocumentObjects[aAlias].mySrrFileName, mDocumentObjects[aAlias].myWavFileName);
                            PerformanceLogger.Log("CD - PerformanceLog", "Thread ID: " + Thread.CurrentThread.ManagedThreadId + " " + "speechMagicInterface completeOpen mSession.ActiveDocument.Load finished and took: " + speechMagicInterface_completeOpen_mSessionCreateComponent_stopwatch.ElapsedMilliseconds);
                            speechMagicInterface_completeOpen_mSessionCreateComponent_stopwatch.Stop();
                        }
                    }
                    catch (Exception exFile)
                    {
                        Logger.Log(123553, string.Format("completeOpen Load failed. ex={0}", exFile));
                    }

                }

                // Links the text document's recovery id to the temporary id of the session
                // document just created.
                mDocumentObjects[aAlias].myITextDocument.RecoveryId = mSession.ActiveDocument.TemporaryDocumentIdentifier;

                // Playback is set to the start, and the current audio length becomes the baseline
                // for isDirty and isAudioChanged.
                InitPlayBack();
                mAudioLengthBegin = mSession.ActiveDocument.AudioFileLength;

                if (_documentType == DocumentType.RichText)
                {
                    myRichTextBox.Select(0, 0);
                }

                // A new report places the cursor in the first jump point after the current
                // position.
                if (mOpenNew)
                {
                    speechMagicInterface_completeOpen_mSessionCreateComponent_stopwatch.Reset();
                    PerformanceLogger.Log("CD - PerformanceLog", "Thread ID: " + Thread.CurrentThread.ManagedThreadId + " " + "speechMagicInterface completeOpen NavigateToField(Direction.Forward) started");
                    speechMagicInterface_completeOpen_mSessionCreateComponent_stopwatch.Start();
                    NavigateToField(Direction.Forward);
                    PerformanceLogger.Log("CD - PerformanceLog", "Thread ID: " + Thread.CurrentThread.ManagedThreadId + " " + "speechMagicInterface completeOpen NavigateToField(Direction.Forward) finished and took: " + speechMagicInterface_completeOpen_mSessionCreateComponent_stopwatch.ElapsedMilliseconds);
                    speechMagicInterface_completeOpen_mSessionCreateComponent_stopwatch.Stop();
                }
                _ReportingSystem.Saved = bOldStatus;

                if (_ReportingSystem != null)
                {
                    _ReportingSystem.AddSpeechAccuracyTrainerMenuItem();
                    // Removed before it is added, so repeated opens with the same host leave
                    // exactly one subscription.
                    _ReportingSystem.OnWordRightClick -= new EventHandler(IsTrainingPossible);
                    _ReportingSystem.OnWordRightClick += new EventHandler(IsTrainingPossible);
                }

                // Clearing the flag ends the open. A later assignment of ReportingSystem will not
                // run completeOpen again until the next Open.
                mOpenInProgress = false;
                Logger.Log(123552, "End completeOpen doc in speech");
            }
            finally
            {
                PerformanceLogger.Log("CD - PerformanceLog", "Thread ID: " + Thread.CurrentThread.ManagedThreadId + " " + "speechMagicInterface completeOpen finished and took: " + speechMagicInterface_completeOpen_stopwatch.ElapsedMilliseconds);
                speechMagicInterface_completeOpen_stopwatch.Stop();
                speechMagicInterface_completeOpen_stopwatch = null;
            }
        }

        /// <summary>
        /// Creates the editor text document named by the alias over the host's document and applies
        /// the auto text highlight colour. Any failure clears mOpenInProgress and throws
        /// AbortLoadStudyException, which the inline note ties to cancelling the study load.
        /// </summary>
        private void OpenTextDocument(String aAlias)
        {
            PerformanceLogger.Log("CD - PerformanceLog", "Thread ID: " + Thread.CurrentThread.ManagedThreadId + " " + "speechMagicInterface OpenTextDocument started");
            Stopwatch speechMagicInterface_OpenTextDocument_stopwatch = new Stopwatch();
            speechMagicInterface_OpenTextDocument_stopwatch.Start();

            try
            {
                mDocumentObjects[aAlias].myITextDocument = mEditor.NewDocument(
                                    aAlias,
                                    _ReportingSystem.Document,
                                    "");
                mDocumentObjects[aAlias].myITextDocument.VisualisationGuard
                    .AutotextHighlightColor = mAutoTextHighlightColor;
            }
            catch (Exception exDoc)
            {
                Logger.Log(123553, string.Format("completeOpen NewDocument failed. ex={0}", exDoc));

                mOpenInProgress = false;

                //To abort loading StudyData in LoadStudyManager.LoadStudyDataHandler    
                throw new AbortLoadStudyException(
                            "Data inconsistency. Speech Magic cannot open files. Study loading canceled.");
            }
            finally
            {
                PerformanceLogger.Log("CD - PerformanceLog", "Thread ID: " + Thread.CurrentThread.ManagedThreadId + " " + "speechMagicInterface OpenTextDocument finished and took: " + speechMagicInterface_OpenTextDocument_stopwatch.ElapsedMilliseconds);
                speechMagicInterface_OpenTextDocument_stopwatch.Stop();
                speechMagicInterface_OpenTextDocument_stopwatch = null;
            }
        }

        /// <summary>
        /// Rebuilds the text document from plain text after recovery or finalization.
        /// RemoveFormatting exports the text and forces a host save, the editor document is removed
        /// and the field cleared, and the host reopens its document. Any exception is logged and
        /// the method returns false; completeOpen then clears both post-loading flags without
        /// creating a second text document.
        /// </summary>
        private bool DoPostRecoveryOrFinalizationLoading(String aAlias)
        {
            bool retVal = true;

            try
            {
                Logger.Log(123552, "DoPostRecoveryOrFinalizationLoading export text document.");
                RemoveFormatting();

                Logger.Log(123552, "DoPostRecoveryOrFinalizationLoading remove exported text document.");
                mEditor.RemoveDocument(mDocumentObjects[aAlias].myITextDocument.Id);
                mDocumentObjects[aAlias].myITextDocument = null;

                Logger.Log(123552, "DoPostRecoveryOrFinalizationLoading ReOpen in editor.");
                _ReportingSystem.ReOpen();
            }
            catch (Exception ex)
            {
                Logger.Log(123553, string.Format("DoPostRecoveryOrFinalizationLoading failed. ex={0}", ex));
                retVal = false;
            }

            return retVal;
        }

        /// <summary>
        /// Makes the document of aAlias the session's active document and chooses its recognizer.
        /// This works only when the session is stopped, an editor exists and the alias is
        /// registered. In every other case the alias and status key are remembered,
        /// pendingSetActiveDocument is set and stop is called. mSession_OnStateChanged then calls
        /// this method again, with a null report format, once the session is stopped.
        /// </summary>
        public sealed override void ActivateDictation(String aAlias, decimal aStatusKey, string aReportFormat)
        {
            PerformanceLogger.Log("CD - PerformanceLog", "Thread ID: " + Thread.CurrentThread.ManagedThreadId + " " + "speechMagicInterface ActivateDictation started");
            Stopwatch speechMagicInterface_ActivateDictation_stopwatch = new Stopwatch();
            speechMagicInterface_ActivateDictation_stopwatch.Start();

            try
            {
                Logger.Log(123552, string.Format("ActivateDictation aAlias({0}) aStatusKey({1}) aReportFormat({2}) State({3})", aAlias, aStatusKey, aReportFormat, mSession == null ? (object)null : mSession.State));

                if (mSession != null && mSession.State == SessionState.sstStopped)
                {
                    if (mEditor != null)
                    {
                        if (mDocumentObjects.ContainsKey(aAlias))
                        {
                            mDocumentObjects[aAlias].myStatusKey = aStatusKey;
                            mAlias = aAlias;

                            if (mDocumentObjects[aAlias].myITextDocument != null)
                            {
                                mSession.ActiveDocument = mDocumentObjects[aAlias].myIDocument;

                                // For any format other than "RTF", including the null format of a
                                // deferred call, a finished report gets the command recognizer.
                                // For example, a status key equal to ApprovedStatusKey gives
                                // Command for a normal report and Dictation for an addendum. An
                                // "RTF" report keeps the current recognizer.
                                if (aReportFormat != "RTF")
                                {
                                    if (!mDocumentObjects[mAlias].isAddendum &&
                                        (aStatusKey == ((SystemConfiguration)GUIConfiguration.getInstance()).ApprovedStatusKey ||
                                            aStatusKey == ((SystemConfiguration)GUIConfiguration.getInstance()).SignLevel)
                                            )
                                        SetActiveRecognizer(Recognizer.Command);
                                    else
                                        SetActiveRecognizer(Recognizer.Dictation);
                                }
                            }
                            else
                            {
                                Logger.Log(123552, "ActivateDictation ITextDocument is null, activate command recognizer.");
                                SetActiveRecognizer(Recognizer.Command);
                            }

                            // Cleared here so that the next stopped state does not run this method
                            // again.
                            pendingSetActiveDocument = false;
                            base.RaiseOnOpenEvent();

                            // The audio is moved to the position that matches the text cursor, so
                            // playback and dictation continue there. If the session cannot map the
                            // cursor, the position falls back to 0. seekToPos stops the session
                            // and moves both audio and cursor.
                            if (mSession.ActiveDocument != null)
                            {
                                int iPos = -1;

                                try
                                {
                                    iPos = ((IStandardDocument)mSession.ActiveDocument).GetAudioPositionOfTextCursor();
                                }
                                catch (Exception ex)
                                {
                                    iPos = 0;
                                    Logger.Log(123553, string.Format("GetAudioPositionOfTextCursor failed, ex={0}", ex));
                                }

                                seekToPos(iPos, aAlias);
                            }

                            RaiseActivateDictationCompleteEvent();

                            Logger.Log(123552, "ActivateDictation exit.");
                            return;
                        }
                        else
                        {
                            Logger.Log(123553, "ActivateDictation failed to locate alias.");
                        }
                    }
                    else
                    {
                        Logger.Log(123553, "ActivateDictation Editor is null.");
                    }
                }
                else if (mSession != null && mSession.State == SessionState.sstRecording)
                {
                    pendingSetActiveDocument = true;
                    pendingActivateAlias = aAlias;
                    pendingStatusKey = aStatusKey;
                    stop("");
                }
                //happens when user does Open/Close/Open quickly
                //Document needs to be recovered so show dictation IconButton
                else
                {
                    pendingSetActiveDocument = true;
                    pendingActivateAlias = aAlias;
                    pendingStatusKey = aStatusKey;
                    stop("");
                }
            }
            finally
            {
                PerformanceLogger.Log("CD - PerformanceLog", "Thread ID: " + Thread.CurrentThread.ManagedThreadId + " " + "speechMagicInterface ActivateDictation finished and took: " + speechMagicInterface_ActivateDictation_stopwatch.ElapsedMilliseconds);
                speechMagicInterface_ActivateDictation_stopwatch.Stop();
                speechMagicInterface_ActivateDictation_stopwatch = null;
            }
        }

        public event EventHandler OnNonVocalCommandATInsertEvent;
        public event EventHandler OnNonVocalCommandSAInsertEvent;
        public event EventHandler OnNonVocalCommandScratchThatEvent;
        public event EventHandler OnNonVocalCommandUndoScratchEvent;
        public event EventHandler OnNonVocalCommandMoveToNextFieldEvent;
        public event EventHandler OnNonVocalCommandMoveToPrevFieldEvent;
        public event EventHandler OnNonVocalCommandMoveToStartOfFieldEvent;
        public event EventHandler OnNonVocalCommandMoveToEndOfFieldEvent;

        /// <summary>
        /// Passes the command's numeric value to the audio object. The session reports it back
        /// through mSession_OnNonVocalCommand in step with the audio stream, which is how the
        /// methods near the end of the class run commands in order with dictation.
        /// </summary>
        public void QueueNonVocalCommand(SpeechMagicNonVocalCommand command)
        {
            Audio.QueueNonVocalCommand((int)command);
        }

        /// <summary>
        /// Maps the echoed command id to its event. Ids outside the eight known values are ignored,
        /// and each event is raised only when it has subscribers, with null sender and arguments.
        /// </summary>
        private void mSession_OnNonVocalCommand(int commandIdentifier)
        {
            if (commandIdentifier == (int)SpeechMagicNonVocalCommand.AT)
            {
                if (OnNonVocalCommandATInsertEvent != null)
                {
                    OnNonVocalCommandATInsertEvent(null, null);
                }
            }
            else if (commandIdentifier == (int)SpeechMagicNonVocalCommand.SA)
            {
                if (OnNonVocalCommandSAInsertEvent != null)
                {
                    OnNonVocalCommandSAInsertEvent(null, null);
                }
            }
            else if (commandIdentifier == (int)SpeechMagicNonVocalCommand.ScratchThat)
            {
                if (OnNonVocalCommandScratchThatEvent != null)
                {
                    OnNonVocalCommandScratchThatEvent(null, null);
                }
            }
            else if (commandIdentifier == (int)SpeechMagicNonVocalCommand.UndoScratch)
            {
                if (OnNonVocalCommandUndoScratchEvent != null)
                {
                    OnNonVocalCommandUndoScratchEvent(null, null);
                }
            }
            else if (commandIdentifier == (int)SpeechMagicNonVocalCommand.MoveToNextField)
            {
                if (OnNonVocalCommandMoveToNextFieldEvent != null)
                {
                    OnNonVocalCommandMoveToNextFieldEvent(null, null);
                }
            }
            else if (commandIdentifier == (int)SpeechMagicNonVocalCommand.MoveToPrevField)
            {
                if (OnNonVocalCommandMoveToPrevFieldEvent != null)
                {
                    OnNonVocalCommandMoveToPrevFieldEvent(null, null);
                }
            }
            else if (commandIdentifier == (int)SpeechMagicNonVocalCommand.MoveToStartOfField)
            {
                if (OnNonVocalCommandMoveToStartOfFieldEvent != null)
                {
                    OnNonVocalCommandMoveToStartOfFieldEvent(null, null);
                }
            }
            else if (commandIdentifier == (int)SpeechMagicNonVocalCommand.MoveToEndOfField)
            {
                if (OnNonVocalCommandMoveToEndOfFieldEvent != null)
                {
                    OnNonVocalCommandMoveToEndOfFieldEvent(null, null);
                }
            }
        }

        /// <summary>
        /// Reads the session state without a null test, so a session must exist.
        /// </summary>
        public bool IsRecording()
        {
            return mSession.State == SessionState.sstRecording;
        }
        private void VisualGuardCheck()
        {
        }
        /// <summary>
        /// Sets the active document's audio position to the start. A failure, for example without
        /// an active document, is only logged.
        /// </summary>
        private void InitPlayBack()
        {
            Logger.Log(123552, "InitPlayBack entered.");
            try
            {
                ((IStandardDocument)mSession.ActiveDocument).AudioPosition = 0;
            }
            catch (Exception ex)
            {
                Logger.Log(123553, string.Format("InitPlayBack failed,ex={0}", ex));
            }
            Logger.Log(123552, "InitPlayBack exit.");
        }

        /// <summary>
        /// Creates and opens the dictation recognizer once, for the current user with the profile's
        /// input channel, language, context and dictation grammars. It does nothing without a
        /// session, when the profile has no dictation recognizer, or when one already exists. A
        /// failure to create or open it is logged and rethrown to the caller.
        /// </summary>
        public void InitDictationRecognizer()
        {
            Logger.Log(123552, "InitDictationRecognizer entered.");
            if (mSession == null)
            {
                Logger.Log(100455);
            }
            else
            {
                if (mUserProfile.DictationRecognizer)
                {
                    if (myDictationRecognizer == null)    //SM #211 use speech instead of dispatcher
                    {
                        try
                        {
                            Guid iaRecid = typeof(IDictationRecognizer).GUID;
                            // Create the dictation recognizer
                            myDictationRecognizer = (IDictationRecognizer)mSession.CreateComponent(
                                       ref iaRecid);

                            // Open the dictation recognizer
                            myDictationRecognizer.Open2(
                                User,                           // Mandatory
                                ref mUserProfile.InputChannel,      // Mandatory
                                (LanguageId)(mUserProfile.Language),    // Mandatory
                                mUserProfile.Context,                  // Optional (default "")
                                ref mUserProfile.dictationGrammars
                                );
                        }
                        catch (System.Exception ex)
                        {
                            Logger.Log(100456, ex);
                            throw;
                        }
                    }
                    else
                    {
                        Logger.Log(123552, "InitDictationRecognizer already initialized.");
                    }
                }
                else
                {
                    Logger.Log(123552, "InitDictationRecognizer no DictationRecognizer is profile.");
                }
                Logger.Log(123552, "InitDictationRecognizer exit.");
            }
        }

        /// <summary>
        /// Creates and opens the command recognizer once, then caches the dictation recognizer's
        /// active grammar names and all their symbols in myGrammars and myGrammarSymbols. The cache
        /// is filled only when the dictation recognizer already exists, which is why
        /// InitRecognizers sets up dictation before command. Errors are logged with the elapsed
        /// time and rethrown.
        /// </summary>
        public void InitCommandRecognizer()
        {
            Logger.Log(123552, "InitCommandRecognizer entered.");
            if (mSession == null)
            {
                Logger.Log(100457);
            }
            else
            {
                int initCommandRecognizerStartTime = Environment.TickCount;
                PerformanceLogger.Log("CD - PerformanceLog", "Thread ID: " + Thread.CurrentThread.ManagedThreadId + " " + "speechMagicInterface.InitCommandRecognizer  started ");
                if (mUserProfile.CommandRecognizer)
                {
                    if (myCommandRecognizer == null)    //SM #211 use speech instead of dispatcher
                    {
                        try
                        {
                            Guid iaCmdid = typeof(ICommandRecognizer).GUID;
                            myCommandRecognizer = (ICommandRecognizer)mSession.CreateComponent(ref iaCmdid);

                            myCommandRecognizer.Open2(
                                                User,                   // Mandatory
                                                ref mUserProfile.InputChannel,        // Mandatory
                                                (LanguageId)mUserProfile.Language, //SM State list items load in this language
                                                ref mUserProfile.commandGrammars
                                                );
                            int startGetGrammar = Environment.TickCount;
                            PerformanceLogger.Log("CD - PerformanceLog", "Thread ID: " + Thread.CurrentThread.ManagedThreadId + " " + "speechMagicInterface GetGrammars started ");
                            // Null when no dictation recognizer exists. The symbols are then not
                            // read, and CreateAutoTextCommands later finds no cache.
                            myGrammars = myDictationRecognizer == null ? null : myDictationRecognizer.GrammarContainer.GetGrammars(GrammarQueryType.gqtActive);
                            int endGetGrammar = Environment.TickCount;
                            PerformanceLogger.Log("CD - PerformanceLog", String.Format("Thread ID: {0} speechMagicInterface GetGrammars finished and took: {1}", Thread.CurrentThread.ManagedThreadId, (endGetGrammar - startGetGrammar)));
                            if (myGrammars != null)
                            {

                                int startGetSymbols = Environment.TickCount;

                                PerformanceLogger.Log("CD - PerformanceLog", "Thread ID: " + Thread.CurrentThread.ManagedThreadId + " " + "speechMagicInterface GetSymbols started ");
                                myDictationRecognizer.GrammarContainer.GetSymbols(GrammarSymbolQueryType.gsqkAllKindsInSpecifiedGrammars, ref myGrammars, out myGrammarSymbols);
                                int endGetSymbols = Environment.TickCount;
                                PerformanceLogger.Log("CD - PerformanceLog", String.Format("Thread ID: {0} speechMagicInterface GetSymbols finished and took: {1}", Thread.CurrentThread.ManagedThreadId, (endGetSymbols - startGetSymbols)));
                            }
                        }
                        catch (System.Exception ex)
                        {
                            Logger.Log(100458, ex);

                            int initCommandRecognizerEndTimeFail = Environment.TickCount;
                            PerformanceLogger.Log("CD - PerformanceLog", String.Format("Thread ID: {0} speechMagicInterface speechMagicInterface.InitCommandRecognizer finished with error and took: {1}", Thread.CurrentThread.ManagedThreadId, (initCommandRecognizerEndTimeFail - initCommandRecognizerStartTime)));

                            throw;
                        }
                    }
                    else
                    {
                        Logger.Log(123552, "InitCommandRecognizer already initialized.");
                    }
                }
                else
                {
                    Logger.Log(123552, "InitCommandRecognizer no CommandRecognizer is profile.");
                }
                Logger.Log(123552, "InitCommandRecognizer exit.");
                int initCommandRecognizerEndTime = Environment.TickCount;
                PerformanceLogger.Log("CD - PerformanceLog", String.Format("Thread ID: {0} speechMagicInterface.InitCommandRecognizer finished and took: {1}", Thread.CurrentThread.ManagedThreadId, (initCommandRecognizerEndTime - initCommandRecognizerStartTime)));
            }
        }

        //SM #122 SpellingRecognizer.
        public void InitSpellingRecognizer()
        {
            // Unlike the other two initialisers, this one does not test the profile flag;
            // InitRecognizers makes that check before calling. The recognizer is created once and
            // opened with user, input channel, language and context. Failures are logged and
            // rethrown.
            Logger.Log(123552, "InitSpellingRecognizer entered.");
            if (mSession == null)
            {
                Logger.Log(100455);
            }
            else if (mySpellingRecognizer == null)
            {
                try
                {
                    Guid iaSpellid = typeof(ISpellingRecognizer).GUID;
                    mySpellingRecognizer = (ISpellingRecognizer)mSession.CreateComponent(ref iaSpellid);
                    mySpellingRecognizer.Open2(
                        User,                                   // Mandatory
                        ref mUserProfile.InputChannel,          // Mandatory
                        (LanguageId)(mUserProfile.Language),    // Mandatory
                        mUserProfile.Context);                  // Optional (default "")
                }
                catch (System.Exception ex)
                {
                    Logger.Log(100456, ex);
                    throw;
                }
            }
            Logger.Log(123552, "InitSpellingRecognizer exit.");
        }

        /// <summary>
        /// Detaches the active recognizer from the session before closing each recognizer, then
        /// clears the fields so the Init methods will create new ones.
        /// </summary>
        public void CloseRecognizers()
        {
            Logger.Log(123552, "CloseRecognizers entered.");
            if (mSession != null && mSession.ActiveRecognizer != null)
            {
                mSession.ActiveRecognizer = null;
            }

            if (myDictationRecognizer != null)
            {
                myDictationRecognizer.Close();
                myDictationRecognizer = null;
            }
            Logger.Log(123552, "CloseRecognizers closed dictation recognizer.");

            if (mySpellingRecognizer != null)
            {
                mySpellingRecognizer.Close();
                mySpellingRecognizer = null;
            }
            Logger.Log(123552, "CloseRecognizers closed spelling recognizer.");

            if (myCommandRecognizer != null)
            {
                myCommandRecognizer.Close();
                myCommandRecognizer = null;
            }
            Logger.Log(123552, "CloseRecognizers closed command recognizer.");
        }

        /// <summary>
        /// Releases everything this object holds, detaching before closing. The order is: host
        /// handlers, the session's active document and recognizer, the command and dictation
        /// recognizers, trainer and lexicon manager, the spelling recognizer, then the session.
        /// Each close sits in its own try block, so one failure does not skip the rest. Finally the
        /// wizard, audio and editor are dropped, the singleton field is cleared, and a garbage
        /// collection is forced so released COM wrappers are collected.
        /// </summary>
        public void CleanUp()
        {
            Logger.Log(123552, "CleanUp entered.");
            //SM #314 - memory leak -->
            if (_ReportingSystem != null)
            {
                _ReportingSystem.OnWordRightClick -= new EventHandler(IsTrainingPossible);
                _ReportingSystem.OnSpeechAccuracyTrainerClick -= new EventHandler(RunSpeechAccuracyTrainer);
            }
            //SM #314 - memory leak <--

            if (mSession != null)
            {
                try
                {
                    mSession.ActiveDocument = null;
                    mSession.ActiveRecognizer = null;
                }
                catch (Exception ex)
                {
                    Logger.Log(123553, string.Format("CleanUp ActiveDocument exception={0}", ex));
                }

            }

            if (myCommandRecognizer != null)
            {
                try
                {
                    myCommandRecognizer.Close();
                }
                catch (Exception ex)
                {
                    Logger.Log(123553, string.Format("CleanUp cmd recognizer close, exception={0}", ex));
                }
                myCommandRecognizer = null;
            }

            if (myDictationRecognizer != null)
            {
                try
                {
                    myDictationRecognizer.Close();
                }
                catch (Exception ex)
                {
                    Logger.Log(123553, string.Format("CleanUp dict recognizer close, exception={0}", ex));
                }
                myDictationRecognizer = null;
            }

            //SM #165
            try
            {
                //SM#314 memory leak in close >>
                if (mSpeechAccuracyTrainer != null)
                {
                    mSpeechAccuracyTrainer.Close();
                    mSpeechAccuracyTrainer = null;
                }
                if (mPersonalLexiconManager != null)
                {
                    mPersonalLexiconManager.Close();
                    mPersonalLexiconManager = null;
                }
                //SM#314 memory leak << 
            }
            catch (Exception exCleanUpTrainer)
            {
                LoggerSM.Error(String.Format("CleanUp exception was thrown closing Speech Accuracy Trainer and  Personal Lexicon Manager, exception= {0}", exCleanUpTrainer.ToString()));
            }

            if (mySpellingRecognizer != null)
            {
                try
                {
                    mySpellingRecognizer.Close();
                }
                catch (Exception ex)
                {
                    Logger.Log(123553, string.Format("CleanUp spelling recognizer close, exception={0}", ex));
                }
                mySpellingRecognizer = null;
            }

            if (mSession != null)
            {
                try
                {
                    mSession.Close();
                    // The session is closed before its COM reference is released.
                    Marshal.ReleaseComObject(mSession);
                }
                catch (Exception ex)
                {
                    Logger.Log(123553, string.Format("CleanUp session close, exception={0}", ex));
                }
                mSession = null;
            }

            if (mInteractiveCore != null)
            {
                mInteractiveCore = null;
            }
            try
            {
                if (AudioWizard != null)
                {
                    Marshal.ReleaseComObject(AudioWizard);
                    AudioWizard = null;
                }
            }
            catch (Exception exCleanUp)
            {
                LoggerSM.Error(String.Format("CleanUp exception was thrown closing AudioWizard, exception= {0}", exCleanUp.ToString()));
            }
            // Goes through the Audio setter's null branch, which only clears the field.
            Audio = null;
            mEditor = null;

            // Reset to None so that the next SetActiveRecognizer call sees any recognizer as a
            // change.
            mActiveRecognizer = Recognizer.None;
            mSmAudio = null;
            mSpeechInstance = null;
            GC.Collect();
            Logger.Log(123552, "CleanUp exit.");
        }

        /// <summary>
        /// Exports the current alias's text document as plain text while keeping its editor id. It
        /// then forces the host to save, so the session sees the change, and marks the host
        /// unsaved. Nothing happens when mAlias is not registered. Exceptions are logged and
        /// rethrown, and DoPostRecoveryOrFinalizationLoading turns them into a false result.
        /// </summary>
        public void RemoveFormatting()
        {
            PerformanceLogger.Log("CD - PerformanceLog", "Thread ID: " + Thread.CurrentThread.ManagedThreadId + " " + "speechMagicInterface RemoveFormatting started");
            Stopwatch speechMagicInterface_RemoveFormatting_stopwatch = new Stopwatch();
            speechMagicInterface_RemoveFormatting_stopwatch.Start();

            try
            {
                LoggerSM.Debug("RemoveFormatting entered.");
                DocumentConverter converter = new DocumentConverterClass();

                if (mDocumentObjects.ContainsKey(mAlias))
                {
                    // The id is read before the export and written back afterwards, so the
                    // document keeps the same id.
                    String id = mDocumentObjects[mAlias].myITextDocument.Id;
                    PerformanceLogger.Log("CD - PerformanceLog", "Thread ID: " + Thread.CurrentThread.ManagedThreadId + " " + "speechMagicInterface RemoveFormatting mDocumentConverter.ExportText started");
                    Stopwatch speechMagicInterface_RemoveFormatting_mDocumentConverterExportText_stopwatch = new Stopwatch();
                    speechMagicInterface_RemoveFormatting_mDocumentConverterExportText_stopwatch.Start();
                    converter.ExportText(mDocumentObjects[mAlias].myITextDocument);
                    PerformanceLogger.Log("CD - PerformanceLog", "Thread ID: " + Thread.CurrentThread.ManagedThreadId + " " + "speechMagicInterface RemoveFormatting mDocumentConverter.ExportText finished and took: " + speechMagicInterface_RemoveFormatting_mDocumentConverterExportText_stopwatch.ElapsedMilliseconds);
                    speechMagicInterface_RemoveFormatting_mDocumentConverterExportText_stopwatch.Stop();
                    mDocumentObjects[mAlias].myITextDocument.Id = id;

                    speechMagicInterface_RemoveFormatting_mDocumentConverterExportText_stopwatch.Reset();
                    PerformanceLogger.Log("CD - PerformanceLog", "Thread ID: " + Thread.CurrentThread.ManagedThreadId + " " + "speechMagicInterface RemoveFormatting ReportingSystem.Save started");
                    speechMagicInterface_RemoveFormatting_mDocumentConverterExportText_stopwatch.Start();
                    //Saves current rtf to doc file force a save so SM recognizes the change being made
                    ReportingSystem.Save();
                    PerformanceLogger.Log("CD - PerformanceLog", "Thread ID: " + Thread.CurrentThread.ManagedThreadId + " " + "speechMagicInterface RemoveFormatting ReportingSystem.Save finished and took: " + speechMagicInterface_RemoveFormatting_mDocumentConverterExportText_stopwatch.ElapsedMilliseconds);
                    speechMagicInterface_RemoveFormatting_mDocumentConverterExportText_stopwatch.Stop();
                    speechMagicInterface_RemoveFormatting_mDocumentConverterExportText_stopwatch = null;

                    // Leaves the host marked unsaved after the forced save, so isDirty reports
                    // true.
                    ReportingSystem.Saved = false;
                }

                converter = null;

                LoggerSM.Debug("RemoveFormatting exit.");
            }
            catch (Exception exCleanUp)
            {
                LoggerSM.Error(String.Format("RemoveFormatting exception was thrown, exception= {0}", exCleanUp.ToString()));
                throw;
            }
            finally
            {
                PerformanceLogger.Log("CD - PerformanceLog", "Thread ID: " + Thread.CurrentThread.ManagedThreadId + " " + "speechMagicInterface RemoveFormatting finished and took: " + speechMagicInterface_RemoveFormatting_stopwatch.ElapsedMilliseconds);
                speechMagicInterface_RemoveFormatting_stopwatch.Stop();
                speechMagicInterface_RemoveFormatting_stopwatch = null;
            }
        }

        /// <summary>
        /// Marks the next completeOpen as a load after recovery. Call it after Open, which clears
        /// the flag, and before ReportingSystem is assigned.
        /// </summary>
        public void PostRecoveryLoading()
        {
            Logger.Log(123552, "PostRecoveryLoading.");
            mPostRecoveryLoading = true;
        }

        /// <summary>
        /// Same timing as PostRecoveryLoading. After finalization the host is left marked saved.
        /// </summary>
        public void PostFinalizationLoading()
        {
            Logger.Log(123552, "PostFinalizationLoading.");
            mPostFinalizationLoading = true;
        }

        /// <summary>
        /// Uses a document converter to export the audio that belongs to the recognition file aSRR
        /// from aInFile into aOutFile.
        /// </summary>
        public void CleanWaveFile(string aSRR, String aInFile, String aOutFile)
        {
            Logger.Log(123552, "CleanWaveFile entered.");
            DocumentConverter converter = new DocumentConverterClass();
            converter.ExportWav(aSRR, aInFile, aOutFile);
            converter = null;
            Logger.Log(123552, "CleanWaveFile exit.");
        }

        /// <summary>
        /// Derives the three file names from the audio file name. Word reports keep the audio file
        /// and change the extension, so "report.wav" gives "report.doc" and "report.srr". Rich-text
        /// reports put the editor extension in front: with ".iadRtf" the names are "report.iadRtf",
        /// "report.iadRtf.wav" and "report.iadRtf.srr". Other document types leave the names unset.
        /// </summary>
        private void RetrieveFileNames(string wavFileName, String aAlias)
        {
            if (_documentType == DocumentType.MSWord)
            {
                mDocumentObjects[aAlias].myDocFileName = Path.ChangeExtension(wavFileName,
                                    ".doc");
                mDocumentObjects[aAlias].myWavFileName = wavFileName;
                mDocumentObjects[aAlias].mySrrFileName = Path.ChangeExtension(wavFileName,
                                    ".srr");
            }
            else if (_documentType == DocumentType.RichText)
            {
                mDocumentObjects[aAlias].myDocFileName = Path.ChangeExtension(wavFileName,
                    mEditorRichTextExt);
                mDocumentObjects[aAlias].myWavFileName = Path.ChangeExtension(wavFileName,
                    mEditorRichTextExt + ".wav");
                mDocumentObjects[aAlias].mySrrFileName = Path.ChangeExtension(wavFileName,
                    mEditorRichTextExt + ".srr");
            }
        }
        /// <summary>
        /// Deserializes an SMProfile from the XML text through a UTF-8 memory stream. On failure
        /// the error is logged, a message box shows the XML and false is returned, leaving User and
        /// the session unchanged. On success User is set, the profile's grammar file names are
        /// prefixed and the parameterless overload recreates the session.
        /// </summary>
        public bool LoadProfile(string xml, string aUser)
        {
            using (MemoryStream thestream = new MemoryStream(Encoding.UTF8.GetBytes(xml)))
            {
                XmlTextWriter writer = new XmlTextWriter(thestream, Encoding.UTF8);
                if (mUserProfile == null)
                {
                    mUserProfile = new SMProfile();
                }
                System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(SMProfile));
                try
                {
                    mUserProfile = (SMProfile)serializer.Deserialize(thestream);
                    User = aUser;
                }
                catch (Exception ex)
                {
                    Logger.Log(123553, string.Format("LoadProfile - Exception : {0}", ex));
                    MessageBox.Show("Error Deserializing user profile " + xml);
                    return false;
                }
            }
            mUserProfile.prefixGrammarFiles();
            LoadProfile();
            return true;
        }
        /// <summary>
        /// Tears down an existing session through CleanUp, which also closes all recognizers and
        /// clears the singleton field. CreateSession then builds a new session on this object.
        /// </summary>
        public void LoadProfile()
        {
            if (mSession != null)
            {
                CleanUp();
            }
            CreateSession();
        }

        /// <summary>
        /// Trains the active document's recognition through the accuracy trainer, with the main
        /// window as owner, and raises OnSpeechAccuracyTrainerEnd. It then closes and reopens the
        /// trainer with the same user, channel, language, context and spell lexicon language, and
        /// synchronises the user cache. A synchronisation failure is only logged; any other failure
        /// is logged and reported in a message box. Nothing happens when training is not possible.
        /// </summary>
        public void RunSpeechAccuracyTrainer(object sender, EventArgs e)
        {
            try
            {
                if (mSpeechAccuracyTrainer.IsTrainingPossible(mSession.ActiveDocument))
                {

                    mSpeechAccuracyTrainer.Train(mSession.ActiveDocument, MainHelper.GetMainWindowHandler());
                    if (OnSpeechAccuracyTrainerEnd != null)
                    {

                        OnSpeechAccuracyTrainerEnd(this, null);

                    }
                    mSpeechAccuracyTrainer.Close();
                    mSpeechAccuracyTrainer.Open(User,
                                            ref mUserProfile.InputChannel,      // Mandatory
                                            (LanguageId)(mUserProfile.Language),    // Mandatory
                                            mUserProfile.Context,                  // Optional (default "")
                                            ChoosingSpeechAccuracyTrainerLanguage(mUserProfile.Language), // Optional (default "")
                                            "",                                    // Optional (default "")
                                            "");

                    //SM #165
                    mSpeechAccuracyTrainer.DisplayShareButton = false;
                    try
                    {
                        SynchronizeCache("");
                    }
                    catch (Exception exSyncAfterTrain)
                    {
                        LoggerSM.Error(String.Format("Exception was thrown while speech accuracy trainer synchronization {0}.", exSyncAfterTrain.ToString()));
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log(123553, "Speech Accuracy Trainer error - Exception : " + ex.ToString());
                MessageBoxCS.Show("Speech Accuracy Trainer error");
            }
        }

        /// <summary>
        /// Shows the lexicon manager, owned by the main window, and raises
        /// OnPersonalLexiconManagerEnd. It then closes and reopens the manager with the same
        /// parameters and synchronises the user cache. Every failure is logged, and none reaches
        /// the caller.
        /// </summary>
        public void RunPersonalLexiconManager()
        {
            if (LoggerSM.IsDebugEnabled) LoggerSM.Debug("RunPersonalLexiconManager function start.");
            try
            {
                mPersonalLexiconManager.DisplayShareButton = false;
                mPersonalLexiconManager.Manage(MainHelper.GetMainWindowHandler());

                if (OnPersonalLexiconManagerEnd != null)
                {

                    OnPersonalLexiconManagerEnd(this, null);

                }
                mPersonalLexiconManager.Close();
                mPersonalLexiconManager.Open(User,
                                        ref mUserProfile.InputChannel,      // Mandatory
                                        (LanguageId)(mUserProfile.Language),    // Mandatory
                                        mUserProfile.Context,                  // Optional (default "")

                                        //SM#160 Using SmApplicationLocale as defined in globalization UI settings dictates the spell lexicon
                                        ChoosingSpeechAccuracyTrainerLanguage(mUserProfile.Language), // Optional (default "")
                                        "",                                    // Optional (default "")
                                        "");
                try
                {
                    SynchronizeCache("");
                }
                catch (Exception exSyncAfterManage)
                {
                    LoggerSM.Error(String.Format("Exception was thrown while personal lexicon manager synchronization {0}.", exSyncAfterManage.ToString()));
                }
            }
            catch (Exception e)
            {
                LoggerSM.Error(String.Format("Exception was thrown while manage personal lexicon manager {0}.", e.ToString()));
            }
            if (LoggerSM.IsDebugEnabled) LoggerSM.Debug("RunPersonalLexiconManager function end.");
        }

        /// <summary>
        /// Creates the trainer component and opens it for the current user, with the spell lexicon
        /// language chosen from the profile language. Creation happens outside the try block, so
        /// only a failing Open is caught and logged, which leaves the trainer created but not open.
        /// </summary>
        private void InitSpeechAccuracyTrainer()
        {
            Guid iaSpeechid = typeof(ISpeechAccuracyTrainer).GUID;
            mSpeechAccuracyTrainer = (ISpeechAccuracyTrainer)mSession.CreateComponent(
                                ref iaSpeechid);

            //SM #160 Using SmApplicationLocale as defined in globalization UI settings 
            //dictates the spell lexicon
            try
            {
                String sSpellLexiconLanguage = ChoosingSpeechAccuracyTrainerLanguage(mUserProfile.Language);
                mSpeechAccuracyTrainer.Open(User,
                                            ref mUserProfile.InputChannel,      // Mandatory
                                            (LanguageId)(mUserProfile.Language),    // Mandatory
                                            mUserProfile.Context,                  // Optional (default "")
                                            sSpellLexiconLanguage, // Optional (default "")
                                            "",                                    // Optional (default "")
                                            "");

                mSpeechAccuracyTrainer.DisplayShareButton = false;
            }
            catch (Exception ex)
            {
                Logger.Log(123553, "Speech Accuracy Trainer init error - Exception : " + ex.ToString());
            }
        }

        /// <summary>
        /// Same as InitSpeechAccuracyTrainer, for the lexicon manager. The culture in effect before
        /// Open is captured and set again on the thread of the first open form through BeginInvoke,
        /// so that form's thread uses that culture after Open. An empty form collection throws
        /// inside the try block and is logged.
        /// </summary>
        private void InitPersonalLexiconManager()
        {
            Guid iaSpeechid = typeof(IPersonalLexiconManager).GUID;
            mPersonalLexiconManager = (IPersonalLexiconManager)mSession.CreateComponent(ref iaSpeechid);

            try
            {
                string sSpellLexiconLanguage = ChoosingSpeechAccuracyTrainerLanguage(mUserProfile.Language);

                //SM#585
                CultureInfo threadCulture = System.Globalization.CultureInfo.CurrentCulture;

                mPersonalLexiconManager.Open(User,
                    ref mUserProfile.InputChannel,
                    (LanguageId)(mUserProfile.Language),
                    mUserProfile.Context,
                    sSpellLexiconLanguage,
                    "",
                    "");

                //SM#585
                Application.OpenForms[0].BeginInvoke(
                        new Action(() => { Thread.CurrentThread.CurrentCulture = threadCulture; }));

                mPersonalLexiconManager.DisplayShareButton = false;
            }
            catch (Exception ex)
            {
                Logger.Log(123553, "Personal Lexicon Manager init error - Exception : " + ex.ToString());
            }
        }

        /// <summary>
        /// Maps the profile language id to a culture name for the spell lexicon. German and German
        /// medical both give "de-DE", French gives "fr-FR", and every language without its own
        /// case, English for example, gives "en-US".
        /// </summary>
        private static string ChoosingSpeechAccuracyTrainerLanguage(int language)
        {
            switch ((LanguageId)language)
            {
                case LanguageId.lidDanish: return "da-DK";
                case LanguageId.lidGerman: return "de-DE";
                case LanguageId.lidFinnish: return "fi-FI";
                case LanguageId.lidFrench: return "fr-FR";
                case LanguageId.lidDutch: return "nl-NL";
                case LanguageId.lidGermanMedical: return "de-DE";
                default: return "en-US";
            }
        }

        /// <summary>
        /// Creates the recognizers the profile asks for, in the order spelling, dictation, command,
        /// because the command initialiser caches grammar data from the dictation recognizer. The
        /// command recognizer becomes active right away. The accuracy trainer and lexicon manager
        /// are created on a background task. recognizersInitialized is set without waiting for that
        /// task, so code using those two must allow for them not being ready.
        /// </summary>
        public void InitRecognizers()
        {
            Logger.Log(123552, "InitRecognizers started.");
            if (mUserProfile.SpellingRecognizer)
                InitSpellingRecognizer();
            if (mUserProfile.DictationRecognizer)
                InitDictationRecognizer();
            if (mUserProfile.CommandRecognizer)
            {
                InitCommandRecognizer();
                SetActiveRecognizer(Recognizer.Command);
            }

            System.Threading.Tasks.Task tskInitManager = new System.Threading.Tasks.Task(() =>
            {
                try
                {
                    InitSpeechAccuracyTrainer();
                    InitPersonalLexiconManager();
                }
                catch (Exception e)
                {
                    LoggerSM.Error("Personal Lexicon Manager init error - Exception : " + e.ToString());
                }
            });
            tskInitManager.Start();

            recognizersInitialized = true;
            Logger.Log(123552, "InitRecognizers exit.");
        }

        /// <summary>
        /// Opens a sync client on the local user cache and asks it for the users of the profile's
        /// channel, language and context. The result is true only when the list contains User
        /// exactly; Array.IndexOf makes the comparison case-sensitive. Any exception is logged and
        /// gives false.
        /// </summary>
        public bool IsUserInCache()
        {
            Logger.Log(123552, "IsUserInCache started.");
            try
            {
                OnlineSyncClientClass onlineSyncClient = new OnlineSyncClientClass();
                IDataQuery2 syncIDataQuery2 = (IDataQuery2)onlineSyncClient;
                onlineSyncClient.OpenForCache(ReportingSettings.ReportingSMUserCachePath,
                            Helper.SMUserCacheConnectionString);
                var users = syncIDataQuery2.QueryUsers(ref mUserProfile.InputChannel, (LanguageId)mUserProfile.Language, mUserProfile.Context);
                if (Marshal.IsComObject(onlineSyncClient)) Marshal.ReleaseComObject(onlineSyncClient);
                if (Array.IndexOf(users, User) >= 0)
                {
                    Logger.Log(123552, "IsUserInCache exists.");
                    return true;
                }
                else
                {
                    Logger.Log(123552, "IsUserInCache not exists.");
                    return false;
                }
            }
            catch (Exception syncException)
            {
                Logger.Log(100461, syncException);
                return false;
            }
        }
        #endregion

        #endregion

        /// <summary>
        /// Feeds an audio file into the session as if it were recorded. A missing file only writes
        /// a console message.
        /// </summary>
        public void RecordFromFile(string sFileIn)
        {
            if (File.Exists(sFileIn))
            {
                Audio.RecordFromFile(sFileIn);
            }
            else
            {
                Console.WriteLine("File Does NOT Exist");
            }
        }

        /// <summary>
        /// Inserts an auto text file into the active document while the session is stopped,
        /// recording or stopping. In any other state, such as playing, a message box explains the
        /// refusal and false is returned.
        /// </summary>
        public bool InsertAutoTextFile(string sFileIn)
        {
            Logger.Log(123552, "InsertAutoTextFile method start.");
            if ((mSession.State == SessionState.sstStopped || mSession.State == SessionState.sstRecording) ||
                 (mSession.State == SessionState.sstStopping))
            {
                ((IStandardDocument)mSession.ActiveDocument).InsertAutotext("", sFileIn, "");
                Logger.Log(123552, "InsertAutoTextFile method end.");
                return true;
            }
            else
            {
                MessageBoxCS.Show("Cannot insert Auto Text while playing the dictation.");
                Logger.Log(123552, String.Format("InsertAutoTextFile- could not insert Auto Text while session in playing mode. {0}", mSession.State));
                return false;
            }
        }

        /// <summary>
        /// Returns phonetic transcriptions of sIn; callers use the first one or all of them. It
        /// returns null in correction mode or without a profile. The transcriber is opened once,
        /// with language and context, against the user cache. If transcribing fails, the same
        /// transcriber is opened with the language alone, used for this call and closed. A failure
        /// at that point reaches the caller.
        /// </summary>
        public string[] PhoneticTranscribe(string sIn)
        {
            Logger.Log(123552, "PhoneticTranscribe sIn=" + sIn);
            string[] sOut = null;

            if (mEditMode == EditModeType.Correction)
            {
                Logger.Log(123552, "PhoneticTranscribe in editor mode.");
                return sOut;
            }

            if (mUserProfile == null) return sOut;

            if (myPhoneticTranscriber == null)
            {
                myPhoneticTranscriber = new PhoneticTranscriberClass();
                myPhoneticTranscriber.OpenWithConTextForCache(
                                            (LanguageId)(mUserProfile.Language),
                                            mUserProfile.Context,
                                            ReportingSettings.ReportingSMUserCachePath,
                                            Helper.SMUserCacheConnectionString);
                Logger.Log(123552, "PhoneticTranscribe new transcriber was opened.");
            }

            try
            {
                sOut = myPhoneticTranscriber.Transcribe(sIn, out myTranscriptionQuality);
                Logger.Log(123552, "PhoneticTranscribe sOut=" + sOut);
                return sOut;
            }
            catch (Exception exT)
            {
                Logger.Log(123553, "PhoneticTranscribe failed, ex=" + exT);
                LanguageId langID;
                if (mUserProfile == null)
                {
                    langID = (LanguageId)myDefaultLanguage;
                }
                else
                {
                    langID = (LanguageId)(mUserProfile.Language);
                }

                //try with language instead of context
                myPhoneticTranscriber.Open(langID);
                sOut = myPhoneticTranscriber.Transcribe(sIn, out myTranscriptionQuality);
                myPhoneticTranscriber.Close();
                Logger.Log(123552, "PhoneticTranscribe sOut=" + sOut);
                return sOut;
            }
        }

        /// <summary>
        /// Audio length of the active document, or 0 without a session or document. Errors are
        /// logged and rethrown. aAlias is not consulted; the active document is always used.
        /// </summary>
        public sealed override int getStreamLength(string aAlias)
        {
            if (mSession != null && mSession.ActiveDocument != null)
            {
                try
                {
                    return mSession.ActiveDocument.AudioFileLength;
                }
                catch (Exception ex)
                {
                    Logger.Log(100462, ex);
                    throw;
                }
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Current audio position of the active document, or 0 without a session or document.
        /// Errors are logged and rethrown.
        /// </summary>
        public sealed override int getStreamPosition(string aAlias)
        {
            if (mSession != null && mSession.ActiveDocument != null)
            {
                try
                {
                    return ((IStandardDocument)mSession.ActiveDocument).AudioPosition;
                }
                catch (Exception ex)
                {
                    Logger.Log(100463, ex);
                    throw;
                }
            }
            else
            {
                return 0;
            }

        }

        /// <summary>
        /// These format queries always answer 0.
        /// </summary>
        private int getBitsPerSample(string aAlias)
        {
            return 0;
        }
        private int getSamplesPerSecond(string aAlias)
        {
            return 0;
        }
        private int getChannels(string aAlias)
        {
            return 0;
        }

        /// <summary>
        /// Reports a change when the host is unsaved or the audio length differs from
        /// mAudioLengthBegin. For example, a saved host with a baseline of 12000 and a current
        /// length of 15000 gives true. Without a session or active document the result is false.
        /// The null test is repeated in the catch block in case reading ActiveDocument throws.
        /// </summary>
        public sealed override bool isDirty(string aAlias)
        {
            if (mSession != null)
            {
                Logger.Log(123552, "isDirty aAlias=" + aAlias);
                try
                {
                    if (mSession.ActiveDocument == null)
                    {
                        Logger.Log(123552, "isDirty ActiveDocument is null.");
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    Logger.Log(123553, "isDirty ActiveDocument throws exception: " + ex.ToString());
                    if (mSession.ActiveDocument == null)
                    {
                        Logger.Log(123552, "isDirty ActiveDocument is null.");
                        return false;
                    }
                }
                if (!ReportingSystem.Saved ||
                    (mAudioLengthBegin != mSession.ActiveDocument.AudioFileLength))
                {
                    Logger.Log(123552, "isDirty TRUE.");
                    return true;
                }
            }
            Logger.Log(123552, "isDirty FALSE.");
            return false;
        }

        /// <summary>
        /// Compares only the audio length with the baseline and ignores the host's saved state.
        /// </summary>
        public sealed override bool isAudioChanged(string aAlias)
        {
            if (mSession != null)
            {
                Logger.Log(123552, "isAudioChanged aAlias=" + aAlias);

                if (mSession.ActiveDocument == null)
                {
                    Logger.Log(123552, "isAudioChanged ActiveDocument is null.");
                    return false;
                }

                if (mAudioLengthBegin != mSession.ActiveDocument.AudioFileLength)
                {
                    Logger.Log(123552, "isAudioChanged TRUE.");
                    return true;
                }

            }
            Logger.Log(123552, "isAudioChanged FALSE.");
            return false;
        }


        /// <summary>
        /// Starts playback of the active document only when the session is stopped; otherwise it
        /// logs and returns. Audio.Play failures are logged and rethrown.
        /// </summary>
        public sealed override void play(String aAlias)
        {


            System.Threading.Thread.Sleep(10);
            Logger.Log(123552, string.Format("play State({0}) entered. {1}.", mSession == null ? (object)null : mSession.State, DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss:ffff")));

            if (mSession != null && mSession.ActiveDocument != null &&
                mSession.State == SessionState.sstStopped)
            {
                try
                {
                    Audio.Play();
                }
                catch (Exception ex)
                {
                    Logger.Log(123552, "play failed, ex=" + ex);
                    throw;
                }
            }
            else
            {
                Logger.Log(123552, "play cannot start.");
            }

            Logger.Log(123552, string.Format("play exit. {0}.", DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss:ffff")));
        }
        /// <summary>
        /// Starts recording when the session is stopped and a document is active. Dictation and
        /// spelling require the cursor to be in an editable region of the host; outside one, a
        /// modal message is shown and nothing is recorded. Nothing is recorded either while the
        /// audio wizard is open or when no recognizer is active. Without an active document, the
        /// command recognizer may still record, which lets voice commands work with no report open.
        /// </summary>
        public sealed override void record(String aAlias)
        {
            if (CDPerformanceLogger.IsDebugEnabled) CDPerformanceLogger.Debug("speechMagicInterface.record started");
            int startTime = Environment.TickCount;

            Logger.Log(123552, string.Format("record State({0}) entered. {1}.", mSession == null ? (object)null : mSession.State, DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss:ffff")));

            if (isShowingMustDictateInsideEditableRegionMessageBox) return;

            //only able to record if a document has been opened
            if (mSession != null && mSession.ActiveDocument != null &&
                mSession.State == SessionState.sstStopped)
            {

                // Command mode skips the editable-region check; only dictation and spelling are
                // tested.
                if (mActiveRecognizer == Recognizer.Dictation || mActiveRecognizer == Recognizer.Spelling)
                {
                    int isEditableRegionStartTime = Environment.TickCount;
                    if (CDPerformanceLogger.IsDebugEnabled) CDPerformanceLogger.Debug("speechMagicInterface.record checking if the region is editable");
                    if (!_ReportingSystem.IsEditableRegion())
                    {
                        Logger.Log(123553, "record not in editable region.");
                        isShowingMustDictateInsideEditableRegionMessageBox = true;
                        TopMostMessageBox.Show("Must dictate inside an editable region.");
                        isShowingMustDictateInsideEditableRegionMessageBox = false;
                        return;
                    }
                    else
                    {
                        int isEditableRegionEndTime = Environment.TickCount;
                        if (CDPerformanceLogger.IsDebugEnabled) CDPerformanceLogger.Debug(String.Format("speechMagicInterface.record region is editable. Elapsed: {0} ms", (isEditableRegionEndTime - isEditableRegionStartTime)));
                    }
                }

                if ((AudioWizard != null) && (isAudioWizardOpen == true))
                {
                    Logger.Log(123553, "record cannot record while audio wizard is open.");
                }
                else
                {
                    if (mSession.ActiveRecognizer != null)
                    {
                        if (CDPerformanceLogger.IsDebugEnabled) CDPerformanceLogger.Debug("speechMagicInterface.record insert space");
                        int insertSpaceStartTime = Environment.TickCount;
                        // Only dictation inserts a space in the host before recording.
                        // mSession_OnStateChanged and the field navigation commands call
                        // RemoveSpace on the host.
                        Logger.Log(123552, string.Format("Befor InsertSpace(). {0}.", DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss:ffff")));

                        //SM #446 step dictation adding extra spaces
                        if (mActiveRecognizer == Recognizer.Dictation)
                            ReportingSystem.InsertSpace();

                        Logger.Log(123552, string.Format("After InsertSpace(). {0}.", DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss:ffff")));
                        int insertSpaceEndTime = Environment.TickCount;
                        if (CDPerformanceLogger.IsDebugEnabled) CDPerformanceLogger.Debug(String.Format("speechMagicInterface.record insert space ended. Elapsed: {0} ms", (insertSpaceEndTime - insertSpaceStartTime)));
                        if (CDPerformanceLogger.IsDebugEnabled) CDPerformanceLogger.Debug("speechMagicInterface.record record start");
                        int recordStart = Environment.TickCount;
                        if (BeforeRecording != null)
                        {
                            BeforeRecording(this, System.EventArgs.Empty);
                        }
                        // If the start fails, BeforeStopRecording is raised to pair with
                        // BeforeRecording, the error is logged and the exception is thrown again.
                        try
                        {
                            Audio.Record();
                        }
                        catch (Exception ex)
                        {
                            if (BeforeStopRecording != null)
                            {
                                BeforeStopRecording(this, System.EventArgs.Empty);
                            }
                            LoggerSM.Error(String.Format("record: error has occured. check if the mic is connected. ex = {0}", ex.ToString()));
                            throw ex;
                        }
                        // The flags are set only after Audio.Record has returned. stop and the
                        // stopped state clear IsRecordingOn again.
                        IsSpeechRecorderOn = IsRecordingOn = true;
                        int recordEnd = Environment.TickCount;
                        if (CDPerformanceLogger.IsDebugEnabled) CDPerformanceLogger.Debug(String.Format("speechMagicInterface.record record ended. Elapsed: {0} ms", (recordEnd - recordStart)));

                    }
                    else
                    {
                        Logger.Log(123553, "record active recognizer is null.");
                    }
                    bPendingRecord = false;
                    Logger.Log(123552, string.Format("record exit. {0}.", DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss:ffff")));

                    int endTime = Environment.TickCount;
                    if (CDPerformanceLogger.IsDebugEnabled) CDPerformanceLogger.Debug(String.Format("speechMagicInterface.record ended. elapsed: {0} ms", (endTime - startTime)));
                }
            }
            else
            {
                // Recording was not possible in document mode. If the command recognizer exists,
                // is the active one and the session is stopped, recording starts anyway for
                // commands, for example when no report is open.
                int cantRecordEndTime = Environment.TickCount;
                if (CDPerformanceLogger.IsDebugEnabled) CDPerformanceLogger.Debug(String.Format("speechMagicInterface.record record cannot start, method ended. elapsed: {0} ms", (cantRecordEndTime - startTime)));
                Logger.Log(123552, "record cannot start.");
                //activate Command Recognizer when Dictation fails to activate
                if ((mSession != null) && (myCommandRecognizer != null) && (mSession.ActiveRecognizer != null) && (ActiveRecognizer == Recognizer.Command) && (this.mSession.State == SessionState.sstStopped))
                {
                    Logger.Log(123552, string.Format("record try in command mode. {0}.", DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss:ffff")));
                    if (CDPerformanceLogger.IsDebugEnabled) CDPerformanceLogger.Debug("speechMagicInterface.record calling Audio.Record");
                    int audioRecordStart = Environment.TickCount;
                    if (BeforeRecording != null)
                    {
                        BeforeRecording(this, System.EventArgs.Empty);
                    }
                    try
                    {
                        Audio.Record();
                    }
                    catch (Exception ex)
                    {
                        if (BeforeStopRecording != null)
                        {
                            BeforeStopRecording(this, System.EventArgs.Empty);
                        }
                        LoggerSM.Error(String.Format("record: error has occured. check if the mic is connected. ex = {0}", ex.ToString()));
                        throw ex;
                    }
                    IsSpeechRecorderOn = IsRecordingOn = true;
                    int audioRecordEnd = Environment.TickCount;
                    if (CDPerformanceLogger.IsDebugEnabled) CDPerformanceLogger.Debug(String.Format("speechMagicInterface.record Audio.Record ended. Elapsed: {0} ms", (audioRecordEnd - audioRecordStart)));

                }
                Logger.Log(123552, string.Format("record exit. {0}.", DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss:ffff")));

                int endTime = Environment.TickCount;
                if (CDPerformanceLogger.IsDebugEnabled) CDPerformanceLogger.Debug(String.Format("speechMagicInterface.record ended. elapsed: {0} ms", (endTime - startTime)));

            }
        }
        /// <summary>
        /// Clears the recording flags at once and asks the audio to stop only while playing or
        /// recording. The session reports sstStopped later through mSession_OnStateChanged, where
        /// deferred work runs. Pending rewind and fast forward are cleared here, so rewind and
        /// fastForward set their flag after calling stop.
        /// </summary>
        public sealed override void stop(String aAlias)
        {
            Logger.Log(123552, string.Format("stop State({0}) entered. {1}.", mSession == null ? (object)null : mSession.State, DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss:ffff")));

            if (mSession == null)
            {
                Logger.Log(123552, "stop session is null.");
            }
            else
            {
                IsSpeechRecorderOn = IsRecordingOn = false;
                if ((mSession.State == SessionState.sstPlaying) ||
                    (mSession.State == SessionState.sstRecording))
                {

                    if (mSession.State != SessionState.sstStopped)
                    {
                        try
                        {
                            if (BeforeStopRecording != null)
                            {
                                BeforeStopRecording(this, System.EventArgs.Empty);
                            }
                            Audio.Stop();
                        }
                        catch (Exception ex)
                        {
                            Logger.Log(123552, " Audio.Stop failed, ex=" + ex);
                        }
                    }
                }
                pendingFForward = false;
                pendingRewind = false;
                Logger.Log(123552, string.Format("stop exit. {0}.", DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss:ffff")));
            }
        }

        /// <summary>
        /// Rewinds at once when the session is stopped with an active document. Otherwise it stops
        /// first and sets pendingRewind after that call, because stop clears the flag.
        /// mSession_OnStateChanged calls rewind again when the session is stopped.
        /// </summary>
        public sealed override void rewind(String aAlias)
        {
            Logger.Log(123552, string.Format("rewind State({0}) entered. {1}.",
                mSession == null ? (object)null : mSession.State, DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss:ffff")));

            if (mSession != null && mSession.ActiveDocument != null &&
                (mSession.State == SessionState.sstStopped))
            {
                Audio.FastRewind();
                pendingRewind = false;
                Logger.Log(123552, string.Format("rewind exit. {0}.",
                    DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss:ffff")));
            }
            else
            {
                stop("");
                pendingRewind = true;
                Logger.Log(123552, "rewind pending.");
            }
        }
        /// <summary>
        /// Same pattern as rewind, using pendingFForward.
        /// </summary>
        public sealed override void fastForward(String aAlias)
        {
            Logger.Log(123552, string.Format("fastForward State({0}) entered. {1}.", mSession == null ? (object)null : mSession.State, DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss:ffff")));

            if (mSession != null && mSession.ActiveDocument != null &&
                 mSession.State == SessionState.sstStopped)
            {
                Audio.FastForward();
                pendingFForward = false;
                Logger.Log(123552, string.Format("fastForward exit. {0}.", DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss:ffff")));
            }
            else
            {
                stop("");
                pendingFForward = true;
                Logger.Log(123552, "fastForward pending.");
            }
        }

        /// <summary>
        /// Stops the session, sets the active document's audio position, moves the text cursor to
        /// the same position so text and audio agree, and raises the seek event. If either call
        /// throws, both are tried once more, and a second failure is only logged. Without a session
        /// or active document nothing happens.
        /// </summary>
        public sealed override void seekToPos(int posToSeek, String aAlias)
        {
            PerformanceLogger.Log("CD - PerformanceLog", "Thread ID: " + Thread.CurrentThread.ManagedThreadId + " " + "speechMagicInterface seekToPos started");
            Stopwatch speechMagicInterface_seekToPos_stopwatch = new Stopwatch();
            speechMagicInterface_seekToPos_stopwatch.Start();

            try
            {
                LoggerSM.Debug("seekToPos has started");

                if (mSession != null && mSession.ActiveDocument != null)
                {
                    LoggerSM.Debug("seekToPos - mSession != null & mSession.ActiveDocument != null");

                    LoggerSM.Debug("seekToPos - before stopping mic");
                    this.stop(aAlias);
                    LoggerSM.Debug("seekToPos - after stopping mic");

                    try
                    {
                        LoggerSM.Debug(String.Format("seekToPos - set audio position = {0}", posToSeek));
                        ((IStandardDocument)mSession.ActiveDocument).AudioPosition = posToSeek;
                        LoggerSM.Debug(String.Format("seekToPos - MoveTextCursorTo, position = {0}", posToSeek));
                        ((IStandardDocument)(mSession.ActiveDocument)).MoveTextCursorTo(posToSeek);

                        LoggerSM.Debug("seekToPos - RaiseOnSeekEvent");
                        base.RaiseOnSeekEvent();
                    }
                    catch (Exception ex)
                    {
                        try
                        {
                            LoggerSM.Debug(String.Format("seekToPos - first attempt failed. error = {0}", ex.ToString()));

                            LoggerSM.Debug(String.Format("seekToPos - set audio position = {0}", posToSeek));
                            ((IStandardDocument)mSession.ActiveDocument).AudioPosition = posToSeek;
                            LoggerSM.Debug(String.Format("seekToPos - MoveTextCursorTo, position = {0}", posToSeek));
                            ((IStandardDocument)(mSession.ActiveDocument)).MoveTextCursorTo(posToSeek);

                            LoggerSM.Debug("seekToPos - RaiseOnSeekEvent");
                            base.RaiseOnSeekEvent();
                        }
                        catch (Exception exSeek)
                        {
                            LoggerSM.Error(String.Format("seekToPos - second attempt field. error = {0}", exSeek.ToString()));
                        }
                    }
                }
                LoggerSM.Debug("seekToPos has ended");

            }
            finally
            {
                PerformanceLogger.Log("CD - PerformanceLog", "Thread ID: " + Thread.CurrentThread.ManagedThreadId + " " + "speechMagicInterface seekToPos finished and took: " + speechMagicInterface_seekToPos_stopwatch.ElapsedMilliseconds);
                speechMagicInterface_seekToPos_stopwatch.Stop();
                speechMagicInterface_seekToPos_stopwatch = null;
            }
        }

        /// <summary>
        /// Releases the document of aAlias. If that document is still busy, the alias is stored in
        /// mAlias, pendingCloseDocument is set and stop is called; mSession_OnStateChanged calls
        /// close(mAlias) once the session is stopped. Otherwise the active document is detached and
        /// the host dropped. Both documents are then closed or removed from the editor and their
        /// COM references released, the entry is removed and mAlias is set to null.
        /// </summary>
        public sealed override void close(String aAlias)
        {
            PerformanceLogger.Log("CD - PerformanceLog", "Thread ID: " + Thread.CurrentThread.ManagedThreadId + " " + "speechMagicInterface close started");
            Stopwatch speechMagicInterface_close_stopwatch = new Stopwatch();
            speechMagicInterface_close_stopwatch.Start();

            try
            {
                Logger.Log(123552, "close entered.");
                mAlias = aAlias;

                //switch off visual guard because there is no need for correction anymore
                if (tVisualGuard != null)
                    tVisualGuard.Stop();

                if (mSession != null)
                {
                    //SM#314 fix memory leak in close>>
                    if (mSession.ActiveDocument != null)
                    {
                        // Any state other than stopped defers the close. Returning here skips the
                        // teardown and the timer restart below.
                        if (mSession.State != SessionState.sstStopped)
                        {
                            pendingCloseDocument = true;
                            stop("");
                            Logger.Log(123552, "close pending.");
                            return;
                        }
                        else
                            mSession.ActiveDocument = null;
                    }
                }
                // Goes through the setter, so the trainer click handler is unhooked from the old
                // host.
                ReportingSystem = null;

                if (mDocumentObjects.ContainsKey(mAlias))
                {
                    if (mDocumentObjects[mAlias].myIDocument != null)
                    {
                        mDocumentObjects[mAlias].myIDocument.Close();
                        if (Marshal.IsComObject(mDocumentObjects[mAlias].myIDocument)) Marshal.ReleaseComObject(mDocumentObjects[mAlias].myIDocument);
                        mDocumentObjects[mAlias].myIDocument = null;
                    }

                    // The editor document is removed by its id before its COM reference is
                    // released.
                    if (mEditor != null && mDocumentObjects[mAlias].myITextDocument != null)
                    {
                        mEditor.RemoveDocument(mDocumentObjects[mAlias].myITextDocument.Id);
                        if (Marshal.IsComObject(mDocumentObjects[mAlias].myITextDocument)) Marshal.ReleaseComObject(mDocumentObjects[mAlias].myITextDocument);
                        mDocumentObjects[mAlias].myITextDocument = null;
                    }
                }

                mDocumentObjects.Remove(mAlias);

                mAlias = null;

                //restart the guard - if open is called before another close, alias != null and the guard will not start
                //in completeopen
                if (tVisualGuard != null)
                    tVisualGuard.Start();

            }
            finally
            {
                PerformanceLogger.Log("CD - PerformanceLog", "Thread ID: " + Thread.CurrentThread.ManagedThreadId + " " + "speechMagicInterface close finished and took: " + speechMagicInterface_close_stopwatch.ElapsedMilliseconds);
                speechMagicInterface_close_stopwatch.Stop();
                speechMagicInterface_close_stopwatch = null;
            }
        }

        public sealed override void save(string aFilename, String aAlias)
        {
            save(aFilename, aAlias, true);
        }

        /// <summary>
        /// Writes the current document's recognition and audio files and its text document. The
        /// alias argument is replaced by mAlias, so the current document is always the one saved.
        /// While the session is stopped, the session document is locked for the whole write and
        /// unlocked in finally, even after an error. In any other state stop is called. If the
        /// session is then already stopped the save runs at once; otherwise pendingSave makes
        /// mSession_OnStateChanged save later with aResetAudioLength true.
        /// </summary>
        public void save(string aFilename, String aAlias, bool aResetAudioLength)
        {
            PerformanceLogger.Log("CD - PerformanceLog", "Thread ID: " + Thread.CurrentThread.ManagedThreadId + " " + "speechMagicInterface save started");
            Stopwatch speechMagicInterface_save_stopwatch = new Stopwatch();
            speechMagicInterface_save_stopwatch.Start();

            try
            {
                Logger.Log(123552, string.Format("save aFilename({0}) aAlias({1}) aResetAudioLength({2}) State({3}).",
                    aFilename, aAlias, aResetAudioLength, mSession.State));

                aAlias = mAlias;

                if (mSession.State == SessionState.sstStopped)
                {
                    try
                    {
                        // The host audits its document map before anything is written.
                        _ReportingSystem.AuditDocumentMap();
                        mSession.ActiveDocument.Locked = true;

                        try
                        {
                            PerformanceLogger.Log("CD - PerformanceLog", "Thread ID: " + Thread.CurrentThread.ManagedThreadId + " " + "speechMagicInterface save ((IStandardDocument)mSession.ActiveDocument).Save started");
                            Stopwatch speechMagicInterface_save_SAVE_stopwatch = new Stopwatch();
                            speechMagicInterface_save_SAVE_stopwatch.Start();
                            ((IStandardDocument)mSession.ActiveDocument).Save(mDocumentObjects[aAlias].mySrrFileName, mDocumentObjects[aAlias].myWavFileName);

                            PerformanceLogger.Log("CD - PerformanceLog", "Thread ID: " + Thread.CurrentThread.ManagedThreadId + " " + "speechMagicInterface save ((IStandardDocument)mSession.ActiveDocument).Save finished and took: " + speechMagicInterface_save_SAVE_stopwatch.ElapsedMilliseconds);
                            speechMagicInterface_save_SAVE_stopwatch.Stop();
                            speechMagicInterface_save_SAVE_stopwatch = null;
                            // With aResetAudioLength false the old baseline is kept, so isDirty
                            // and isAudioChanged still report the audio change after the save.
                            if (aResetAudioLength)
                                mAudioLengthBegin = mSession.ActiveDocument.AudioFileLength;
                            Logger.Log(123552, "save after saving wav/srr.");
                        }
                        catch (Exception ex)
                        {
                            // The error text names both files before the exception is rethrown to
                            // the caller.
                            String eid = mDocumentObjects[aAlias].mySrrFileName + " and " + mDocumentObjects[aAlias].myWavFileName + " " + ex;
                            Logger.Log(100464, eid);
                            throw;
                        }

                        try
                        {
                            PerformanceLogger.Log("CD - PerformanceLog", "Thread ID: " + Thread.CurrentThread.ManagedThreadId + " " + "speechMagicInterface save _ReportingSystem.ClearAllHiddenText started");
                            Stopwatch speechMagicInterface_save_reportingSystemClearAllHiddenText_stopwatch = new Stopwatch();
                            speechMagicInterface_save_reportingSystemClearAllHiddenText_stopwatch.Start();
                            // Hidden text is cleared in the host before the text document is
                            // written to the document file.
                            _ReportingSystem.ClearAllHiddenText();
                            PerformanceLogger.Log("CD - PerformanceLog", "Thread ID: " + Thread.CurrentThread.ManagedThreadId + " " + "speechMagicInterface save _ReportingSystem.ClearAllHiddenText finished and took: " + speechMagicInterface_save_reportingSystemClearAllHiddenText_stopwatch.ElapsedMilliseconds);
                            speechMagicInterface_save_reportingSystemClearAllHiddenText_stopwatch.Stop();
                            speechMagicInterface_save_reportingSystemClearAllHiddenText_stopwatch.Reset();

                            PerformanceLogger.Log("CD - PerformanceLog", "Thread ID: " + Thread.CurrentThread.ManagedThreadId + " " + "speechMagicInterface mDocumentObjects[aAlias].myITextDocument.Save started");
                            speechMagicInterface_save_reportingSystemClearAllHiddenText_stopwatch.Start();
                            mDocumentObjects[aAlias].myITextDocument.Save(
                                            mDocumentObjects[aAlias].myDocFileName);
                            PerformanceLogger.Log("CD - PerformanceLog", "Thread ID: " + Thread.CurrentThread.ManagedThreadId + " " + "speechMagicInterface save mDocumentObjects[aAlias].myITextDocument.Save finished and took: " + speechMagicInterface_save_reportingSystemClearAllHiddenText_stopwatch.ElapsedMilliseconds);
                            speechMagicInterface_save_reportingSystemClearAllHiddenText_stopwatch.Stop();
                            speechMagicInterface_save_reportingSystemClearAllHiddenText_stopwatch = null;

                            //SM 536
                            ReportingSystem.Saved = false;
                            Logger.Log(123552, "save after saving doc.");
                        }
                        catch (Exception ex)
                        {
                            String eid = mDocumentObjects[aAlias].myDocFileName + " " + ex;
                            Logger.Log(100464, eid);
                            throw;
                        }
                    }
                    finally
                    {
                        mSession.ActiveDocument.Locked = false;
                    }
                    Logger.Log(123552, "save exit.");
                }
                else if (mSession.State == SessionState.sstRecording)
                {
                    stop(aAlias);
                    if (mSession.State == SessionState.sstStopped)
                        save(aFilename, aAlias);
                    else
                        pendingSave = true;    //saved when the stop is reported
                }
                else
                {
                    stop(aAlias);
                    if (mSession.State == SessionState.sstStopped)
                        save(aFilename, aAlias);
                    else
                        pendingSave = true;    //saved when the stop is reported
                }
            }
            finally
            {
                PerformanceLogger.Log("CD - PerformanceLog", "Thread ID: " + Thread.CurrentThread.ManagedThreadId + " " + "speechMagicInterface save finished and took: " + speechMagicInterface_save_stopwatch.ElapsedMilliseconds);
                speechMagicInterface_save_stopwatch.Stop();
                speechMagicInterface_save_stopwatch = null;
            }
        }

        /// <summary>
        /// Deletes the audio between iStart and iEnd through the shared SmAudio object, which
        /// InitAudio must have set.
        /// </summary>
        public sealed override void delete(String aAlias, int iStart, int iEnd)
        {
            Logger.Log(123552, string.Format("delete entered({0},{1}).", iStart, iEnd));
            mSmAudio.DeleteFromTo(iStart, iEnd);
            Logger.Log(123552, "delete exit.");
        }

        /// <summary>
        /// Overwriting is plain recording from the current position.
        /// </summary>
        public sealed override void overwrite(String aAlias)
        {
            record(aAlias);
        }

        /// <summary>
        /// Recomputes the three file names of the current alias from the new file name, then saves
        /// there.
        /// </summary>
        public void SaveAs(string fileName)
        {
            Logger.Log(123552, "SaveAs fileName=" + fileName);
            RetrieveFileNames(fileName, mAlias);
            save(fileName, mAlias);
        }

        #region SpeechMagic Profile and Grammar Load

        // Synchronize user; Download user profile from server
        /// <summary>
        /// Synchronize user with the remote server.
        ///  </summary>
        public bool Synchronize()
        {
            // Downloads the user profile for User with the profile's input channel and context. An
            // exception is logged and gives false instead of propagating.
            if (LoggerSM.IsDebugEnabled) LoggerSM.Debug("function Synchronize (Download User Profile) start.User:" + User);
            bool retVal = true;
            try
            {
                retVal = HighLevelSyncClient.DownloadUserProfile(User, mUserProfile.InputChannel, mUserProfile.Context);
            }
            catch (Exception e)
            {
                LoggerSM.Error(String.Format("Exception was thrown while Synchronize {0}.", e.ToString()));
                return false;
            }
            if (LoggerSM.IsDebugEnabled) LoggerSM.Debug("function Synchronize end");
            return retVal;
        }

        public bool SynchronizeCache(string aContext)
        {
            // Synchronises the local user cache; aContext is only written to the log. An exception
            // is logged and gives false.
            if (LoggerSM.IsDebugEnabled) LoggerSM.Debug("function SynchronizeCache start.User:" + User + " Context:" + aContext);
            bool retVal = true;
            try
            {
                retVal = HighLevelSyncClient.SynchronizeCache();
            }
            catch (Exception e)
            {
                LoggerSM.Error(String.Format("Exception was thrown while SynchronizeCache {0}.", e.ToString()));
                return false;
            }
            if (LoggerSM.IsDebugEnabled) LoggerSM.Debug("function SynchronizeCache end.success =" + retVal.ToString());
            return retVal;
        }
        #endregion

        #region RegisterForAdaptation
        /// <summary>
        /// Copies the current report's recognition, audio and document files into an "SM
        /// Adaptation" folder next to the recognition file, then uploads them as adaptation data on
        /// a separate thread. An empty alias is replaced by the document file name without
        /// extension, which finds an entry only when the alias equals that name. Both the
        /// recognition and the audio file must exist; otherwise only a log entry is written.
        /// </summary>
        public void RegisterForAdaptation(string aAlias)
        {
            PerformanceLogger.Log("CD - PerformanceLog", "Thread ID: " + Thread.CurrentThread.ManagedThreadId + " " + "speechMagicInterface RegisterForAdaptation started");
            Stopwatch speechMagicInterface_RegisterForAdaptation_stopwatch = new Stopwatch();
            speechMagicInterface_RegisterForAdaptation_stopwatch.Start();

            try
            {
                Logger.Log(123552, "RegisterForAdaptation entered.");
                if (aAlias == "")
                {
                    aAlias = Path.GetFileNameWithoutExtension(mDocumentObjects[mAlias].myDocFileName);
                }
                Logger.Log(123552, "RegisterForAdaptation aAlias=" + aAlias);

                if (File.Exists(mDocumentObjects[aAlias].mySrrFileName) &
                    File.Exists(mDocumentObjects[aAlias].myWavFileName))
                {
                    PerformanceLogger.Log("CD - PerformanceLog", "Thread ID: " + Thread.CurrentThread.ManagedThreadId + " " + "speechMagicInterface RegisterForAdaptation CopyFiles started");
                    Stopwatch speechMagicInterface_RegisterForAdaptation_copyFiles_stopwatch = new Stopwatch();
                    speechMagicInterface_RegisterForAdaptation_copyFiles_stopwatch.Start();
                    String dropBox = Path.GetDirectoryName(
                        mDocumentObjects[aAlias].mySrrFileName) + @"\SM Adaptation\";
                    if (!Directory.Exists(dropBox)) Directory.CreateDirectory(dropBox);
                    // Copies get an "_adpt" suffix, so "report.srr" becomes "SM
                    // Adaptation\report_adpt.srr". File.Copy does not overwrite, so a copy left
                    // behind makes it throw.
                    String adpSrrFileName = dropBox + Path.GetFileName(
                        mDocumentObjects[aAlias].mySrrFileName).Replace(@".srr", @"_adpt.srr");
                    String adpWavFileName = dropBox + Path.GetFileName(
                        mDocumentObjects[aAlias].myWavFileName).Replace(@".wav", @"_adpt.wav");
                    String adpDocFileName = dropBox + Path.GetFileName(
                        mDocumentObjects[aAlias].myDocFileName).Replace(@".doc", @"_adpt.doc");
                    File.Copy(mDocumentObjects[aAlias].mySrrFileName, adpSrrFileName);
                    File.Copy(mDocumentObjects[aAlias].myWavFileName, adpWavFileName);
                    File.Copy(mDocumentObjects[aAlias].myDocFileName, adpDocFileName);
                    PerformanceLogger.Log("CD - PerformanceLog", "Thread ID: " + Thread.CurrentThread.ManagedThreadId + " " + "speechMagicInterface RegisterForAdaptation CopyFiles finished and took: " + speechMagicInterface_RegisterForAdaptation_copyFiles_stopwatch.ElapsedMilliseconds);
                    speechMagicInterface_RegisterForAdaptation_copyFiles_stopwatch.Stop();
                    speechMagicInterface_RegisterForAdaptation_copyFiles_stopwatch = null;
                    //SM 311 - memory leak fix
                    Thread regThread = new Thread(new ThreadStart(
                        delegate()
                        {
                            PerformanceLogger.Log("CD - PerformanceLog", "Thread ID: " + Thread.CurrentThread.ManagedThreadId + " " + "speechMagicInterface RegisterForAdaptation Thread started");
                            Stopwatch speechMagicInterface_RegisterForAdaptation_thread_stopwatch = new Stopwatch();
                            speechMagicInterface_RegisterForAdaptation_thread_stopwatch.Start();
                            // The upload is named by the alias followed by an underscore and
                            // fourteen digits for day, month, year, hour, minute and second.
                            try
                            {
                                HighLevelSyncClient.SynchronizeAdaptationDataDictiation(
                                    aAlias + System.DateTime.Now.ToString("_ddMMyyyyHHmmss"),
                                    adpSrrFileName,
                                    adpWavFileName,
                                    adpDocFileName);
                            }
                            catch (Exception ex)
                            {
                                Logger.Log(100475, "Unable to register for adaptation: " + ex);
                                LoggerSM.Error("Unable to register for adaptation: " + ex.ToString());
                            }
                            // The copies are deleted whether or not the upload succeeded; upload
                            // failures are only logged.
                            if (File.Exists(adpSrrFileName)) File.Delete(adpSrrFileName);
                            if (File.Exists(adpWavFileName)) File.Delete(adpWavFileName);
                            if (File.Exists(adpDocFileName)) File.Delete(adpDocFileName);
                            PerformanceLogger.Log("CD - PerformanceLog", "Thread ID: " + Thread.CurrentThread.ManagedThreadId + " " + "speechMagicInterface RegisterForAdaptation Thread finished and took: " + speechMagicInterface_RegisterForAdaptation_thread_stopwatch.ElapsedMilliseconds);
                            speechMagicInterface_RegisterForAdaptation_thread_stopwatch.Stop();
                            speechMagicInterface_RegisterForAdaptation_thread_stopwatch = null;
                        }));
                    regThread.Start();
                }
                else
                {
                    Logger.Log(100476);
                }

                Logger.Log(123552, "RegisterForAdaptation exit.");
            }
            finally
            {
                PerformanceLogger.Log("CD - PerformanceLog", "Thread ID: " + Thread.CurrentThread.ManagedThreadId + " " + "speechMagicInterface RegisterForAdaptation finished and took: " + speechMagicInterface_RegisterForAdaptation_stopwatch.ElapsedMilliseconds);
                speechMagicInterface_RegisterForAdaptation_stopwatch.Stop();
                speechMagicInterface_RegisterForAdaptation_stopwatch = null;
            }
        }
        #endregion

        /// <summary>
        /// Registers the peripheral record button handlers, removing them first so repeated calls
        /// leave one subscription each. It creates a new interactive core object on every call and
        /// creates the session only when none exists.
        /// </summary>
        public override void initialize()
        {
            Logger.Log(123552, "initialize entered.");
            //br 5.1 peripheral integration
            PeripheralControl.OnRecord_Pressed -= new EventHandler(ReportingControllerEvents_RecordPressedEvent);
            PeripheralControl.OnRecord_Released -= new EventHandler(ReportingControllerEvents_RecordReleasedEvent);
            PeripheralControl.OnRecord_Pressed += new EventHandler(ReportingControllerEvents_RecordPressedEvent);
            PeripheralControl.OnRecord_Released += new EventHandler(ReportingControllerEvents_RecordReleasedEvent);
            mInteractiveCore = new InterActiveCoreClass();
            if (mSession == null)
            {
                CreateSession();
            }
            Logger.Log(123552, "initialize exit.");
        }

        /// <summary>
        /// Connects audio. It takes the shared SmAudio object from the provider and creates the
        /// wizard once, then uses the session as the audio object, which pushes VOR level, winding
        /// speed and feedback through the Audio setter. When channel volume, VOR level and master
        /// volume are all positive, the wizard gets the volumes and, if enabled, a volume timer is
        /// created. Otherwise the audio wizard is started so that levels get set. The warning
        /// counter restarts at zero.
        /// </summary>
        public void InitAudio()
        {
            Logger.Log(123552, "InitAudio entered.");
            if (mSmAudio == null)
            {
                mSmAudio = (SmAudio)Velneto.RISr2.Peripherals.SmAudioProvider.Instance.SmAudio;

                if (mAudioWizard == null)
                    mAudioWizard = new SmAudioWizardClass();
            }
            if (Audio == null)
            {
                Audio = (IAudio)mSession;
            }
            if (InputChannelVolume > 0 && VORLevel > 0 && InputMasterVolume > 0)
            {
                //SM #330 AudioWizard silenced when user has never start it up before entering a report
                AudioWizard.InVolumeChannel = InputChannelVolume;
                AudioWizard.InVolumeMaster = InputMasterVolume;

                //UI Control (Volume Control) is open so we need to know if Volume Control controls are displayed
                //if controls are not displayd we need to set volume level on
                //document open, if a report was recovered the tray for this document might be the active one; SetVolume for this tray
                if (mVolumeTimerEnabled)
                {
                    mVolumeTimer = new System.Timers.Timer(200);
                    mVolumeTimer.Elapsed += new System.Timers.ElapsedEventHandler(mSession_SetVolume);
                }
            }
            else
            {

                //SM #330 - AudioWizard silenced when user has never start it up before entering a report
                try
                {
                    // The wizard starts only for users whose authorization for the audio wizard
                    // menu entry succeeds. Errors are logged.
                    if (AuthorizationManager.GetAuthLevelCurrentUser("UI.Navigation.MenuItems.Tools.AudioWizard") == AuthLevelEnum.SUCCESS)
                    {
                        StartAudioWizard();
                    }
                }
                catch (Exception ex)
                {
                    Logger.Log(100480, ex);
                }
            }

            // The getter now reads the speed from the audio object, and the setter stores it in
            // the base value and writes it back, so both copies agree.
            WindingSpeed = WindingSpeed;
            mAudioWarnings = 0;
            Logger.Log(123552, "InitAudio exit.");
        }

        #region OnInitialTraining

        /// <summary>
        /// Runs the initial training dialog for User against the local user cache, with silence
        /// detection taken from the workstation VOR level. The profile language is passed as both
        /// language arguments. Afterwards the cache is synchronised on a background task. Failures
        /// are logged, and for one COM error code the trainer is also closed.
        /// </summary>
        public sealed override void StartInitialTraining()
        {
            Logger.Log(123552, "StartInitialTraining entered.");

            InitialTraining initialTrainer = new InitialTrainingClass();

            try
            {
                initialTrainer.SilenceDetectionLevel = (int)UserPreferenceContainer.getInstance().WorkStation_VORLevel;
                initialTrainer.OpenForCache(User, ref mUserProfile.InputChannel, (LanguageId)mUserProfile.Language,
                    (LanguageId)mUserProfile.Language, ReportingSettings.ReportingSMUserCachePath, Helper.SMUserCacheConnectionString);
                Logger.Log(123552, "StartInitialTraining training was performed.");
                initialTrainer.Close();
                Logger.Log(123552, "StartInitialTraining training was closed.");
                //SM#321 - memory leak
                System.Threading.Tasks.Task tskSyncAfterInitTrain = new System.Threading.Tasks.Task(() =>
                {
                    try
                    {
                        SynchronizeCache("");
                    }
                    catch (Exception exSyncAfterInitTrain)
                    {
                        LoggerSM.Error(String.Format("Exception was thrown while InitialTraining  synchronization {0}.", exSyncAfterInitTrain.ToString()));
                    }
                });
                tskSyncAfterInitTrain.Start();
                Logger.Log(123552, "StartInitialTraining training was synchronized.");
            }
            catch (Exception ex)
            {
                Logger.Log(123553, "StartInitialTraining failed, ex=" + ex);
                if (ex is ExternalException && ((ExternalException)ex).ErrorCode == -2144206045) // There is already an InitialTrainer running?
                {
                    initialTrainer.Close();
                }

            }
            finally { initialTrainer = null; }

            Logger.Log(123552, "StartInitialTraining exit.");
        }

        #endregion

        public string TempStoragePath
        {
            get { return mTempStoragePath; }
            set { mTempStoragePath = value; }
        }

        #region Set-Functions and Get-Properties

        /// <summary>
        /// mSupportUnknownWords, mSelectSayGrammarName and mSelectSaySymbolName are read by
        /// SetTextNonTerminal.
        /// </summary>
        public bool mSupportUnknownWords = false;
        public bool mDocumentLockMode = false;

        public int mWordsBefore = 500;
        public int mWordsAfter = 500;
        public string mSelectSayGrammarName = "command_select";
        public string mSelectSaySymbolName = "TEXT";

        //ReportingSystem used to retreive the document objects
        public WordProxyInf.IReportingSystem ReportingSystem
        {
            get
            {
                return _ReportingSystem;
            }
            // The trainer click handler is moved from the old host to the new one. The new value
            // is stored before completeOpen runs, because completeOpen reads the host's document
            // through _ReportingSystem. completeOpen runs only while an Open is still in progress.
            set
            {
                if (_ReportingSystem != null)
                {
                    //SM #314 memory leak fix
                    _ReportingSystem.OnSpeechAccuracyTrainerClick -= new EventHandler(RunSpeechAccuracyTrainer);
                }
                _ReportingSystem = value;

                if (value != null)
                {
                    //SM #314 memory leak fix
                    _ReportingSystem.OnSpeechAccuracyTrainerClick += new EventHandler(RunSpeechAccuracyTrainer);
                    if (mOpenInProgress)
                        completeOpen(mAlias);
                }
            }
        }

        /// <summary>
        /// Returns a default format. setRecordingFormat ignores its argument.
        /// </summary>
        public sealed override RecordingFormat getRecordingFormat(String aAlias)
        {
            return new RecordingFormat();
        }

        public sealed override void setRecordingFormat(String aAlias, RecordingFormat aRecordingFormat)
        {
        }

        public sealed override int InputMasterVolume
        {
            get => base.InputMasterVolume;
            // Stored in the base value and copied into the audio wizard when one exists.
            // InputChannelVolume below works the same way.
            set
            {
                base.InputMasterVolume = value;
                if (AudioWizard != null)
                    AudioWizard.InVolumeMaster = base.InputMasterVolume;
            }
        }

        public sealed override int InputChannelVolume
        {
            get => base.InputChannelVolume;
            set
            {
                base.InputChannelVolume = value;
                if (AudioWizard != null)
                    AudioWizard.InVolumeChannel = base.InputChannelVolume;
            }
        }

        /// <summary>
        /// With an audio object, the speed is read from it; otherwise from the base value. Setting
        /// always updates the base value first and then the audio object.
        /// </summary>
        public sealed override int WindingSpeed
        {
            get
            {
                if (Audio != null)
                {
                    return Audio.WindingSpeed;
                }
                else
                    return base.WindingSpeed;
            }
            set
            {
                base.WindingSpeed = value;
                if (Audio != null)
                {
                    Audio.WindingSpeed = base.WindingSpeed;
                }
            }
        }

        /// <summary>
        /// Tone, PlaybackSpeed and OutputWaveVolume follow the same pattern against the shared
        /// SmAudio object's global settings.
        /// </summary>
        public override int Tone
        {
            get
            {
                if (mSmAudio != null)
                {
                    return mSmAudio.GlobalTone;
                }
                else
                    return base.Tone;
            }
            set
            {
                base.Tone = value;
                if (mSmAudio != null)
                {
                    mSmAudio.GlobalTone = base.Tone;
                }
            }
        }

        public override int PlaybackSpeed
        {
            get
            {
                if (mSmAudio != null)
                {
                    return mSmAudio.GlobalPlaybackSpeed;
                }
                else
                    return base.PlaybackSpeed;
            }
            set
            {
                base.PlaybackSpeed = value;
                if (mSmAudio != null)
                {
                    mSmAudio.GlobalPlaybackSpeed = base.PlaybackSpeed;
                }
            }
        }

        public sealed override int VORLevel
        {
            get => base.VORLevel;
            set
            {
                base.VORLevel = value;
                if (Audio != null)
                {
                    Audio.VORLevel = base.VORLevel;
                }
            }
        }

        public sealed override bool AcousticFeedback
        {
            get => base.AcousticFeedback;
            set
            {
                base.AcousticFeedback = value;
                if (Audio != null)
                {
                    Audio.AcousticFeedback = base.AcousticFeedback;
                }
            }
        }

        public override int OutputWaveVolume
        {
            set
            {
                base.OutputWaveVolume = value;
                if (mSmAudio != null)
                {
                    mSmAudio.GlobalWaveVolume = base.OutputWaveVolume;
                }
            }
        }

        /// <summary>
        /// Recognizer that this class last made the session's active one. SetActiveRecognizer
        /// compares requests with it and changes it only after a successful switch. CleanUp resets
        /// it to None.
        /// </summary>
        private Recognizer mActiveRecognizer = Recognizer.None;
        public Recognizer ActiveRecognizer
        {
            get
            {
                return mActiveRecognizer;
            }
        }

        /// <summary>
        /// Returns sstIdle without a session. QueueNonVocalCommandDuringRecord treats idle as a
        /// state in which it may record briefly.
        /// </summary>
        public PhilipsState State
        {
            get
            {
                if (mSession != null)
                {
                    return mSession.State;
                }
                return PhilipsState.sstIdle;
            }
        }


        public RunMode _runMode = RunMode.RIS;

        /// <summary>
        /// Language id used in PhoneticTranscribe's fallback when no profile is loaded.
        /// </summary>
        public int myDefaultLanguage = 54;

        public EditModeType EditMode
        {
            // The mode is always stored, but it is handed to the session only while no document is
            // active and none is registered, so a change takes effect for the next document.
            // Errors are logged.
            set
            {
                mEditMode = value;
                try
                {
                    if (mSession != null && mSession.ActiveDocument == null &&
                        this.mDocumentObjects.Count == 0)
                    {
                        if (value == EditModeType.Author)
                        {
                            mSession.DocumentEditMode = DocumentEditMode.dmAuthoring;
                        }
                        else if (value == EditModeType.Correction)
                        {
                            mSession.DocumentEditMode = DocumentEditMode.dmCorrection;
                        }
                    }
                }
                catch (Exception exEditMode)
                {
                    LoggerSM.Error("Exception was thrown while update mSession.DocumentEditMode" + exEditMode.ToString());
                }
            }
            get
            {
                return mEditMode;
            }
        }

        public bool AutoPunctuation
        {
            // Ignored when no dictation recognizer exists yet; a recognizer created later does not
            // receive the value.
            set
            {
                if (myDictationRecognizer != null)
                    myDictationRecognizer.AutoPunctuation = value;
            }
        }

        public string User
        {
            set
            {
                mUser = value;
            }
            get
            {
                return mUser;
            }
        }

        /// <summary>
        /// Exposed in seconds and stored on the audio object in milliseconds. Setting 2 stores
        /// 2000, and a stored 2500 reads back as 2 because integer division truncates. Without an
        /// audio object it reads 0 and ignores writes.
        /// </summary>
        public sealed override int AutoBackspaceIntreval
        {
            get
            {
                if (mAudio != null)
                {
                    return mAudio.AutoBackspaceInterval / 1000;
                }
                else
                    return 0;
            }
            set
            {
                if (mAudio != null)
                {
                    mAudio.AutoBackspaceInterval = value * 1000;
                }
            }
        }
        #endregion

        #region Method Calls
        /// <summary>
        /// Runs the command named by the "cmd" attribute in the host document through RunCommand,
        /// and returns whether it ran without an exception.
        /// </summary>
        public bool HandleWordCommand(SSemanticAttribute[] semanticAttributes)
        {
            string command = (string)Helper.GetAttributeValue("cmd", semanticAttributes);
            Logger.Log(123552, string.Format("HandleWordCommand cmd={0}.", String.IsNullOrEmpty(command) ? "NONE" : command));
            return RunCommand(command);
        }

        /// <summary>
        /// Executes one recognized command. The "id" attribute must be present, since its value is
        /// cast to int. Most ids raise a static event, call a host method or send a key string, and
        /// unknown ids do nothing. Select commands read the first text nonterminal, so
        /// textNonterminalTexts must have an entry for those ids.
        /// </summary>
        private void HandleCommand(SSemanticAttribute[] semanticAttributes, string[] textNonterminalTexts)
        {
            int id = (int)Helper.GetAttributeValue("id", semanticAttributes);
            Logger.Log(123552, string.Format("HandleCommand id={0}.", id));

            switch (id)
            {
                case cmdId_StartCommand:
                    SetActiveRecognizer(Recognizer.Command);
                    break;
                case cmdId_StartDictation:
                    SetActiveRecognizer(Recognizer.Dictation);
                    break;
                // RemoveSpace comes before every cursor move. Field moves run through the host's
                // MoveToJumpField, with true for forward and false for backward.
                case cmdId_NextField:
                    if (MoveToFieldEvent != null)
                    {
                        ReportingSystem.RemoveSpace();
                        ReportingSystem.MoveToJumpField(true);
                    }
                    break;
                case cmdId_PreviousField:
                    if (MoveToFieldEvent != null)
                    {
                        ReportingSystem.RemoveSpace();
                        ReportingSystem.MoveToJumpField(false);
                    }
                    break;
                case cmdId_NamedField:
                    string fName = (string)Helper.GetAttributeValue("name", semanticAttributes);
                    if (MoveToNamedFieldEvent != null)
                    {
                        ReportingSystem.RemoveSpace();
                        MoveToNamedFieldEvent(fName);
                    }
                    break;
                case cmdId_MoveToStart:
                    if (MoveToStartOfFieldEvent != null)
                    {
                        ReportingSystem.RemoveSpace();
                        ReportingSystem.MoveToStartOfField();
                    }
                    break;

                case cmdId_MoveToEnd:
                    if (MoveToEndEvent != null)
                    {
                        ReportingSystem.RemoveSpace();
                        ReportingSystem.MoveToEndOfField();
                    }
                    break;

                case cmdId_MoveNextEnd:
                    if (MoveToNextEndEvent != null)
                    {
                        ReportingSystem.RemoveSpace();
                        MoveToNextEndEvent(this, null);
                    }
                    break;

                case cmdId_InsertMacro:
                    // Shows a fixed notice and then rebuilds the named-field grammar.
                    System.Windows.Forms.MessageBox.Show("Tell Jordan or Morgan that this is still being called. Has to do with autotextPath which has been removed on Jan 08 2008");
                    RebuildNamedFieldGrammar();
                    break;

                case cmdId_InsertAutoText:

                    if (InsertAutoText != null)
                    {
                        // The key names the temporary file: key "17" gives "AT17.tmp", which
                        // DoAutoTextFileReady compares with file event names.
                        mKey = (string)Helper.GetAttributeValue("key", semanticAttributes);

                        mAutoTextCurrentFile = "AT" + mKey + ".tmp";

                        InsertAutoText(mKey);
                    }
                    break;

                case cmdId_InsertNormal:

                    if (InsertNormal != null)
                    {
                        mKey = (string)Helper.GetAttributeValue("key", semanticAttributes);
                        InsertNormal(mKey);
                    }
                    break;

                // Searches forward first and backward only when nothing is found ahead. The text
                // and the forward direction are remembered for SelectAgain.
                case cmdId_Select:
                    storedFindText = textNonterminalTexts[0];
                    _storedDirection = Direction.Forward;
                    if (!mDocumentObjects[mAlias].myITextDocument.FindText(storedFindText, Direction.Forward))
                        mDocumentObjects[mAlias].myITextDocument.FindText(storedFindText, Direction.Backward);
                    break;

                case cmdId_SelectNext:
                    storedFindText = textNonterminalTexts[0];
                    _storedDirection = Direction.Forward;
                    mDocumentObjects[mAlias].myITextDocument.FindText(storedFindText, Direction.Forward);
                    break;

                case cmdId_SelectPrevious:
                    storedFindText = textNonterminalTexts[0];
                    _storedDirection = Direction.Backward;
                    mDocumentObjects[mAlias].myITextDocument.FindText(storedFindText, Direction.Backward);
                    break;

                case cmdId_SelectAgain:
                    mDocumentObjects[mAlias].myITextDocument.FindText(storedFindText, _storedDirection);
                    break;

                case cmdId_SelectArea:
                    break;

                // The selection is deleted in the session document and then in the host, so text
                // and recognition stay in step.
                case cmdId_DeleteThat:
                    ((IStandardDocument)mDocumentObjects[mAlias].myIDocument).DeleteSelection();
                    if (_ReportingSystem != null)
                        _ReportingSystem.DeleteSelection();
                    break;

                case cmdId_DeleteField:
                    if (DeleteFieldEvent != null)
                    {
                        DeleteFieldEvent(this, null);
                    }
                    break;

                case cmdId_RedoWord:
                    if (_ReportingSystem != null && _ReportingSystem.Document != null)
                    {
                        _ReportingSystem.Redo();
                    }
                    break;

                case cmdId_UndoWord:
                    if (_ReportingSystem != null && _ReportingSystem.Document != null)
                    {
                        _ReportingSystem.Undo();
                    }
                    break;

                // ScratchThat on the session document is followed by the length change event.
                case cmdId_ScratchThat:
                    ((IStandardDocument)(mSession.ActiveDocument)).ScratchThat();
                    base.RaiseOnLenghChangeEvent();
                    break;

                case cmdId_UndoScratchThat:
                    ((IStandardDocument)(mSession.ActiveDocument)).UndoScratchThat();
                    break;

                case cmdId_MicrophoneOff:
                    stop("");
                    break;

                case cmdId_InsertImages:
                    if (InsertImagesEvent != null)
                        InsertImagesEvent(this, null);
                    break;

                case cmdId_SignReport:
                    SignReportEvent(this, null);
                    break;

                case cmdId_NextReport:
                    if (NextReportEvent != null)
                        NextReportEvent(this, null);
                    break;

                case cmdId_SignNext:
                    if (SignNextReportEvent != null)
                        SignNextReportEvent(this, null);
                    break;

                case cmdId_SignOneReport:
                    if (SignOneReportEvent != null)
                        SignOneReportEvent(this, null);
                    break;

                case cmdId_SignOneNext:
                    if (SignOneNextReportEvent != null)
                        SignOneNextReportEvent(this, null);
                    break;

                case cmdId_SignTwoReport:
                    if (SignTwoReportEvent != null)
                        SignTwoReportEvent(this, null);
                    break;

                case cmdId_SignTwoNext:
                    if (SignTwoNextReportEvent != null)
                        SignTwoNextReportEvent(this, null);
                    break;

                case cmdId_SignThreeReport:
                    if (SignThreeReportEvent != null)
                        SignThreeReportEvent(this, null);
                    break;

                case cmdId_SignThreeNext:
                    if (SignThreeNextReportEvent != null)
                        SignThreeNextReportEvent(this, null);
                    break;

                case cmdId_PreviousReport:
                    if (PreviousReportEvent != null)
                        PreviousReportEvent(this, null);
                    break;

                case cmdId_ShowDataWindow:
                    if (ShowDataWindowEvent != null)
                    {
                        ShowDataWindowEvent(this, null);
                    }
                    break;

                case cmdId_ShowReport:
                    ShowReportEvent(this, null);
                    break;

                // Key names use the SendKeys notation in braces.
                case cmdId_Backspace:
                    SendKeysEvent(@"{BACKSPACE}");
                    break;

                case cmdId_UpArrow:
                    SendKeysEvent(@"{UP}");
                    break;

                case cmdId_DownArrow:
                    SendKeysEvent(@"{DOWN}");
                    break;

                case cmdId_LeftArrow:
                    SendKeysEvent(@"{LEFT}");
                    break;

                case cmdId_RightArrow:
                    SendKeysEvent(@"{RIGHT}");
                    break;

                case cmdId_PageUp:
                    SendKeysEvent(@"{PGUP}");
                    break;

                case cmdId_PageDown:
                    SendKeysEvent(@"{PGDN}");
                    break;

                case cmdId_Tab:
                    SendKeysEvent(@"{TAB}");
                    break;

                case cmdId_Enter:
                    SendKeysEvent(@"{ENTER}");
                    break;

                case cmdId_Diagnose:
                    DiagnoseEvent(this, null);
                    break;

                case cmdId_ExamDoneWorklist:
                    ExamDoneWorklistEvent(this, null);
                    break;

                case cmdId_TranscribedWorklist:
                    TranscribedWorklistEvent(this, null);
                    break;

                case cmdId_ScheduledWorklist:
                    ScheduledWorklistEvent(this, null);
                    break;

                case cmdId_OrderedWorklist:
                    OrderedWorklistEvent(this, null);
                    break;

                case cmdId_CancelReport:
                    if (CancelReportEvent != null)
                        CancelReportEvent(this, null);
                    break;

                case cmdId_ApplyReport:
                    if (ApplyReportEvent != null)
                        ApplyReportEvent(this, null);
                    break;

                case cmdId_OKReport:
                    if (OKReportEvent != null)
                        OKReportEvent(this, null);
                    break;
                case cmdId_AddendReport:
                    if (AddendReportEvent != null)
                        AddendReportEvent(this, null);
                    break;

                case cmdId_DictatedReport:
                    if (DictatedReportEvent != null)
                        DictatedReportEvent(this, null);
                    break;

                case cmdId_DictatedNext:
                    if (DictatedNextEvent != null)
                        DictatedNextEvent(this, null);
                    break;

                case cmdId_DictatedWorklist:
                    if (DictatedWorklistEvent != null)
                        DictatedWorklistEvent(this, null);
                    break;

                case cmdId_WhatCanISay:
                    WCISEvent(this, null);
                    break;

                case cmdId_AudioWizard: //2, Tools - Audio Wizard
                    StartAudioWizard();
                    break;

                case cmdId_ReportingHelper: //3, Tools - Reporting Reviewer
                    if (ReportingHelperEvent != null)
                        ReportingHelperEvent(this, null);
                    break;
            }
            Logger.Log(123552, "HandleCommand exit.");
        }

        /// <summary>
        /// Looks up inSymbol in the active grammar inGrammar, matching names without regard to
        /// case. Every "display" attribute value of that symbol is inserted as auto text into the
        /// current document. Insert failures are shown in a message box.
        /// </summary>
        private void HandleAutoText(string inGrammar, string inSymbol)
        {
            SGrammarSymbol[] sgs = null;
            SGrammarSymbol sgsTemp;
            string[] grammars = { inGrammar };

            mSession.ActiveRecognizer.GrammarContainer.GetSymbols(GrammarSymbolQueryType.gsqkActiveGrammarsAll, ref grammars, out sgs);

            foreach (SGrammarSymbol templ in sgs)
                if (string.Compare(templ.symbolName, inSymbol, true) == 0)
                {
                    sgsTemp = templ;
                    SGrammarSymbolAttribute[] symbolAttributes = mSession.ActiveRecognizer.GrammarContainer.GetSymbolAttributes(ref sgsTemp);
                    foreach (SGrammarSymbolAttribute attr in symbolAttributes)
                        if (string.Compare(attr.name, "display", true) == 0)
                        {
                            try
                            {
                                ((IStandardDocument)mDocumentObjects[mAlias].myIDocument).InsertAutotextFromString(attr.value);
                            }
                            catch (Exception ex)
                            {
                                System.Windows.Forms.MessageBox.Show(ex.ToString());
                            }
                        }
                }
        }


        /// <summary>
        /// true moves to the next jump point, false to the previous one.
        /// </summary>
        public void Navigate(bool aForward)
        {
            if (aForward)
            {
                NavigateToField(Direction.Forward);
            }
            else
                NavigateToField(Direction.Backward);
        }

        /// <summary>
        /// Navigates to the Jump Point that has a given ID (String representation of Integer). Set the text cursor
        /// to the corresponding place, do not start dictation.
        /// </summary>
        /// <param name="aId">The id of the target jump point. 
        /// In the field representation: SelectArea="0;UID200;TYID8;JPNAME;JPUID" </param>
        public void Navigate(string aId)
        {
            NavigateToField(aId);
        }
        /// <summary>
        /// Finds the area whose attribute key has the value name in the current text document and
        /// moves the cursor there. Errors while going there are only logged.
        /// </summary>
        public void NavigateToField(string name, string key)
        {
            if (mDocumentObjects[mAlias].myITextDocument != null)
            {
                IJumpPointArea smReportArea = (IJumpPointArea)
                    mDocumentObjects[mAlias].myITextDocument.FindAreaByAttribute(key, name);
                if (smReportArea != null)
                {
                    try
                    {
                        smReportArea.GoTo();
                    }
                    catch (Exception ex)
                    {
                        Logger.Log(123552, "NavigateToField throw exception. ex = " + ex);
                    }
                }
            }
        }
        /// <summary>
        /// Works on any Word document by wrapping it in a temporary editor document named "TEMP",
        /// which finally removes and releases again. Because removal is by that fixed name, these
        /// TEMP helpers must not run inside each other. A missing area throws, and navigation
        /// errors are logged and rethrown.
        /// </summary>
        public void NavigateToField(string name, string key, object aWordDoc)
        {
            ITextDocument textDoc = mEditor.NewDocument("TEMP", aWordDoc, true);

            if (textDoc != null)
            {
                try
                {
                    IJumpPointArea smReportArea = (IJumpPointArea)
                        textDoc.FindAreaByAttribute(key, name);
                    if (smReportArea != null)
                    {
                        try
                        {
                            smReportArea.GoTo();
                        }
                        catch (Exception exNav)
                        {
                            Logger.Log(123552, "NavigateToField throw exception. ex = " + exNav);
                            throw;
                        }

                    }
                    else
                    {
                        throw new Exception("The jupmpoint is null");
                    }

                }
                finally
                {
                    mEditor.RemoveDocument("TEMP");
                    if (Marshal.IsComObject(textDoc)) Marshal.ReleaseComObject(textDoc);
                    GC.Collect();
                }
            }
        }

        /// <summary>
        /// Like the overload above, but by area id. The id text is parsed with Int32.Parse, so "12"
        /// finds area 12 and a non-numeric id throws FormatException.
        /// </summary>
        public void NavigateToField(string aId, object aWordDoc)
        {
            ITextDocument textDoc = mEditor.NewDocument("TEMP", aWordDoc, true);

            if (textDoc != null)
            {
                try
                {
                    IJumpPointArea smReportArea = (IJumpPointArea)
                        textDoc.GetArea(Int32.Parse(aId));
                    if (smReportArea != null)
                    {
                        try
                        {
                            smReportArea.GoTo();
                        }
                        catch (Exception exNav)
                        {
                            Logger.Log(123552, "NavigateToField throw exception. ex = " + exNav);
                            throw;
                        }
                    }
                    else
                    {
                        throw new Exception("The jupmpoint is null");
                    }

                }
                finally
                {
                    mEditor.RemoveDocument("TEMP");
                    if (Marshal.IsComObject(textDoc)) Marshal.ReleaseComObject(textDoc);
                    GC.Collect();
                }
            }
        }

        /// <summary>
        /// Navigates in the current document by area id. Errors while going to the area are only
        /// logged.
        /// </summary>
        public void NavigateToField(string aId)
        {
            if (mAlias != "" && mDocumentObjects[mAlias].myITextDocument != null)
            {
                IJumpPointArea smReportArea = (IJumpPointArea)mDocumentObjects[mAlias].myITextDocument.GetArea(
                    Int32.Parse(aId));
                if (smReportArea != null)
                {
                    try
                    {
                        smReportArea.GoTo();
                    }
                    catch (Exception ex)
                    {
                        Logger.Log(123552, "NavigateToField throw exception. ex = " + ex);
                    }
                }
            }
        }

        /// <summary>
        /// Moves to the next jump point area from the cursor in the given direction. Nothing
        /// happens when there is none.
        /// </summary>
        public void NavigateToField(Direction dir)
        {
            if (mDocumentObjects[mAlias].myITextDocument != null)
            {
                IJumpPointArea smReportArea = (IJumpPointArea)
                    mDocumentObjects[mAlias].myITextDocument.GetNextArea(AreaType.atJumpPoint, dir);
                if (smReportArea != null)
                {
                    try
                    {
                        smReportArea.GoTo();
                    }
                    catch (Exception ex)
                    {
                        Logger.Log(123552, "NavigateToField throw exception. ex = " + ex);
                    }
                }
            }
        }

        /// <summary>
        /// Switches the session's active recognizer, always storing the request in
        /// pendingRecognizer. The switch happens at once inside a command handler, or when the
        /// session is stopped and a profile is loaded. Otherwise the session is stopped and
        /// pendingSwitchRecognizer makes mSession_OnStateChanged retry; while stopping, only the
        /// flag is set. Asking for the recognizer that is already active only raises
        /// RecognizerChangedEvent. Exceptions are logged, not thrown.
        /// </summary>
        public void SetActiveRecognizer(Recognizer inRecognizerType)
        {
            PerformanceLogger.Log("CD - PerformanceLog", "Thread ID: " + Thread.CurrentThread.ManagedThreadId + " " + "speechMagicInterface SetActiveRecognizer started");
            Stopwatch speechMagicInterface_SetActiveRecognizer_stopwatch = new Stopwatch();
            speechMagicInterface_SetActiveRecognizer_stopwatch.Start();

            try
            {
                Logger.Log(123552, "SetActiveRecognizer inRecognizerType=" + inRecognizerType);
                pendingRecognizer = inRecognizerType;

                if (mSession != null)
                {
                    if (mSession.State != SessionState.sstStopping & !(mActiveRecognizer == inRecognizerType))
                    {
                        if (bInCommandHandler ||
                            (mSession.State == SessionState.sstStopped &&
                            mActiveRecognizer != inRecognizerType &&
                             this.mUserProfile != null))
                        {
                            switch (inRecognizerType)
                            {
                                case Recognizer.Dictation:
                                    // Dictation needs authoring mode, a dictation recognizer in
                                    // the profile and an active document. The report must also be
                                    // an addendum or have a status key that is neither SignLevel
                                    // nor ApprovedStatusKey. For example, an approved report that
                                    // is not an addendum leaves the active recognizer unchanged
                                    // and raises no event.
                                    if (mSession.DocumentEditMode == DocumentEditMode.dmAuthoring && mUserProfile.DictationRecognizer)
                                    {
                                        if (mSession.ActiveDocument != null)
                                        {
                                            if (mDocumentObjects[mAlias].isAddendum ||
                                                (mDocumentObjects[mAlias].myStatusKey != ((SystemConfiguration)GUIConfiguration.getInstance()).SignLevel &&
                                                mDocumentObjects[mAlias].myStatusKey != ((SystemConfiguration)GUIConfiguration.getInstance()).ApprovedStatusKey))
                                            {
                                                mSession.ActiveRecognizer = myDictationRecognizer;
                                                mActiveRecognizer = Recognizer.Dictation;
                                                Logger.Log(123552, "dictation recognizer enabled");
                                                // The named-field category is rebuilt from the
                                                // host's jump points whenever dictation becomes
                                                // active.
                                                RebuildNamedFieldGrammar();
                                                RecognizerChangedEvent(pendingRecognizer.ToString());
                                            }
                                        }
                                        else
                                        {
                                            Logger.Log(100484);
                                        }
                                    }
                                    break;

                                case Recognizer.Command:
                                    // The command recognizer must have been created by
                                    // InitCommandRecognizer; otherwise the request is dropped.
                                    if (mUserProfile.CommandRecognizer && myCommandRecognizer != null)
                                    {
                                        mSession.ActiveRecognizer = myCommandRecognizer;
                                        mActiveRecognizer = Recognizer.Command;
                                        Logger.Log(123552, "Command recognizer enabled");
                                        RecognizerChangedEvent(pendingRecognizer.ToString());
                                    }
                                    break;

                                case Recognizer.Spelling:
                                    if (mSession.DocumentEditMode == DocumentEditMode.dmAuthoring
                                        && mUserProfile.SpellingRecognizer)
                                    {
                                        if (mSession.ActiveDocument != null)
                                        {
                                            mSession.ActiveRecognizer = mySpellingRecognizer;
                                            mActiveRecognizer = Recognizer.Spelling;
                                            Logger.Log(123552, "Spelling recognizer enabled");
                                            RecognizerChangedEvent(pendingRecognizer.ToString());
                                        }
                                        else
                                        {
                                            Logger.Log(100484);
                                        }
                                    }
                                    break;
                            }//switch

                            if (pendingSwitchRecognizer)
                            {
                                pendingSwitchRecognizer = false;
                            }
                        }
                        else
                        {
                            pendingSwitchRecognizer = true;
                            stop("");
                        }
                    }
                    else
                    {
                        if (mActiveRecognizer == inRecognizerType)
                        {
                            RecognizerChangedEvent(mActiveRecognizer.ToString());
                            return;
                        }
                        else
                        {
                            pendingSwitchRecognizer = true;
                        }
                    }
                }//mSession!=null
            }
            catch (Exception ex)
            {
                Logger.Log(100485, ex);
            }
            finally
            {
                Logger.Log(123552, "SetActiveRecognizer exit.");
                PerformanceLogger.Log("CD - PerformanceLog", "Thread ID: " + Thread.CurrentThread.ManagedThreadId + " " + "speechMagicInterface SetActiveRecognizer finished and took: " + speechMagicInterface_SetActiveRecognizer_stopwatch.ElapsedMilliseconds);
                speechMagicInterface_SetActiveRecognizer_stopwatch.Stop();
                speechMagicInterface_SetActiveRecognizer_stopwatch = null;
            }

        }

        /// <summary>
        /// Runs a command in the host document. Any exception is written to the console and gives
        /// false.
        /// </summary>
        public bool RunCommand(string cmd)
        {
            try
            {
                _ReportingSystem.DocumentRunCmd(cmd);
            }
            catch (Exception e)
            {
                Console.WriteLine("Execution of Word command failed", e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Looks for the category symbol namedFieldCategory in the navigation grammar and fills it.
        /// Only the first match is used.
        /// </summary>
        private void UpdateNamedFieldCategory(IGrammarContainer grammarContainer)
        {
            string[] grammarNames = { namedFieldGrammar };
            SGrammarSymbol[] grammarSymbols = null;
            grammarContainer.GetSymbols(GrammarSymbolQueryType.gsqkAllKindsInSpecifiedGrammars,
                ref grammarNames, out grammarSymbols);

            if (grammarSymbols != null)
            {
                for (int i = 0; i < grammarSymbols.Length; i++)
                {
                    if (grammarSymbols[i].symbolName == namedFieldCategory)
                    {
                        SetNamedFieldCategory(grammarContainer, grammarSymbols[i]);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Builds one category member per voice-enabled jump point of the host's document map and
        /// replaces the whole category with them. A field with neither name nor phonetic text is
        /// skipped. Without phonetic text the first transcription of the name is used, and a field
        /// whose name cannot be transcribed is skipped. When no field qualifies, the category is
        /// left unchanged.
        /// </summary>
        private void SetNamedFieldCategory(IGrammarContainer grammarContainer, SGrammarSymbol grammarSymbol)
        {
            string namedField, phonTrans;
            ArrayList terminals = new ArrayList();

            if (ReportingSystem != null && ReportingSystem.DocumentMap != null)
            {
                foreach (JumpPointField jp in this.ReportingSystem.DocumentMap.JumpPoints)
                {
                    if (jp.VoiceEnabled)
                    {
                        namedField = jp.Name;
                        phonTrans = jp.NamePhonetic;
                        if (string.IsNullOrEmpty(jp.Name) && string.IsNullOrEmpty(jp.NamePhonetic))
                        {
                            continue;
                        }
                        if (string.IsNullOrEmpty(jp.NamePhonetic))
                        {
                            string[] transcription = PhoneticTranscribe(jp.Name);
                            if (transcription != null && transcription.Length > 0)
                                phonTrans = transcription[0];
                            else
                            {
                                continue;
                            }
                        }
                        // For example, a field "Impression" with phonetic text P gives terminal
                        // "Impression", semantic statement name="Impression"; and attribute
                        // PHONETIC="P";.
                        SCategoryMember terminal = new SCategoryMember();
                        terminal.terminal = namedField;
                        terminal.semanticStatements = "name=\"" + namedField + "\";";
                        terminal.symbolAttributeDefinitions = "PHONETIC=\"" + phonTrans + "\";";

                        terminals.Add(terminal);
                    }
                }
            }
            if (terminals.Count > 0)
            {
                SCategoryMember[] terms = new SCategoryMember[terminals.Count];
                for (int i = 0; i < terminals.Count; i++)
                {
                    terms[i] = (SCategoryMember)terminals[i];
                }
                grammarContainer.SetCategoryMembers(ref grammarSymbol,
                                            SetCategoryMode.smReplace,
                                            ref terms);
            }
            terminals.Clear();
        }

        /// <summary>
        /// Refreshes the named-field category when the navigation grammar is among all grammars of
        /// the active recognizer. Without a session or active recognizer it returns at once.
        /// </summary>
        public void RebuildNamedFieldGrammar()
        {
            if (mSession == null || mSession.ActiveRecognizer == null) return;

            IGrammarContainer grammarContainer = mSession.ActiveRecognizer.GrammarContainer;
            string[] grammarNames = grammarContainer.GetGrammars(GrammarQueryType.gqtAll);

            if (grammarNames != null)
            {
                for (int i = 0; i < grammarNames.Length; i++)
                {
                    if (grammarNames[i] == namedFieldGrammar)
                    {
                        UpdateNamedFieldCategory(grammarContainer);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Takes the members from ReportingSystem.DocumentMap, as the parameterless overload does.
        /// </summary>
        public void RebuildNamedFieldGrammar(JumpPointField[] aFields)
        {
            if (mSession == null || mSession.ActiveRecognizer == null) return;

            IGrammarContainer grammarContainer = mSession.ActiveRecognizer.GrammarContainer;
            string[] grammarNames = grammarContainer.GetGrammars(GrammarQueryType.gqtAll);

            if (grammarNames != null)
            {
                for (int i = 0; i < grammarNames.Length; i++)
                {
                    if (grammarNames[i] == namedFieldGrammar)
                    {
                        UpdateNamedFieldCategory(grammarContainer);
                        return;
                    }
                }
            }
        }
        #endregion

        #region Events

        /// <summary>
        /// Session callback for a recognized command. bInCommandHandler is set for its duration so
        /// recognizer switches happen at once. The command text is shown through ShowCommandEvent,
        /// which must have a subscriber. The command's audio is discarded unless its "audible"
        /// attribute is present and not 0; audible=1, for example, keeps it. HandleCommand then
        /// runs, and a stop requested through bCallStop is carried out last.
        /// </summary>
        private void mSession_OnCommand(string grammar, string symbol, string commandText, double confidence,
            ref SSemanticAttribute[] semanticAttributes, ref string[] textNonterminalTexts, ICommandManipulation commandManipulator)
        {
            bInCommandHandler = true;
            Logger.Log(123552, string.Format("mSession_OnCommand - Grammar:{0}; Symbol:{1}; Command:{2}; Confidence:{3}", grammar, symbol, commandText, confidence));
            ShowCommandEvent(commandText);

            foreach (SSemanticAttribute attr in semanticAttributes)
            {
                Logger.Log(123552, string.Format("mSession_OnCommand - {0}={1}", attr.name, attr.value));
            }

            //audio is only kept if the 'audible' framework property of the matching framework command is not equal to 0
            object audible = Helper.GetAttributeValue("audible", semanticAttributes);
            if (audible == null || (int)audible == 0)
                commandManipulator.DiscardAudioInformation();

            HandleCommand(semanticAttributes, textNonterminalTexts);
            bInCommandHandler = false;
            if (bCallStop)
            {
                stop("");
                bCallStop = false;
            }
            Logger.Log(123552, "mSession_OnCommand exit");
        }

        /// <summary>
        /// Session state callback. On sstStopped it removes the host's space, stops the volume
        /// timer and reports zero levels. It then carries out deferred work in a fixed order: save,
        /// activate document, switch recognizer, start wizard, close, rewind, fast forward. Because
        /// save runs before close, a report saved and closed during recording is written before its
        /// documents are released. Finally the seek and stop events are raised. Stopping halts the
        /// timer, and recording starts it.
        /// </summary>
        private void mSession_OnStateChanged(SessionState state)
        {
            Logger.Log(123552, string.Format("coreSession_OnStateChanged - State:{0}", state.ToString("G")));

            switch (state)
            {
                case SessionState.sstStopped:
                    if (_ReportingSystem != null)
                    {
                        _ReportingSystem.RemoveSpace();
                    }
                    if (mVolumeTimer != null)
                    {
                        mVolumeTimer.Stop();
                        RaiseOnSetVolumeEvent(0, 0);
                    }

                    // Cleared before saving, so this stopped state saves only once.
                    if (pendingSave)
                    {
                        pendingSave = false;
                        save("", mAlias);
                    }

                    // pendingSetActiveDocument is cleared by ActivateDictation itself when it
                    // succeeds.
                    if (pendingSetActiveDocument)
                    {
                        ActivateDictation(pendingActivateAlias, pendingStatusKey, null);
                    }

                    if (pendingSwitchRecognizer)
                    {
                        SetActiveRecognizer(pendingRecognizer);
                    }

                    if (pendingStartAudioWizard)
                    {
                        StartAudioWizard();
                    }

                    if (pendingCloseDocument)
                    {
                        pendingCloseDocument = false;
                        close(mAlias);
                    }

                    if (pendingRewind)
                    {
                        rewind("");
                    }
                    if (pendingFForward)
                    {
                        fastForward("");
                    }

                    if (mDebugMode)
                    {
                        System.Console.WriteLine("changed to state idle");
                    }

                    base.RaiseOnSeekEvent();

                    if (mVisualGuardCheck)
                    {
                        VisualGuardCheck();
                    }
                    SetRecordingState(RecordingState.Stopped);
                    IsRecordingOn = false;
                    RaiseOnStopEvent();
                    break;

                case SessionState.sstStopping:
                    if (mVolumeTimer != null)
                    {
                        mVolumeTimer.Stop();
                    }
                    if (mDebugMode)
                    {
                        System.Console.WriteLine("changed to state stopping");
                    }
                    SetRecordingState(RecordingState.Stopping);
                    break;

                case SessionState.sstPlaying:
                    SetRecordingState(RecordingState.Playing);
                    break;

                case SessionState.sstRecording:
                    SetRecordingState(RecordingState.Recording);
                    if (mVolumeTimer != null)
                    {
                        mVolumeTimer.Start();
                    }
                    break;
            }
        }

        /// <summary>
        /// Forwards the session's preview text to subscribers.
        /// </summary>
        private void mSession_OnPreview(string aString)
        {
            if (ShowPreviewEvent != null)
            {
                ShowPreviewEvent(aString);
            }
        }

        /// <summary>
        /// Errors from the session are only logged.
        /// </summary>
        private void mSession_OnError(int aError)
        {
            Logger.Log(123552, "mSession_OnError aError = " + aError);
        }

        /// <summary>
        /// Turns three known warning codes into text and leaves any other code with empty text.
        /// Every warning is counted. Once a non-zero threshold is reached, each further warning
        /// raises AudioErrorThresholdExceededEvent again until InitAudio resets the count; with
        /// threshold 3, the 3rd, 4th and 5th warnings all raise it. The warning is then logged and
        /// passed to RaiseWarningEvent.
        /// </summary>
        private void mSession_OnWarning(int errorCode)
        {
            Logger.Log(123552, "mSession_OnWarning errorCode = " + errorCode);
            string strError = "";
            switch (errorCode)
            {
                case -2144206742:
                    strError = "SM - Input sound too loud";
                    break;
                case -2144206743:
                    strError = "SM - Input sound too noisey";
                    break;
                case -2144206741:
                    strError = "SM - Input sound too quiet";
                    break;
            }
            mAudioWarnings++;
            if (mAudioWarningThreshold != 0 &&
                           mAudioWarnings >= mAudioWarningThreshold)
            {
                if (AudioErrorThresholdExceededEvent != null)
                {
                    AudioErrorThresholdExceededEvent(this, null);
                }
            }
            Logger.Log(100486, strError);
            if (RaiseWarningEvent != null)
            {
                RaiseWarningEvent(strError);
            }
        }

        //br 5.1
        private void ReportingControllerEvents_RecordPressedEvent(object sender, EventArgs e)
        {
            // The peripheral record button starts recording only when the command recognizer
            // exists and no document is active. With a report active, this handler does nothing.
            if (myCommandRecognizer != null && mSession.ActiveDocument == null)
            {
                Logger.Log(123552, "ReportingControllerEvents_RecordPressedEvent call record.");
                record("");
            }
        }

        //br 5.1 peripheral integration
        private void ReportingControllerEvents_RecordReleasedEvent(object sender, EventArgs e)
        {
            // Releasing the peripheral button stops recording under the same condition as the
            // press.
            if (myCommandRecognizer != null && mSession.ActiveDocument == null)
            {
                Logger.Log(123552, "ReportingControllerEvents_RecordPressedEvent call stop.");
                stop("");
            }
        }

        /// <summary>
        /// Elapsed handler of the volume timer, so it runs on a timer thread. It reports the
        /// current signal level and VOR level.
        /// </summary>
        private void mSession_SetVolume(object sender, EventArgs e)
        {
            if (Audio != null)
            {
                Logger.Log(123552, string.Format("mSession_SetVolume entered. {0}.", DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss:ffff")));
                RaiseOnSetVolumeEvent(Audio.SignalLevel, Audio.VORLevel);
            }
        }

        /// <summary>
        /// Sets mAutoTextFileReady when the file named in the event is the auto text file of the
        /// last command.
        /// </summary>
        private void DoAutoTextFileReady(object sender, FileSystemEventArgs e)
        {
            if (e.Name == mAutoTextCurrentFile)
                mAutoTextFileReady = true;
        }

        /// <summary>
        /// Raises InsertAutoText with the last key; the call has no null test.
        /// </summary>
        private void DoCreateAutoText()
        {
            InsertAutoText(mKey);
        }

        /// <summary>
        /// Turns audio state changes into base events: winding raises seek, and playing raises
        /// play. A VOR recording raises the record event only when the last VOR stop was not a play
        /// stop. stVORPlayStop sets the flag and stVORStop clears it, so recording resumed after a
        /// play stop does not signal a new recording.
        /// </summary>
        private void mSession_OnAudioStateChanged(AudioState newAudioState)
        {
            Logger.Log(123552, "mSession_OnAudioStateChanged newAudioState=" + newAudioState);

            switch (newAudioState)
            {
                case AudioState.stRewinding:
                    base.RaiseOnSeekEvent();
                    break;

                case AudioState.stFastForwarding:
                    base.RaiseOnSeekEvent();
                    break;

                case AudioState.stInactive:
                    break;

                case AudioState.stPlaying:
                    base.RaiseOnPlayEvent();
                    break;

                case AudioState.stVORRecording:
                    if (!wasInVORStopState)
                        base.RaiseOnRecordEvent();

                    break;

                case AudioState.stVORStop:
                    wasInVORStopState = false;

                    break;
                case AudioState.stVORPlayStop:
                    wasInVORStopState = true;
                    break;
            }
        }

        #endregion

        /// <summary>
        /// Returns the concept symbols of the given grammars, from the active or the non-active
        /// ones according to bActive. Per-grammar errors returned by the call are logged. An
        /// exception is logged and gives null.
        /// </summary>
        private SGrammarSymbol[] GetConcepts(string[] grammars, bool bActive)
        {
            SGrammarSymbol[] symbols = null;
            GrammarSymbolQueryType queryKind = (bActive == true) ?
                GrammarSymbolQueryType.gsqkActiveGrammarsConceptsOnly :
                GrammarSymbolQueryType.gsqkNonActiveGrammarsConceptsOnly;

            try
            {
                SGrammarErrorInfo[] errInfo = null;
                errInfo = mSession.ActiveRecognizer.GrammarContainer.GetSymbols(queryKind,
                        ref grammars, out symbols);
                if (errInfo != null)
                {
                    foreach (SGrammarErrorInfo err in errInfo)
                    {
                        string strErr = string.Format("SM - GetSymbols error: [grm_name:{0} grm_file:{1} sym:{2} err:{3} msg:{4}]",
                            err.grammarName, err.grammarFile, err.symbolName, err.errorCode.ToString(), err.errorMessage);
                        Velneto.RISr2.Logging.Logger.Log(100487, strErr);

                    }
                }

            }
            catch (Exception e)
            {
                Velneto.RISr2.Logging.Logger.Log(100488, e);
                return null;
            }

            return symbols;
        }

        /// <summary>
        /// Fills the grammar form for the active recognizer. bActive chooses which grammar names
        /// are listed. For those names, both the active and the non-active concepts are added, each
        /// marked accordingly. The tree font follows the user's report body font.
        /// </summary>
        public void AddGrammarsToGrammarForm(GrammarForm grammarForm, bool bActive)
        {
            if (mSession == null || mSession.ActiveRecognizer == null) return;

            GrammarQueryType queryKind = (bActive == true) ?
                GrammarQueryType.gqtActive : GrammarQueryType.gqtNonActive;

            IGrammarContainer grammarContainer = mSession.ActiveRecognizer.GrammarContainer;
            string[] grammarNames = grammarContainer.GetGrammars(queryKind);

            if (grammarNames == null)
            {
                Velneto.RISr2.Logging.Logger.Log(100489, ((bActive == true) ? "activated" : "deactivated") + " grammars loaded");
                return;
            }
            grammarForm.TreeFont = new System.Drawing.Font(UserPreferenceContainer.getInstance().ReportTabBodyFont, UserPreferenceContainer.getInstance().ReportTabBodyFontSize);
            SGrammarSymbol[] concepts = GetConcepts(grammarNames, true);
            AddConceptsToGrammarForm(grammarForm, concepts, true);
            concepts = GetConcepts(grammarNames, false);
            AddConceptsToGrammarForm(grammarForm, concepts, false);
        }

        /// <summary>
        /// For each concept symbol, the "display" attribute becomes the node text, the "type"
        /// attribute becomes its parent, and the symbol's commands become child nodes. A concept
        /// without commands is skipped, and one without attributes is only logged.
        /// </summary>
        private void AddConceptsToGrammarForm(GrammarForm grammarForm, SGrammarSymbol[] symbols, bool bActive)
        {
            if (symbols != null)
            {
                NodeData[] ConceptData = new NodeData[symbols.Length];

                for (int i = 0; i < symbols.Length; i++)
                {
                    ConceptData[i].name = symbols[i].symbolName;
                    ConceptData[i].type = GrammarForm.NodeType.Concept;

                    SGrammarSymbolAttribute[] grammarSymbolAttributes =
                    mSession.ActiveRecognizer.GrammarContainer.GetSymbolAttributes(
                    ref symbols[i]);

                    if (grammarSymbolAttributes != null)
                    {
                        foreach (SGrammarSymbolAttribute attr in grammarSymbolAttributes)
                        {
                            if (string.Compare(attr.name, "display", true) == 0)
                            {
                                ConceptData[i].display = attr.value;
                            }
                            else if (string.Compare(attr.name, "type", true) == 0)
                            {
                                ConceptData[i].parent = attr.value;
                            }
                        }

                        string[] cmds = mSession.ActiveRecognizer.GrammarContainer.GetCommands(ref symbols[i]);
                        if (cmds == null || cmds.Length == 0) continue;
                        NodeData[] nodes = new NodeData[cmds.Length];
                        for (int j = 0; j < cmds.Length; j++)
                            nodes[j] = new NodeData(ConceptData[i].name, cmds[j], cmds[j], GrammarForm.NodeType.Command);

                        grammarForm.AddGrammar(ConceptData[i].parent, ConceptData[i], nodes, bActive);
                    }
                    else
                    {
                        StringBuilder sb = new StringBuilder("No Type and Display attributes found for the ").
                           Append(ConceptData[i].name).Append(" concept ").
                           Append("in  the ").Append(symbols[i].grammarName).Append(".sgf file");
                        Logger.Log(123552, sb);
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the members of the ITEM symbol in the active "ia_mark" grammar with one member
        /// per bookmark name. Each member's semantic statements carry the macro command id, the
        /// bookmark name and aFileName. Underscores become spaces only for transcription; the
        /// terminal keeps them. All transcriptions are joined, each followed by a semicolon, so
        /// ["a","b"] gives PHONETIC = "a;b;";. Replacement errors are logged.
        /// </summary>
        public void AutoTextAddCommandToGrammar(System.Collections.ArrayList aBookMarkList, String aFileName)
        {
            SCategoryMember bookMarkCommand;
            string[] phon;
            SCategoryMember[] terms = new SCategoryMember[aBookMarkList.Count];

            string[] grammars = myDictationRecognizer.GrammarContainer.GetGrammars(GrammarQueryType.gqtActive);
            SGrammarSymbol[] gs;

            myDictationRecognizer.GrammarContainer.GetSymbols(GrammarSymbolQueryType.gsqkAllKindsInSpecifiedGrammars, ref grammars, out gs);

            for (int symb = 0; symb < gs.GetLength(0); symb++)
            {
                if (gs[symb].symbolName == "ITEM" & gs[symb].grammarName == "ia_mark")
                {
                    for (int i = 0; i < aBookMarkList.Count; i++)
                    {
                        if ((aBookMarkList[i].ToString()).Contains("_"))
                        {
                            string myWord = aBookMarkList[i].ToString();
                            myWord = myWord.Replace("_", " ");
                            phon = PhoneticTranscribe(myWord);
                        }
                        else
                        {
                            phon = PhoneticTranscribe(aBookMarkList[i].ToString());
                        }
                        // bookMarkCommand is a struct, so storing it in terms copies it, and the
                        // next iteration can overwrite the fields.
                        bookMarkCommand.terminal = ((String)aBookMarkList[i]);
                        String phonSymbol = "PHONETIC = \"";
                        for (int j = 0; phon != null && j < phon.Length; j++)
                        {
                            phonSymbol = phonSymbol + phon[j] + ";";
                        }
                        phonSymbol = phonSymbol + "\";";
                        bookMarkCommand.symbolAttributeDefinitions = phonSymbol;
                        bookMarkCommand.semanticStatements = "id=\"" + cmdId_InsertMacro + "\";target=\"0\";macroname=\"" + (String)aBookMarkList[i] + "\";file=\"" + aFileName + "\";";
                        terms[i] = bookMarkCommand;
                    }
                    try
                    {
                        myDictationRecognizer.GrammarContainer.SetCategoryMembers(ref gs[symb], SetCategoryMode.smReplace, ref terms);
                    }
                    catch (Exception ex)
                    {
                        Logger.Log(123553, "AutoTextAddCommandToGrammar - Exception :" + ex);
                    }
                }
            }
        }

        /// <summary>
        /// Stages grammar members for auto text or standard answer entries. Each row of aAuto holds
        /// the spoken text, the key and the phonetic text, and column 3 of the first row sets the
        /// content type of the whole array. Matching rows go to the remove list when aRemove is set
        /// and to the append list otherwise. With a non-zero owner key, texts already in the
        /// category are skipped. Nothing reaches the recognizer until
        /// SetAutoTextCommandsCategories.
        /// </summary>
        public void CreateAutoTextCommands(string[,] aAuto, bool aRemove, decimal aOwnerKey)
        {
            int procStartTime = Environment.TickCount;

            PerformanceLogger.Log("CD - PerformanceLog", "Thread ID: " + Thread.CurrentThread.ManagedThreadId + " " + "speechMagicInterface CreateAutoTextCommands started ");
            Logger.Log(123552, "CreateAutoTextCommands entered.");
            if (myDictationRecognizer != null)
            {
                SCategoryMember normalCommand;
                normalCommand = new SCategoryMember();

                if (myGrammars != null && myGrammarSymbols != null)
                {
                    if (mAutoTextCategoryList == null)
                        mAutoTextCategoryList = new List<SCategoryMember>();

                    for (int i = 0; i < myGrammarSymbols.GetLength(0); i++)
                    {
                        bool isAutoTextContent = aAuto[0, 3] == ((SystemConfiguration)GUIConfiguration.getInstance()).DocumentContentAutotext.ToString();
                        bool isStandardAnswerContent = aAuto[0, 3] == ((SystemConfiguration)GUIConfiguration.getInstance()).DocumentContentStandardAnswer.ToString();
                        bool isNormalsSymbol = myGrammarSymbols[i].symbolName == "NORMALS" & myGrammarSymbols[i].grammarName == "normals";
                        bool isAutoTextSymbol = myGrammarSymbols[i].symbolName == "AUTOTEXT" & myGrammarSymbols[i].grammarName == "autotext";

                        List<string> exists = new List<string>();
                        string[] members = myDictationRecognizer.GrammarContainer.GetCategoryMembers(ref myGrammarSymbols[i]);
                        if (members != null)
                            exists.AddRange(members);

                        // Standard answers go only to NORMALS in "normals", and auto texts only to
                        // AUTOTEXT in "autotext". For example, the standard answer row {"normal
                        // chest", "42", "P"} gives terminal "normal chest", PHONETIC = "P;"; and
                        // id="1052";target="0";normal="normal chest";key="42";.
                        if ((isNormalsSymbol & isStandardAnswerContent) || (isAutoTextSymbol & isAutoTextContent))
                        {
                            for (int j = 0; j < aAuto.GetLength(0); j++)
                            {
                                normalCommand = new SCategoryMember();
                                normalCommand.terminal = aAuto[j, 0];

                                string phonSymbol = "PHONETIC = \"";
                                phonSymbol = phonSymbol + aAuto[j, 2];
                                phonSymbol = phonSymbol + ";\";";

                                normalCommand.symbolAttributeDefinitions = phonSymbol;

                                if (isAutoTextContent)
                                    normalCommand.semanticStatements = "id=\"" + cmdId_InsertAutoText + "\";target=\"0\";autotext=\""
                                        + aAuto[j, 0] + "\";key=\"" + aAuto[j, 1] + "\";";
                                else if (isStandardAnswerContent)
                                    normalCommand.semanticStatements = "id=\"" + cmdId_InsertNormal + "\";target=\"0\";normal=\"" + aAuto[j, 0] + "\";"
                                        + "key=\"" + aAuto[j, 1] + "\";";

                                if (aRemove)
                                {
                                    // Contains compares these structs field by field, so a member
                                    // staged twice with identical fields is kept once.
                                    if (!myCategoryMembersToRemove.Contains(normalCommand))
                                    {
                                        myCategoryMembersToRemove.Add(normalCommand);
                                    }
                                }
                                else
                                {
                                    if (aOwnerKey == 0)
                                    {
                                        if (!myCategoryMembersToAppend.Contains(normalCommand))
                                        {
                                            myCategoryMembersToAppend.Add(normalCommand);
                                        }
                                    }
                                    else if (aOwnerKey != 0)
                                    {
                                        if (exists.Contains(normalCommand.terminal))
                                        {
                                            continue;
                                        }
                                        if (!myCategoryMembersToAppend.Contains(normalCommand))
                                        {
                                            myCategoryMembersToAppend.Add(normalCommand);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            Logger.Log(123552, "CreateAutoTextCommands exit.");
            int procEndTime = Environment.TickCount;
            PerformanceLogger.Log("CD - PerformanceLog", String.Format("Thread ID: {0} speechMagicInterface CreateAutoTextCommands finished and took: {1}", Thread.CurrentThread.ManagedThreadId, (procEndTime - procStartTime)));
        }



        /// <summary>
        /// Pushes the staged lists to the symbol named after strCategory: "AutoText" gives grammar
        /// "autotext" and symbol "AUTOTEXT". Removal runs first, then append, then replace. All
        /// lists are sent to this one symbol, so staging and pushing have to go one category at a
        /// time. The lists are cleared only when every call succeeds; after an exception they stay
        /// staged.
        /// </summary>
        public void SetAutoTextCommandsCategories(string strCategory)
        {
            int startSetCategory = Environment.TickCount;
            PerformanceLogger.Log("CD - PerformanceLog", "Thread ID: " + Thread.CurrentThread.ManagedThreadId + " " + "speechMagicInterface SetAutoTextCommandsCategories started ");
            SGrammarSymbol symbol = new SGrammarSymbol
            {
                grammarName = strCategory.ToLower(),
                symbolName = strCategory.ToUpper()
            };

            try
            {
                SCategoryMember[] TobeRemoved = myCategoryMembersToRemove.ToArray();

                if (TobeRemoved.Length != 0)
                {
                    int startRemove = Environment.TickCount;
                    PerformanceLogger.Log("CD - PerformanceLog", "Thread ID: " + Thread.CurrentThread.ManagedThreadId + " " + "speechMagicInterface SetCategoryMembers Remove started ");
                    myDictationRecognizer.GrammarContainer.SetCategoryMembers(
                    ref symbol, SetCategoryMode.smRemove, ref TobeRemoved);
                    int endRemove = Environment.TickCount;
                    PerformanceLogger.Log("CD - PerformanceLog", String.Format("Thread ID: {0} speechMagicInterface SetCategoryMembers Remove finished and took: {1}", Thread.CurrentThread.ManagedThreadId, (endRemove - startRemove)));
                }
                SCategoryMember[] TobeAppended = myCategoryMembersToAppend.ToArray();

                if (TobeAppended.Length != 0)
                {
                    int startAppend = Environment.TickCount;
                    PerformanceLogger.Log("CD - PerformanceLog", "Thread ID: " + Thread.CurrentThread.ManagedThreadId + " " + "speechMagicInterface SetCategoryMembers Append started ");
                    myDictationRecognizer.GrammarContainer.SetCategoryMembers(
                    ref symbol, SetCategoryMode.smAppend, ref TobeAppended);
                    int endAppend = Environment.TickCount;
                    PerformanceLogger.Log("CD - PerformanceLog", String.Format("Thread ID: {0} speechMagicInterface SetCategoryMembers Append finished and took: {1}", Thread.CurrentThread.ManagedThreadId, (endAppend - startAppend)));
                }

                SCategoryMember[] TobeReplaced = myCategoryMembersToReplace.ToArray();

                if (TobeReplaced.Length != 0)
                {
                    int startReplace = Environment.TickCount;
                    PerformanceLogger.Log("CD - PerformanceLog", "Thread ID: " + Thread.CurrentThread.ManagedThreadId + " " + "speechMagicInterface SetCategoryMembers Replace started ");
                    myDictationRecognizer.GrammarContainer.SetCategoryMembers(
                    ref symbol, SetCategoryMode.smReplace, ref TobeReplaced);
                    int endReplace = Environment.TickCount;
                    PerformanceLogger.Log("CD - PerformanceLog", String.Format("Thread ID: {0} speechMagicInterface SetCategoryMembers Replace finished and took: {1}", Thread.CurrentThread.ManagedThreadId, (endReplace - startReplace)));
                }

                myCategoryMembersToRemove.Clear();
                myCategoryMembersToAppend.Clear();
                myCategoryMembersToReplace.Clear();
            }
            catch (Exception ex)
            {
                Logger.Log(123553, "SetAutoTextCommandsCategories - Exception :" + ex);
                PerformanceLogger.Log("CD - PerformanceLog", "Thread ID: " + Thread.CurrentThread.ManagedThreadId + " " + "speechMagicInterface SetCategoryMembers thrown exception");
            }

            int endSetCategory = Environment.TickCount;
            PerformanceLogger.Log("CD - PerformanceLog", String.Format("Thread ID: {0} speechMagicInterface SetAutoTextCommandsCategories finished and took: {1}", Thread.CurrentThread.ManagedThreadId, (endSetCategory - startSetCategory)));

        }

        /// <summary>
        /// Removes every member, by its terminal text, from the NORMALS and AUTOTEXT categories of
        /// the active dictation grammars, then rebuilds the named-field category.
        /// </summary>
        public void ResetVoiceCommands()
        {
            Logger.Log(123552, "ResetVoiceCommands entered.");
            if (myDictationRecognizer != null)
            {

                string[] grammars = myDictationRecognizer.GrammarContainer.GetGrammars(GrammarQueryType.gqtActive);

                if (grammars != null)
                {
                    SGrammarSymbol[] gs;

                    myDictationRecognizer.GrammarContainer.GetSymbols(GrammarSymbolQueryType.gsqkAllKindsInSpecifiedGrammars, ref grammars, out gs);

                    if (gs != null)
                    {
                        for (int symb = 0; symb < gs.GetLength(0); symb++)
                        {
                            if ((gs[symb].symbolName == "NORMALS" & gs[symb].grammarName == "normals")
                                || (gs[symb].symbolName == "AUTOTEXT" & gs[symb].grammarName == "autotext"))
                            {
                                string[] values = myDictationRecognizer.GrammarContainer.GetCategoryMembers(ref gs[symb]);
                                if (values != null)
                                {
                                    // One struct is reused and copied into each array slot, so
                                    // only the terminal differs between entries.
                                    SCategoryMember normalCommand;
                                    normalCommand = new SCategoryMember();
                                    SCategoryMember[] terms = new SCategoryMember[values.Length];
                                    for (int i = 0; i < terms.Length; i++)
                                    {
                                        normalCommand.terminal = values[i];
                                        terms[i] = normalCommand;
                                    }
                                    myDictationRecognizer.GrammarContainer.SetCategoryMembers(ref gs[symb],
                                        SetCategoryMode.smRemove, ref terms);
                                }
                            }
                        }
                        RebuildNamedFieldGrammar();
                    }
                }
            }
            Logger.Log(123552, "ResetVoiceCommands exit.");
        }

        private void AutoTextGetMembers(SGrammarSymbol inGrammarSymbol)
        {
            string[] members = myDictationRecognizer.GrammarContainer.GetCategoryMembers(ref inGrammarSymbol);

        }

        #region JumpPointHandling


        /// <summary>
        /// Insert a Jump Point of AreaType atJumpPoint into the given Word document at the current text cursor
        /// and save the document to the given file.
        /// </summary>
        /// <param name="aName"> The name of the Jump Point. </param>
        /// <param name="aGotoName"> The name used to navigate to this Jump Point. </param>
        /// <param name="aPhonTrans"> The phonetic transcription of the name. </param>
        /// <param name="aDefaultValue"> The value displayed for this Jump Point. </param>
        public void InsertJumpPoint(string aName, string aGotoName, string aPhonTrans, string aDefaultValue, object aWordDoc, string aFilePath)
        {
            Logger.Log(123552, string.Format("InsertJumpPoint aName={0} aGotoName={1} aPhonTrans={2} aDefaultValue={3}.",
                aName, aGotoName, aPhonTrans, aDefaultValue));
            ISplitInfo splitInfo = null;
            IDeletionInfo deleInfo = null;
            IArea smReportArea = null;
            ITextDocument textDoc = null;
            // Each non-empty argument becomes one area attribute; empty ones are left unset.
            try
            {
                textDoc = mEditor.NewDocument("TEMP", aWordDoc, true);
                smReportArea = textDoc.InsertArea(AreaType.atJumpPoint, out splitInfo, out deleInfo);

                if (aName != "")
                {
                    smReportArea[namedFieldName] = aName;
                } if (aGotoName != "")
                {
                    smReportArea[namedFieldGotoName] = aGotoName;
                } if (aPhonTrans != "")
                {
                    smReportArea[namedFieldPhonTrans] = aPhonTrans;
                }

                if (aDefaultValue != "")
                {
                    smReportArea[namedFieldDefaultValue] = aDefaultValue;
                }
            }
            catch (Exception ex)
            {
                Logger.Log(123553, string.Format("InsertJumpPoint failed, ex={0}", ex));
            }
            finally
            {
                // The temporary document is saved to aFilePath even when the insert failed, then
                // removed and released.
                if (textDoc != null) textDoc.Save(aFilePath);
                mEditor.RemoveDocument("TEMP");
                if (textDoc != null && Marshal.IsComObject(textDoc)) Marshal.ReleaseComObject(textDoc);
                GC.Collect();

                Logger.Log(123552, "InsertJumpPoint exit");
            }
        }

        /// <summary>
        /// Delete an existing Jump Point from the given Word document. The area to be deleted is determined by the
        /// area ID. If there is a selection or part of a selection in this area, this selection is also deleted.
        /// If the area contains an autotext, all autotext children are deleted too.
        /// </summary>
        /// <param name="id"> The ID of Jump Point to delete.</param>
        public void DeleteJumpPoint(string id, object aWordDoc, string aFilePath)
        {
            // Wraps the Word document in the "TEMP" editor document and deletes the area whose id
            // is parsed from the text. It then saves the result to aFilePath and removes the
            // temporary document.
            ITextDocument textDoc = mEditor.NewDocument("TEMP", aWordDoc, true);

            if (textDoc != null)
            {
                textDoc.DeleteArea(Int32.Parse(id), true);
            }

            textDoc.Save(aFilePath);
            mEditor.RemoveDocument("TEMP");
            if (Marshal.IsComObject(textDoc)) Marshal.ReleaseComObject(textDoc);
            GC.Collect();
        }

        /// <summary>
        /// Lists the jump points of the current document as one 1-by-3 string array per area: id,
        /// Name and GotoNAME. For example, area 7 named "Impression" gives {{"7", "Impression", its
        /// goto name}}. Without a current alias the list is empty.
        /// </summary>
        public ArrayList GetJumpPointAreas()
        {
            ArrayList jumpPoints = new ArrayList();
            if (mAlias != "" && mAlias != null)
            {
                IAreaCollection jumpPointAreas = mDocumentObjects[mAlias].myITextDocument.GetAreas(
                    AreaType.atJumpPoint, true);

                foreach (IArea ar in jumpPointAreas)
                {
                    string[,] jumpPoint = new string[1, 3];
                    jumpPoint[0, 0] = ar.Id.ToString();
                    jumpPoint[0, 1] = ar[namedFieldName];
                    jumpPoint[0, 2] = ar[namedFieldGotoName];
                    jumpPoints.Add(jumpPoint);
                }
            }
            return jumpPoints;
        }

        /// <summary>
        /// Returns the same rows for any Word document, through a temporary "TEMP" editor document.
        /// An editor is created when none exists, so this works before a session has been set up.
        /// </summary>
        public ArrayList GetJumpPointAreas(object aWordDoc)
        {
            if (mEditor == null)
            {
                mEditor = new Editor();
            }
            ITextDocument textDoc = mEditor.NewDocument("TEMP", aWordDoc, true);
            ArrayList jumpPoints = new ArrayList();
            IAreaCollection jumpPointAreas = textDoc.GetAreas(
                AreaType.atJumpPoint, true);

            foreach (IArea ar in jumpPointAreas)
            {
                string[,] jumpPoint = new string[1, 3];
                jumpPoint[0, 0] = ar.Id.ToString();
                jumpPoint[0, 1] = ar[namedFieldName];
                jumpPoint[0, 2] = ar[namedFieldGotoName];
                jumpPoints.Add(jumpPoint);
            }
            mEditor.RemoveDocument("TEMP");
            if (Marshal.IsComObject(textDoc)) Marshal.ReleaseComObject(textDoc);
            GC.Collect();

            return jumpPoints;
        }

        /// <summary>
        /// Returns the ID of the jump point the text cursor of the current text document is currently in,
        /// or null if there is none.
        /// </summary>
        public string GetCurrentSection()
        {
            // The cursor position is passed by reference as cpUp. The id of the area around the
            // cursor is returned as text, or null when there is none.
            CursorPosition cursorPosition = CursorPosition.cpUp;
            IArea currentArea = mDocumentObjects[mAlias].myITextDocument.GetCurrentArea(ref cursorPosition);
            if (currentArea != null)
                return currentArea.Id.ToString(); // may be null, ignore for now

            else return null;
        }

        #endregion

        /// <summary>
        /// Fills the select-and-say text nonterminal with all user input text of the host, so
        /// select commands can match words that occur in the report. It runs only when the grammar
        /// named by mSelectSayGrammarName is active. If reading the text fails, an empty text is
        /// used. Failures are logged.
        /// </summary>
        public virtual void SetTextNonTerminal()
        {
            if (mDocumentObjects[mAlias].myITextDocument == null)
            {
                Logger.Log(100490);
            }
            else
            {
                Logger.Log(123552, "SetTextNonTerminal entered.");
                string text = "";
                try
                {
                    text = _ReportingSystem.GetAllUserInputText();
                }
                catch (Exception ex)
                {
                    Logger.Log(100491, ex);
                }
                try
                {
                    SGrammarSymbol nonTerminal;
                    nonTerminal.grammarName = mSelectSayGrammarName;
                    nonTerminal.symbolName = mSelectSaySymbolName;
                    string[] grammars = mSession.ActiveRecognizer.GrammarContainer.GetGrammars(GrammarQueryType.gqtActive);
                    List<string> grammarList = new List<string>(grammars);
                    if (grammarList.Contains(nonTerminal.grammarName))
                    {
                        mSession.ActiveRecognizer.GrammarContainer.SetTextNonterminalFromDocument(ref nonTerminal,
                             mDocumentObjects[mAlias].myIDocument, text, mSupportUnknownWords);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Log(100492, ex);
                }
                Logger.Log(123552, "SetTextNonTerminal exit.");

            }
        }

        /// <summary>
        /// Free all the resources that are held by this object.
        /// A new recording session must be opened prior to accessing this object again.
        /// </summary>
        public void Dispose()
        {
            // Does the same as CleanUp, including clearing the singleton field.
            CleanUp();
        }

        /// <summary>
        /// Check out the recording since we won't be using it.
        /// </summary>
        public override void DeactivateDictation()
        {
            // Detaches the active document from the session without closing it. The entry in
            // mDocumentObjects stays for a later ActivateDictation.
            if (mSession != null && mSession.ActiveDocument != null)
            {
                mSession.ActiveDocument = null;
            }
        }

        public override void clear(String aAlias)
        {
            // Seeks to position 0 and deletes everything from there to the end of the active
            // document.
            Logger.Log(123552, "clear entered.");
            seekToPos(0, aAlias);
            ((IStandardDocument)mSession.ActiveDocument).DeleteToEnd();
            Logger.Log(123552, "clear exit.");
        }

        //
        // Summary:
        //     This function will check its dependencies (libraries, executables, etc) to
        //     ensure that it is able to execute on this system.  An array of bool's will
        //     be returned that communicates whether its dependencies exist.
        //
        // Returns:
        //     An array of bool's communicates whether its dependencies exist.
        public override bool[] DependencyCheck()
        {
            // Returns two values: whether an SmAudio object could be created and whether a session
            // object could be created. When the first fails, the second is false without trying.
            // The test objects are dropped right away.
            Logger.Log(123552, "DependencyCheck entered.");
            List<bool> checkValues = new List<bool>();
            SmAudio dependencyCheckAudio = null;

            try
            {
                dependencyCheckAudio = new SmAudioClass();
                checkValues.Add(true);
            }
            catch (Exception ex)
            {
                Logger.Log(123552, String.Format("DependencyCheck failed to initialize SmAudio. {0}", ex.ToString()));
                checkValues.Add(false);
            }
            finally
            {
                dependencyCheckAudio = null;
            }

            if (checkValues[0])
            {
                Session dependencyCheckSession = null;
                try
                {
                    dependencyCheckSession = new SessionClass();
                    checkValues.Add(true);
                }
                catch
                {
                    Logger.Log(123552, "DependencyCheck failed to initialize Session.");
                    checkValues.Add(false);
                }
                finally
                {
                    dependencyCheckSession = null;
                }
            }
            else
            {
                checkValues.Add(false);
            }

            return checkValues.ToArray();
        }

        #region ActiveRecognizers

        public override bool WriteRecovery(String recoveryDir)
        {
            // Reports success without writing anything.
            return true;
        }
        #endregion

        #region DictationToSpeechCommandSynchronization

        /// <summary>
        /// Queues a nonvocal command so that it is processed in order with the audio. While
        /// recording, pre runs and the command is queued. While idle, pre runs and recording starts
        /// just long enough to queue the command, then stops. In any other state, including stopped
        /// and playing, pre does not run and the result is false.
        /// </summary>
        public bool QueueNonVocalCommandDuringRecord(SpeechMagicNonVocalCommand cmd, Action pre)
        {
            bool retVal = true;

            if (State == PhilipsState.sstRecording)
            {
                if (pre != null) pre();
                this.QueueNonVocalCommand(cmd);
            }
            else if (State == PhilipsState.sstIdle)
            {
                if (pre != null) pre();
                this.Audio.Record();
                this.QueueNonVocalCommand(cmd);
                this.Audio.Stop();
            }
            else
            {
                retVal = false;
            }

            return retVal;
        }

        /// <summary>
        /// Each of these public methods queues its command with a pre action that subscribes a
        /// one-shot handler. When the session echoes the command back, mSession_OnNonVocalCommand
        /// raises the event. The handler unsubscribes itself and runs HandleCommand with the
        /// matching id, so the edit takes place at its position in the audio stream.
        /// </summary>
        public void ScratchThat()
        {
            this.QueueNonVocalCommandDuringRecord(
                SpeechMagicNonVocalCommand.ScratchThat,
                () => this.OnNonVocalCommandScratchThatEvent += this.speechMagicInterface_OnNonVocalCommandScratchThatEvent);
        }
        public void UndoScratch()
        {
            this.QueueNonVocalCommandDuringRecord(
                SpeechMagicNonVocalCommand.UndoScratch,
                () => this.OnNonVocalCommandUndoScratchEvent += this.speechMagicInterface_OnNonVocalCommandUndoScratchEvent);
        }
        public void MoveToField(bool bForward)
        {
            if (bForward)
            {
                this.QueueNonVocalCommandDuringRecord(
                    SpeechMagicNonVocalCommand.MoveToNextField,
                    () => this.OnNonVocalCommandMoveToNextFieldEvent += this.speechMagicInterface_OnNonVocalCommandMoveToNextFieldEvent);
            }
            else
            {
                this.QueueNonVocalCommandDuringRecord(
                    SpeechMagicNonVocalCommand.MoveToPrevField,
                    () => this.OnNonVocalCommandMoveToPrevFieldEvent += this.speechMagicInterface_OnNonVocalCommandMoveToPrevFieldEvent);
            }
        }
        public void MoveToStartOfField()
        {
            this.QueueNonVocalCommandDuringRecord(
                SpeechMagicNonVocalCommand.MoveToStartOfField,
                () => this.OnNonVocalCommandMoveToStartOfFieldEvent += this.speechMagicInterface_OnNonVocalCommandMoveToStartOfFieldEvent);
        }

        public void MoveToEndOfField()
        {
            this.QueueNonVocalCommandDuringRecord(
                SpeechMagicNonVocalCommand.MoveToEndOfField,
                () => this.OnNonVocalCommandMoveToEndOfFieldEvent += this.speechMagicInterface_OnNonVocalCommandMoveToEndOfFieldEvent);
        }

        private void speechMagicInterface_OnNonVocalCommandScratchThatEvent(object sender, EventArgs e)
        {
            // Unsubscribing first means one echo triggers one command.
            this.OnNonVocalCommandScratchThatEvent -= this.speechMagicInterface_OnNonVocalCommandScratchThatEvent;

            SSemanticAttribute cmd = new SSemanticAttribute()
            {
                name = "id",
                value = cmdId_ScratchThat
            };

            // A null text nonterminal array is enough because this id does not read it.
            this.HandleCommand(new SSemanticAttribute[] { cmd }, null);
        }

        private void speechMagicInterface_OnNonVocalCommandUndoScratchEvent(object sender, EventArgs e)
        {
            this.OnNonVocalCommandUndoScratchEvent -= this.speechMagicInterface_OnNonVocalCommandUndoScratchEvent;

            SSemanticAttribute cmd = new SSemanticAttribute()
            {
                name = "id",
                value = cmdId_UndoScratchThat
            };

            this.HandleCommand(new SSemanticAttribute[] { cmd }, null);
        }

        private void speechMagicInterface_OnNonVocalCommandMoveToNextFieldEvent(object sender, EventArgs e)
        {
            this.OnNonVocalCommandMoveToNextFieldEvent -= this.speechMagicInterface_OnNonVocalCommandMoveToNextFieldEvent;

            SSemanticAttribute cmd = new SSemanticAttribute()
            {
                name = "id",
                value = cmdId_NextField
            };

            this.HandleCommand(new SSemanticAttribute[] { cmd }, null);
        }

        private void speechMagicInterface_OnNonVocalCommandMoveToPrevFieldEvent(object sender, EventArgs e)
        {
            this.OnNonVocalCommandMoveToPrevFieldEvent -= this.speechMagicInterface_OnNonVocalCommandMoveToPrevFieldEvent;

            SSemanticAttribute cmd = new SSemanticAttribute()
            {
                name = "id",
                value = cmdId_PreviousField
            };

            this.HandleCommand(new SSemanticAttribute[] { cmd }, null);
        }

        private void speechMagicInterface_OnNonVocalCommandMoveToStartOfFieldEvent(object sender, EventArgs e)
        {
            this.OnNonVocalCommandMoveToStartOfFieldEvent -= this.speechMagicInterface_OnNonVocalCommandMoveToStartOfFieldEvent;

            SSemanticAttribute cmd = new SSemanticAttribute()
            {
                name = "id",
                value = cmdId_MoveToStart
            };

            this.HandleCommand(new SSemanticAttribute[] { cmd }, null);
        }

        private void speechMagicInterface_OnNonVocalCommandMoveToEndOfFieldEvent(object sender, EventArgs e)
        {
            this.OnNonVocalCommandMoveToEndOfFieldEvent -= this.speechMagicInterface_OnNonVocalCommandMoveToEndOfFieldEvent;

            SSemanticAttribute cmd = new SSemanticAttribute()
            {
                name = "id",
                value = cmdId_MoveToEnd
            };

            this.HandleCommand(new SSemanticAttribute[] { cmd }, null);
        }

        #endregion

        #region VolumeTimerControl
        /// <summary>
        /// When false, InitAudio creates no volume timer, and no levels are reported while
        /// recording.
        /// </summary>
        public bool mVolumeTimerEnabled = true;

        #endregion

        #region DocumentFinalization
        public void MarkDocumentAsAddendum()
        {
            // An addendum may be dictated into even when its status key is the sign level or the
            // approved status.
            mDocumentObjects[mAlias].isAddendum = true;
        }

        #endregion

        #region Static Members
        /// <summary>
        /// Set after a successful record and cleared by stop and by the stopped state. Being
        /// static, it is shared and survives CleanUp.
        /// </summary>
        public static bool IsRecordingOn = false;

        /// <summary>
        /// Alias of the current document, used by every method that indexes mDocumentObjects
        /// without an alias argument. It is empty at start and null after close. Being static, it
        /// survives CleanUp.
        /// </summary>
        private static string mAlias = "";

        /// <summary>
        /// True after a VOR play stop and false after a plain VOR stop; read when a VOR recording
        /// starts.
        /// </summary>
        private static bool wasInVORStopState = false;

        #endregion

        #region Private Types

        /// <summary>
        /// State kept per alias: the session document, the editor text document, file names from
        /// RetrieveFileNames, the status key from ActivateDictation and the addendum flag.
        /// </summary>
        private class MyDocumentObject
        {
            public IDocument myIDocument = null;
            public ITextDocument myITextDocument = null;
            public string myAlias;
            public string myDocFileName;
            public string mySrrFileName;
            public string myWavFileName;
            public decimal myStatusKey = 0;
            public bool isAddendum = false;
        }
        #endregion
    }
}
