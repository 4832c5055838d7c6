// Stand-in for the SpeechMagic document (IStandardDocument), its audio and recognition result
// (see README.md). The audio is PCM held in memory and saved as a WAV; the recognition result
// (.srr, a format of the stand-in's own) links each dictated piece of text to its audio.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using SpeechMagic.Interop.SmIa;
using SpeechMagic.InterActive.Editor.TextInterface;

namespace SpeechMagic.Interop.SmIaCore
{
    internal class Segment
    {
        public int TextStart, TextLength, AudioStart, AudioEnd;
        public bool Trained;
        public string Text;
        public byte[] Audio;

        public override string ToString()
        {
            return string.Join("\t", TextStart, TextLength, AudioStart, AudioEnd, Trained, Text);
        }

        public static List<Segment> ReadAll(string srrFile)
        {
            return File.ReadAllLines(srrFile).Skip(1).Where(l => l.Length > 0).Select(l => l.Split(new[] { '\t' }, 6)).Select(f => new Segment
            {
                TextStart = int.Parse(f[0]), TextLength = int.Parse(f[1]), AudioStart = int.Parse(f[2]), AudioEnd = int.Parse(f[3]),
                Trained = bool.Parse(f[4]), Text = f[5]
            }).ToList();
        }
    }

    internal class StandardDocument : IStandardDocument
    {
        private const string SrrHeader = "SRR stand-in 1";
        internal TextDocument Text;
        private Wave mAudio = new Wave();
        private List<Segment> mSegments = new List<Segment>();
        private readonly Stack<Segment> mScratched = new Stack<Segment>();
        private int mPosition;

        public string TemporaryDocumentIdentifier { get; private set; }
        public bool Locked { get; set; }
        public int AudioFileLength { get { return mAudio.Milliseconds(mAudio.Data.Length); } }

        public int AudioPosition
        {
            get { return mPosition; }
            set { mPosition = Math.Max(0, Math.Min(value, AudioFileLength)); }
        }

        public void Open(ITextDocument textDocument, string temporaryStoragePath)
        {
            Text = (TextDocument)textDocument;
            TemporaryDocumentIdentifier = Guid.NewGuid().ToString("N");
        }

        public void Close()
        {
            Text = null;
        }

        public void Load(string srrFile, string wavFile)
        {
            mAudio = Wave.Read(wavFile);
            mSegments = Segment.ReadAll(srrFile);
            mPosition = 0;
        }

        public void Save(string srrFile, string wavFile)
        {
            mAudio.Write(wavFile);
            File.WriteAllLines(srrFile, new[] { SrrHeader }.Concat(mSegments.Select(s => s.ToString())));
        }

        /// <summary>Writes the words heard at the text cursor and appends their audio.</summary>
        internal void Dictate(string heard, Wave wave)
        {
            int length;
            int start = Write(string.Join(" ", heard.Split((char[])null, StringSplitOptions.RemoveEmptyEntries)), out length);
            Segment segment = new Segment { TextStart = start, TextLength = length, Text = Text.Box.Text.Substring(start, length), AudioStart = AudioFileLength };
            AppendAudio(wave);
            segment.AudioEnd = AudioFileLength;
            mSegments.Add(segment);
            mScratched.Clear();
        }

        internal void AppendAudio(Wave wave)
        {
            if (mAudio.Data.Length == 0)
                mAudio = new Wave { SampleRate = wave.SampleRate, Channels = wave.Channels, Bits = wave.Bits };
            else if (wave.SampleRate != mAudio.SampleRate || wave.Channels != mAudio.Channels)
                throw new InvalidOperationException("The recording's audio format differs from the document's.");
            mAudio.Data = mAudio.Data.Concat(wave.Data).ToArray();
            mPosition = AudioFileLength;
        }

        /// <summary>Writes text over the selection; the later pieces move by the net change.</summary>
        private int Write(string text, out int length)
        {
            int replaced = Text.Box.SelectionLength;
            int start = Text.Insert(text, out length);
            ShiftText(start + replaced, length - replaced);
            return start;
        }

        private void ShiftText(int from, int delta)
        {
            foreach (Segment s in mSegments.Where(s => s.TextStart >= from))
                s.TextStart += delta;
        }

        /// <summary>Cuts the audio between two positions; the pieces of text linked only to it lose their link, the others their cut part.</summary>
        internal void DeleteAudio(int from, int to)
        {
            from = Math.Max(0, from);
            to = Math.Min(to, AudioFileLength);
            if (to <= from)
                return;
            int fromByte = mAudio.Bytes(from), toByte = mAudio.Bytes(to);
            mAudio.Data = mAudio.Data.Take(fromByte).Concat(mAudio.Data.Skip(toByte)).ToArray();
            Func<int, int> cut = p => p <= from ? p : Math.Max(from, p - (to - from));
            mSegments.RemoveAll(s => s.AudioStart >= from && s.AudioEnd <= to);
            foreach (Segment s in mSegments)
            {
                s.AudioStart = cut(s.AudioStart);
                s.AudioEnd = cut(s.AudioEnd);
            }
            mPosition = cut(mPosition);
        }

