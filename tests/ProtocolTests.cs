/*
 * Round-trips values through EIDataSerializer's call and return formats and checks which values
 * and elements it rejects. It also drives an AxShockwaveFlashEx: it loads a generated ActionScript
 * 2 swf and waits for the movie's loadComplete callback to fill the loaded field.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using EIFlash;
using Xunit;

namespace ar.com.jalvofen.ASClassExporter.Tests
{
	public class ProtocolTests
	{
		[Fact]
		public void ACallWithNestedArgumentsComesBackAsItWasSent()
		{
			Hashtable inner = new Hashtable();
			inner["list"] = new ArrayList(new object[] { 42, 1.5, "s", null, true, false, "", 3000000000L });
			Hashtable outer = new Hashtable();
			outer["inner"] = inner;
			outer["name"] = "x";
			EIDataSerializer szr = new EIDataSerializer();

			EICallInfo call = szr.DeserializeCall(szr.SerializeCall("f", new object[] { outer, 7L }));

			Assert.Equal("f", call.Name);
			Assert.Equal(2, call.Args.Length);
			Assert.Equal(7, call.Args[1]);
			Hashtable back = (Hashtable)call.Args[0];
			Assert.Equal("x", back["name"]);
			ArrayList list = (ArrayList)((Hashtable)back["inner"])["list"];
			// The long 3000000000L is past the int range and must come back as the double
			// 3000000000.0, while 42 and 1.5 keep their int and double types.
			Assert.Equal(new ArrayList(new object[] { 42, 1.5, "s", null, true, false, "", 3000000000.0 }), list);
			Assert.IsType<int>(list[0]);
			Assert.IsType<double>(list[1]);
			Assert.Null(szr.DeserializeReturn("<undefined/>"));

			// the movie writes numbers with a point, whatever the machine's culture
			CultureInfo culture = Thread.CurrentThread.CurrentCulture;
			// de-DE writes 1.5 as 1,5, so a culture-dependent format or parse would fail here. The
			// old culture is restored before the asserts, so a failing assert doesn't leave de-DE
			// on the thread.
			Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
			string wire = szr.SerializeReturn(1.5);
			object read = szr.DeserializeReturn("<number>1.5</number>");
			Thread.CurrentThread.CurrentCulture = culture;
			Assert.Equal("<number>1.5</number>", wire);
			Assert.Equal(1.5, read);
		}

		[Fact]
		public void UnsupportedTypesAndElementsThrow()
		{
			EIDataSerializer szr = new EIDataSerializer();
			// A float is rejected even though a double of the same value serializes.
			Assert.Throws<EISerializationException>(delegate { szr.SerializeReturn(1.5f); });
			Assert.Throws<EISerializationException>(delegate { szr.SerializeCall("f", new object[] { new object() }); });
			Assert.Throws<EIDeserializationException>(delegate { szr.DeserializeReturn("<date>1</date>"); });
		}

		/// <summary>
		/// Filled by OnLoad when the movie calls loadComplete; the wait loop polls it until it is
		/// no longer null.
		/// </summary>
		private object loaded;

		private delegate object DataHandler(object data);

		private object OnLoad(object data)
		{
			loaded = data;
			return data;
		}

		[Fact]
		public void CallFlashReachesTheMovieAsCallFlashExDoes()
		{
			string swf = Path.Combine(ExportRun.Folder(), "a.swf");
			// The movie is expected to report the export __Packages.a.b.C as the class a.b.C.
			SwfBytes.WriteAs2(swf, "__Packages.a.b.C");
			Form owner = new Form();
			AxShockwaveFlashEx flash = new AxShockwaveFlashEx();
			owner.Controls.Add(flash);
			flash.EndInit();
			flash.RegisterCallback("loadComplete", new DataHandler(OnLoad));
			Hashtable h = new Hashtable();
			h["file"] = swf;

			// CallFlash itself returns null; the loaded data arrives later through the callback.
			Assert.Null(flash.CallFlash("loadSwf", new object[] { h }));
			// Up to 500 rounds of 10 ms, about five seconds; DoEvents pumps messages so the
			// callback can run on this thread.
			for (int i = 0; i < 500 && loaded == null; i++)
			{
				Application.DoEvents();
				Thread.Sleep(10);
			}

			Assert.Equal(swf, ((Hashtable)loaded)["file"]);
			Assert.Equal(new ArrayList(new string[] { "a.b.C" }), ((Hashtable)loaded)["classes"]);
		}

		[Fact]
		public void ACallbackNameCanBeRegisteredOnce()
		{
			AxShockwaveFlashEx flash = new AxShockwaveFlashEx();
			flash.RegisterCallback("loadComplete", new DataHandler(OnLoad));
			// A repeated name throws even on a control that was never placed on a form or
			// initialized.
			Assert.Throws<ArgumentException>(delegate { flash.RegisterCallback("loadComplete", new DataHandler(OnLoad)); });
		}
	}
}
