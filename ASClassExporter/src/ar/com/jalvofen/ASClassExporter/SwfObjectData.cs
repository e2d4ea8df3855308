/*
 * Pairs a swf path with the class names found in it. The list starts empty, and ParseSwfData
 * replaces it with the loader's list.
 */
using System.Collections;

namespace ar.com.jalvofen.ASClassExporter
{
	/// <summary>
	/// Summary description for SwfObjectData.
	/// </summary>
	public class SwfObjectData
	{
		private string file;
		private ArrayList compiledClasses;

		public SwfObjectData(string f)
		{
			file = f;
			compiledClasses = new ArrayList();
		}

		public string File
		{
			get{ return file; }
		}
		public ArrayList CompiledClasses
		{
			get{ return compiledClasses; }
			set{ compiledClasses = value; }
		}
	}
}
