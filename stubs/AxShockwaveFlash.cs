// Stand-in for the Flash Player ActiveX control (stubs/): Flash Player is a host program these
// machines lack. AxShockwaveFlash is a plain control that plays the part of the Player running
// the loader movie ClassExporter.swf: CallFunction takes the movie's loadSwf call, and the movie's
// answer, loadComplete or loadError, comes back later as a FlashCall request, as the Player sends
// it.
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using EIFlash;
using SwfStubs;

namespace ShockwaveFlashObjects
{
	/// <summary>
	/// The control's COM events.
	/// </summary>
	public interface _IShockwaveFlashEvents
	{
		void FlashCall(string request);
		void FSCommand(string command, string args);
		void OnProgress(int percentDone);
		void OnReadyStateChange(int newState);
	}
}

namespace AxShockwaveFlashObjects
{
	public class AxShockwaveFlash : System.Windows.Forms.Control, System.ComponentModel.ISupportInitialize
	{
		private const int TAG_EXPORT_ASSETS = 56;
		private const string PACKAGES = "__Packages.";

		public event _IShockwaveFlashEvents_FlashCallEventHandler FlashCall;
		public event _IShockwaveFlashEvents_FSCommandEventHandler FSCommand;
		public event _IShockwaveFlashEvents_OnProgressEventHandler OnProgress;
		public event _IShockwaveFlashEvents_OnReadyStateChangeEventHandler OnReadyStateChange;

		private AxShockwaveFlashEventMulticaster eventMulticaster;
		private string movie;
		private string returnValue;

		private delegate void LoadSwfHandler(string file);

		public AxShockwaveFlash()
		{
			this.eventMulticaster = new AxShockwaveFlashEventMulticaster(this);
		}

		public string Movie
		{
			get { return this.movie; }
			set { this.movie = value; }
		}

		public void BeginInit()
		{
		}

		/// <summary>
		/// As the ActiveX control does, makes its window in the parent it was added to.
		/// </summary>
		public void EndInit()
		{
			this.CreateHandle();
		}

		/// <summary>
		/// The movie's functions: loadSwf({file}) returns nothing at once and loads the swf after
		/// the call has returned.
		/// </summary>
		public string CallFunction(string request)
		{
			EICallInfo call = new EIDataSerializer().DeserializeCall(request);
			if (call.Name != "loadSwf")
			{
				throw new InvalidOperationException("the movie has no function " + call.Name);
			}
			string file = (string)((IDictionary)call.Args[0])["file"];
			this.BeginInvoke(new LoadSwfHandler(this.LoadSwf), new object[] { file });
			return "<undefined/>";
		}

		/// <summary>
		/// The answer of the last callback the movie called.
		/// </summary>
		public void SetReturnValue(string returnValue)
		{
			this.returnValue = returnValue;
		}

		/// <summary>
		/// The classes of an ActionScript 2 swf are the sprites it exports as
		/// "__Packages.&lt;class path&gt;".
		/// </summary>
		private void LoadSwf(string file)
		{
			Hashtable data = new Hashtable();
			data["file"] = file;
			string callback = "loadComplete";
			try
			{
				ArrayList classes = new ArrayList();
				foreach (SwfTag tag in SwfReader.ReadTags(file))
				{
					if (tag.code == TAG_EXPORT_ASSETS)
					{
						BinaryReader reader = new BinaryReader(new MemoryStream(tag.data));
						for (int count = reader.ReadUInt16(); count > 0; count--)
						{
							reader.ReadUInt16();
							string name = SwfReader.ReadString(reader);
							if (name.StartsWith(PACKAGES))
							{
								classes.Add(name.Substring(PACKAGES.Length));
							}
						}
					}
				}
				data["classes"] = classes;
			}
			catch (Exception)
			{
				callback = "loadError";
			}
			this.eventMulticaster.FlashCall(new EIDataSerializer().SerializeCall(callback, new object[] { data }));
		}

		internal void RaiseOnFlashCall(object sender, _IShockwaveFlashEvents_FlashCallEvent e)
		{
			if (this.FlashCall != null)
			{
				this.FlashCall(sender, e);
			}
		}

		internal void RaiseOnFSCommand(object sender, _IShockwaveFlashEvents_FSCommandEvent e)
		{
			if (this.FSCommand != null)
			{
				this.FSCommand(sender, e);
			}
		}

		internal void RaiseOnOnProgress(object sender, _IShockwaveFlashEvents_OnProgressEvent e)
		{
			if (this.OnProgress != null)
			{
				this.OnProgress(sender, e);
			}
		}

		internal void RaiseOnOnReadyStateChange(object sender, _IShockwaveFlashEvents_OnReadyStateChangeEvent e)
		{
			if (this.OnReadyStateChange != null)
			{
				this.OnReadyStateChange(sender, e);
			}
		}
	}
}
