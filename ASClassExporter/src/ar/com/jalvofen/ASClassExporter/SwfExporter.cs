/*
 * Runs one export. Given class path folders, swf files and an output folder, it finds which
 * classes each swf was compiled with and copies their .as sources into the output folder.
 * InitProcess validates the input and pushes every swf onto a stack. GetNextSwfFromStack starts
 * one load at a time, and the loader's HandleLoadComplete or HandleLoadError callback pops the
 * next, so loads run one after another. When the stack is empty, CopySourceFiles copies each
 * unique class, writes the log, raises OnFinish and returns Status to idle.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Collections;
using System.Diagnostics;
using ar.com.jalvofen.ASClassExporter.Log;
using ar.com.jalvofen.ASClassExporter.SwfDataLoader;
using ar.com.jalvofen.ASClassExporter.Events;

namespace ar.com.jalvofen.ASClassExporter
{
	/// <summary>
	/// Summary description for SwfExporter.
	/// </summary>
	public class SwfExporter
	{
		private string outputDir;
		private Hashtable swfObjectDataTable;
		private ArrayList uniqueClassesList;
		private Stack pendingSwfStack;
		private ArrayList classPath;
		private ArrayList inputSwf;
		private StatusLog log;
		private Form ownerForm;
		/// <summary>
		/// Stays 0 (idle) until InitProcess sets busy. It returns to idle on a validation failure
		/// or after copying.
		/// </summary>
		private int status;

		public static int STATUS_IDDLE = 0;
		public static int STATUS_BUSSY = 1;

		public Form OwnerForm { get{ return ownerForm; } }
		public int Status { get{ return this.status; } }
		
		
		#region events
		public delegate void SwfExporterEventHandler(object sender, StatusEventArgs e);
		public event SwfExporterEventHandler OnInit;
		public event SwfExporterEventHandler OnFinish;
		public event SwfExporterEventHandler OnError;
		public event SwfExporterEventHandler OnStatus;

		/// <summary>
		/// Each dispatch checks for null first, since raising an event with no subscribers would
		/// throw.
		/// </summary>
		private void dispatchOnInit(string s)
		{
			if(this.OnInit != null)
			{
				this.OnInit(this, new StatusEventArgs(s));
			}
		}
		
		/// <summary>
		/// FinishEventArgs is passed where StatusEventArgs is declared, so a handler must cast to
		/// read the log file path.
		/// </summary>
		private void dispatchOnFinish(string s, string logFile)
		{
			if(this.OnFinish != null)
			{
				this.OnFinish(this, new FinishEventArgs(s, logFile));
			}
		}
		
		private void dispatchOnStatus(string s)
		{
			if(this.OnStatus != null)
			{
				this.OnStatus(this, new StatusEventArgs(s));
			}
		}
		
		private void dispatchOnError(string s)
		{
			if(this.OnError != null)
			{
				this.OnError(this, new StatusEventArgs(s));
			}
		}
		#endregion events

		private ISwfDataLoader dataLoader;
		private SwfDataLoaderFactory factory;
		
		//constructor
		public SwfExporter(Form owner, SwfDataLoaderType type)
		{
			ownerForm = owner;
			factory = new SwfDataLoaderFactory();
			dataLoader = factory.Create(this, type);
			dataLoader.Initialize();
		}
		/// <summary>
		/// The lists given here are kept by reference, so validation removes missing entries from
		/// the caller's own lists. The log must exist before validateInputData, which records
		/// entries in it. Every swf is pushed, duplicates included, but each gets one SwfObjectData
		/// and one log entry. Because the stack is last-in first-out, input [a, b, c] loads c
		/// first, then b, then a.
		/// </summary>
		public void InitProcess(ArrayList cp, ArrayList swfs, string output)
		{
			this.dispatchOnInit("Process started");
			this.status = STATUS_BUSSY;

			this.classPath = cp;
			this.outputDir = output;
			this.inputSwf = swfs;
			log = new StatusLog();
			if(!validateInputData())
			{
				return;
			}
			uniqueClassesList = new ArrayList();
			pendingSwfStack = new Stack();
			swfObjectDataTable = new Hashtable();
			log.AddClassPathExaminedList(this.classPath);

			for (int i = 0; i < this.inputSwf.Count; i++)
			{
				string s = (string) this.inputSwf[i];
				pendingSwfStack.Push(s);
				if(!swfObjectDataTable.ContainsKey(s))
				{
					swfObjectDataTable.Add(s, new SwfObjectData(s));
					this.log.AddSwfExamined(s);
				}
			}
			// Starts the chain; later swfs are requested from the load callbacks.
			GetNextSwfFromStack();
		}
		/// <summary>
		/// Walks the lists backward so RemoveAt doesn't shift an unvisited item into the current
		/// index; with [a, b] both missing, index 1 goes first, then 0. Missing entries are only
		/// logged, but a missing output folder or no remaining class path or swf raises OnError,
		/// sets idle and returns false.
		/// </summary>
		private bool validateInputData()
		{
			for (int i = classPath.Count - 1; i >= 0  ; i--)
			{
				string cp = (string)classPath[i];
				if(!Directory.Exists(cp))
				{
					this.log.AddClassPathNotFoundError(cp);
					classPath.RemoveAt(i);
				}
			}
			
			for (int i = inputSwf.Count - 1; i >= 0; i--)
			{
				string f = (string)inputSwf[i];
				if(! File.Exists(f))
				{
					this.log.AddSwfNotFoundError(f);
					inputSwf.RemoveAt(i);
				}
			}
			if(!Directory.Exists(outputDir))
			{
				this.dispatchOnError("the output folder doesn't exist: " + outputDir);
				this.status = STATUS_IDDLE;
				return false;
			}

			if(classPath.Count == 0)
			{
				this.dispatchOnError("At least 1 valid class path is required.");
				this.status = STATUS_IDDLE;
				return false;
			}

			if(inputSwf.Count == 0 )
			{
				this.dispatchOnError("At least 1 valid swf es required.");
				this.status = STATUS_IDDLE;
				return false;
			}
			return true;
		}
		/// <summary>
		/// Requests the load before announcing it. With an empty stack it moves on to copying, so
		/// this is also where the whole run ends.
		/// </summary>
		private void GetNextSwfFromStack()
		{
			string currentSWF = "";
			if( pendingSwfStack.Count > 0 )
			{
				currentSWF = (string) pendingSwfStack.Pop();
				this.dataLoader.LoadNextSwf(currentSWF);
				this.dispatchOnStatus("processing " + currentSWF);
				return;
			}
			this.CopySourceFiles();
		}
		/// <summary>
		/// Expects a dictionary whose file key was registered in InitProcess and whose classes
		/// value is an ArrayList; other data is ignored. An unregistered file leaves obj null, and
		/// HandleLoadComplete reports the exception that follows.
		/// </summary>
		private void ParseSwfData(object data)
		{
			if(data is IDictionary)
			{
				IDictionary h = (IDictionary)data;
				IList l = (IList)h["classes"];
				string file = (string)h["file"];
				SwfObjectData obj = (SwfObjectData)swfObjectDataTable[file];
				obj.CompiledClasses = (ArrayList) l;
				this.log.AddSwfDependencyItem(obj);
				this.AddUniqueClasses(l);
			}
		}
		
		/// <summary>
		/// Class a.b.C becomes a, b, C.as joined by the platform separator, is looked up in the
		/// class path and is copied to the same relative path under outputDir, with folders created
		/// as needed. Copy does not overwrite, so an existing destination is recorded as a copy
		/// error. The outer catch covers only folder creation, because copy failures are caught
		/// inside. A class found in no folder is logged and reported, and the loop continues.
		/// </summary>
		private void CopySourceFiles()
		{
			for (int i = 0; i < uniqueClassesList.Count; i++)
			{
				string className = (string)uniqueClassesList[i];
				string f =  className.Replace(".", Path.DirectorySeparatorChar.ToString());
				string origFile = FindFileInClasspath(f + ".as");
				if(origFile != "")
				{
					string dest = outputDir + Path.DirectorySeparatorChar + f + ".as" ;
					string destDir = Path.GetDirectoryName(dest);//create the folder if needed
					this.dispatchOnStatus("class found in classpath: " + className + " in " + origFile);
					try
					{
						if(!Directory.Exists(destDir))
						{
							Directory.CreateDirectory(destDir);
						}
					
						try
						{
							File.Copy(origFile, dest, false);
							this.log.AddExportedClassItem(className, origFile, dest);
							this.dispatchOnStatus("copying frome " + origFile + " to " + dest);
						}
						catch(Exception e)
						{
							log.AddCopyFileError(dest, e.ToString());
							this.dispatchOnError("error copying from " + origFile + " to " + dest + " :: " + e.ToString());
						}
					}
					catch(Exception e)
					{
						log.AddCreateDirError(destDir, e.ToString());
						this.dispatchOnError("error creating folder " + destDir);
					}
				}
				else
				{
					this.log.AddClassNotFoundError(className);
					this.dispatchOnError("class not found in class path: " + className);
				}
			}
			// These steps run even when some classes failed: the log is written, OnFinish carries
			// its path and the log is opened in iexplore.
			this.log.WriteLog();
			this.dispatchOnFinish("Process finished.", this.log.StrFileLog);
			Process.Start("iexplore", this.log.StrFileLog);
			this.status = STATUS_IDDLE;
		}
		/// <summary>
		/// Tries the folders in class path order and returns the first match, or an empty string
		/// when no folder has the file.
		/// </summary>
		private string FindFileInClasspath(string file)
		{
			string r = "";
			string f = "";
			for (int i = 0; i < classPath.Count; i++)
			{
				 f = classPath[i] + Path.DirectorySeparatorChar.ToString()  + file;
				if( File.Exists(f) )
				{
					r = f;
					break;
				}
			}
			return r;
		}
		/// <summary>
		/// Keeps first-seen order and compares by ToString. Contains scans linearly, so each class
		/// costs a pass over the list so far.
		/// </summary>
		private void AddUniqueClasses(IList list)
		{
			string s = "";
			for (int i = 0; i < list.Count; i++)
			{
				s = list[i].ToString();
				if(! uniqueClassesList.Contains(s))
				{
					uniqueClassesList.Add(s);
				}
			}
		}


		/// <summary>
		/// A non-empty error text is reported on its own, before the generic message that names the
		/// file.
		/// </summary>
		internal object HandleLoadError(object data, string error)
		{
			if(error != "")
			{
				this.dispatchOnError(error);
			}
			return this.HandleLoadError(data);
		}
		/// <summary>
		/// Always moves on to the next swf, so one failed load doesn't stop the run. data is
		/// returned unchanged to the loader.
		/// </summary>
		internal object HandleLoadError(object data)
		{
			string s = "error loading swf: ";
			if(data is IDictionary)
			{
				IDictionary h = (IDictionary)data;
				string file = (string)h["file"];
				s += file;
			}
			this.dispatchOnError(s);
			this.GetNextSwfFromStack();
			return data;
		}
		internal object HandleLoadComplete(object data)
		{
			string s = "swf loaded: ";
			if(data is IDictionary)
			{
				IDictionary h = (IDictionary)data;
				string file = (string)h["file"];
				s += file;
			}
			this.dispatchOnStatus(s);
			// Parsing errors are reported instead of propagated, so GetNextSwfFromStack still runs
			// and the chain continues.
			try
			{
				this.ParseSwfData(data);
			}
			catch(Exception e)
			{
				this.dispatchOnError("error parsing swf data: " + e.ToString());
			}
			this.GetNextSwfFromStack();
			return data;
		}
		/// <summary>
		/// Formats a value for debugging, recursing into lists and dictionaries and tagging
		/// booleans. For example, an ArrayList holding a and true gives
		/// &lt;System.Collections.ArrayList[a, &lt;bool:True&gt;]&gt;, and null becomes
		/// &lt;null&gt;.
		/// </summary>
		private string Repr(object o)
		{
			if (o == null) return "<null>";
			
			Type t = o.GetType();
			if(t == typeof(bool))
			{
				return "<bool:" + o.ToString() + ">";
			}
			if (o is IList)
			{
				IList n = (IList)o;
				string[] ls = new string[n.Count];
				for(int i = 0; i < n.Count; i++){
					ls[i] = Repr(n[i]);
				}
				
				return "<" + t + "[" + String.Join(", ", ls) + "]>";
			}
			if (o is IDictionary) {
				IDictionary dic = (IDictionary)o;
				string[] ls = new string[dic.Count];
				int i = 0;
				foreach(object k in dic.Keys){
					ls[i++] = k.ToString() + ": " + Repr(dic[k]);
				}
				
				return "<" + t + "{" + String.Join(", ", ls) + "}>";
			}
			return o.ToString();
		}
	}
}
