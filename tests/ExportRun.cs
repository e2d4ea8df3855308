using System;
using System.Collections;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using ar.com.jalvofen.ASClassExporter.Events;
using ar.com.jalvofen.ASClassExporter.SwfDataLoader;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ar.com.jalvofen.ASClassExporter.Tests
{
	/// <summary>
	/// Runs an export as the main window does: an SwfExporter owned by a form, its messages
	/// collected, the window's messages pumped until OnFinish.
	/// </summary>
	public class ExportRun
	{
		public ArrayList messages = ArrayList.Synchronized(new ArrayList());
		public string logFile;
		public SwfExporter exporter;
		private Form owner = new Form();

		public ExportRun(SwfDataLoaderType type)
		{
			exporter = new SwfExporter(owner, type);
			exporter.OnInit += new SwfExporter.SwfExporterEventHandler(OnMessage);
			exporter.OnStatus += new SwfExporter.SwfExporterEventHandler(OnMessage);
			exporter.OnError += new SwfExporter.SwfExporterEventHandler(OnMessage);
			exporter.OnFinish += new SwfExporter.SwfExporterEventHandler(OnMessage);
		}

		private void OnMessage(object sender, StatusEventArgs e)
		{
			if (e is FinishEventArgs) logFile = ((FinishEventArgs)e).logFile;
			messages.Add(e.status);
		}

		public ExportRun Run(ArrayList classPaths, ArrayList swfs, string output)
		{
			exporter.InitProcess(classPaths, swfs, output);
			for (int i = 0; i < 3000 && exporter.Status == SwfExporter.STATUS_BUSSY; i++)
			{
				Application.DoEvents();
				Thread.Sleep(10);
			}
			Assert.Equal(SwfExporter.STATUS_IDDLE, exporter.Status);
			return this;
		}

		public bool Said(string text)
		{
			foreach (string m in messages.ToArray())
			{
				if (m.IndexOf(text) >= 0) return true;
			}
			return false;
		}

		/// <summary>
		/// A new folder with the given files in it, each holding the folder's path as its text.
		/// </summary>
		public static string Folder(params string[] files)
		{
			string dir = Path.Combine(Path.GetTempPath(), "asce-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			foreach (string f in files)
			{
				string path = Path.Combine(dir, f);
				Directory.CreateDirectory(Path.GetDirectoryName(path));
				File.WriteAllText(path, dir);
			}
			return dir;
		}

		public static ArrayList List(params string[] items)
		{
			return new ArrayList(items);
		}
	}
}
