/*
 * Shows a list box of paths with buttons to add a blank entry, remove, reorder and browse. It also
 * removes entries with the Delete key and accepts dropped files. The list starts with one blank,
 * selected entry. getItemList returns the non-blank entries in order, and setItemList replaces the
 * whole contents. The protected currIdx field records the entry last clicked, added, moved or
 * removed, and subclasses read it when browsing. Subclasses override cmdBrowse_Click to fill
 * entries and ValidateDragDropItem to accept dropped paths; the base accepts no dropped path.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ar.com.jalvofen.Controls
{
	/// <summary>
	/// Base control for editing an ordered list of paths.
	/// </summary>
	public class AbstractFileListControl : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Button cmdMoveUp;
		private System.Windows.Forms.Button cmdMoveDown;
		private System.Windows.Forms.Button cmdAdd;
		private System.Windows.Forms.Button cmdRemove;
		protected System.Windows.Forms.ToolTip tooltip;
		private System.ComponentModel.IContainer components;
		protected System.Windows.Forms.ListBox lbxClassPaths;
		private System.Windows.Forms.Button cmdBrowse;
		/// <summary>
		/// Index of the entry that subclasses edit on browse. It is set on mouse click, add, move,
		/// remove and the Delete key, not on every selection change.
		/// </summary>
		protected int currIdx;

		public AbstractFileListControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			
			// Always add a blank path
			this.lbxClassPaths.Items.Add("");
			// Selects the blank entry so that a browse right after construction has a target.
			this.lbxClassPaths.SelectedIndex = this.lbxClassPaths.Items.Count - 1;
		}

		/// <summary>
		/// Leaves out blank entries, so placeholder lines never reach the caller. Each item is cast
		/// to string, so every entry must be a string.
		/// </summary>
		public ArrayList getItemList() {
			ArrayList items = new ArrayList();

			string item;
			for (int i=0; i < this.lbxClassPaths.Items.Count; i++) {
				item = (string)lbxClassPaths.Items[i];
				if (item != "") {
					items.Add(item);
				}
			}
			return items;
		}

		/// <summary>
		/// Replaces all entries with the given list, in order. Unlike the constructor, it adds no
		/// blank entry and sets no selection.
		/// </summary>
		public void setItemList(ArrayList itemList) {
			this.lbxClassPaths.Items.Clear();

			for (int i=0; i < itemList.Count; i++) {
				this.lbxClassPaths.Items.Add(itemList[i]);
			}
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.lbxClassPaths = new System.Windows.Forms.ListBox();
			this.cmdMoveUp = new System.Windows.Forms.Button();
			this.cmdMoveDown = new System.Windows.Forms.Button();
			this.cmdAdd = new System.Windows.Forms.Button();
			this.cmdRemove = new System.Windows.Forms.Button();
			this.tooltip = new System.Windows.Forms.ToolTip(this.components);
			this.cmdBrowse = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lbxClassPaths
			// 
			this.lbxClassPaths.AllowDrop = true;
			this.lbxClassPaths.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World);
			this.lbxClassPaths.ItemHeight = 15;
			this.lbxClassPaths.Location = new System.Drawing.Point(8, 48);
			this.lbxClassPaths.Name = "lbxClassPaths";
			this.lbxClassPaths.Size = new System.Drawing.Size(480, 124);
			this.lbxClassPaths.TabIndex = 8;
			this.lbxClassPaths.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lbxClassPaths_KeyDown);
			this.lbxClassPaths.DragOver += new System.Windows.Forms.DragEventHandler(this.lbxClassPaths_DragOver);
			this.lbxClassPaths.DragDrop += new System.Windows.Forms.DragEventHandler(this.lbxClassPaths_DragDrop);
			this.lbxClassPaths.Click += new System.EventHandler(this.lbxClassPaths_SelectedIndexChanged);
			// 
			// cmdMoveUp
			// 
			this.cmdMoveUp.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
			this.cmdMoveUp.Location = new System.Drawing.Point(256, 8);
			this.cmdMoveUp.Name = "cmdMoveUp";
			this.cmdMoveUp.Size = new System.Drawing.Size(56, 24);
			this.cmdMoveUp.TabIndex = 9;
			this.cmdMoveUp.Text = "up";
			this.cmdMoveUp.Click += new System.EventHandler(this.cmdMoveUp_Click);
			// 
			// cmdMoveDown
			// 
			this.cmdMoveDown.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
			this.cmdMoveDown.Location = new System.Drawing.Point(328, 8);
			this.cmdMoveDown.Name = "cmdMoveDown";
			this.cmdMoveDown.Size = new System.Drawing.Size(56, 24);
			this.cmdMoveDown.TabIndex = 10;
			this.cmdMoveDown.Text = "down";
			this.cmdMoveDown.Click += new System.EventHandler(this.cmdMoveDown_Click);
			// 
			// cmdAdd
			// 
			this.cmdAdd.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
			this.cmdAdd.Location = new System.Drawing.Point(16, 8);
			this.cmdAdd.Name = "cmdAdd";
			this.cmdAdd.Size = new System.Drawing.Size(56, 24);
			this.cmdAdd.TabIndex = 11;
			this.cmdAdd.Text = "add";
			this.cmdAdd.Click += new System.EventHandler(this.cmdAdd_Click);
			// 
			// cmdRemove
			// 
			this.cmdRemove.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
			this.cmdRemove.Location = new System.Drawing.Point(80, 8);
			this.cmdRemove.Name = "cmdRemove";
			this.cmdRemove.Size = new System.Drawing.Size(56, 24);
			this.cmdRemove.TabIndex = 12;
			this.cmdRemove.Text = "remove";
			this.cmdRemove.Click += new System.EventHandler(this.cmdRemove_Click);
			// 
			// cmdBrowse
			// 
			this.cmdBrowse.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
			this.cmdBrowse.Location = new System.Drawing.Point(192, 8);
			this.cmdBrowse.Name = "cmdBrowse";
			this.cmdBrowse.Size = new System.Drawing.Size(56, 24);
			this.cmdBrowse.TabIndex = 7;
			this.cmdBrowse.Text = "browse";
			this.cmdBrowse.Click += new System.EventHandler(this.cmdBrowse_Click);
			// 
			// AbstractFileListControl
			// 
			this.Controls.Add(this.cmdRemove);
			this.Controls.Add(this.cmdAdd);
			this.Controls.Add(this.cmdMoveDown);
			this.Controls.Add(this.cmdMoveUp);
			this.Controls.Add(this.lbxClassPaths);
			this.Controls.Add(this.cmdBrowse);
			this.Name = "AbstractFileListControl";
			this.Size = new System.Drawing.Size(552, 224);
			this.Load += new System.EventHandler(this.AbstractFileListControl_Load);
			this.ResumeLayout(false);
		}
		#endregion

		private void AbstractFileListControl_Load(object sender, System.EventArgs e)
		{
		
		}

		/// <summary>
		/// Subclasses call this first. When the list is empty it adds and selects a blank entry, so
		/// the override has an entry to work on.
		/// </summary>
		protected virtual void cmdBrowse_Click(object sender, System.EventArgs e)
		{
			// edit current line
			if (this.lbxClassPaths.Items.Count == 0) {
				this.lbxClassPaths.Items.Add("");
				this.lbxClassPaths.SelectedIndex = 0;
			}
		}

		/// <summary>
		/// Wired to the list box Click event, not SelectedIndexChanged. It stores the clicked index
		/// in currIdx and shows the full path as the tooltip.
		/// </summary>
		private void lbxClassPaths_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			this.currIdx = this.lbxClassPaths.SelectedIndex;
			if (this.currIdx >= 0) {
				tooltip.SetToolTip(this.lbxClassPaths, this.lbxClassPaths.SelectedItem.ToString());
			}
		}

		/// <summary>
		/// Swaps the selected entry with the one above and moves the selection with it. For
		/// example, selected index 2 swaps items 1 and 2 and then selects 1. It does nothing on the
		/// first entry or when nothing is selected.
		/// </summary>
		private void cmdMoveUp_Click(object sender, System.EventArgs e)
		{
			if (this.lbxClassPaths.SelectedIndex > 0) {
				currIdx = this.lbxClassPaths.SelectedIndex;

				object item = this.lbxClassPaths.Items[currIdx - 1];
				this.lbxClassPaths.Items[currIdx - 1] = this.lbxClassPaths.Items[currIdx];
				this.lbxClassPaths.Items[currIdx] = item;
				this.lbxClassPaths.SelectedIndex = this.lbxClassPaths.SelectedIndex - 1;
			}
		}

		private void cmdMoveDown_Click(object sender, System.EventArgs e)
		{
			// Requires a selection that is not the last entry, so currIdx + 1 stays in range.
			if (this.lbxClassPaths.SelectedIndex >= 0 && this.lbxClassPaths.SelectedIndex < this.lbxClassPaths.Items.Count - 1) {
				currIdx = this.lbxClassPaths.SelectedIndex;

				object item = this.lbxClassPaths.Items[currIdx + 1];
				this.lbxClassPaths.Items[currIdx + 1] = this.lbxClassPaths.Items[currIdx];
				this.lbxClassPaths.Items[currIdx] = item;
				this.lbxClassPaths.SelectedIndex = this.lbxClassPaths.SelectedIndex + 1;
			}
		}

		/// <summary>
		/// Appends a blank entry and selects it, so a following browse can fill it.
		/// </summary>
		private void cmdAdd_Click(object sender, System.EventArgs e)
		{
			this.lbxClassPaths.Items.Add("");
			this.lbxClassPaths.SelectedIndex = this.lbxClassPaths.Items.Count - 1;
			currIdx = this.lbxClassPaths.SelectedIndex;
		}

		private void cmdRemove_Click(object sender, System.EventArgs e)
		{
			// currIdx is read before removal. Afterwards it points to the entry that moved into
			// the removed slot, or one past the end if the last entry was removed.
			currIdx = this.lbxClassPaths.SelectedIndex;
			if (this.lbxClassPaths.Items.Count > 0 && this.lbxClassPaths.SelectedIndex >= 0) {
				this.lbxClassPaths.Items.RemoveAt(this.lbxClassPaths.SelectedIndex);
			}
		}

		private void lbxClassPaths_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			currIdx = this.lbxClassPaths.SelectedIndex;
			if ((e.KeyCode == Keys.Delete) && (this.lbxClassPaths.Items.Count > 0) && (currIdx >= 0)) {
				this.lbxClassPaths.Items.RemoveAt(currIdx);
			}
		}

		/// <summary>
		/// Offers a link effect only for file-drop data, so any other drag content is refused.
		/// </summary>
		private void lbxClassPaths_DragOver(object sender, System.Windows.Forms.DragEventArgs e)
		{
			if (e.Data.GetDataPresent(DataFormats.FileDrop)) {
				e.Effect = DragDropEffects.Link;
			} else {
				e.Effect = DragDropEffects.None;
			}
		}

		private void lbxClassPaths_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			if (e.Data.GetDataPresent(DataFormats.FileDrop)) {
				string[] files = (string[])e.Data.GetData(DataFormats.FileDrop, true);
				foreach (string item in files) {
					// Each dropped path is appended at the end only if the subclass accepts it.
					// The base version returns false, so this class on its own adds nothing.
					if (this.ValidateDragDropItem(item)) {
						this.lbxClassPaths.Items.Add(item);
					}
				}
			}
		}

		protected virtual bool ValidateDragDropItem(string item)
		{
			return false;
		}
	}
}
