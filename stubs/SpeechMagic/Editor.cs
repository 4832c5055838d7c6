// Stand-in for SpeechMagic.InterActive.Editor and its TextInterface (see README.md).
// A text document works on the report's document object, which the Word stand-in gives as a
// WinForms RichTextBox. Its jump points are the bracketed fields "[...]" of the text; their ids
// and attributes live beside the box (an area first seen in the text is named by its text).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using SpeechMagic.InterActive.Editor.TextInterface;

namespace SpeechMagic.InterActive.Editor
{
    public class Editor
    {
        private readonly Dictionary<string, ITextDocument> mDocuments = new Dictionary<string, ITextDocument>();

        public ITextDocument NewDocument(string id, object document, string options)
        {
            return Add(id, document);
        }

        public ITextDocument NewDocument(string id, object document, bool temporary)
        {
            return Add(id, document);
        }

        public void RemoveDocument(string id)
        {
            mDocuments.Remove(id);
        }

        private ITextDocument Add(string id, object document)
        {
            RichTextBox box = document as RichTextBox;
            if (box == null)
                throw new ArgumentException("The document object is not a report document.");
            ITextDocument textDocument = new TextDocument(id, box);
            mDocuments[id] = textDocument;
            return textDocument;
        }
    }
}

namespace SpeechMagic.InterActive.Editor.TextInterface
{
    public enum AreaType { atJumpPoint }
    public enum Direction { Forward, Backward }
    public enum CursorPosition { cpUp }

    public interface ISplitInfo { }
    public interface IDeletionInfo { }

    public interface IArea
    {
        int Id { get; }
        string this[string attributeName] { get; set; }
    }

    public interface IJumpPointArea : IArea
    {
        void GoTo();
    }

    public interface IAreaCollection : IEnumerable
    {
    }

    public interface IVisualisationGuard
    {
        int AutotextHighlightColor { get; set; }
    }

    public interface ITextDocument
    {
        string Id { get; set; }
        string RecoveryId { get; set; }
        IVisualisationGuard VisualisationGuard { get; }
        void Save(string fileName);
        bool FindText(string text, Direction direction);
        IArea GetArea(int id);
        IArea GetNextArea(AreaType areaType, Direction direction);
        IArea GetCurrentArea(ref CursorPosition position);
        IArea FindAreaByAttribute(string attributeName, string value);
        IArea InsertArea(AreaType areaType, out ISplitInfo splitInfo, out IDeletionInfo deletionInfo);
        void DeleteArea(int id, bool deleteAutotextChildren);
        IAreaCollection GetAreas(AreaType areaType, bool recursive);
    }

    internal class TextDocument : ITextDocument, IVisualisationGuard, ISplitInfo, IDeletionInfo
    {
        public const string DisplayAttribute = "SmIaDisplayName";
        private static readonly ConditionalWeakTable<RichTextBox, AreaTable> sAreaTables = new ConditionalWeakTable<RichTextBox, AreaTable>();
        internal readonly RichTextBox Box;

        public TextDocument(string id, RichTextBox box)
        {
            Id = id;
            Box = box;
        }

        public string Id { get; set; }
        public string RecoveryId { get; set; }
        public int AutotextHighlightColor { get; set; }
        public IVisualisationGuard VisualisationGuard { get { return this; } }

        public void Save(string fileName)
        {
            File.WriteAllText(fileName, Box.Text);
        }

        public bool FindText(string text, Direction direction)
        {
            if (string.IsNullOrEmpty(text))
                return false;
            int at = direction == Direction.Forward
                ? Box.Text.IndexOf(text, Math.Min(Box.SelectionStart + Box.SelectionLength, Box.TextLength), StringComparison.OrdinalIgnoreCase)
                : (Box.SelectionStart == 0 ? -1 : Box.Text.LastIndexOf(text, Box.SelectionStart - 1, StringComparison.OrdinalIgnoreCase));
            if (at < 0)
                return false;
            Box.Select(at, text.Length);
            return true;
        }

        /// <summary>Writes text at the cursor over the selection, a space apart from the words around it; gives where it stands.</summary>
        internal int Insert(string text, out int length)
        {
            int start = Box.SelectionStart, end = start + Box.SelectionLength;
            if (start > 0 && text.Length > 0 && !char.IsWhiteSpace(Box.Text[start - 1]) && Box.Text[start - 1] != '[')
                text = " " + text;
            if (end < Box.TextLength && text.Length > 0 && char.IsLetterOrDigit(Box.Text[end]))
                text = text + " ";
            Box.SelectedText = text;
            Box.Select(start + text.Length, 0);
            length = text.Length;
            return start;
        }

