// Stand-in for WordProxy, the Word-based report editor of the RIS client (see README.md).
// The report is a WinForms RichTextBox loaded from and saved to its file as plain text. Its jump
// fields are the bracketed parts "[...]" of the text, each named by its text; where a report has
// fields, only their inside is editable.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using r2Common.Fields;
using WordProxyInf;

namespace WordProxy
{
    public class WordReport : IReportingSystem
    {
        public const string TrainerMenuText = "Speech Accuracy Trainer...";
        private readonly string mFileName;
        private readonly RichTextBox mBox = new RichTextBox();
        private readonly List<string> mUndo = new List<string>();
        private readonly List<string> mRedo = new List<string>();
        private string mLastText = "";
        private bool mRestoring;
        private int mInsertedSpace = -1;
        private MenuItem mTrainerMenuItem;

        public event EventHandler OnWordRightClick;
        public event EventHandler OnSpeechAccuracyTrainerClick;

        public WordReport(string fileName)
        {
            mFileName = fileName;
            mBox.ContextMenu = new ContextMenu();
            mBox.ContextMenu.Popup += (s, e) => { if (OnWordRightClick != null) OnWordRightClick(this, EventArgs.Empty); };
            mBox.TextChanged += Box_TextChanged;
            ReOpen();
        }

        public object Document { get { return mBox; } }
        public bool Saved { get; set; }
        public DocumentMap DocumentMap { get; private set; }

        public void Save()
        {
            File.WriteAllText(mFileName, mBox.Text);
            Saved = true;
        }

        /// <summary>Reads the report from its file again.</summary>
        public void ReOpen()
        {
            mRestoring = true;
            mBox.Text = File.Exists(mFileName) ? File.ReadAllText(mFileName) : "";
            mRestoring = false;
            mLastText = mBox.Text;
            mUndo.Clear();
            mRedo.Clear();
            mBox.Select(0, 0);
            AuditDocumentMap();
            Saved = true;
        }

        private void Box_TextChanged(object sender, EventArgs e)
        {
            if (mRestoring || mBox.Text == mLastText)
                return;
            mUndo.Add(mLastText);
            mRedo.Clear();
            mLastText = mBox.Text;
            Saved = false;
        }

        private MatchCollection Fields()
        {
            return Regex.Matches(mBox.Text, @"\[[^\[\]]*\]");
        }

        private Match CurrentField()
        {
            int cursor = mBox.SelectionStart;
            foreach (Match field in Fields())
                if (field.Index < cursor && cursor < field.Index + field.Length)
                    return field;
            return null;
        }

        public bool IsEditableRegion()
        {
            return Fields().Count == 0 || CurrentField() != null;
        }

        /// <summary>Puts a space before the cursor where a word ends there.</summary>
        public void InsertSpace()
        {
            int cursor = mBox.SelectionStart;
            mInsertedSpace = -1;
            if (mBox.SelectionLength > 0 || cursor == 0 || char.IsWhiteSpace(mBox.Text[cursor - 1]) || mBox.Text[cursor - 1] == '[')
                return;
            mBox.SelectedText = " ";
            mInsertedSpace = cursor;
        }

        /// <summary>Takes back the space of InsertSpace when nothing was written after it.</summary>
        public void RemoveSpace()
        {
            int at = mInsertedSpace;
            mInsertedSpace = -1;
            if (at < 0 || at >= mBox.TextLength || mBox.Text[at] != ' ')
                return;
            if (at + 1 < mBox.TextLength && !char.IsWhiteSpace(mBox.Text[at + 1]) && mBox.Text[at + 1] != ']')
                return;
            int cursor = mBox.SelectionStart;
            mBox.Select(at, 1);
            mBox.SelectedText = "";
            mBox.Select(cursor > at ? cursor - 1 : cursor, 0);
        }

        /// <summary>Selects the inside of the next or previous jump field.</summary>
        public void MoveToJumpField(bool forward)
        {
            int cursor = mBox.SelectionStart;
            Match target = null;
            foreach (Match field in Fields())
            {
                if (forward && field.Index >= cursor && target == null)
                    target = field;
                if (!forward && field.Index + field.Length <= cursor)
                    target = field;
            }
            if (target != null)
                mBox.Select(target.Index + 1, target.Length - 2);
        }

        public void MoveToStartOfField()
        {
            Match field = CurrentField();
            if (field != null)
                mBox.Select(field.Index + 1, 0);
        }

        public void MoveToEndOfField()
        {
            Match field = CurrentField();
            if (field != null)
                mBox.Select(field.Index + field.Length - 1, 0);
        }

        public void DeleteSelection()
        {
            mBox.SelectedText = "";
        }

        public void Undo()
        {
            Restore(mUndo, mRedo);
        }

        public void Redo()
        {
            Restore(mRedo, mUndo);
        }

        private void Restore(List<string> from, List<string> to)
        {
            if (from.Count == 0)
                return;
            to.Add(mBox.Text);
            mLastText = from[from.Count - 1];
            from.RemoveAt(from.Count - 1);
            mRestoring = true;
            mBox.Text = mLastText;
            mRestoring = false;
            mBox.Select(mBox.TextLength, 0);
            Saved = false;
        }

        /// <summary>Runs a Word formatting command on the selection: Bold, Italic, Underline or Regular.</summary>
        public void DocumentRunCmd(string cmd)
        {
            FontStyle style;
            if (!Enum.TryParse(cmd, out style))
                throw new ArgumentException("Unknown Word command: " + cmd);
            mBox.SelectionFont = new Font(mBox.Font, style);
        }

        /// <summary>Rebuilds the document map from the jump fields of the text.</summary>
        public void AuditDocumentMap()
        {
            DocumentMap map = new DocumentMap();
            foreach (Match field in Fields())
                map.JumpPoints.Add(new JumpPointField { Name = field.Value.Trim('[', ']'), NamePhonetic = "", VoiceEnabled = true });
            DocumentMap = map;
        }

        /// <summary>A plain-text report holds no hidden text.</summary>
        public void ClearAllHiddenText()
        {
        }

        public string GetAllUserInputText()
        {
            return mBox.Text;
        }

        public void AddSpeechAccuracyTrainerMenuItem()
        {
            if (mTrainerMenuItem != null)
                return;
            mTrainerMenuItem = new MenuItem(TrainerMenuText, (s, e) => { if (OnSpeechAccuracyTrainerClick != null) OnSpeechAccuracyTrainerClick(this, EventArgs.Empty); });
            mBox.ContextMenu.MenuItems.Add(mTrainerMenuItem);
        }

        public void IsSpeechAccuracyTrainerPossible(bool possible)
        {
            if (mTrainerMenuItem != null)
                mTrainerMenuItem.Enabled = possible;
        }
    }
}
