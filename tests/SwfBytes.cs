/*
 * Builds minimal swf files byte by byte for tests: a header and frame settings, long-form tags,
 * then ShowFrame and End, optionally zlib-compressed. WriteAs3 supplies a FileAttributes tag and a
 * DoABC tag whose block Abc assembles from the pools that QName fills. WriteAs2 supplies an empty
 * DefineSprite per export plus an ExportAssets tag naming them.
 */
using System;
using System.Collections;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace ar.com.jalvofen.ASClassExporter.Tests
{
	/// <summary>
	/// Writes small test swfs: ActionScript 3 ones with a DoABC tag and ActionScript 2 ones
	/// that export their classes as "__Packages.&lt;class&gt;".
	/// </summary>
	public class SwfBytes
	{
		/// <summary>
		/// Classes are "ns::Name", "Name", or "interface ns::Name".
		/// </summary>
		public static void WriteAs3(string file, bool compressed, params string[] classes)
		{
			// FileAttributes (69) with the ActionScript 3 bit 0x08, then DoABC (82) with flags 1,
			// the name "f" null-terminated, and the block.
			Write(file, compressed, Tag(69, new byte[] { 8, 0, 0, 0 }), Tag(82, Concat(new byte[] { 1, 0, 0, 0, (byte)'f', 0 }, Abc(classes))));
		}

		public static void WriteAs2(string file, params string[] exports)
		{
			MemoryStream body = new MemoryStream();
			ArrayList tags = new ArrayList();
			Put16(body, exports.Length);
			for (int i = 0; i < exports.Length; i++)
			{
				// DefineSprite (39): character id i+1 in one byte, one frame, then its End tag, so
				// ids hold up to 255 exports.
				tags.Add(Tag(39, new byte[] { (byte)(i + 1), 0, 1, 0, 0, 0 }));
				Put16(body, i + 1);
				byte[] name = Encoding.UTF8.GetBytes(exports[i] + "\0");
				body.Write(name, 0, name.Length);
			}
			// ExportAssets (56): the count, then each sprite id with its null-terminated name.
			tags.Add(Tag(56, body.ToArray()));
			Write(file, false, (byte[][])tags.ToArray(typeof(byte[])));
		}

		private static void Write(string file, bool compressed, params byte[][] tags)
		{
			// empty frame rect, 24 fps, 1 frame, the tags, ShowFrame and End
			byte[] body = Concat(new byte[] { 0, 0, 24, 1, 0 }, Concat(tags), new byte[] { 0x40, 0, 0, 0 });
			MemoryStream swf = new MemoryStream();
			swf.Write(Encoding.ASCII.GetBytes(compressed ? "CWS" : "FWS"), 0, 3);
			swf.WriteByte(10);
			// The length is the uncompressed size, 8 header bytes plus body, for CWS too.
			swf.Write(BitConverter.GetBytes(8 + body.Length), 0, 4);
			if (compressed)
			{
				// zlib framing: header 78 9C, raw deflate data, then the Adler-32 of the
				// uncompressed body.
				swf.WriteByte(0x78);
				swf.WriteByte(0x9c);
				DeflateStream deflate = new DeflateStream(swf, CompressionMode.Compress, true);
				deflate.Write(body, 0, body.Length);
				deflate.Close();
				// adler-32, big-endian
				int a = 1, b = 0;
				foreach (byte x in body)
				{
					a = (a + x) % 65521;
					b = (b + a) % 65521;
				}
				// For a body holding just byte 5, a and b both become 6, written 00 06 00 06.
				swf.Write(new byte[] { (byte)(b >> 8), (byte)b, (byte)(a >> 8), (byte)a }, 0, 4);
			}
			else
			{
				swf.Write(body, 0, body.Length);
			}
			File.WriteAllBytes(file, swf.ToArray());
		}

		private static byte[] Tag(int code, byte[] body)
		{
			MemoryStream tag = new MemoryStream();
			// Always the long form: 0x3f as the short length says a 32-bit length follows. For
			// DoABC, 82 << 6 | 0x3f is 0x14BF, written BF 14.
			Put16(tag, code << 6 | 0x3f);
			tag.Write(BitConverter.GetBytes(body.Length), 0, 4);
			tag.Write(body, 0, body.Length);
			return tag.ToArray();
		}

		/// <summary>
		/// An ABC block: the constant pool, two methods a class (instance and class
		/// initializers) and a script method, instance infos with a slot and a method trait,
		/// class infos, one script and the method bodies.
		/// </summary>
		private static byte[] Abc(string[] classes)
		{
			// Index 0 of each ABC pool is implicit and never written; the placeholder keeps list
			// indexes equal to pool indexes, and the written counts include it.
			ArrayList strings = new ArrayList(new string[] { null });
			ArrayList namespaces = new ArrayList(new string[] { null });
			ArrayList multinames = new ArrayList(new string[] { "" });
			int n = classes.Length;
			int[] names = new int[n];
			for (int i = 0; i < n; i++)
			{
				names[i] = QName(classes[i].Replace("interface ", ""), strings, namespaces, multinames);
			}
			int obj = QName("Object", strings, namespaces, multinames);
			int x = QName("x", strings, namespaces, multinames);
			int draw = QName("draw", strings, namespaces, multinames);

			MemoryStream abc = new MemoryStream();
			abc.Write(new byte[] { 16, 0, 46, 0, 0, 0, 0 }, 0, 7);
			U30(abc, strings.Count);
			for (int i = 1; i < strings.Count; i++)
			{
				byte[] s = Encoding.UTF8.GetBytes((string)strings[i]);
				U30(abc, s.Length);
				abc.Write(s, 0, s.Length);
			}
			U30(abc, namespaces.Count);
			for (int i = 1; i < namespaces.Count; i++)
			{
				abc.WriteByte(0x16);
				U30(abc, strings.IndexOf(namespaces[i]));
			}
			U30(abc, 0);
			U30(abc, multinames.Count);
			for (int i = 1; i < multinames.Count; i++)
			{
				abc.WriteByte(0x07);
				int[] qname = (int[])multinames[i];
				U30(abc, qname[0]);
				U30(abc, qname[1]);
			}
			// Two methods per class plus the script initializer, none with parameters, return
			// type, name or flags; class i uses 2i and 2i+1, and the script uses 2n.
			U30(abc, 2 * n + 1);
			abc.Write(new byte[4 * (2 * n + 1)], 0, 4 * (2 * n + 1));
			U30(abc, 0);
			U30(abc, n);
			for (int i = 0; i < n; i++)
			{
				bool isInterface = classes[i].StartsWith("interface ");
				U30(abc, names[i]);
				U30(abc, isInterface ? 0 : obj);
				// An interface gets no superclass, flag 0x04 and no traits; a class extends Object
				// with flag 0x01.
				abc.WriteByte((byte)(isInterface ? 0x04 : 0x01));
				U30(abc, 0);
				U30(abc, 2 * i);
				if (isInterface)
				{
					U30(abc, 0);
				}
				else
				{
					// Slot x with no type or value, then method draw with disp id 1 bound to
					// method 2i; that index is written as one byte, so it is a valid U30 only
					// below 128.
					abc.WriteByte(2);
					U30(abc, x);
					abc.Write(new byte[] { 0, 0, 0, 0 }, 0, 4);
					U30(abc, draw);
					abc.Write(new byte[] { 1, 1, (byte)(2 * i) }, 0, 3);
				}
			}
			for (int i = 0; i < n; i++)
			{
				U30(abc, 2 * i + 1);
				U30(abc, 0);
			}
			// One script, with initializer 2n, holding a class trait (kind 4) for each class index
			// i.
			U30(abc, 1);
			U30(abc, 2 * n);
			U30(abc, n);
			for (int i = 0; i < n; i++)
			{
				U30(abc, names[i]);
				abc.Write(new byte[] { 4, 0, (byte)i }, 0, 3);
			}
			U30(abc, 2 * n + 1);
			for (int i = 0; i <= 2 * n; i++)
			{
				// max stack, locals, scope depths, one returnvoid, no exceptions, no traits
				U30(abc, i);
				abc.Write(new byte[] { 1, 1, 0, 1, 1, 0x47, 0, 0 }, 0, 8);
			}
			return abc.ToArray();
		}

		private static int QName(string qname, ArrayList strings, ArrayList namespaces, ArrayList multinames)
		{
			// Splits at the first "::"; with none, the namespace is "". For "a::B" on fresh pools,
			// strings becomes null, a, B, namespaces becomes null, a, and multiname 1 holding {1,
			// 2} is returned.
			int sep = qname.IndexOf("::");
			string ns = sep < 0 ? "" : qname.Substring(0, sep);
			string name = qname.Substring(sep < 0 ? 0 : sep + 2);
			foreach (string s in new string[] { ns, name })
			{
				if (!strings.Contains(s)) strings.Add(s);
			}
			if (!namespaces.Contains(ns)) namespaces.Add(ns);
			// A multiname is appended on every call, so repeated names still get distinct indexes.
			multinames.Add(new int[] { namespaces.IndexOf(ns), strings.IndexOf(name) });
			return multinames.Count - 1;
		}

		private static void U30(Stream s, int value)
		{
			// Seven bits per byte, low bits first, with the high bit set while more bytes follow:
			// 300 gives AC 02.
			do
			{
				int b = value & 0x7f;
				value >>= 7;
				s.WriteByte((byte)(value != 0 ? b | 0x80 : b));
			} while (value != 0);
		}

		private static void Put16(Stream s, int value)
		{
			s.WriteByte((byte)value);
			s.WriteByte((byte)(value >> 8));
		}

		private static byte[] Concat(params byte[][] parts)
		{
			MemoryStream all = new MemoryStream();
			foreach (byte[] part in parts)
			{
				all.Write(part, 0, part.Length);
			}
			return all.ToArray();
		}
	}
}
