// Replacement for the outside tool abcdump.exe (stubs/), written from its caller,
// AS3ClassExtractor: "abcdump <file.swf>" reads the ActionScript 3 bytecode (ABC) of each DoABC
// tag and writes <file.swf>.il with one line per class or interface, "class ns::Name {}".
// A file it cannot read as an SWF gets a message on stderr, exit code 1 and no .il file.
using System;
using System.Collections;
using System.IO;
using System.Text;
using SwfStubs;

namespace AbcDump
{
	public class AbcDump
	{
		private const int TAG_DO_ABC = 82;
		private const int TAG_DO_ABC_PLAIN = 72;
		private const int INSTANCE_INTERFACE = 0x04;
		private const int INSTANCE_PROTECTED_NS = 0x08;

		private BinaryReader reader;
		private string[] strings;
		private string[] namespaces;
		private string[] multinames;

		public static int Main(string[] args)
		{
			try
			{
				StringBuilder il = new StringBuilder();
				foreach (SwfTag tag in SwfReader.ReadTags(args[0]))
				{
					if (tag.code == TAG_DO_ABC || tag.code == TAG_DO_ABC_PLAIN)
					{
						BinaryReader reader = new BinaryReader(new MemoryStream(tag.data));
						if (tag.code == TAG_DO_ABC)
						{
							// flags and name come before the ABC
							reader.ReadUInt32();
							SwfReader.ReadString(reader);
						}
						new AbcDump(reader).DumpClasses(il);
					}
				}
				File.WriteAllText(args[0] + ".il", il.ToString());
				return 0;
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("abcdump: " + e.Message);
				return 1;
			}
		}

		private AbcDump(BinaryReader reader)
		{
			this.reader = reader;
		}

		private int U30()
		{
			int value = 0;
			for (int shift = 0; shift < 35; shift += 7)
			{
				int b = reader.ReadByte();
				value |= (b & 0x7f) << shift;
				if ((b & 0x80) == 0)
				{
					break;
				}
			}
			return value;
		}

		private void SkipU30(int count)
		{
			for (int i = 0; i < count; i++)
			{
				U30();
			}
		}

		/// <summary>
		/// Reads the constant pool, skips the method infos and the metadata, and writes a line for
		/// each instance info.
		/// </summary>
		private void DumpClasses(StringBuilder il)
		{
			// minor and major version
			reader.ReadUInt32();
			// ints and uints
			SkipU30(Math.Max(U30() - 1, 0));
			SkipU30(Math.Max(U30() - 1, 0));
			reader.ReadBytes(8 * Math.Max(U30() - 1, 0));

			strings = new string[Math.Max(U30(), 1)];
			strings[0] = "";
			for (int i = 1; i < strings.Length; i++)
			{
				strings[i] = Encoding.UTF8.GetString(reader.ReadBytes(U30()));
			}
			namespaces = new string[Math.Max(U30(), 1)];
			namespaces[0] = "";
			for (int i = 1; i < namespaces.Length; i++)
			{
				reader.ReadByte();
				namespaces[i] = strings[U30()];
			}
			int nsSets = U30();
			for (int i = 1; i < nsSets; i++)
			{
				SkipU30(U30());
			}
			ReadMultinames();

			int methods = U30();
			for (int i = 0; i < methods; i++)
			{
				int paramCount = U30();
				// return type, parameter types, name
				SkipU30(paramCount + 2);
				int flags = reader.ReadByte();
				if ((flags & 0x08) != 0)
				{
					// optional values: index and kind
					int options = U30();
					for (int j = 0; j < options; j++)
					{
						U30();
						reader.ReadByte();
					}
				}
				if ((flags & 0x80) != 0)
				{
					SkipU30(paramCount);
				}
			}
			int metadata = U30();
			for (int i = 0; i < metadata; i++)
			{
				U30();
				// key and value of each item
				SkipU30(2 * U30());
			}

			int classes = U30();
			for (int i = 0; i < classes; i++)
			{
				string name = multinames[U30()];
				// super name
				U30();
				int flags = reader.ReadByte();
				if ((flags & INSTANCE_PROTECTED_NS) != 0)
				{
					U30();
				}
				SkipU30(U30());
				// instance initializer
				U30();
				SkipTraits();
				il.Append("\t" + ((flags & INSTANCE_INTERFACE) != 0 ? "interface " : "class ") + name + " {}\n");
			}
		}

		/// <summary>
		/// Only QNames get a name ("ns::Name", or "Name" in the empty namespace); the other kinds
		/// are read past.
		/// </summary>
		private void ReadMultinames()
		{
			multinames = new string[Math.Max(U30(), 1)];
			multinames[0] = "*";
			for (int i = 1; i < multinames.Length; i++)
			{
				int kind = reader.ReadByte();
				switch (kind)
				{
					case 0x07:
					case 0x0D:
						string ns = namespaces[U30()];
						string name = strings[U30()];
						multinames[i] = ns == "" ? name : ns + "::" + name;
						break;
					case 0x0F:
					case 0x10:
					case 0x1B:
					case 0x1C:
						U30();
						break;
					case 0x09:
					case 0x0E:
						SkipU30(2);
						break;
					case 0x1D:
						U30();
						SkipU30(U30());
						break;
					case 0x11:
					case 0x12:
						break;
					default:
						throw new InvalidDataException("unknown multiname kind " + kind);
				}
			}
		}

		private void SkipTraits()
		{
			int traits = U30();
			for (int i = 0; i < traits; i++)
			{
				// name
				U30();
				int kind = reader.ReadByte();
				int type = kind & 0x0f;
				if (type == 0 || type == 6)
				{
					// slot id, type name, value index, and the value's kind when it has one
					U30();
					U30();
					if (U30() != 0)
					{
						reader.ReadByte();
					}
				}
				else
				{
					// method, getter, setter, class and function: an id and an index
					SkipU30(2);
				}
				if ((kind & 0x40) != 0)
				{
					SkipU30(U30());
				}
			}
		}
	}
}
