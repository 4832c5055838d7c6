namespace Velneto.RISr2.DictationControl
{
    public enum Recognizer { None, Dictation, Command, Spelling }
    public enum DocumentType { MSWord, RichText }
    public enum EditModeType { Author, Correction }
    public enum RunMode { RIS }
    public enum RecordingState { Stopped, Stopping, Playing, Recording }

    /// <summary>Identifiers of the commands queued into the audio without being spoken.</summary>
    public enum SpeechMagicNonVocalCommand
    {
        AT = 1, SA, ScratchThat, UndoScratch, MoveToNextField, MoveToPrevField, MoveToStartOfField, MoveToEndOfField
    }

    /// <summary>The audio format of a recording system; SpeechMagic keeps its own.</summary>
    public class RecordingFormat
    {
    }
}
