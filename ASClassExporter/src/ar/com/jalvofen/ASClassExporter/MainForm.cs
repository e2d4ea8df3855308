/*
 * The window collects class paths, swf files and an output folder, restores them from config.xml
 * when it opens and writes them back when it closes. Export reads the AVM radio buttons to pick
 * the loader type. It refuses to start while any kept exporter reports busy, and otherwise reuses
 * one exporter per type, with all four of its events routed to a single handler. That handler
 * appends the log path to finish messages and passes the text to AppendMessage, which moves it
 * onto the window's thread before writing to the read-only message box.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using ar.com.jalvofen.ASClassExporter.Events;
using ar.com.jalvofen.ASClassExporter.SwfDataLoader;

namespace ar.com.jalvofen.ASClassExporter
{
	/// <summary>
	/// The program's window: class paths, swfs, output folder, the AVM choice, export and the
	/// exporter's messages.
	/// </summary>
	public class MainForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblClassPaths;
		private ar.com.jalvofen.Controls.FolderListControl classPathControl;
		private System.Windows.Forms.Label lblSwfs;
		private ar.com.jalvofen.Controls.FileListControl swfControl;
		private System.Windows.Forms.Label lblOutputFolder;
		private System.Windows.Forms.TextBox txtOutputFolder;
		private System.Windows.Forms.Button cmdBrowseOutput;
		private System.Windows.Forms.FolderBrowserDialog outputFolderBrowser;
		private System.Windows.Forms.RadioButton rbAvm1;
		private System.Windows.Forms.RadioButton rbAvm2;
		private System.Windows.Forms.Button cmdExport;
		private System.Windows.Forms.Label lblMessages;
		private System.Windows.Forms.TextBox txtMessages;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// One exporter per SwfDataLoaderType, created on its first export and kept.
		/// </summary>
		private Hashtable exporters;
		/// <summary>
		/// Set once in the constructor, then read on Load and overwritten on Closing.
		/// </summary>
		private string configFile;

		private delegate void AppendMessageHandler(string text);

		public MainForm()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			exporters = new Hashtable();
			// The file sits beside the executable, so it does not depend on the working directory
			// the program was started from.
			configFile = Path.Combine(Application.StartupPath, "config.xml");
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblClassPaths = new System.Windows.Forms.Label();
			this.classPathControl = new ar.com.jalvofen.Controls.FolderListControl();
			this.lblSwfs = new System.Windows.Forms.Label();
			this.swfControl = new ar.com.jalvofen.Controls.FileListControl();
			this.lblOutputFolder = new System.Windows.Forms.Label();
			this.txtOutputFolder = new System.Windows.Forms.TextBox();
			this.cmdBrowseOutput = new System.Windows.Forms.Button();
			this.outputFolderBrowser = new System.Windows.Forms.FolderBrowserDialog();
			this.rbAvm1 = new System.Windows.Forms.RadioButton();
			this.rbAvm2 = new System.Windows.Forms.RadioButton();
			this.cmdExport = new System.Windows.Forms.Button();
			this.lblMessages = new System.Windows.Forms.Label();
			this.txtMessages = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// lblClassPaths
			// 
			this.lblClassPaths.Location = new System.Drawing.Point(8, 8);
			this.lblClassPaths.Name = "lblClassPaths";
			this.lblClassPaths.Size = new System.Drawing.Size(200, 16);
			this.lblClassPaths.TabIndex = 0;
			this.lblClassPaths.Text = "class paths";
			// 
			// classPathControl
			// 
			this.classPathControl.Location = new System.Drawing.Point(8, 24);
			this.classPathControl.Name = "classPathControl";
			this.classPathControl.Size = new System.Drawing.Size(496, 180);
			this.classPathControl.TabIndex = 1;
			// 
			// lblSwfs
			// 
			this.lblSwfs.Location = new System.Drawing.Point(8, 208);
			this.lblSwfs.Name = "lblSwfs";
			this.lblSwfs.Size = new System.Drawing.Size(200, 16);
			this.lblSwfs.TabIndex = 2;
			this.lblSwfs.Text = "swf files";
			// 
			// swfControl
			// 
			this.swfControl.Location = new System.Drawing.Point(8, 224);
			this.swfControl.Name = "swfControl";
			this.swfControl.Size = new System.Drawing.Size(496, 180);
			this.swfControl.TabIndex = 3;
			// 
			// lblOutputFolder
			// 
			this.lblOutputFolder.Location = new System.Drawing.Point(8, 412);
			this.lblOutputFolder.Name = "lblOutputFolder";
			this.lblOutputFolder.Size = new System.Drawing.Size(200, 16);
			this.lblOutputFolder.TabIndex = 4;
			this.lblOutputFolder.Text = "output folder";
			// 
			// txtOutputFolder
			// 
			this.txtOutputFolder.Location = new System.Drawing.Point(16, 428);
			this.txtOutputFolder.Name = "txtOutputFolder";
			this.txtOutputFolder.Size = new System.Drawing.Size(400, 20);
			this.txtOutputFolder.TabIndex = 5;
			this.txtOutputFolder.Text = "";
			// 
			// cmdBrowseOutput
			// 
			this.cmdBrowseOutput.Location = new System.Drawing.Point(424, 428);
			this.cmdBrowseOutput.Name = "cmdBrowseOutput";
			this.cmdBrowseOutput.Size = new System.Drawing.Size(72, 24);
			this.cmdBrowseOutput.TabIndex = 6;
			this.cmdBrowseOutput.Text = "browse";
			this.cmdBrowseOutput.Click += new System.EventHandler(this.cmdBrowseOutput_Click);
			// 
			// rbAvm1
			// 
			this.rbAvm1.Location = new System.Drawing.Point(16, 464);
			this.rbAvm1.Name = "rbAvm1";
			this.rbAvm1.Size = new System.Drawing.Size(120, 24);
			this.rbAvm1.TabIndex = 7;
			this.rbAvm1.Text = "AVM1 (AS2)";
			// 
			// rbAvm2
			// 
			this.rbAvm2.Checked = true;
			this.rbAvm2.Location = new System.Drawing.Point(144, 464);
			this.rbAvm2.Name = "rbAvm2";
			this.rbAvm2.Size = new System.Drawing.Size(120, 24);
			this.rbAvm2.TabIndex = 8;
			this.rbAvm2.TabStop = true;
			this.rbAvm2.Text = "AVM2 (AS3)";
			// 
			// cmdExport
			// 
			this.cmdExport.Location = new System.Drawing.Point(424, 464);
			this.cmdExport.Name = "cmdExport";
			this.cmdExport.Size = new System.Drawing.Size(72, 24);
			this.cmdExport.TabIndex = 9;
			this.cmdExport.Text = "export";
			this.cmdExport.Click += new System.EventHandler(this.cmdExport_Click);
			// 
			// lblMessages
			// 
			this.lblMessages.Location = new System.Drawing.Point(512, 8);
			this.lblMessages.Name = "lblMessages";
			this.lblMessages.Size = new System.Drawing.Size(200, 16);
			this.lblMessages.TabIndex = 10;
			this.lblMessages.Text = "messages";
			// 
			// txtMessages
			// 
			this.txtMessages.Location = new System.Drawing.Point(512, 24);
			this.txtMessages.Multiline = true;
			this.txtMessages.Name = "txtMessages";
			this.txtMessages.ReadOnly = true;
			this.txtMessages.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.txtMessages.Size = new System.Drawing.Size(480, 464);
			this.txtMessages.TabIndex = 11;
			this.txtMessages.Text = "";
			this.txtMessages.WordWrap = false;
			// 
			// MainForm
			// 
			this.ClientSize = new System.Drawing.Size(1000, 496);
			this.Controls.Add(this.txtMessages);
			this.Controls.Add(this.lblMessages);
			this.Controls.Add(this.cmdExport);
			this.Controls.Add(this.rbAvm2);
			this.Controls.Add(this.rbAvm1);
			this.Controls.Add(this.cmdBrowseOutput);
			this.Controls.Add(this.txtOutputFolder);
			this.Controls.Add(this.lblOutputFolder);
			this.Controls.Add(this.swfControl);
			this.Controls.Add(this.lblSwfs);
			this.Controls.Add(this.classPathControl);
			this.Controls.Add(this.lblClassPaths);
			this.Name = "MainForm";
			this.Text = "ActionScript class exporter";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.MainForm_Closing);
			this.Load += new System.EventHandler(this.MainForm_Load);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main()
		{
			Application.Run(new MainForm());
		}

		private void MainForm_Load(object sender, System.EventArgs e)
		{
			ConfigSettings config = new ConfigSettings();
			// When loading fails, the controls keep their designer values: empty lists and an
			// empty folder. The AVM choice is never stored, so it always starts at AVM2.
			if (config.LoadConfig(this.configFile))
			{
				this.classPathControl.setItemList(config.ClassPathList);
				this.swfControl.setItemList(config.SwfList);
				this.txtOutputFolder.Text = config.OutputFolder;
			}
		}

		private void MainForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			ConfigSettings config = new ConfigSettings();
			config.ClassPathList = this.classPathControl.getItemList();
			config.SwfList = this.swfControl.getItemList();
			config.OutputFolder = this.txtOutputFolder.Text;
			// This runs on every close and saves the current lists even when they are empty; the
			// close is never cancelled.
			config.SaveConfig(this.configFile);
		}

		private void cmdBrowseOutput_Click(object sender, System.EventArgs e)
		{
			if (this.outputFolderBrowser.ShowDialog() == DialogResult.OK)
			{
				this.txtOutputFolder.Text = this.outputFolderBrowser.SelectedPath;
			}
		}

		private void cmdExport_Click(object sender, System.EventArgs e)
		{
			// The busy check covers every exporter, not only the chosen type, so this window never
			// starts an AVM1 and an AVM2 export at the same time.
			foreach (SwfExporter running in this.exporters.Values)
			{
				if (running.Status == SwfExporter.STATUS_BUSSY)
				{
					this.AppendMessage("an export is running");
					return;
				}
			}
			SwfDataLoaderType type = this.rbAvm1.Checked ? SwfDataLoaderType.AVM_1 : SwfDataLoaderType.AVM_2;
			// The Hashtable indexer gives null for a missing key, which is how the first export of
			// each type is detected.
			SwfExporter exporter = (SwfExporter)this.exporters[type];
			if (exporter == null)
			{
				// Handlers are attached only when the exporter is created, so on later exports
				// each message is still appended once.
				exporter = new SwfExporter(this, type);
				exporter.OnInit += new SwfExporter.SwfExporterEventHandler(this.exporter_OnMessage);
				exporter.OnStatus += new SwfExporter.SwfExporterEventHandler(this.exporter_OnMessage);
				exporter.OnError += new SwfExporter.SwfExporterEventHandler(this.exporter_OnMessage);
				exporter.OnFinish += new SwfExporter.SwfExporterEventHandler(this.exporter_OnMessage);
				this.exporters[type] = exporter;
			}
			// The lists are read fresh on each click. Invalid input is reported back through the
			// exporter's events, not checked here.
			exporter.InitProcess(this.classPathControl.getItemList(), this.swfControl.getItemList(), this.txtOutputFolder.Text);
		}

		private void exporter_OnMessage(object sender, StatusEventArgs e)
		{
			string text = e.status;
			// A finish message gets the log path added, for example "<status> log: <path>".
			if (e is FinishEventArgs)
			{
				text += " log: " + ((FinishEventArgs)e).logFile;
			}
			this.AppendMessage(text);
		}

		/// <summary>
		/// The AVM2 exporter's events arrive on the decompiler's exit thread, so the text is handed
		/// to the window's thread.
		/// </summary>
		private void AppendMessage(string text)
		{
			// When called from another thread, BeginInvoke queues a call to this same method on
			// the window's thread and returns without waiting. On that thread InvokeRequired is
			// false, so the text is appended there.
			if (this.txtMessages.InvokeRequired)
			{
				this.txtMessages.BeginInvoke(new AppendMessageHandler(this.AppendMessage), new object[] { text });
				return;
			}
			this.txtMessages.AppendText(text + Environment.NewLine);
		}
	}
}
