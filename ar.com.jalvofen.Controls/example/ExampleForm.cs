using System;
using System.Windows.Forms;

namespace ar.com.jalvofen.Controls.Example
{
	/// <summary>
	/// The controls library's example: a FolderListControl, a FileListControl and a TestListView.
	/// </summary>
	public class ExampleForm : System.Windows.Forms.Form
	{
		private ar.com.jalvofen.Controls.FolderListControl folderListControl;
		private ar.com.jalvofen.Controls.FileListControl fileListControl;
		private ar.com.jalvofen.Controls.TestListView testListView;

		public ExampleForm()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.folderListControl = new ar.com.jalvofen.Controls.FolderListControl();
			this.fileListControl = new ar.com.jalvofen.Controls.FileListControl();
			this.testListView = new ar.com.jalvofen.Controls.TestListView();
			this.SuspendLayout();
			// 
			// folderListControl
			// 
			this.folderListControl.Location = new System.Drawing.Point(8, 8);
			this.folderListControl.Name = "folderListControl";
			this.folderListControl.Size = new System.Drawing.Size(496, 180);
			this.folderListControl.TabIndex = 0;
			// 
			// fileListControl
			// 
			this.fileListControl.Location = new System.Drawing.Point(8, 192);
			this.fileListControl.Name = "fileListControl";
			this.fileListControl.Size = new System.Drawing.Size(496, 180);
			this.fileListControl.TabIndex = 1;
			// 
			// testListView
			// 
			this.testListView.Location = new System.Drawing.Point(512, 8);
			this.testListView.Name = "testListView";
			this.testListView.Size = new System.Drawing.Size(120, 200);
			this.testListView.TabIndex = 2;
			// 
			// ExampleForm
			// 
			this.ClientSize = new System.Drawing.Size(640, 380);
			this.Controls.Add(this.testListView);
			this.Controls.Add(this.fileListControl);
			this.Controls.Add(this.folderListControl);
			this.Name = "ExampleForm";
			this.Text = "ar.com.jalvofen.Controls";
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// The main entry point for the example.
		/// </summary>
		[STAThread]
		static void Main()
		{
			Application.Run(new ExampleForm());
		}
	}
}
