/*
 * A docked user control that shows speech grammars as a checkable, sorted tree: grammar roots,
 * concepts beneath them and commands beneath concepts. Each node carries a NodeData tag with its
 * name and type. Checking a grammar or concept raises UpdateGrammar with a GrammarEventArgs. Nodes
 * whose children are not yet known hold one empty-text placeholder; expanding such a node removes
 * the placeholder and fills it through the ConceptsNeeded or CommandsNeeded events. The context
 * menu exports node text to a text file and raises FloatForm.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using Velneto.RISr2.r2Common.Controls;
using Velneto.RISr2.r2Common.Utils;

namespace Velneto.RISr2.r2SmControl
{
	public class GrammarForm : System.Windows.Forms.UserControl , IComponents
	{
		/// <summary>
		/// Depth in the tree matches these types: Grammar at the root, Concept one level down,
		/// Command two levels down. None falls back to the tree's own colour and font.
		/// </summary>
		public enum NodeType {None, Grammar, Concept, Command};
		// ================================================
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.Windows.Forms.TreeView treeGrammar;
		private System.Windows.Forms.ContextMenu contextMenu1;
		private System.Windows.Forms.MenuItem menuItemExportSelected;
		/// <summary>
		///	Required designer variable.
		/// </summary>
		private System.Windows.Forms.MenuItem menuItemExportAll;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.Windows.Forms.MenuItem menuItem3;
		/// <summary>
		/// Starts checked. When checked, exports write only leaf texts, with no "GRAMMAR" or "+"
		/// header lines.
		/// </summary>
		private System.Windows.Forms.MenuItem menuItemExportCmdsOnly;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuFloat;

		public event UpdateGrammarEventHandler UpdateGrammar;
		public event FloatFormEventHandler FloatForm;

		public event CommandsNeededHandler CommandsNeeded;
		public event ConceptsNeededHandler ConceptsNeeded;
		const string registryGrm = "GrammarWindow";
		
		public bool ShowCheckBoxes 
		{ 
			get { return this.treeGrammar.CheckBoxes;}
			set { this.treeGrammar.CheckBoxes = value;}
		}

		public System.Windows.Forms.TreeNodeCollection Nodes
		{ get { return this.treeGrammar.Nodes;}}

		public System.Drawing.Font TreeFont
		{ 
			get { return this.treeGrammar.Font; }
			set { this.treeGrammar.Font = value; }
		}
		public System.Windows.Forms.TreeView TreeView
		{
			get { return this.treeGrammar;}
			set { this.treeGrammar = value;}
		}
		/// <summary>
		/// Set while AddGrammar fills the tree, so that assigning Checked on new nodes does not
		/// reach OnItemCheck and raise UpdateGrammar.
		/// </summary>
		private bool m_bIgnoreCheckEvent = false;
		private System.ComponentModel.Container components = null;
		// ================================================
		public GrammarForm()
		{
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		Color GetNodeForeColor(NodeType nodeType)
		{
			switch(nodeType)
			{
				case NodeType.Command :
					return Color.Black;
				case NodeType.Concept :
					return Color.Blue;
				case NodeType.Grammar :
					return Color.Black;
				default :
					return this.treeGrammar.ForeColor;
			}
		}
		/// <summary>
		/// Command, Concept and Grammar each get a new Font built from the tree's font with italic,
		/// regular or bold style. Any other type shares the tree's own Font instance.
		/// </summary>
		Font  GetNodeFont(NodeType nodeType)
		{
			switch(nodeType)
			{
				case NodeType.Command :
					return new Font(this.treeGrammar.Font, FontStyle.Italic);
				case NodeType.Concept :
					return new Font(this.treeGrammar.Font, FontStyle.Regular);
				case NodeType.Grammar :
					return new Font(this.treeGrammar.Font, FontStyle.Bold);
				default :
					return this.treeGrammar.Font;
			}
		}
		private void InitializeComponent()
		{
			this.treeGrammar = new System.Windows.Forms.TreeView();
			this.contextMenu1 = new System.Windows.Forms.ContextMenu();
			this.menuFloat = new System.Windows.Forms.MenuItem();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuItemExportSelected = new System.Windows.Forms.MenuItem();
			this.menuItemExportAll = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.menuItemExportCmdsOnly = new System.Windows.Forms.MenuItem();
			this.SuspendLayout();
			// 
			// treeGrammar

			this.treeGrammar.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.treeGrammar.CheckBoxes = true;
			this.treeGrammar.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeGrammar.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.treeGrammar.FullRowSelect = true;
			this.treeGrammar.Location = new System.Drawing.Point(0, 0);
			this.treeGrammar.Name = "treeGrammar";
			this.treeGrammar.Size = new System.Drawing.Size(193, 348);
			this.treeGrammar.Sorted = true;
			this.treeGrammar.TabIndex = 4;
			this.treeGrammar.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.OnItemCheck);
			this.treeGrammar.BeforeCheck +=new TreeViewCancelEventHandler(treeGrammar_BeforeCheck);
			this.treeGrammar.BeforeExpand +=new TreeViewCancelEventHandler(treeGrammar_BeforeExpand);
			// 
			// contextMenu1
			// 
			this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {this.menuFloat,this.menuItem1,
																						 this.menuItemExportSelected,
																						 this.menuItemExportAll,
																						 this.menuItem3,
																						 this.menuItemExportCmdsOnly});
			// 
			// menuFloat
			// 
			this.menuFloat.Index = 0;
			this.menuFloat.Text = "Toggle Dockstyle";
            this.menuFloat.Click += new System.EventHandler(this.menuFloat_Click);
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 1;
			this.menuItem1.Text = "-";
			// 
			// menuItemExportSelected
			// 
			this.menuItemExportSelected.Index = 2;
			this.menuItemExportSelected.Text = "Export selected grammar...";
			this.menuItemExportSelected.Click += new System.EventHandler(this.menuItemExportSelected_Click);
			// 
			// menuItemExportAll
			// 
			this.menuItemExportAll.Index = 3;
			this.menuItemExportAll.Text = "Export all...";
			this.menuItemExportAll.Click += new System.EventHandler(this.menuItemExportAll_Click);
			// 
			// menuItem3
			// 
			this.menuItem3.Index = 4;
			this.menuItem3.Text = "-";
			// 
			// menuItemExportCmdsOnly
			// 
			this.menuItemExportCmdsOnly.Checked = true;
			this.menuItemExportCmdsOnly.Index = 5;
			this.menuItemExportCmdsOnly.Text = "Export Commands Only";
			this.menuItemExportCmdsOnly.Click += new System.EventHandler(this.menuItemExportCmdsOnly_Click);
			// 
			// GrammarForm
			// 
			this.AutoSize = true;
			this.ContextMenu = this.contextMenu1;
			this.Controls.Add(this.treeGrammar);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.Name = "GrammarForm";
            this.Size = new System.Drawing.Size(193, 348);
			this.ResumeLayout(false);

		}

		protected virtual void OnUpdateGrammar(object sender, GrammarEventArgs args)
		{
			if (UpdateGrammar != null)
				UpdateGrammar(sender, args);			
		}

		protected virtual void OnFloatForm(object sender)
		{
			if (FloatForm != null)
				FloatForm(sender);			
		}
		/// <summary>
		/// commands is set to null first so the out parameter is assigned even with no subscriber;
		/// callers treat null as no children.
		/// </summary>
		protected virtual void OnCommandsNeeded(object sender, string grammar, string concept, out NodeData[] commands)
		{
			commands = null;
			if (CommandsNeeded != null)
				CommandsNeeded(sender, grammar, concept, out commands);			
		}

		protected virtual void OnConceptsNeeded(object sender, string grammar, bool active, out NodeData[] concepts)
		{
			concepts = null;
			if (ConceptsNeeded != null)
				ConceptsNeeded(sender, grammar, active, out concepts);			
		}


		/// <summary>
		/// Returns false when the dialog is cancelled, leaving filename unchanged. The caller then
		/// writes nothing.
		/// </summary>
		bool GetExportFileName(ref string filename)
		{
			SaveFileDialog saveDlg = new SaveFileDialog ();
			saveDlg.Filter = "Text Files (*.txt)|*.txt|All files (*.*)|*.*";
			saveDlg.FilterIndex = 0;
			saveDlg.RestoreDirectory = true;
			saveDlg.DefaultExt = "txt";
			
			if (saveDlg.ShowDialog(this) != DialogResult.OK)
				return false;

			filename = saveDlg.FileName;
			return true;
		}
		/// <summary>
		/// Walks the children of node depth-first. A child that has children of its own is a
		/// branch: it adds "+text" (unless commands-only is checked) and recurses. A childless
		/// child adds just its text. Example, unchecked: concept Findings with commands normal and
		/// abnormal yields "+Findings", "normal", "abnormal". An unexpanded concept still holds its
		/// empty placeholder, so it counts as a branch and contributes an empty line.
		/// </summary>
		void GetCommands(TreeNode node, ref ArrayList list)
		{
			IEnumerator myTreeEnum = node.Nodes.GetEnumerator();
			while (myTreeEnum.MoveNext()) 
			{
				TreeNode n = (TreeNode) myTreeEnum.Current;
				IEnumerator nodeEnum = n.Nodes.GetEnumerator();
				// Only the first child is looked at; a null Current after this MoveNext is taken
				// to mean n has no children.
				nodeEnum.MoveNext();
				if (nodeEnum.Current != null)
				{
					if (!this.menuItemExportCmdsOnly.Checked)
						list.Add("+"+n.Text);
					GetCommands(n, ref list);
				}
				else list.Add(n.Text);
			}

		}
		/// <summary>
		/// Writes each entry's ToString on its own line, replacing any existing file. Any exception
		/// is shown in a message box, and false is returned.
		/// </summary>
		bool WriteFile(ref string filename, ref ArrayList list)
		{
			try
			{
				StreamWriter writer = new StreamWriter(filename);
				foreach(object o in list)
					writer.WriteLine(o.ToString());
				writer.Close();
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message);
				return false;
			}
			return true;
		}
		public void Clear()
		{
			treeGrammar.Nodes.Clear();
		}
		/// <summary>
		/// Finds the root whose text equals grammar, creating it with a Grammar tag if absent, then
		/// appends one concept node under it. Commands become italic children. With commands null,
		/// a single empty placeholder is added, so the concept can be expanded and filled later by
		/// treeGrammar_BeforeExpand. Returns false after showing the error if anything throws.
		/// </summary>
		public bool AddGrammar(string grammar, NodeData concept, NodeData[] commands, bool enabled)
		{
			// Before we start adding items lets BeginUpdate.
			// This leads to speedup = more smoothlooking operation
			// See Q250630 (but read Jan05)
			// This will also prevent flicker as BeginUpdate cause the
			// treeview to lock so we dont see the expand/collapse
			// EndUpdate will then re-draw the whole lot one time
			if (!this.InvokeRequired)
			  this.treeGrammar.BeginUpdate();

			bool added = true;
			m_bIgnoreCheckEvent = true;
			UserPreferenceContainer upc = UserPreferenceContainer.getInstance();
			try
			{
				// -1 means no root with this exact text exists yet.
				int index = -1;
				foreach (TreeNode node in treeGrammar.Nodes)
				{
					if (node.Text == grammar)
					{
						index = node.Index;
						break;
					}
				}
				if (index < 0)
				{
					index = treeGrammar.Nodes.Add(new TreeNode(grammar));
					treeGrammar.Nodes[index].Checked = enabled;
					// The root's tag uses the grammar text as both name and display, with an empty
					// parent. OnItemCheck and BeforeExpand read the name and type from here.
					treeGrammar.Nodes[index].Tag = new NodeData("", grammar, grammar, NodeType.Grammar);
					treeGrammar.Nodes[index].NodeFont = new Font(upc.ReportTabBodyFont, upc.ReportTabBodyFontSize, FontStyle.Bold);
					treeGrammar.Nodes[index].ForeColor = GetNodeForeColor(NodeType.Grammar);
				}

				TreeNode newNode = new TreeNode(concept.display);
				newNode.Checked = enabled;
				newNode.Tag = concept;
				newNode.NodeFont = new Font(upc.ReportTabBodyFont, upc.ReportTabBodyFontSize, FontStyle.Regular);
				newNode.ForeColor = GetNodeForeColor(NodeType.Concept);

				if (commands != null)
				{
					foreach(NodeData nd in commands)
					{
						int i = newNode.Nodes.Add(new TreeNode(nd.display));
						newNode.Nodes[i].Checked = enabled;
						newNode.Nodes[i].Tag = nd;
						newNode.Nodes[i].NodeFont = new Font(upc.ReportTabBodyFont, upc.ReportTabBodyFontSize, FontStyle.Italic);	
						newNode.Nodes[i].ForeColor = GetNodeForeColor(NodeType.Command);
					}
				}
				else
					newNode.Nodes.Add(new TreeNode(""));

				// No duplicate check is made for concepts. Calling twice with the same concept
				// adds a second node with that text.
				treeGrammar.Nodes[index].Nodes.Add(newNode);

			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message);
				added = false;
			}
			// Cleared after the try/catch on both paths, so later user clicks are forwarded again.
			m_bIgnoreCheckEvent = false;
			this.treeGrammar.EndUpdate(); // makes display as thats what it should be
			return added;
		}

		/// <summary>
		/// Removes the first root whose text matches exactly. It returns straight after Remove, so
		/// the enumerator is never advanced over the changed collection.
		/// </summary>
		public bool RemoveGrammar(string name)
		{
			IEnumerator e = treeGrammar.Nodes.GetEnumerator();
			while (e.MoveNext()) 
			{
				TreeNode node = (TreeNode) e.Current;
				if (node.Text == name)
				{
					treeGrammar.Nodes.Remove(node);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// A root raises UpdateGrammar for the whole grammar with an empty concept name. A
		/// second-level node raises it for that concept under its parent grammar. Deeper nodes
		/// raise nothing.
		/// </summary>
		private void OnItemCheck(object sender, TreeViewEventArgs e)
		{
			if (m_bIgnoreCheckEvent == true)
				return;

			NodeData data = (NodeData) e.Node.Tag;
			if ( e.Node.Parent == null)
			{
				OnUpdateGrammar(this, new GrammarEventArgs(data.name, "", e.Node.Checked));
				// When a grammar is switched on, each named concept whose box is unchecked is
				// re-sent as disabled, so enabling the grammar does not enable those concepts.
				if (e.Node.Checked == true)
				{
					foreach(TreeNode node in e.Node.Nodes)
					{	
						NodeData tagData = (NodeData) node.Tag;
						if (tagData.name == null || tagData.name.Length == 0)	
							continue;
						if (node.Checked == false)
							OnUpdateGrammar(this, new GrammarEventArgs(data.name, tagData.name, false));
					}
				}
			}
			else
			if (e.Node.Parent.Parent == null)
			{
				NodeData parentdata = (NodeData) e.Node.Parent.Tag;
				OnUpdateGrammar(this, new GrammarEventArgs(parentdata.name, data.name, e.Node.Checked));
			}
		}
		/// <summary>
		/// Nodes two or more levels below a root (commands) have their check change cancelled, so
		/// only grammar and concept boxes can be toggled.
		/// </summary>
		private void treeGrammar_BeforeCheck(object sender, TreeViewCancelEventArgs e)
		{
			if (e.Node.Parent != null && e.Node.Parent.Parent != null)
			{
				e.Cancel = true;
				return;
			}
		}

		private void menuItemExportSelected_Click(object sender, System.EventArgs e)
		{
			if (this.treeGrammar.SelectedNode == null)
				return; 
			string filename = null;
			if (!GetExportFileName(ref filename))
				return;
			
			ArrayList list = new ArrayList();
			// The header uses the selected node's text, whatever its level, and GetCommands then
			// walks only that node's subtree.
			if (!this.menuItemExportCmdsOnly.Checked)
				list.Add("GRAMMAR " + this.treeGrammar.SelectedNode.Text);
			GetCommands(this.treeGrammar.SelectedNode, ref list);
			WriteFile(ref filename, ref list);
		}

		private void menuItemExportAll_Click(object sender, System.EventArgs e)
		{
			// GetNodeCount(false) counts root grammars only; with an empty tree no dialog is
			// shown.
			if (this.treeGrammar.GetNodeCount(false) == 0)
				return;
			string filename = null;
			if (!GetExportFileName(ref filename))
				return;
			
			ArrayList list = new ArrayList();

			IEnumerator myTreeEnum = this.treeGrammar.Nodes.GetEnumerator();
			while (myTreeEnum.MoveNext()) 
			{
				TreeNode node = (TreeNode) myTreeEnum.Current;
				// Each grammar's lines are gathered in their own list and appended after that
				// grammar's header line.
				ArrayList wordlist = new ArrayList();
				if (!this.menuItemExportCmdsOnly.Checked)
					list.Add("GRAMMAR " + node.Text);
				GetCommands(node, ref wordlist);
				list.AddRange(wordlist);
			}
			WriteFile(ref filename, ref list);
		}

		private void menuItemExportCmdsOnly_Click(object sender, System.EventArgs e)
		{
			this.menuItemExportCmdsOnly.Checked = !this.menuItemExportCmdsOnly.Checked;
		}

		private void menuFloat_Click(object sender, System.EventArgs e)
		{
			// first remove all previous state
			OnUpdateGrammar(this, null);
			// The UpdateGrammar call above passes null arguments, so its handlers must accept
			// null. FloatForm is raised after it.
			OnFloatForm(this);
		}

		/// <summary>
		/// Appends one node per entry, styled by its type and given the same checked state.
		/// createChild adds an empty placeholder so the node shows an expand sign before its
		/// children are known.
		/// </summary>
		private void AddToNode(TreeNode node, NodeData[] subs, bool createChild, bool check)
		{
			foreach(NodeData nd in subs)
			{
				TreeNode tag = new TreeNode(nd.display);
				tag.Tag = nd;
				tag.ForeColor = GetNodeForeColor(nd.type);
				tag.NodeFont = GetNodeFont(nd.type);
				tag.Checked = check;
				if (createChild) // to enable the expand
					tag.Nodes.Add(new TreeNode(""));
				node.Nodes.Add(tag);
			}
		}

		/// <summary>
		/// Fills a node only when its first child is the empty placeholder. Concepts created by
		/// AddGrammar with real commands are therefore never refetched.
		/// </summary>
		private void treeGrammar_BeforeExpand(object sender, TreeViewCancelEventArgs e)
		{
			NodeData data = (NodeData)e.Node.Tag;
			if (data.type == NodeType.Grammar && e.Node.Nodes[0].Text == "") // only the dummy node
			{
				e.Node.Nodes.RemoveAt(0);
				NodeData[] concepts  = null;
				// Active concepts are requested first and added checked, then inactive ones
				// unchecked. The tree is sorted, so display order follows text, not this order.
				OnConceptsNeeded(this, data.name, true, out concepts);						
				if (concepts != null && concepts.Length > 0)
					AddToNode(e.Node, concepts, true, true); // enabled concepts creates dummy to allow expand by adding node
				concepts = null;
				OnConceptsNeeded(this, data.name, false, out concepts);						
				if (concepts != null && concepts.Length > 0)
					AddToNode(e.Node, concepts, true, false); // disabled concepts creates dummy to allow expand by adding node
			}
			else
				if (data.type == NodeType.Concept && e.Node.Nodes[0].Text == "") // only the dummy node
			{
				NodeData[] commands  = null;
				NodeData datac = (NodeData)e.Node.Parent.Tag;
				// Commands are requested with the parent grammar's name and this concept's name.
				// The placeholder is removed afterwards, and commands get no placeholder, so they
				// are leaves.
				OnCommandsNeeded(this, datac.name, data.name , out commands);		
				e.Node.Nodes.RemoveAt(0);
				if (commands != null && commands.Length > 0)
					AddToNode(e.Node, commands, false, true);
			}
		}

		public System.ComponentModel.IContainer Components { get { return components; } }
	}

	/// <summary>
	/// Carries one enable or disable change. An empty ConceptName means the change applies to the
	/// whole grammar.
	/// </summary>
	public class GrammarEventArgs : EventArgs 
	{
		string grammarName;
		string conceptName;
		bool active;
		public GrammarEventArgs(string grammarName, string conceptName, bool active)
		{
			this.active = active;
			this.grammarName = grammarName;
			this.conceptName = conceptName;
		}

		public bool Active { get { return active;} set { active = value;}}
		public string GrammarName { get { return grammarName;} set { grammarName = value;}}
		public string ConceptName { get { return conceptName;} set { conceptName = value;}}
    }

	/// <summary>
	/// Tag stored on every filled tree node; the code reads name and type from it. As a struct,
	/// each cast out of Tag yields a copy.
	/// </summary>
	public struct NodeData
	{
		public string name;
		public string display;
		public string parent;
		public GrammarForm.NodeType type;

		public NodeData(string parent, string name, string display, GrammarForm.NodeType type)
		{
			this.name = name;
			this.display = display;
			this.type = type;
			this.parent = parent;
		}
	}
}
