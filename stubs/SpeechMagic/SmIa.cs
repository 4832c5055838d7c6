// Stand-in for the SpeechMagic SDK interop assembly SpeechMagic.Interop.SmIa (see README.md):
// the types and members that r2SmControl calls. The engine behind them is in Session.cs.
using System.Runtime.InteropServices;
using SpeechMagic.InterActive.Editor.TextInterface;

namespace SpeechMagic.Interop.SmIa
{
    public enum LanguageId
    {
        LANGUAGE_UNKNOWN = 0,
        lidEnglish = 3, lidGerman, lidGermanMedical, lidDanish, lidDutch, lidFinnish, lidFrench,
        LANGUAGE_CHD_CHN, LANGUAGE_CHG_CHE, LANGUAGE_CHT_MYS, LANGUAGE_CHT_TWN, LANGUAGE_DAN_DNK, LANGUAGE_DEN_LUX,
        LANGUAGE_DEU_DEU, LANGUAGE_ENA_AUS, LANGUAGE_ENC_CAN, LANGUAGE_ENG_GBR, LANGUAGE_ENG_SGP, LANGUAGE_ENN_INA,
        LANGUAGE_ENN_IND, LANGUAGE_ENU_USA, LANGUAGE_ESM_MEX, LANGUAGE_ESN_USA, LANGUAGE_ESO_COL, LANGUAGE_ESP_ESP,
        LANGUAGE_ESS_ARG, LANGUAGE_FIL_PHL, LANGUAGE_FIN_FIN, LANGUAGE_FRA_FRA, LANGUAGE_FRB_BEL, LANGUAGE_FRC_CAN,
        LANGUAGE_FRN_MCO, LANGUAGE_FRS_CHE, LANGUAGE_GAE_IRL, LANGUAGE_IND_IDN, LANGUAGE_ITA_ITA, LANGUAGE_ITS_CHE,
        LANGUAGE_JPN_JPN, LANGUAGE_KOR_KOR, LANGUAGE_MSL_BRN, LANGUAGE_MSL_MYS, LANGUAGE_NLB_BEL, LANGUAGE_NLD_NLD,
        LANGUAGE_NON_NOR, LANGUAGE_NOR_NOR, LANGUAGE_PLK_POL, LANGUAGE_PTB_BRA, LANGUAGE_PTG_PRT, LANGUAGE_RUS_RUS,
        LANGUAGE_SOM_SOM, LANGUAGE_SWA_KEN, LANGUAGE_SWE_SWE, LANGUAGE_THA_THA, LANGUAGE_TRK_TUR, LANGUAGE_VIS_VNM,
        LANGUAGE_ZUL_ZAF
    }

    public struct SInputChannel
    {
        public int type;
        public int bandWidth;
        public int resolution;
    }

    public struct SSemanticAttribute
    {
        public string name;
        public object value;
    }

    public struct SGrammarSymbol
    {
        public string grammarName;
        public string symbolName;
    }

    public struct SGrammarSymbolAttribute
    {
        public string name;
        public string value;
    }

    public struct SCategoryMember
    {
        public string terminal;
        public string semanticStatements;
        public string symbolAttributeDefinitions;
    }

    public struct SGrammarErrorInfo
    {
        public string grammarName;
        public string grammarFile;
        public string symbolName;
        public int errorCode;
        public string errorMessage;
    }

    public enum GrammarQueryType { gqtAll, gqtActive, gqtNonActive }
    public enum GrammarSymbolQueryType { gsqkAllKindsInSpecifiedGrammars, gsqkActiveGrammarsAll, gsqkActiveGrammarsConceptsOnly, gsqkNonActiveGrammarsConceptsOnly }
    public enum SetCategoryMode { smReplace, smAppend, smRemove }
    public enum AudioState { stInactive, stPlaying, stRewinding, stFastForwarding, stVORRecording, stVORStop, stVORPlayStop }
    public enum PhoneticTranscriptionQuality { ptqLexicon, ptqRules }

