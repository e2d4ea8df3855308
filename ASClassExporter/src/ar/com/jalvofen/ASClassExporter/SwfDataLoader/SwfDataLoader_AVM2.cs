/*
 * Loads swfs through an AS3ClassExtractor instead of a Flash control. Initialize builds the
 * extractor on the dump folder under the application folder with abcdump.exe and subscribes to its
 * events, while LoadNextSwf only forwards the file. Event results are repacked into a Hashtable
 * with the same file and classes keys that SwfExporter reads on the AVM1 path, so the exporter
 * handles both loaders alike.
 */
using System.Collections;
using System.Windows.Forms;
using System.IO;
using ar.com.jalvofen.ASClassExporter.Events;

namespace ar.com.jalvofen.ASClassExporter.SwfDataLoader
{
	/// <summary>
	/// Summary description for SwfDataLoader_AVM2.
	/// </summary>
	public class SwfDataLoader_AVM2 : ISwfDataLoader
	{
		private AS3ClassExtractor extractor;
		private SwfExporter exporter;

		public SwfDataLoader_AVM2(SwfExporter exp)
		{
			this.exporter = exp;
		}
		public void Initialize()
		{
			extractor = new AS3ClassExtractor(Application.StartupPath + Path.DirectorySeparatorChar + "dump", "abcdump.exe");
			extractor.OnExtract +=new AS3ClassExtractor.ClassExtractorEventHandler(extractor_OnExtract);
			extractor.OnError +=new AS3ClassExtractor.ClassExtractorEventHandler(extractor_OnError);
		}

		public void LoadNextSwf(string file)
		{
			extractor.ExtractClasses(file);
		}

		private void extractor_OnExtract(object sender, ClassExtractedEventArgs e)
		{
			Hashtable h = new Hashtable();
			h.Add("file", e.file);
			h.Add("classes", e.classesList);
			HandleLoadComplete(h);
		}

		private void extractor_OnError(object sender, ClassExtractedEventArgs e)
		{
			Hashtable h = new Hashtable();
			h.Add("file", e.file);
			// Uses the two-argument form so the extractor's error text is reported before the
			// generic load error.
			HandleLoadError(h, e.error);
		}

		//proxy

		private object HandleLoadComplete(object data)
		{
			return exporter.HandleLoadComplete(data);
		}
		private object HandleLoadError(object data,string error)
		{
			return exporter.HandleLoadError(data, error);
		}
	}
}
