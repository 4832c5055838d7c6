/*
 * Tests drive the grammar tree window, voice commands for autotexts and normals, rebuilding of the
 * named-field grammar, phonetic transcription and jump-point navigation, each through engine.Sm
 * after Engine.Start and usually after Engine.Open with a bracketed template. Tree assertions find
 * nodes by exact text with Node, and grammar contents are read back through Members, which pulls
 * the private dictation recognizer out by reflection. Dialogs that open along the way are counted
 * or answered through Engine.ClosingDialogs. The Export helper fills each save dialog by walking
 * its controls with Descendants.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using r2Common.Fields;
using SpeechMagic.Interop.SmIa;
using Velneto.RISr2.DictationControl;
using Velneto.RISr2.r2SmControl;
using Xunit;

namespace r2SmControl.Tests
{
    /// <summary>Grammars and the grammar window, autotexts and normals, named fields, jump points, phonetic transcription.</summary>
    public class GrammarTests
    {
        /// <summary>
        /// Each bracketed pair becomes a jump point, and the tests expect Findings and Impression
        /// to appear as named-field members.
        /// </summary>
        private const string Template = "Findings: [Findings] Impression: [Impression]";

        private static TreeNode Node(TreeNodeCollection nodes, string text)
        {
            // Single fails the test right here when a text is missing or appears twice, rather
            // than at a later assertion.
            return nodes.Cast<TreeNode>().Single(n => n.Text == text);
        }

        /// <summary>The members of a category of the dictation recognizer's grammars.</summary>
        private static string[] Members(Engine engine, string grammar, string category)
        {
            // The recognizer comes from the private field myDictationRecognizer, so renaming that
            // field breaks every test that uses Members.
            IDictationRecognizer recognizer = (IDictationRecognizer)typeof(speechMagicInterface)
                .GetField("myDictationRecognizer", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(engine.Sm);
            SGrammarSymbol symbol = new SGrammarSymbol { grammarName = grammar, symbolName = category };
            return recognizer.GrammarContainer.GetCategoryMembers(ref symbol);
        }

        [Fact]
        public void GrammarWindowShowsTheConceptsOfTheActiveRecognizer()
        {
            Engine engine = Engine.Start();
            GrammarForm form = new GrammarForm();

            engine.Sm.AddGrammarsToGrammarForm(form, true);
            engine.Sm.AddGrammarsToGrammarForm(form, false);

            // Node levels are grammar, concept and command, and the test expects them bold,
            // regular and italic, with the concept colored blue.
            TreeNode navigation = Node(form.Nodes, "Navigation");
            TreeNode fields = Node(navigation.Nodes, "Fields");
            TreeNode next = Node(fields.Nodes, "next field");
            Assert.True(navigation.NodeFont.Bold && fields.NodeFont.Style == FontStyle.Regular && next.NodeFont.Italic);
            Assert.Equal(Color.Blue, fields.ForeColor);
            // Checked follows whether a concept is active, so Fields is checked and the Training
            // concept under Tools is not.
            Assert.True(fields.Checked);
            Assert.False(Node(Node(form.Nodes, "Tools").Nodes, "Training").Checked);

            // Opening a template gives the navigation grammar its named-field rule, so the form is
            // cleared and refilled before the go to command is looked up.
            engine.Open(Template);
            form.Clear();
            engine.Sm.AddGrammarsToGrammarForm(form, true);
            Assert.Equal("go to <Named_Field_Item>", Node(Node(Node(form.Nodes, "Navigation").Nodes, "Go to field").Nodes, "go to <Named_Field_Item>").Text);
            // The Mark concept without Type and Display attributes only leaves a warning in the
            // log, and the refill above still completes.
            Assert.Contains("No Type and Display attributes found for the Mark concept", Engine.Log);
        }

        [Fact]
        public void CheckingGrammarsAndConceptsAsksForTheirUpdate()
        {
            Engine engine = Engine.Start();
            GrammarForm form = new GrammarForm();
            engine.Sm.AddGrammarsToGrammarForm(form, true);
            List<string> updates = new List<string>();
            // A null event argument is recorded as reset; any other entry reads
            // grammar/concept=active, with an empty concept when the whole grammar is toggled.
            form.UpdateGrammar += (s, a) => updates.Add(a == null ? "reset" : a.GrammarName + "/" + a.ConceptName + "=" + a.Active);
            int floats = 0;
            form.FloatForm += s => floats++;
            TreeNode editing = Node(form.Nodes, "Editing");

            // Order matters: each action appends to updates, and the expected list below follows
            // these steps.
            Node(editing.Nodes, "Select").Checked = false;
            editing.Checked = false;
            editing.Checked = true;
            // The test expects this command's box to be checked again afterwards.
            Node(Node(editing.Nodes, "Editing").Nodes, "delete that").Checked = false;
            // FloatForm fires once for this click, and the expected list ends with reset after it.
            form.ContextMenu.MenuItems.Cast<MenuItem>().Single(m => m.Text == "Toggle Dockstyle").PerformClick();

            // Entries for the whole grammar carry an empty concept name; Select appears twice,
            // first when unchecked and again as False after the grammar is re-enabled.
            Assert.Equal(new[] { "Editing/Select=False", "Editing/=False", "Editing/=True", "Editing/Select=False", "reset" }, updates);
            Assert.True(Node(Node(editing.Nodes, "Editing").Nodes, "delete that").Checked);
            Assert.Equal(1, floats);
            // RemoveGrammar reports whether the node was there: true the first time, false once it
            // is gone.
            Assert.True(form.RemoveGrammar("Editing"));
            Assert.False(form.RemoveGrammar("Editing"));
        }

        [Fact]
        public void ExpandingAskForTheChildrenNotLoaded()
        {
            GrammarForm form = new GrammarForm();
            // TreeView expand events need a created handle, so the control is created before any
            // node is expanded.
            form.CreateControl();
            // The handler names its one concept after the active flag it was asked with, so
            // finding both G-on and G-off after one Expand shows the form asks for active and
            // inactive concepts.
            form.ConceptsNeeded += (object s, string grammar, bool active, out NodeData[] concepts) =>
                concepts = new[] { new NodeData(grammar, grammar + (active ? "-on" : "-off"), grammar + (active ? "-on" : "-off"), GrammarForm.NodeType.Concept) };
            form.CommandsNeeded += (object s, string grammar, string concept, out NodeData[] commands) =>
                commands = new[] { new NodeData(concept, "say " + concept, "say " + concept, GrammarForm.NodeType.Command) };
            // The empty child gives the grammar node something to expand; the real children come
            // only from the ConceptsNeeded handler.
            TreeNode grammarNode = new TreeNode("G") { Tag = new NodeData("", "G", "G", GrammarForm.NodeType.Grammar) };
            grammarNode.Nodes.Add(new TreeNode(""));
            form.Nodes.Add(grammarNode);

            grammarNode.Expand();
            TreeNode off = Node(grammarNode.Nodes, "G-off");
            off.Expand();

            Assert.True(Node(grammarNode.Nodes, "G-on").Checked);
            Assert.False(off.Checked);
            Assert.Equal("say G-off", off.Nodes[0].Text);
            // Commands are leaves: expanding a concept adds command nodes with no children of
            // their own.
            Assert.Empty(off.Nodes[0].Nodes);
        }

        /// <summary>Clicks a menu item whose save dialog gets this file name.</summary>
        private static void Export(GrammarForm form, string menu, string file)
        {
            // The first callback clicks the menu item; the second gets each dialog that opens,
            // types the file name and presses Save.
            Engine.ClosingDialogs(() => form.ContextMenu.MenuItems.Cast<MenuItem>().Single(m => m.Text == menu).PerformClick(), dialog =>
            {
                // Derived combo boxes and drop-down lists are skipped so that only the editable
                // name box remains, and the ampersand is removed because it can sit in the button
                // text as a mnemonic.
                Descendants(dialog).OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle != ComboBoxStyle.DropDownList).Text = file;
                ((Button)Descendants(dialog).First(c => c is Button && c.Text.Replace("&", "") == "Save")).PerformClick();
            });
        }

        private static IEnumerable<Control> Descendants(Control control)
        {
            // The walk is depth-first and yields each control before its own children, so controls
            // nested inside panels are found too.
            return control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Descendants(c)));
        }

        [Fact]
        public void ExportWritesTheCommandsWithOrWithoutTheirConcepts()
        {
            Engine engine = Engine.Start();
            GrammarForm form = new GrammarForm();
            engine.Sm.AddGrammarsToGrammarForm(form, true);
            string selected = Path.Combine(engine.Folder, "selected.txt"), all = Path.Combine(engine.Folder, "all.txt");
            form.TreeView.SelectedNode = Node(form.Nodes, "Navigation");

            // The first export writes only the six Navigation commands; after Export Commands Only
            // is clicked, the full export also has GRAMMAR and +concept header lines, so the item
            // switches between the two formats.
            Export(form, "Export selected grammar...", selected);
            form.ContextMenu.MenuItems.Cast<MenuItem>().Single(m => m.Text == "Export Commands Only").PerformClick();
            Export(form, "Export all...", all);

            // Both sides are sorted because the order of commands in the file is not asserted.
            Assert.Equal(new[] { "end of field", "next end of field", "next field", "previous field", "delete field", "start of field" }.OrderBy(c => c),
                File.ReadAllLines(selected).OrderBy(c => c));
            string[] lines = File.ReadAllLines(all);
            Assert.Contains("GRAMMAR Navigation", lines);
            Assert.Contains("+Fields", lines);
            Assert.Contains("next field", lines);
        }

        [Fact]
        public void AutotextsAndNormalsBecomeVoiceCommandsOfTheDictation()
        {
            Engine engine = Engine.Start();
            engine.Open(Template);
            // These are static events, so the handlers stay attached for the rest of the test
            // process.
            List<string> inserted = new List<string>();
            speechMagicInterface.InsertAutoText += key => inserted.Add("autotext " + key);
            speechMagicInterface.InsertNormal += key => inserted.Add("normal " + key);

            // Each row holds a phrase, a key, a phonetic form and a fourth value; the key is what
            // the insert events pass on, so saying insert chest normal yields autotext 17.
            engine.Sm.CreateAutoTextCommands(new[,] { { "chest normal", "17", "t S E s t", "1" }, { "spine normal", "18", "s p a I n", "1" } }, false, 0);
            // The category is set after creation: the commands created just before go under
            // AUTOTEXT, and the next batch goes under NORMALS.
            engine.Sm.SetAutoTextCommandsCategories("AUTOTEXT");
            engine.Sm.CreateAutoTextCommands(new[,] { { "no fracture", "31", "n @U", "2" } }, false, 0);
            engine.Sm.SetAutoTextCommandsCategories("NORMALS");
            engine.Say("insert chest normal");
            engine.Say("normal no fracture");
            engine.Sm.CreateAutoTextCommands(new[,] { { "spine normal", "18", "s p a I n", "1" } }, false, 5);
            // Afterwards AUTOTEXT holds only spine normal, so this call with true removes chest
            // normal and keeps spine normal.
            engine.Sm.CreateAutoTextCommands(new[,] { { "chest normal", "17", "t S E s t", "1" } }, true, 0);
            engine.Sm.SetAutoTextCommandsCategories("AUTOTEXT");

            Assert.Equal(new[] { "autotext 17", "normal 31" }, inserted);
            Assert.Equal(new[] { "spine normal" }, Members(engine, "autotext", "AUTOTEXT"));
            // The reset empties the autotext and normals categories but keeps the named fields of
            // the open template.
            engine.Sm.ResetVoiceCommands();
            Assert.Empty(Members(engine, "autotext", "AUTOTEXT"));
            Assert.Empty(Members(engine, "normals", "NORMALS"));
            Assert.Equal(new[] { "Findings", "Impression" }, Members(engine, "dictation_navigation", "Named_Field_Item"));
        }

        [Fact]
        public void AutotextFilesAndTheirBookmarks()
        {
            Engine engine = Engine.Start();
            engine.Open("");
            string file = Path.Combine(engine.Folder, "AT17.txt");
            File.WriteAllText(file, "The lungs are clear.");

            // The mark list fills the ITEM category of ia_mark, which is checked at the end.
            engine.Sm.AutoTextAddCommandToGrammar(new ArrayList { "left_lung", "heart" }, file);
            // With nothing playing, the file text is copied into the box and the call returns
            // true.
            Assert.True(engine.Sm.InsertAutoTextFile(file));
            Assert.Equal("The lungs are clear.", engine.Box.Text);

            engine.Say("one");
            // This starts as true, so the assertion proves the OnPlay handler ran and got false
            // back.
            bool insertedWhilePlaying = true;
            engine.Sm.OnPlay += (s, e) => insertedWhilePlaying = engine.Sm.InsertAutoTextFile(file);
            engine.Sm.rewind("R1");
            // During playback, inserting is refused and one dialog appears, which ClosingDialogs
            // counts.
            int dialogs = Engine.ClosingDialogs(() => engine.Sm.play("R1"));

            Assert.Equal(new[] { "left_lung", "heart" }, Members(engine, "ia_mark", "ITEM"));
            Assert.False(insertedWhilePlaying);
            Assert.Equal(1, dialogs);
        }

        [Fact]
        public void NamedFieldsComeFromTheVoiceEnabledJumpPoints()
        {
            Engine engine = Engine.Start();
            engine.Open("Comparison: [] Findings: [Findings] Impression: [Impression]");
            // Jump points are indexed in text order: 0 is the unnamed [], 1 is Findings and 2 is
            // Impression. With voice turned off on 2 and no name on 0, only Findings is left in
            // the grammar.
            engine.Report.DocumentMap.JumpPoints[2].VoiceEnabled = false;

            // An empty array is passed, yet the members come from the jump points of the open
            // report.
            engine.Sm.RebuildNamedFieldGrammar(new JumpPointField[0]);

            Assert.Equal(new[] { "Findings" }, Members(engine, "dictation_navigation", "Named_Field_Item"));
        }

        [Fact]
        public void PhoneticTranscriptionUsesTheContextElseTheLanguage()
        {
            Engine engine = Engine.Start();
            string lexicon = Path.Combine(Velneto.RISr2.r2Common.Reporting.ReportingSettings.ReportingSMUserCachePath, "contexts", "Radiology", "lexicon.txt");
            Directory.CreateDirectory(Path.GetDirectoryName(lexicon));
            // A line holds the word, a tab, then its transcriptions separated by semicolons, so
            // lung yields two.
            File.WriteAllText(lexicon, "lung\tl V N;l U N\n");

            Assert.Equal(new[] { "l V N", "l U N" }, engine.Sm.PhoneticTranscribe("lung"));
            // Once the context lexicon is gone, the result comes from the language instead, and
            // the failed lookup is logged.
            File.Delete(lexicon);
            Assert.Equal(new[] { "h a r t" }, engine.Sm.PhoneticTranscribe("Hart"));
            Assert.Contains("PhoneticTranscribe failed", Engine.Log);
            // Without a user profile, the method returns null rather than throwing.
            engine.Sm.mUserProfile = null;
            Assert.Null(engine.Sm.PhoneticTranscribe("lung"));
        }

        [Fact]
        public void JumpPointsAreInsertedListedAndDeletedInAWordDocument()
        {
            Engine engine = Engine.Start();
            // The caret is placed at the end of the text, so the new jump point is appended after
            // History:.
            RichTextBox doc = new RichTextBox { Text = "Findings: [Findings] History: " };
            string path = Path.Combine(engine.Folder, "template.doc");
            doc.Select(doc.TextLength, 0);

            // The arguments are name, voice command, phonetic form and default text, and the
            // default text ends up in brackets in the saved file.
            engine.Sm.InsertJumpPoint("History", "go history", "h I s t @ r i", "none", doc, path);
            // Each area is a string[,] whose row holds number, name and voice command;
            // Cast<string> reads it row by row, which gives 2, History, go history.
            ArrayList areas = engine.Sm.GetJumpPointAreas(doc);

            Assert.Equal("Findings: [Findings] History: [none]", File.ReadAllText(path));
            Assert.Equal(new[] { "2", "History", "go history" }, ((string[,])areas[1]).Cast<string>());
            Assert.Equal("Findings", ((string[,])areas[0])[0, 1]);
            // With GotoName, the first argument is matched against voice commands, so the bracket
            // text none is selected; a bare number selects by jump-point number instead.
            engine.Sm.NavigateToField("go history", SpeechMagicInterfaceNames.GotoName, doc);
            Assert.Equal("none", doc.SelectedText);
            engine.Sm.NavigateToField("1", doc);
            Assert.Equal("Findings", doc.SelectedText);
            // An unknown number throws a plain Exception with this exact message.
            Assert.Equal("The jupmpoint is null", Assert.Throws<Exception>(() => engine.Sm.NavigateToField("9", doc)).Message);
            // Deleting number 1 removes [Findings] together with its brackets, which leaves two
            // spaces in the saved text.
            engine.Sm.DeleteJumpPoint("1", doc, path);
            Assert.Equal("Findings:  History: [none]", File.ReadAllText(path));
        }

        [Fact]
        public void NavigationMovesTheCursorOfTheOpenReport()
        {
            Engine engine = Engine.Start();
            engine.Open("A: [a] B: [b] C: [c]");

            // true moves to the next field and false to the previous one, and each selects the
            // text between the brackets.
            engine.Sm.Navigate(true);
            Assert.Equal("b", engine.Box.SelectedText);
            Assert.Equal("2", engine.Sm.GetCurrentSection());
            engine.Sm.Navigate(false);
            Assert.Equal("a", engine.Box.SelectedText);
            engine.Sm.Navigate("3");
            Assert.Equal("c", engine.Box.SelectedText);
            engine.Sm.NavigateToField("b", SpeechMagicInterfaceNames.Name);
            Assert.Equal("b", engine.Box.SelectedText);
            Assert.Equal(new[] { "1", "2", "3" }, engine.Sm.GetJumpPointAreas().Cast<string[,]>().Select(a => a[0, 0]));
            // A caret before the first field lies in no section, so GetCurrentSection returns
            // null.
            engine.Box.Select(0, 0);
            Assert.Null(engine.Sm.GetCurrentSection());
        }
    }

    /// <summary>
    /// Aliases for the two name constants of speechMagicInterface that the tests pass to
    /// NavigateToField.
    /// </summary>
    internal static class SpeechMagicInterfaceNames
    {
        public const string Name = speechMagicInterface.namedFieldName;
        public const string GotoName = speechMagicInterface.namedFieldGotoName;
    }
}
