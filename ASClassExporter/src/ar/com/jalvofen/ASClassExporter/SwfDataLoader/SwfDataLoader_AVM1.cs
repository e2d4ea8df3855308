/*
 * Loads swfs through a hidden Flash control placed on the exporter's form. Initialize must run
 * before LoadNextSwf, because it creates the control, loads ClassExporter.swf from the application
 * folder and registers the loadComplete and loadError callbacks. Each LoadNextSwf call asks that
 * movie to load one file. The callbacks pass its reply straight to the exporter, which then
 * requests the next file.
 */
using System.Windows.Forms;
using EIFlash;
using System.Collections;
using System.IO;

namespace ar.com.jalvofen.ASClassExporter.SwfDataLoader
{
	/// <summary>
	/// Summary description for SwfDataLoader_AVM1.
	/// </summary>
	public class SwfDataLoader_AVM1: ISwfDataLoader
	{
		private AxShockwaveFlashEx swfContainer;
		private SwfExporter exporter;
		private Form ownerForm;

		public SwfDataLoader_AVM1(SwfExporter exp)
		{
			this.exporter = exp;
		}
		public void Initialize()
		{
			ownerForm = exporter.OwnerForm;
			// Properties are set between BeginInit and EndInit, the ActiveX initialization
			// bracket, and the control joins the form before EndInit.
			swfContainer = new AxShockwaveFlashEx();
			((System.ComponentModel.ISupportInitialize)(this.swfContainer)).BeginInit();
			this.swfContainer.Name = "swf";
			this.swfContainer.TabIndex = 0;
			this.ownerForm.Controls.Add(this.swfContainer);
			this.swfContainer.Size = new System.Drawing.Size(800, 600);
			this.swfContainer.Visible = false;
			((System.ComponentModel.ISupportInitialize)(this.swfContainer)).EndInit();

			swfContainer.Movie = Path.Combine(Application.StartupPath, "ClassExporter.swf");
			swfContainer.RegisterCallback("loadComplete", new DgLoadComplete(HandleLoadComplete));
			swfContainer.RegisterCallback("loadError", new DgLoadError(HandleLoadError));
		}

		private delegate object DgLoadComplete(object data);
		private delegate object DgLoadError(object data);

		public void LoadNextSwf(string file)
		{
			Hashtable h = new Hashtable();
			h.Add("file", file);

			swfContainer.CallFlashEx("loadSwf", new object[] { h });
		}
		private object HandleLoadComplete(object data)
		{
			return exporter.HandleLoadComplete(data);
		}
		private object HandleLoadError(object data)
		{
			return exporter.HandleLoadError(data);
		}
	}
}
