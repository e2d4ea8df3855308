/*
 * Holds the export settings (class path folders, swf files and an output folder) and moves them to
 * and from an XML file. LoadConfig reads config/classPaths/class@path, config/swfs/swf@file and
 * config/outputFolder@path. SaveConfig writes that same layout, so a saved file loads back into
 * the same lists. Both return false for a missing file or folder and for errors caught while
 * reading or writing.
 */
using System;
using System.Xml;
using System.Collections;
using System.Text;
using System.IO;
using System.Security;

namespace ar.com.jalvofen.ASClassExporter
{
	/// <summary>
	/// Summary description for ConfigSettings.
	/// </summary>
	public class ConfigSettings
	{
		private ArrayList classPathList;
		private ArrayList swfList;
		private string outputFolder;

		/// <summary>
		/// Starts with empty lists and an empty output folder, so SaveConfig can run before any
		/// load.
		/// </summary>
		public ConfigSettings()
		{
			classPathList = new ArrayList();
			swfList = new ArrayList();
			outputFolder = "";
		}

		/// <summary>
		/// The setters replace the list object itself, and LoadConfig and SaveConfig then work on
		/// whatever list was assigned.
		/// </summary>
		public ArrayList ClassPathList
		{
			get{ return classPathList; }
			set{ classPathList = value; }
		}

		public ArrayList SwfList
		{
			get{ return swfList; }
			set{ swfList = value; }
		}

		public string OutputFolder
		{
			get{ return outputFolder; }
			set{ outputFolder = value; }
		}

		/// <summary>
		/// Returns false when the file is missing or when loading or reading any node fails, such
		/// as a class element with no path attribute. The lists are cleared and refilled as reading
		/// goes, so a failure after that point leaves them partly replaced.
		/// </summary>
		public bool LoadConfig(string file)
		{
			if(!File.Exists(file))
			{
				return false;
			}
			
			XmlDocument doc = new XmlDocument();
			try
			{
				doc.Load(file);
				XmlNodeList cp_list = doc.SelectNodes("config/classPaths/class");
				XmlNodeList swf_list = doc.SelectNodes("config/swfs/swf");
				XmlNode output_folder = doc.SelectSingleNode("config/outputFolder");
				this.classPathList.Clear();
				foreach(XmlNode n in cp_list)
				{
					this.classPathList.Add(n.Attributes["path"].Value);
				}
				this.swfList.Clear();
				foreach(XmlNode n in swf_list)
				{
					this.swfList.Add(n.Attributes["file"].Value);
				}
				// SelectSingleNode yields null when outputFolder is absent, so that case also ends
				// in the catch and returns false.
				this.outputFolder = output_folder.Attributes["path"].Value;
			}
			catch(Exception e)
			{
				return false;
			}
			return true;
		}
		/// <summary>
		/// Returns false without writing when the target's directory doesn't exist. A bare file
		/// name gives an empty directory name, which also fails that check.
		/// </summary>
		public bool SaveConfig(string file)
		{
			if(! Directory.Exists(Path.GetDirectoryName(file)))
			{
				return false;
			}
			StringBuilder data = new StringBuilder();
			// Tabs and CRLF line ends are only layout; LoadConfig selects nodes by path and
			// ignores them.
			string stab = "\t";
			string stLine = "\r\n";
			// Values are escaped, so paths with quotes or ampersands read back as they were.
			data.Append(@"<?xml version=""1.0"" encoding=""utf-8"" ?>" + stLine);
			data.Append("<config>" + stLine);

			data.Append(stab + "<classPaths>" + stLine);
			for (int i = 0; i < classPathList.Count; i++)
			{
				data.Append( stab + stab + "<class path=\"" + SecurityElement.Escape((string)classPathList[i] ) + "\" />" + stLine);
			}
			data.Append(stab + "</classPaths>" + stLine);

			data.Append(stab + "<swfs>" + stLine);
			for (int i = 0; i < swfList.Count; i++)
			{
				data.Append( stab + stab + "<swf file=\"" + SecurityElement.Escape((string)swfList[i] ) + "\" />" + stLine);
			}
			data.Append(stab + "</swfs>" + stLine);

			data.Append(stab + "<outputFolder path=\""+SecurityElement.Escape(outputFolder)+"\" />" + stLine);
			data.Append("</config>" + stLine) ;
			
			// Passing false opens the file for overwrite, so any earlier config is replaced rather
			// than appended to.
			StreamWriter sw = new StreamWriter(file, false);
			try
			{
				sw.Write(data);
			}
			catch(Exception e)
			{
				return false;
			}
			finally
			{
				// The writer is flushed and closed on both paths, so the file handle is released
				// even after a write error.
				sw.Flush();
				sw.Close();
			}
			return true;
		}
	}
}