        private void Remove(Segment segment)
        {
            segment.Audio = mAudio.Data.Skip(mAudio.Bytes(segment.AudioStart)).Take(mAudio.Bytes(segment.AudioEnd) - mAudio.Bytes(segment.AudioStart)).ToArray();
            DeleteAudio(segment.AudioStart, segment.AudioEnd);
            mSegments.Remove(segment);
            if (Text.Box.TextLength >= segment.TextStart + segment.TextLength && Text.Box.Text.Substring(segment.TextStart, segment.TextLength) == segment.Text)
            {
                Text.Delete(segment.TextStart, segment.TextLength);
                ShiftText(segment.TextStart + segment.TextLength, -segment.TextLength);
            }
        }

        public void ScratchThat()
        {
            Segment last = mSegments.LastOrDefault();
            if (last == null)
                return;
            Remove(last);
            mScratched.Push(last);
        }

        public void UndoScratchThat()
        {
            if (mScratched.Count == 0)
                return;
            Segment segment = mScratched.Pop();
            ShiftText(segment.TextStart, segment.TextLength);
            Text.Box.Select(segment.TextStart, 0);
            Text.Box.SelectedText = segment.Text;
            int at = mAudio.Bytes(segment.AudioStart);
            mAudio.Data = mAudio.Data.Take(at).Concat(segment.Audio).Concat(mAudio.Data.Skip(at)).ToArray();
            int length = segment.AudioEnd - segment.AudioStart;
            foreach (Segment s in mSegments.Where(s => s.AudioStart >= segment.AudioStart))
            {
                s.AudioStart += length;
                s.AudioEnd += length;
            }
            mSegments.Add(segment);
        }

        /// <summary>Deletes the selected text and the audio of the dictation in it.</summary>
        public void DeleteSelection()
        {
            int start = Text.Box.SelectionStart, length = Text.Box.SelectionLength;
            foreach (Segment s in mSegments.Where(s => s.TextStart < start + length && s.TextStart + s.TextLength > start).ToList())
            {
                DeleteAudio(s.AudioStart, s.AudioEnd);
                mSegments.Remove(s);
            }
            Text.Delete(start, length);
            ShiftText(start + length, -length);
        }

        /// <summary>Deletes the audio from its position and the text from the cursor to the end.</summary>
        public void DeleteToEnd()
        {
            int cursor = Text.Box.SelectionStart;
            mSegments.RemoveAll(s => s.AudioStart >= mPosition || s.TextStart >= cursor);
            mAudio.Data = mAudio.Data.Take(mAudio.Bytes(mPosition)).ToArray();
            Text.Delete(cursor, Text.Box.TextLength - cursor);
        }

        public void MoveTextCursorTo(int audioPosition)
        {
            Segment at = mSegments.Find(s => s.AudioStart <= audioPosition && audioPosition < s.AudioEnd);
            Segment before = mSegments.Where(s => s.AudioEnd <= audioPosition).OrderBy(s => s.AudioEnd).LastOrDefault();
            if (at != null)
                Text.Box.Select(at.TextStart, 0);
            else if (before != null)
                Text.Box.Select(before.TextStart + before.TextLength, 0);
        }

        public int GetAudioPositionOfTextCursor()
        {
            int cursor = Text.Box.SelectionStart;
            Segment at = mSegments.Find(s => s.TextStart <= cursor && cursor < s.TextStart + s.TextLength);
            if (at != null)
                return at.AudioStart;
            Segment before = mSegments.Where(s => s.TextStart + s.TextLength <= cursor).OrderBy(s => s.TextStart).LastOrDefault();
            return before == null ? 0 : before.AudioEnd;
        }

        public void InsertAutotext(string name, string fileName, string options)
        {
            InsertAutotextFromString(File.ReadAllText(fileName));
        }

        public void InsertAutotextFromString(string text)
        {
            int length;
            Write(text, out length);
        }

        /// <summary>The dictated pieces of text that the selection touches.</summary>
        internal List<Segment> Selected()
        {
            int start = Text.Box.SelectionStart, end = start + Text.Box.SelectionLength;
            return mSegments.Where(s => s.TextStart <= end && start < s.TextStart + s.TextLength).ToList();
        }
    }

    /// <summary>PCM audio read from and written to a WAV file.</summary>
    internal class Wave
    {
        public int SampleRate = 16000;
        public short Channels = 1;
        public short Bits = 16;
        public byte[] Data = new byte[0];

        private int BlockAlign { get { return Channels * Bits / 8; } }
        public int Milliseconds(int bytes) { return (int)(bytes / BlockAlign * 1000L / SampleRate); }
        public int Bytes(int milliseconds) { return Math.Min(Data.Length, (int)(milliseconds * (long)SampleRate / 1000) * BlockAlign); }

