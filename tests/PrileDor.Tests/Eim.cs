/*
 * Parses an .eim binary file so tests can check what was written to it. It checks a version word,
 * then reads a header that ends at a stored absolute offset: the project name, followed by family
 * entries of two strings, or three when the second string is "struct". After that come family
 * blocks, each starting with the string "NAME" and holding elements whose end offsets are stored
 * up front. Each element's parameters are read as tagged values, and the file must end with
 * "ENDE". Every string is read by Str, and Primary turns each primitive into its type and counts,
 * skipping the geometry bytes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace PrileDor.Tests
{
    /// <summary>Reads an .eim back: the header's families and, per element, its parameters by key.</summary>
    class Eim
    {
        public string Project;
        public List<string[]> Families = new List<string[]>();
        public Dictionary<string, List<Dictionary<string, object>>> Elements = new Dictionary<string, List<Dictionary<string, object>>>();
        /// <summary>
        /// Every string in the file, and the four trailer characters read through the BinaryReader,
        /// are decoded with this one encoding.
        /// </summary>
        static readonly Encoding Gb = Encoding.GetEncoding("GB2312");

        public static Eim Read(string path)
        {
            var eim = new Eim();
            using (var br = new BinaryReader(File.OpenRead(path), Gb))
            {
                if (br.ReadInt32() != 0x1111) throw new InvalidDataException("version");
                // headerEnd is an absolute stream position, so the family loop stops once the
                // reader reaches it rather than after a count.
                int headerEnd = br.ReadInt32();
                eim.Project = Str(br);
                while (br.BaseStream.Position < headerEnd)
                {
                    string name = Str(br), cls = Str(br);
                    eim.Families.Add(cls == "struct" ? new[] { name, cls, Str(br) } : new[] { name, cls });
                }
                // The loop keeps going while more than 4 bytes remain, which leaves exactly the
                // 4-byte "ENDE" trailer for the final check.
                while (br.BaseStream.Length - br.BaseStream.Position > 4)
                {
                    if (Str(br) != "NAME") throw new InvalidDataException("NAME");
                    string family = Str(br);
                    // familyEnd and the elemEnd values below are absolute positions, and they
                    // bound the inner loops.
                    int familyEnd = br.ReadInt32();
                    // If two blocks share a family name, the later block replaces the earlier
                    // list.
                    var elems = eim.Elements[family] = new List<Dictionary<string, object>>();
                    while (br.BaseStream.Position < familyEnd)
                    {
                        int elemEnd = br.ReadInt32();
                        var ps = new Dictionary<string, object>();
                        // A non-empty element always opens with its GUID string, and the key/value
                        // pairs follow it.
                        if (br.BaseStream.Position < elemEnd) ps["GUID"] = Str(br);
                        while (br.BaseStream.Position < elemEnd)
                        {
                            string key = Str(br);
                            byte tag = br.ReadByte();
                            // Tag 0 gives a three-double array, tag 1 a double, tag 2 a string,
                            // and any other tag is read as a primitive.
                            ps[key] = tag == 0 ? new[] { br.ReadDouble(), br.ReadDouble(), br.ReadDouble() }
                                : tag == 1 ? br.ReadDouble()
                                : tag == 2 ? Str(br)
                                : (object)Primary(br);
                        }
                        // Reading past elemEnd, for example because a primitive was misparsed, is
                        // caught here instead of corrupting the next element.
                        if (br.BaseStream.Position != elemEnd) throw new InvalidDataException("element end");
                        elems.Add(ps);
                    }
                }
                if (new string(br.ReadChars(4)) != "ENDE") throw new InvalidDataException("ENDE");
            }
            return eim;
        }

        /// <summary>A primitive: its type and, for type 0, P1, P2 and R; for type 5, vertex and triangle counts.</summary>
        static double[] Primary(BinaryReader br)
        {
            int type = br.ReadInt32();
            switch (type)
            {
                case 0:
                    // v[0] holds the type (0), and the seven doubles read after it fill slots 1 to
                    // 7.
                    var v = new double[8];
                    v[0] = 0;
                    for (int i = 1; i < 8; i++) v[i] = br.ReadDouble();
                    return v;
                case 3:
                    int n = br.ReadInt32();
                    // Type 3 skips 28 bytes per item plus a fixed 108, so n = 2 skips 56 + 4 + 96
                    // + 8 = 164 bytes, and only the count is kept.
                    br.ReadBytes(28 * n + 4 + 4 * 24 + 8);
                    return new double[] { 3, n };
                case 5:
                    int nv = br.ReadInt32();
                    // The vertex and triangle data are skipped at 24 and 12 bytes each, so nv = 4
                    // and nt = 2 skip 96 and then 24 bytes.
                    br.ReadBytes(24 * nv);
                    int nt = br.ReadInt32();
                    br.ReadBytes(12 * nt);
                    return new double[] { 5, nv, nt };
            }
            // An unknown type throws, since its length cannot be known and the stream could not be
            // realigned.
            throw new InvalidDataException("primitive type " + type);
        }

        /// <summary>
        /// An Int32 byte length comes first, then that many GB2312 bytes; a length of 0 yields an
        /// empty string.
        /// </summary>
        static string Str(BinaryReader br) => Gb.GetString(br.ReadBytes(br.ReadInt32()));
    }
}
