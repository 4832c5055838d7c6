// Stand-ins for the SpeechMagic SDK's audio device, audio wizard, document converter and
// phonetic transcriber (see README.md). The UI of the SDK is plain: it runs without a window
// and returns what it was given.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SpeechMagic.Interop.SmIa;
using SpeechMagic.Interop.SmIaCore;
using SpeechMagic.InterActive.Editor.TextInterface;

namespace SpeechMagic.Interop.SmXAudioLib
{
    public interface SmAudio
    {
        int GlobalTone { get; set; }
        int GlobalPlaybackSpeed { get; set; }
        int GlobalWaveVolume { get; set; }
        void DeleteFromTo(int from, int to);
    }

    /// <summary>The workstation's audio device; it works on the active document of the session whose document was activated last.</summary>
    public class SmAudioClass : SmAudio
    {
        public int GlobalTone { get; set; }
        public int GlobalPlaybackSpeed { get; set; } = 50;
        public int GlobalWaveVolume { get; set; }

        public void DeleteFromTo(int from, int to)
        {
            StandardDocument document = SessionClass.Current == null ? null : SessionClass.Current.ActiveDocument as StandardDocument;
            if (document == null)
                throw new System.InvalidOperationException("No document is active.");
            document.DeleteAudio(from, to);
        }
    }
}

namespace SpeechMagic.Interop.SmXAudWizLib
{
    public interface SmAudioWizard
    {
        int InVolumeMaster { get; set; }
        int InVolumeChannel { get; set; }
        void Run(int hwndParent);
    }

    public class SmAudioWizardClass : SmAudioWizard
    {
        public int InVolumeMaster { get; set; }
        public int InVolumeChannel { get; set; }

        /// <summary>Runs without a window: the input volumes stay as they were given.</summary>
        public void Run(int hwndParent)
        {
        }
    }
}

namespace SpeechMagic.Interop.SmIaDocumentConverter
{
    public interface DocumentConverter
    {
        void ExportText(ITextDocument textDocument);
        void ExportWav(string srrFile, string inWavFile, string outWavFile);
    }

    public class DocumentConverterClass : DocumentConverter
    {
        /// <summary>Exports the document as plain text: its formatting is dropped.</summary>
        public void ExportText(ITextDocument textDocument)
        {
            System.Windows.Forms.RichTextBox box = ((TextDocument)textDocument).Box;
            string text = box.Text;
            box.Clear();
            box.Text = text;
        }

        /// <summary>Writes only the audio that the recognition result links to text, in its order.</summary>
        public void ExportWav(string srrFile, string inWavFile, string outWavFile)
        {
            Wave wave = Wave.Read(inWavFile);
            IEnumerable<byte> kept = new byte[0];
            foreach (Segment s in Segment.ReadAll(srrFile).OrderBy(s => s.AudioStart))
                kept = kept.Concat(wave.Data.Skip(wave.Bytes(s.AudioStart)).Take(wave.Bytes(s.AudioEnd) - wave.Bytes(s.AudioStart)));
            new Wave { SampleRate = wave.SampleRate, Channels = wave.Channels, Bits = wave.Bits, Data = kept.ToArray() }.Write(outWavFile);
        }
    }
}

namespace SpeechMagic.Interop.SmIa
{
    /// <summary>
    /// Transcribes a word: the entries of the context's lexicon in the user cache
    /// (contexts/&lt;context&gt;/lexicon.txt, lines "word TAB transcription;transcription"), else by
    /// letter rules of the language: its letters and digits, a space apart.
    /// </summary>
    public class PhoneticTranscriberClass : PhoneticTranscriber
    {
        private bool mOpen;
        private string mLexicon;

        public void Open(LanguageId language)
        {
            mOpen = true;
            mLexicon = null;
        }

        public void OpenWithConTextForCache(LanguageId language, string context, string cachePath, string connectionString)
        {
            mOpen = true;
            mLexicon = Path.Combine(cachePath, "contexts", context, "lexicon.txt");
        }

        public string[] Transcribe(string word, out PhoneticTranscriptionQuality quality)
        {
            if (!mOpen)
                throw new System.InvalidOperationException("The transcriber is not open.");
            if (mLexicon != null)
            {
                if (!File.Exists(mLexicon))
                    throw new FileNotFoundException("The context is not in the user cache.", mLexicon);
                string entry = File.ReadAllLines(mLexicon).FirstOrDefault(l => l.Split('\t')[0].Equals(word, System.StringComparison.OrdinalIgnoreCase));
                if (entry != null)
                {
                    quality = PhoneticTranscriptionQuality.ptqLexicon;
                    return entry.Split('\t')[1].Split(new[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries);
                }
            }
            quality = PhoneticTranscriptionQuality.ptqRules;
            return new[] { string.Join(" ", word.ToLowerInvariant().Where(char.IsLetterOrDigit)) };
        }

        public void Close()
        {
            mOpen = false;
        }
    }
}
