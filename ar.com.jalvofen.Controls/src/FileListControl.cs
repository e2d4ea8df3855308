using System;
using System.Windows.Forms;

namespace ar.com.jalvofen.Controls
{
	/// <summary>
	/// Path list control that holds .swf files.
	/// </summary>
	public class FileListControl : ar.com.jalvofen.Controls.AbstractFileListControl
	{
		private System.Windows.Forms.OpenFileDialog fileDialog;
		private System.ComponentModel.IContainer components = null;

		public FileListControl()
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
			this.fileDialog = new System.Windows.Forms.OpenFileDialog();
			this.SuspendLayout();

			// lbxClassPaths
			this.lbxClassPaths.Name = "lbxClassPaths";

			// fileDialog
			this.fileDialog.Multiselect = true;
			this.fileDialog.Filter = "archivos swf (*.swf)|*.swf";

			// FileListControl
			this.Name = "FileListControl";
			this.Load += new System.EventHandler(this.FileListControl_Load);
			this.ResumeLayout(false);
		}
		#endregion

		private void FileListControl_Load(object sender, System.EventArgs e)
		{
		
		}

		/// <summary>
		/// Inserts each chosen file not already listed at currIdx and then moves currIdx past it.
		/// Picking a.swf and b.swf at row 2 puts them at rows 2 and 3 in dialog order and pushes
		/// the old row 2 down.
		/// </summary>
		protected override void cmdBrowse_Click(object sender, System.EventArgs e)
		{
			base.cmdBrowse_Click(sender, e);

			// Open file
			if (this.lbxClassPaths.SelectedIndex >= 0) {
				if (this.fileDialog.ShowDialog() == DialogResult.OK) {
					foreach (string s in this.fileDialog.FileNames) {
						if (this.lbxClassPaths.Items.IndexOf(s) == -1) {
							this.lbxClassPaths.Items.Insert(this.currIdx, s);

							this.lbxClassPaths.SelectedIndex = this.currIdx;
							this.currIdx++;
						}
					}
				}
			}
		}

		protected override bool ValidateDragDropItem(string item)
		{
			// Accepts only existing files with a .swf extension in any letter case that are not
			// already in the list.
			return System.IO.File.Exists(item) &&
							System.IO.Path.GetExtension(item).ToLower() == ".swf" &&
							this.lbxClassPaths.Items.IndexOf(item) == -1;
		}

	}
}