        internal void Delete(int start, int length)
        {
            Box.Select(start, length);
            Box.SelectedText = "";
        }

        public IArea GetArea(int id)
        {
            return Areas().Find(a => a.Id == id);
        }

        public IArea GetNextArea(AreaType areaType, Direction direction)
        {
            int cursor = Box.SelectionStart;
            List<Area> areas = Areas();
            return direction == Direction.Forward
                ? areas.Find(a => a.Start >= cursor)
                : areas.FindLast(a => a.Start + a.Length <= cursor);
        }

        public IArea GetCurrentArea(ref CursorPosition position)
        {
            int cursor = Box.SelectionStart;
            return Areas().Find(a => a.Start < cursor && cursor < a.Start + a.Length);
        }

        public IArea FindAreaByAttribute(string attributeName, string value)
        {
            return Areas().Find(a => a[attributeName] == value);
        }

        public IArea InsertArea(AreaType areaType, out ISplitInfo splitInfo, out IDeletionInfo deletionInfo)
        {
            splitInfo = this;
            deletionInfo = this;
            int cursor = Box.SelectionStart;
            List<Area> areas = Areas();
            AreaTable table = sAreaTables.GetValue(Box, b => new AreaTable());
            Area area = new Area(this, table.NextId++, "");
            table.Areas.Insert(areas.FindAll(a => a.Start < cursor).Count, area);
            Box.Select(cursor, 0);
            Box.SelectedText = "[]";
            Areas();
            return area;
        }

        public void DeleteArea(int id, bool deleteAutotextChildren)
        {
            Area area = Areas().Find(a => a.Id == id);
            if (area == null)
                throw new ArgumentException("No area " + id);
            sAreaTables.GetValue(Box, b => new AreaTable()).Areas.Remove(area);
            Delete(area.Start, area.Length);
        }

        public IAreaCollection GetAreas(AreaType areaType, bool recursive)
        {
            return new AreaCollection(Areas());
        }

        /// <summary>The jump points in text order, matched to the fields of the text.</summary>
        internal List<Area> Areas()
        {
            MatchCollection fields = Regex.Matches(Box.Text, @"\[[^\[\]]*\]");
            AreaTable table = sAreaTables.GetValue(Box, b => new AreaTable());
            if (table.Areas.Count != fields.Count)
            {
                table.Areas.Clear();
                foreach (Match field in fields)
                    table.Areas.Add(new Area(this, table.NextId++, field.Value.Substring(1, field.Length - 2)));
            }
            for (int i = 0; i < fields.Count; i++)
            {
                table.Areas[i].Document = this;
                table.Areas[i].Start = fields[i].Index;
                table.Areas[i].Length = fields[i].Length;
            }
            return new List<Area>(table.Areas);
        }

        private class AreaTable
        {
            public readonly List<Area> Areas = new List<Area>();
            public int NextId = 1;
        }

        private class AreaCollection : IAreaCollection
        {
            private readonly List<Area> mAreas;
            public AreaCollection(List<Area> areas) { mAreas = areas; }
            public IEnumerator GetEnumerator() { return mAreas.GetEnumerator(); }
        }
    }

    internal class Area : IJumpPointArea
    {
        private readonly Dictionary<string, string> mAttributes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        internal TextDocument Document;
        internal int Start;
        internal int Length;

        public Area(TextDocument document, int id, string name)
        {
            Document = document;
            Id = id;
            if (name.Length > 0)
                mAttributes["Name"] = name;
        }

        public int Id { get; private set; }

        public string this[string attributeName]
        {
            get
            {
                string value;
                return mAttributes.TryGetValue(attributeName, out value) ? value : null;
            }
            set
            {
                mAttributes[attributeName] = value;
                if (string.Equals(attributeName, TextDocument.DisplayAttribute, StringComparison.OrdinalIgnoreCase))
                {
                    Document.Areas();
                    Document.Box.Select(Start + 1, Length - 2);
                    Document.Box.SelectedText = value;
                }
            }
        }

        /// <summary>Puts the text cursor into the field, its text selected.</summary>
        public void GoTo()
        {
            Document.Areas();
            Document.Box.Select(Start + 1, Length - 2);
        }
    }
}