        public static Wave Read(string file)
        {
            using (BinaryReader reader = new BinaryReader(File.OpenRead(file)))
            {
                if (Encoding.ASCII.GetString(reader.ReadBytes(4)) != "RIFF")
                    throw new InvalidDataException(file + " is not a WAV file.");
                reader.ReadInt32();
                if (Encoding.ASCII.GetString(reader.ReadBytes(4)) != "WAVE")
                    throw new InvalidDataException(file + " is not a WAV file.");
                Wave wave = new Wave();
                while (reader.BaseStream.Position + 8 <= reader.BaseStream.Length)
                {
                    string chunk = Encoding.ASCII.GetString(reader.ReadBytes(4));
                    int size = reader.ReadInt32();
                    if (chunk == "fmt ")
                    {
                        byte[] format = reader.ReadBytes(size);
                        if (BitConverter.ToInt16(format, 0) != 1 || BitConverter.ToInt16(format, 14) != 16)
                            throw new InvalidDataException(file + " is not 16-bit PCM.");
                        wave.Channels = BitConverter.ToInt16(format, 2);
                        wave.SampleRate = BitConverter.ToInt32(format, 4);
                    }
                    else if (chunk == "data")
                        wave.Data = reader.ReadBytes(size);
                    else
                        reader.ReadBytes(size);
                }
                return wave;
            }
        }

        public void Write(string file)
        {
            using (BinaryWriter writer = new BinaryWriter(File.Create(file)))
            {
                writer.Write(Encoding.ASCII.GetBytes("RIFF"));
                writer.Write(36 + Data.Length);
                writer.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
                writer.Write(16);
                writer.Write((short)1);
                writer.Write(Channels);
                writer.Write(SampleRate);
                writer.Write(SampleRate * BlockAlign);
                writer.Write((short)BlockAlign);
                writer.Write(Bits);
                writer.Write(Encoding.ASCII.GetBytes("data"));
                writer.Write(Data.Length);
                writer.Write(Data);
            }
        }

        private short[] Samples()
        {
            short[] samples = new short[Data.Length / 2];
            Buffer.BlockCopy(Data, 0, samples, 0, samples.Length * 2);
            return samples;
        }

        /// <summary>The signal level, 0 to 100.</summary>
        public int Level()
        {
            short[] samples = Samples();
            return samples.Length == 0 ? 0 : (int)(Math.Sqrt(samples.Average(s => (double)s * s)) * 100 / 32768);
        }

        /// <summary>Too loud when it clips, too quiet when its level is below 1, too noisy when it crosses zero at every third sample.</summary>
        public List<int> Warnings()
        {
            List<int> warnings = new List<int>();
            short[] samples = Samples();
            if (samples.Length == 0)
                return warnings;
            if (samples.Any(s => s >= 32700 || s <= -32700))
                warnings.Add(SessionClass.WarningTooLoud);
            if (Level() < 1)
                warnings.Add(SessionClass.WarningTooQuiet);
            else if (Enumerable.Range(1, samples.Length - 1).Count(i => (samples[i - 1] < 0) != (samples[i] < 0)) > samples.Length / 3)
                warnings.Add(SessionClass.WarningTooNoisy);
            return warnings;
        }
    }

    /// <summary>A part of the SDK that is opened for a user before it runs.</summary>
    internal abstract class UserTool
    {
        protected bool mOpen;

        public bool DisplayShareButton { get; set; } = true;

        public void Open(string user, ref SInputChannel inputChannel, LanguageId language, string context, string spellLexiconLanguage, string reserved1, string reserved2)
        {
            if (string.IsNullOrEmpty(user))
                throw new ArgumentException("It is opened for a user.");
            mOpen = true;
        }

        public void Close()
        {
            mOpen = false;
        }
    }

    internal class SpeechAccuracyTrainer : UserTool, ISpeechAccuracyTrainer
    {
        private readonly SessionClass mSession;

        public SpeechAccuracyTrainer(SessionClass session)
        {
            mSession = session;
        }

        /// <summary>Possible in dictation with a dictated word selected.</summary>
        public bool IsTrainingPossible(IDocument document)
        {
            StandardDocument standard = document as StandardDocument;
            return mOpen && standard != null && standard.Text != null && mSession.ActiveRecognizer is DictationRecognizer && standard.Selected().Count > 0;
        }

        /// <summary>Runs without a window: the selected dictation is taken as said the way it now reads.</summary>
        public void Train(IDocument document, int hwndParent)
        {
            if (!IsTrainingPossible(document))
                throw new InvalidOperationException("Training is not possible.");
            StandardDocument standard = (StandardDocument)document;
            foreach (Segment s in standard.Selected())
            {
                s.Text = standard.Text.Box.Text.Substring(s.TextStart, Math.Min(s.TextLength, standard.Text.Box.TextLength - s.TextStart));
                s.Trained = true;
            }
        }
    }

    internal class PersonalLexiconManager : UserTool, IPersonalLexiconManager
    {
        /// <summary>Runs without a window and leaves the lexicon as it was.</summary>
        public void Manage(int hwndParent)
        {
            if (!mOpen)
                throw new InvalidOperationException("The lexicon manager is not open.");
        }
    }
}
