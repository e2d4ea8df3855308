/*
 * Specializes the path list to hold folders. The browse button replaces the entry at the shared
 * currIdx with a chosen folder, after the base step has ensured an entry exists. Dropped paths are
 * accepted only when they name an existing directory that is not already listed.
 */
using System;
using System.Windows.Forms;

namespace ar.com.jalvofen.Controls
{
	/// <summary>
	/// Path list control that holds folders.
	/// </summary>
	public class FolderListControl : ar.com.jalvofen.Controls.AbstractFileListControl
	{
		private System.Windows.Forms.FolderBrowserDialog classPathBrowser;
		private System.Windows.Forms.OpenFileDialog openFileDialog1;
	
		private System.ComponentModel.IContainer components = null;

		public FolderListControl()
		{
			// This call is required by the Windows.Forms Designer.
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

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.classPathBrowser = new System.Windows.Forms.FolderBrowserDialog();
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.SuspendLayout();

			// lbxClassPaths
			this.lbxClassPaths.Name = "lbxClassPaths";

			// FolderListControl
			this.Name = "FolderListControl";
			this.Load += new System.EventHandler(this.FolderListControl_Load);
			this.ResumeLayout(false);
		}
		#endregion

		private void FolderListControl_Load(object sender, System.EventArgs e)
		{
		
		}

		protected override void cmdBrowse_Click(object sender, System.EventArgs e)
		{
			base.cmdBrowse_Click(sender, e);

			//Browsing
			if (this.lbxClassPaths.SelectedIndex >= 0) {
				// The duplicate check runs only after the user confirms the dialog, and a folder
				// already in the list is ignored without notice.
				if (this.classPathBrowser.ShowDialog() == System.Windows.Forms.DialogResult.OK && this.lbxClassPaths.Items.IndexOf(this.classPathBrowser.SelectedPath) == -1) {
					// Overwrites the entry at currIdx instead of inserting a new one, so a blank
					// entry becomes the chosen folder.
					this.lbxClassPaths.Items[this.currIdx] = this.classPathBrowser.SelectedPath;
					// Refreshes the tooltip here because the click handler that normally sets it
					// does not run after a browse.
					tooltip.SetToolTip(this.lbxClassPaths, this.lbxClassPaths.SelectedItem.ToString());
				}
			}
		}

		protected override bool ValidateDragDropItem(string item)
		{
			// A dropped path must name an existing directory and must not already be listed; files
			// are refused.
			return System.IO.Directory.Exists(item) && this.lbxClassPaths.Items.IndexOf(item) == -1;
		}		
	}
}
