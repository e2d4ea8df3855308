/*
 * These tests drive FolderListControl and FileListControl through their child controls, which are
 * found by name, and through protected On... methods called by reflection. Each control is placed
 * on a shown form before use. The tests cover replacing and reading the item list, the move,
 * remove and add buttons, the Delete key, and which dropped paths each control accepts.
 */
using System.Collections;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using ar.com.jalvofen.Controls;
using Xunit;

namespace ar.com.jalvofen.ASClassExporter.Tests
{
	public class ControlsTests
	{
		/// <summary>
		/// xUnit creates a new instance of the class for each test, so every test gets its own
		/// form.
		/// </summary>
		private Form form = new Form();

		/// <summary>
		/// Showing the form creates the controls' handles before a test touches them.
		/// </summary>
		private T Host<T>(T control) where T : AbstractFileListControl
		{
			form.Controls.Add(control);
			form.Show();
			return control;
		}

		private static ListBox List(Control c)
		{
			// Both control kinds name their list box "lbxClassPaths". Find searches nested
			// controls, and [0] throws if no control has that name.
			return (ListBox)c.Controls.Find("lbxClassPaths", true)[0];
		}

		private static void Click(Control c, string button)
		{
			((Button)c.Controls.Find(button, true)[0]).PerformClick();
		}

		/// <summary>
		/// Raises one of the list box's events the way Windows Forms does, through its On... method.
		/// </summary>
		private static void Raise(Control c, string method, object e)
		{
			// The method is looked up on Control, where it is declared. Invoke still dispatches
			// virtually on the list box, so overrides run and any attached handlers receive the
			// event.
			typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(List(c), new object[] { e });
		}

		private static void Drop(Control c, params string[] paths)
		{
			Raise(c, "OnDragDrop", new DragEventArgs(new DataObject(DataFormats.FileDrop, paths), 0, 0, 0, DragDropEffects.Link, DragDropEffects.Link));
		}

		[Fact]
		public void TheItemListKeepsOrderAndLeavesOutBlankRows()
		{
			FolderListControl c = Host(new FolderListControl());
			Assert.Empty(c.getItemList());
			// The blank entry stays as a row (3 rows) but getItemList leaves it out, giving ["/b",
			// "/a"]. The next call replaces the list rather than appending to it.
			c.setItemList(ExportRun.List("/b", "", "/a"));
			Assert.Equal(3, List(c).Items.Count);
			Assert.Equal(ExportRun.List("/b", "/a"), c.getItemList());
			c.setItemList(ExportRun.List("/c"));
			Assert.Equal(ExportRun.List("/c"), c.getItemList());
		}

		[Fact]
		public void RowsAreAddedRemovedAndMoved()
		{
			FileListControl c = Host(new FileListControl());
			c.setItemList(ExportRun.List("/a.swf", "/b.swf", "/c.swf"));
			ListBox list = List(c);

			// Moving the first row up does nothing. Moving it down swaps rows 0 and 1, and the
			// selection follows the row to index 1.
			list.SelectedIndex = 0;
			Click(c, "cmdMoveUp");
			Assert.Equal(ExportRun.List("/a.swf", "/b.swf", "/c.swf"), c.getItemList());
			Click(c, "cmdMoveDown");
			Assert.Equal(ExportRun.List("/b.swf", "/a.swf", "/c.swf"), c.getItemList());
			Assert.Equal(1, list.SelectedIndex);
			// At the last row, moving down does nothing. Moving up swaps rows 2 and 1, giving b,
			// c, a with the selection at 1.
			list.SelectedIndex = 2;
			Click(c, "cmdMoveDown");
			Assert.Equal(ExportRun.List("/b.swf", "/a.swf", "/c.swf"), c.getItemList());
			Click(c, "cmdMoveUp");
			Assert.Equal(ExportRun.List("/b.swf", "/c.swf", "/a.swf"), c.getItemList());
			Assert.Equal(1, list.SelectedIndex);

			// This removes the selected "/c.swf". With no selection (-1), neither the button nor
			// the Delete key removes anything.
			Click(c, "cmdRemove");
			Assert.Equal(ExportRun.List("/b.swf", "/a.swf"), c.getItemList());
			list.SelectedIndex = 0;
			Raise(c, "OnKeyDown", new KeyEventArgs(Keys.Delete));
			Assert.Equal(ExportRun.List("/a.swf"), c.getItemList());
			list.SelectedIndex = -1;
			Click(c, "cmdRemove");
			Raise(c, "OnKeyDown", new KeyEventArgs(Keys.Delete));
			Assert.Single(list.Items);

			// Add appends a blank row and selects it.
			Click(c, "cmdAdd");
			Assert.Equal(2, list.Items.Count);
			Assert.Equal("", list.SelectedItem);
		}

		[Fact]
		public void TheFolderListTakesDroppedFoldersNotYetListed()
		{
			string dir = ExportRun.Folder("f.swf");
			FolderListControl c = Host(new FolderListControl());
			c.setItemList(ExportRun.List(dir));
			string other = ExportRun.Folder();

			// Only `other` is added: dir is already listed, f.swf is a file, and "missing" does
			// not exist.
			Drop(c, dir, Path.Combine(dir, "f.swf"), Path.Combine(dir, "missing"), other);

			Assert.Equal(ExportRun.List(dir, other), c.getItemList());
		}

		[Fact]
		public void TheFileListTakesDroppedSwfFilesNotYetListed()
		{
			string dir = ExportRun.Folder("a.swf", "B.SWF", "c.as", "d.swf");
			FileListControl c = Host(new FileListControl());
			string a = Path.Combine(dir, "a.swf"), b = Path.Combine(dir, "B.SWF"), d = Path.Combine(dir, "d.swf");
			c.setItemList(ExportRun.List(d));

			// a and B.SWF are added in drop order after d, so the extension match ignores case.
			// c.as, the duplicate d, the missing e.swf and the folder are all rejected.
			Drop(c, a, b, Path.Combine(dir, "c.as"), d, Path.Combine(dir, "e.swf"), dir);

			Assert.Equal(ExportRun.List(d, a, b), c.getItemList());
		}
	}
}
