using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace ar.com.jalvofen.Controls
{
	/// <summary>
	/// Summary description for TestListView.
	/// </summary>
	public class TestListView : System.Windows.Forms.UserControl
	{   
		private System.Windows.Forms.ListView listView1;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public TestListView()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			this.listView1.ArrangeIcons(ListViewAlignment.Top);

			// Ten sample entries, item0 through item9, shown in list view with grid lines.
			for (int i=0; i<10; i++) {
				this.listView1.Items.Add("item" + i);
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
					components.Dispose();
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
			this.listView1 = new System.Windows.Forms.ListView();
			this.SuspendLayout();
			// 
			// listView1
			// 
			this.listView1.Alignment = System.Windows.Forms.ListViewAlignment.Left;
			this.listView1.GridLines = true;
			this.listView1.Location = new System.Drawing.Point(8, 24);
			this.listView1.Name = "listView1";
			this.listView1.Size = new System.Drawing.Size(96, 168);
			this.listView1.TabIndex = 0;
			this.listView1.View = System.Windows.Forms.View.List;
			this.listView1.SelectedIndexChanged += new System.EventHandler(this.listView1_SelectedIndexChanged);
			// 
			// TestListView
			// 
			this.Controls.Add(this.listView1);
			this.Name = "TestListView";
			this.Size = new System.Drawing.Size(424, 264);
			this.ResumeLayout(false);

		}
		#endregion

		private void listView1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
		
		}
	}
}
