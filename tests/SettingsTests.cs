/*
 * Checks that MainForm fills its lists and output folder from config.xml beside the executable
 * when shown, and that it writes edits back when closed. It also checks that ConfigSettings
 * returns false, instead of throwing, for a missing file, an unwritable path or a document it
 * rejects.
 */
using System.IO;
using System.Windows.Forms;
using ar.com.jalvofen.Controls;
using Xunit;

namespace ar.com.jalvofen.ASClassExporter.Tests
{
	public class SettingsTests
	{
		/// <summary>
		/// Searches child controls recursively and takes the first match; an unknown name throws
		/// IndexOutOfRangeException on the empty result.
		/// </summary>
		private static Control Find(Form form, string name)
		{
			return form.Controls.Find(name, true)[0];
		}

		[Fact]
		public void TheMainWindowLoadsItsSettingsAndSavesThemOnClosing()
		{
			string file = Path.Combine(Application.StartupPath, "config.xml");
			ConfigSettings config = new ConfigSettings();
			config.ClassPathList = ExportRun.List("/src/R&D a", "/src/b");
			config.SwfList = ExportRun.List("/swf/one.swf");
			config.OutputFolder = "/out";
			Assert.True(config.SaveConfig(file));

			MainForm form = new MainForm();
			form.Show();
			Assert.Equal(ExportRun.List("/src/R&D a", "/src/b"), ((FolderListControl)Find(form, "classPathControl")).getItemList());
			Assert.Equal(ExportRun.List("/swf/one.swf"), ((FileListControl)Find(form, "swfControl")).getItemList());
			Assert.Equal("/out", Find(form, "txtOutputFolder").Text);

			((FileListControl)Find(form, "swfControl")).setItemList(ExportRun.List("/swf/two.swf", ""));
			// The quotes, angle brackets and & must survive the save on Close and the reload
			// below.
			Find(form, "txtOutputFolder").Text = "/out \"2\" <R&D>";
			// Closing saves; the blank swf entry set above must be absent from the saved list.
			form.Close();

			ConfigSettings saved = new ConfigSettings();
			Assert.True(saved.LoadConfig(file));
			Assert.Equal(ExportRun.List("/src/R&D a", "/src/b"), saved.ClassPathList);
			Assert.Equal(ExportRun.List("/swf/two.swf"), saved.SwfList);
			Assert.Equal("/out \"2\" <R&D>", saved.OutputFolder);
			File.Delete(file);
		}

		[Fact]
		public void ConfigErrorsAreReportedAsFalse()
		{
			string dir = ExportRun.Folder();
			ConfigSettings config = new ConfigSettings();
			Assert.False(config.LoadConfig(Path.Combine(dir, "none.xml")));
			// The missing subfolder makes the write fail.
			Assert.False(config.SaveConfig(Path.Combine(dir, "missing/config.xml")));

			string file = Path.Combine(dir, "config.xml");
			// Well-formed XML that LoadConfig still rejects, so content errors also come back as
			// false.
			File.WriteAllText(file, "<config><classPaths><class path=\"/src\" /></classPaths><swfs /></config>");
			Assert.False(config.LoadConfig(file));
		}
	}
}