    public interface IGrammarContainer
    {
        string[] GetGrammars(GrammarQueryType queryType);
        SGrammarErrorInfo[] GetSymbols(GrammarSymbolQueryType queryType, ref string[] grammarNames, out SGrammarSymbol[] symbols);
        SGrammarSymbolAttribute[] GetSymbolAttributes(ref SGrammarSymbol symbol);
        string[] GetCommands(ref SGrammarSymbol symbol);
        string[] GetCategoryMembers(ref SGrammarSymbol symbol);
        void SetCategoryMembers(ref SGrammarSymbol symbol, SetCategoryMode mode, ref SCategoryMember[] members);
        void SetTextNonterminalFromDocument(ref SGrammarSymbol symbol, IDocument document, string text, bool supportUnknownWords);
    }

    public interface IRecognizer
    {
        IGrammarContainer GrammarContainer { get; }
        void Close();
    }

    [Guid("F9B54966-ED94-53AC-95BE-B1AFAE03A4F4")]
    public interface IDictationRecognizer : IRecognizer
    {
        bool AutoPunctuation { get; set; }
        void Open2(string user, ref SInputChannel inputChannel, LanguageId language, string context, ref string[] grammars);
    }

    [Guid("B22FA5B9-5CCD-58E1-8A82-AEB1FED7AA28")]
    public interface ICommandRecognizer : IRecognizer
    {
        void Open2(string user, ref SInputChannel inputChannel, LanguageId language, ref string[] grammars);
    }

    [Guid("95B8FC88-F96D-5A26-8803-3B4AEF25645E")]
    public interface ISpellingRecognizer : IRecognizer
    {
        void Open2(string user, ref SInputChannel inputChannel, LanguageId language, string context);
    }

    public interface IDocument
    {
        void Open(ITextDocument textDocument, string temporaryStoragePath);
        void Close();
        int AudioFileLength { get; }
        string TemporaryDocumentIdentifier { get; }
        bool Locked { get; set; }
    }

    [Guid("828DB645-2E23-5CBF-A6AF-184355146661")]
    public interface IStandardDocument : IDocument
    {
        int AudioPosition { get; set; }
        void Load(string srrFile, string wavFile);
        void Save(string srrFile, string wavFile);
        void MoveTextCursorTo(int audioPosition);
        int GetAudioPositionOfTextCursor();
        void DeleteSelection();
        void DeleteToEnd();
        void ScratchThat();
        void UndoScratchThat();
        void InsertAutotext(string name, string fileName, string options);
        void InsertAutotextFromString(string text);
    }

    public interface IAudio
    {
        int VORLevel { get; set; }
        int WindingSpeed { get; set; }
        bool AcousticFeedback { get; set; }
        int AutoBackspaceInterval { get; set; }
        int SignalLevel { get; }
        void Record();
        void Stop();
        void Play();
        void FastRewind();
        void FastForward();
        void RecordFromFile(string wavFile);
        void QueueNonVocalCommand(int commandIdentifier);
    }

    public interface ICommandManipulation
    {
        void DiscardAudioInformation();
    }

    [Guid("DB9618F9-7BEF-544A-80BF-E8C7B7354A6B")]
    public interface ISpeechAccuracyTrainer
    {
        bool DisplayShareButton { get; set; }
        void Open(string user, ref SInputChannel inputChannel, LanguageId language, string context, string spellLexiconLanguage, string reserved1, string reserved2);
        void Close();
        bool IsTrainingPossible(IDocument document);
        void Train(IDocument document, int hwndParent);
    }

    [Guid("7B35CAE2-6B8B-5A33-B7D3-B51FF9D55911")]
    public interface IPersonalLexiconManager
    {
        bool DisplayShareButton { get; set; }
        void Open(string user, ref SInputChannel inputChannel, LanguageId language, string context, string spellLexiconLanguage, string reserved1, string reserved2);
        void Close();
        void Manage(int hwndParent);
    }

    public interface PhoneticTranscriber
    {
        void Open(LanguageId language);
        void OpenWithConTextForCache(LanguageId language, string context, string cachePath, string connectionString);
        string[] Transcribe(string word, out PhoneticTranscriptionQuality quality);
        void Close();
    }
}
