// Stand-in support (stubs/): reads the header and the tags of an SWF file, plain (FWS) or
// zlib-compressed (CWS). Shared by the abcdump replacement and the Flash Player stand-in.
using System;
using System.Collections;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace SwfStubs
{
	/// <summary>
	/// One tag of an SWF file: its code and its body.
	/// </summary>
	public class SwfTag
	{
		public int code;
		public byte[] data;

		public SwfTag(int code, byte[] data)
		{
			this.code = code;
			this.data = data;
		}
	}

	public class SwfReader
	{
		/// <summary>
		/// Returns the tags of the file in order, the End tag left out. A file that is not an
		/// SWF of these kinds throws InvalidDataException.
		/// </summary>
		public static ArrayList ReadTags(string file)
		{
			byte[] raw = File.ReadAllBytes(file);
			if (raw.Length < 8 || raw[1] != 'W' || raw[2] != 'S' || (raw[0] != 'F' && raw[0] != 'C'))
			{
				throw new InvalidDataException(file + " is not an SWF file");
			}
			Stream body = new MemoryStream(raw, 8, raw.Length - 8);
			if (raw[0] == 'C')
			{
				// the zlib stream: a 2-byte header, then deflate data
				body = new DeflateStream(new MemoryStream(raw, 10, raw.Length - 10), CompressionMode.Decompress);
			}
			BinaryReader reader = new BinaryReader(body);
			// frame rect: 5 bits of field size, then four fields, padded to a byte
			int rectBits = 5 + 4 * (reader.ReadByte() >> 3);
			reader.ReadBytes((rectBits + 7) / 8 - 1);
			// frame rate and frame count
			reader.ReadUInt32();

			ArrayList tags = new ArrayList();
			while (true)
			{
				int head = reader.ReadUInt16();
				int length = head & 0x3f;
				if (length == 0x3f)
				{
					length = reader.ReadInt32();
				}
				if (head >> 6 == 0)
				{
					return tags;
				}
				byte[] data = reader.ReadBytes(length);
				if (data.Length < length)
				{
					throw new InvalidDataException(file + ": truncated tag");
				}
				tags.Add(new SwfTag(head >> 6, data));
			}
		}

		/// <summary>
		/// Reads a null-terminated UTF-8 string, as SWF tags store them.
		/// </summary>
		public static string ReadString(BinaryReader reader)
		{
			MemoryStream bytes = new MemoryStream();
			for (byte b = reader.ReadByte(); b != 0; b = reader.ReadByte())
			{
				bytes.WriteByte(b);
			}
			return Encoding.UTF8.GetString(bytes.ToArray());
		}
	}
}
