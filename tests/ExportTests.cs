/*
 * These tests run whole exports through ExportRun for both loader types, using swf files built by
 * SwfBytes. Each .as file in a class path holds its own folder's path as text, so a copied file
 * shows which class path it came from. The tests check the copied files, the "not found" and
 * load-error messages, and the XML log written under "logs" beside the executable.
 */
using System.IO;
using System.Windows.Forms;
using System.Xml;
using ar.com.jalvofen.ASClassExporter.SwfDataLoader;
using Xunit;

namespace ar.com.jalvofen.ASClassExporter.Tests
{
	public class ExportTests
	{
		/// <summary>
		/// Two class paths: a.b.C in both (the first wins), a.b.IShape and Top in the second,
		/// c.D in none.
		/// </summary>
		private static string[] ClassPaths()
		{
			return new string[] { ExportRun.Folder("a/b/C.as"), ExportRun.Folder("a/b/C.as", "a/b/IShape.as", "Top.as") };
		}

		private static void AssertExported(ExportRun run, string[] cp, string output)
		{
			// C.as holds cp[0]'s path, so the class path listed first wins. IShape exists only in
			// cp[1].
			Assert.Equal(cp[0], File.ReadAllText(Path.Combine(output, "a/b/C.as")));
			Assert.Equal(cp[1], File.ReadAllText(Path.Combine(output, "a/b/IShape.as")));
			Assert.True(File.Exists(Path.Combine(output, "Top.as")));
			Assert.True(run.Said("class not found in class path: c.D"));

			XmlDocument log = new XmlDocument();
			log.Load(run.logFile);
			Assert.Equal(Path.Combine(Application.StartupPath, "logs"), Path.GetDirectoryName(run.logFile));
			// There are three classes: C, IShape and Top. a.b::C appears in both swfs but is
			// counted once.
			Assert.Equal(3, log.SelectNodes("log/exportedClasses/class").Count);
			Assert.NotNull(log.SelectSingleNode("log/statusInfo/errors/classNotFound[@path='c.D']/dependentSwfs/swf"));
		}

		[Fact]
		public void Avm2ExportCopiesTheClassesOfEverySwf()
		{
			string[] cp = ClassPaths();
			string swfs = ExportRun.Folder();
			string one = Path.Combine(swfs, "one.swf"), two = Path.Combine(swfs, "two.swf");
			// one_fla::MainTimeline is in neither class path, yet the test expects no message
			// about it.
			SwfBytes.WriteAs3(one, false, "a.b::C", "interface a.b::IShape", "one_fla::MainTimeline");
			SwfBytes.WriteAs3(two, true, "c::D", "Top", "a.b::C");
			// The output path contains an ampersand.
			string output = Directory.CreateDirectory(Path.Combine(ExportRun.Folder(), "R&D")).FullName;

			ExportRun run = new ExportRun(SwfDataLoaderType.AVM_2).Run(ExportRun.List(cp), ExportRun.List(one, two), output);

			AssertExported(run, cp, output);
			Assert.False(run.Said("MainTimeline"));
		}

		[Fact]
		public void Avm2ExportReadsSwfsThatShareAFileName()
		{
			string cp = ExportRun.Folder("a/b/Foo.as", "c/Bar.as");
			// The two swfs share a file name but sit in different folders; both must load and both
			// of their classes must be exported.
			string one = Path.Combine(ExportRun.Folder(), "same.swf"), two = Path.Combine(ExportRun.Folder(), "same.swf");
			SwfBytes.WriteAs3(one, false, "a.b::Foo");
			SwfBytes.WriteAs3(two, false, "c::Bar");
			string output = ExportRun.Folder();

			ExportRun run = new ExportRun(SwfDataLoaderType.AVM_2).Run(ExportRun.List(cp), ExportRun.List(one, two), output);

			Assert.False(run.Said("error loading swf"));
			Assert.True(File.Exists(Path.Combine(output, "a/b/Foo.as")));
			Assert.True(File.Exists(Path.Combine(output, "c/Bar.as")));
		}

		[Fact]
		public void Avm1ExportCopiesTheClassesOfEverySwf()
		{
			string[] cp = ClassPaths();
			string swfs = ExportRun.Folder();
			string one = Path.Combine(swfs, "one.swf"), two = Path.Combine(swfs, "two.swf");
			// Only names with the "__Packages." prefix are classes, so "logo" must produce no
			// file.
			SwfBytes.WriteAs2(one, "__Packages.a.b.C", "__Packages.a.b.IShape", "logo");
			SwfBytes.WriteAs2(two, "__Packages.c.D", "__Packages.Top");
			string output = ExportRun.Folder();

			ExportRun run = new ExportRun(SwfDataLoaderType.AVM_1).Run(ExportRun.List(cp), ExportRun.List(one, two), output);

			AssertExported(run, cp, output);
			Assert.False(File.Exists(Path.Combine(output, "logo.as")));
		}

		[Theory]
		[InlineData(SwfDataLoaderType.AVM_1)]
		[InlineData(SwfDataLoaderType.AVM_2)]
		public void ASwfThatCannotBeReadIsReportedAndTheExportGoesOn(SwfDataLoaderType type)
		{
			string cp = ExportRun.Folder("a/b/C.as");
			string swfs = ExportRun.Folder("bad.swf");
			string good = Path.Combine(swfs, "good.swf"), bad = Path.Combine(swfs, "bad.swf");
			if (type == SwfDataLoaderType.AVM_1) SwfBytes.WriteAs2(good, "__Packages.a.b.C");
			else SwfBytes.WriteAs3(good, false, "a.b::C");
			string output = ExportRun.Folder();

			// the stack is popped from its end: the bad swf comes first
			ExportRun run = new ExportRun(type).Run(ExportRun.List(cp), ExportRun.List(good, bad), output);

			// bad.swf holds plain text, so it fails to load. The export still loads good.swf,
			// copies its class and writes a log.
			Assert.True(run.Said("error loading swf: " + bad));
			Assert.True(run.Said("swf loaded: " + good));
			Assert.True(File.Exists(Path.Combine(output, "a/b/C.as")));
			Assert.NotNull(run.logFile);
		}

		[Fact]
		public void InvalidInputStopsTheExportWithAnError()
		{
			string cp = ExportRun.Folder();
			string swfs = ExportRun.Folder("x.swf");
			string swf = Path.Combine(swfs, "x.swf");
			string output = ExportRun.Folder();
			ExportRun run = new ExportRun(SwfDataLoaderType.AVM_2);

			// The same run object is reused three times, and each call stops at a different input
			// check. The first call uses an empty but existing class path, yet the error it gets
			// is about the output folder.
			run.Run(ExportRun.List(cp), ExportRun.List(swf), Path.Combine(output, "missing"));
			Assert.True(run.Said("the output folder doesn't exist"));
			run.Run(ExportRun.List(Path.Combine(cp, "missing")), ExportRun.List(swf), output);
			Assert.True(run.Said("At least 1 valid class path is required."));
			run.Run(ExportRun.List(cp), ExportRun.List(Path.Combine(swfs, "missing.swf")), output);
			Assert.True(run.Said("At least 1 valid swf es required."));
			// None of the three calls gets as far as a finish event carrying a log file.
			Assert.Null(run.logFile);
		}
	}
}
