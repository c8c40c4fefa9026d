/*
 * Writes selected Revit families and their elements into a binary file chosen by the user, and
 * reads a binary file of tagged geometry records back into the model as direct-shape elements
 * while a progress form is shown. On the writing side, nextpos mirrors the number of bytes written
 * so far. Block headers are written as zero placeholders, their offsets are kept on a stack, and
 * each is later overwritten with the end offset of its block, so pushes and pops must stay paired.
 * Each element writer sends its parameters through WriteOneParam. On the reading side,
 * ImportElements walks tag records and calls ReadGeometryObject, which decodes one shape for
 * ShapeUtil's converters, while a second thread runs the progress form through the shared static
 * fields.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Diagnostics;
using System.Data;
using System.Linq;
using System.Threading;
using System.Security.Policy;
using System.Xml.Linq;
using Autodesk.Revit.UI.Selection;
using XYZ = Autodesk.Revit.DB.XYZ;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Interop;


namespace PrileDor
{
    class Project
    {
        /// <summary>
        /// Shared with the thread that runs CreateImportProgress, and null until that thread has
        /// built the bar, which SetImportProgressVal checks before using it.
        /// </summary>
        static ProgressBar ImportProgress; // 这是你的进度条对象
        /// <summary>
        /// Borderless form built and shown modally on the progress thread; ImportElements and
        /// EndImport close it from the calling thread.
        /// </summary>
        static System.Windows.Forms.Form ImportForm;


        /// <summary>
        /// Takes the file name with its extension from the document's path, without the folder.
        /// </summary>
        public static String GetProjectName(UIDocument doc)
        {
            return Path.GetFileName(doc.Document.PathName);
        }

        /// <summary>
        /// Overwrites the int at the writer's current position with nextpos, then moves back to the
        /// end of the stream so later writes append instead of overwriting data; FillBlockHeader
        /// seeks to the slot before calling this.
        /// </summary>
        static void WriteChunkHeader(BinaryWriter bw, int nextpos)
        {
            bw.Write(nextpos);
            bw.Seek(0, SeekOrigin.End);

        }

        /// <summary>
        /// Appends the four characters ENDE as the trailer that ImportElements checks at the end of
        /// a file; nextpos is not advanced because nothing is written after it.
        /// </summary>
        static void WriteChunkEnd(BinaryWriter bw)
        {
            string endchunk = "ENDE";
            bw.Write(endchunk.ToCharArray());
        }

        /// <summary>
        /// Length-prefixed string: a 4-byte byte count followed by the GB2312 bytes, with no
        /// terminator. For example "NAME" takes 4 + 4 = 8 bytes, and a two-character Chinese name
        /// also takes 4 + 4 = 8, since GB2312 uses two bytes for each such character.
        /// </summary>
        static void WriteString(BinaryWriter bw, string str, ref int nextpos)
        {
            byte[] sbytes = Encoding.GetEncoding("GB2312").GetBytes(str);
            bw.Write(sbytes.Length);
            bw.Write(sbytes);
            nextpos += 4 + sbytes.Length;

        }
        /// <summary>
        /// The file starts with this 4-byte int, so the first block header sits at offset 4.
        /// </summary>
        static void WriteVersion(BinaryWriter bw, ref int nextpos)
        {

            int verid = 0x1111;
            bw.Write(verid);
            nextpos += 4;
        }


        /// <summary>
        /// Reserves a 4-byte slot holding 0; the caller pushes nextpos before this call so that
        /// FillBlockHeader can later return to the slot and store the block's end offset.
        /// </summary>
        static void WriteBlockHeader(BinaryWriter bw, ref int nextpos)
        {
            int lenpos = 0;
            bw.Write(lenpos);
            nextpos += 4;
        }


        /// <summary>
        /// Patches the placeholder at offset with nextpos, the absolute position just past the
        /// block. The stored value matches the file only if nextpos has been advanced for every
        /// byte written, which is why every writer updates it.
        /// </summary>
        static void FillBlockHeader(BinaryWriter bw, int offset, int nextpos)
        {
            bw.Seek(offset, SeekOrigin.Begin);
            WriteChunkHeader(bw, nextpos);

        }


        /// <summary>
        /// Encodes one key/value pair as the key string, a one-byte type tag and the value, and
        /// returns the advanced offset. Tag 0 is an XYZ (3 doubles, 1 + 24 = 25 bytes). Tag 1 is a
        /// number stored as a double whether it arrives as double, decimal or int (1 + 8 = 9). Tag
        /// 2 is a length-prefixed string, and tag 3 an EpPrimary that serializes itself. Example:
        /// key "H" with int 3 adds 5 + 9 = 14 bytes. Any other type throws, and a null value throws
        /// at GetType.
        /// </summary>
        static int WriteOneParam(BinaryWriter bw, int nextpos, string key, object value)
        {
            WriteString(bw, key, ref nextpos);

            if ( value.GetType().GUID == typeof(XYZ).GUID)
            {
                // A char passes through the writer's GB2312 encoding, where codes 0 to 3 are
                // single bytes; the +25, +9 and +1 counts in every branch depend on that.
                char valtype = (char)0;
                bw.Write(valtype);
                XYZ vec = value as XYZ;
                bw.Write(vec.X);
                bw.Write(vec.Y);
                bw.Write(vec.Z);
                nextpos += 25;
            }
            else if (value.GetType() == typeof(double))
            {
                char valtype = (char)1;
                bw.Write(valtype);
                double dblVal = Double.Parse(value.ToString());
                bw.Write(dblVal);
                nextpos += 9;
            }
            else if (value.GetType() == typeof(decimal))
            {
                char valtype = (char)1;
                bw.Write(valtype);
                double dblVal = (double)(decimal)value;
                bw.Write(dblVal);
                nextpos += 9;

            }
            else if (value.GetType() == typeof(int))
            {
                char valtype = (char)1;
                bw.Write(valtype);
                double dblVal = (Double)Int32.Parse(value.ToString());
                bw.Write(dblVal);
                nextpos += 9;

            }
            else if (value.GetType() == typeof(string))
            {
                char valtype = (char)2;
                bw.Write(valtype);
                nextpos += 1;
                WriteString(bw, value.ToString(), ref nextpos);

            }
            else if (value.GetType() == typeof(EpPrimary))
            {
                char valtype = (char)3;
                bw.Write(valtype);
                nextpos += 1;
                EpPrimary primary = (EpPrimary)value;
                // The advance is taken from primary.bytes rather than measured, so that value must
                // equal what SerialOut actually writes.
                primary.SerialOut(bw);
                nextpos += (int)primary.bytes;
            }
            else
                throw new Exception("Param Type Invalid" + value.GetType());

            return nextpos;
        }

        


        /// <summary>
        /// Writes the element's GUID string and then each of its parameters. An element with no
        /// parameter entries writes nothing and returns false, leaving an empty block. Any
        /// exception is logged with the element key, id and stack trace and also returns false, so
        /// the struct loop in CreateTempFile needs no try block.
        /// </summary>
        static bool  WriteOneStructElement(BinaryWriter bw, Element e, ref int nextpos)
        {
            try 
            { 
            var opt = Param.GetRevitParamEntry(e);

            if (opt.Count == 0)
                return false;

            string guid = Elements.GetElementGUID(e);

            WriteString(bw, guid, ref nextpos);
            foreach (var kv in opt)
            {
                nextpos = WriteOneParam(bw, nextpos, kv.Key, kv.Value);
            }
            return true;
            }
        catch (Exception ev)
            {
                Log.LogStr(Elements.GetElementKey(e) + e.Id + "导出失败");
                Log.LogStr(ev.StackTrace);
                return false;
            }
        }



        /// <summary>
        /// Same layout as the struct writer but with the serial parameter set; exceptions are not
        /// caught here and reach the try block in CreateTempFile.
        /// </summary>
        static bool WriteOneSerialElement(BinaryWriter bw, Element e, ref int nextpos)
        {
            var opt = Param.GetRevitSerialParamEntry(e, true);

            if (opt.Count == 0)
                return false;

            string guid = Elements.GetElementGUID(e);

            WriteString(bw, guid, ref nextpos);
            foreach (var kv in opt)
            {
              
                    nextpos = WriteOneParam(bw, nextpos, kv.Key, kv.Value);
                
            }

            return true;
        }


        /// <summary>
        /// Same layout again using the polyface parameter set; exceptions also reach the caller's
        /// try block.
        /// </summary>
        static bool WriteOnePolyfaceElement(BinaryWriter bw, Element e, ref int nextpos)
        {
            var opt = Param.GetRevitPolyfaceParamEntry(e);

            if (opt.Count == 0)
                return false;

            string guid = Elements.GetElementGUID(e);

            WriteString(bw, guid, ref nextpos);
            foreach (var kv in opt)
            {

                nextpos = WriteOneParam(bw, nextpos, kv.Key, kv.Value);

            }

            return true;
        }











        /// <summary>
        /// Asks for a target path, then writes the version, a header block, one NAME section per
        /// family with one block per element, and the ENDE trailer. The header block holds the
        /// project name and one entry per exportable family. result maps each trimmed family name
        /// to whether it was listed as exportable, and is set to false when an element write
        /// returns false. Dictionary.Add throws on a trimmed name already in result, so names must
        /// be unique across the three lists. Cancelling the dialog returns before anything is
        /// written.
        /// </summary>
        public static void CreateTempFile(UIDocument doc, List < ElementExport> OutNodes, List<ElementExport> SerialElement,
            List<ElementExport> MeshElement , ref Dictionary<string, bool> result)
        {


            SaveFileDialog sfd = new SaveFileDialog();
            sfd.Title = "选择保存文件";
            sfd.Filter = "eim文件|*.eim||";


            if (sfd.ShowDialog() == DialogResult.Cancel)
                return;

            if ( sfd.FileName == "")
                return;




            // FileMode.Create truncates an existing file of the same name.
            var fs = new FileStream(sfd.FileName, FileMode.Create);
            var br = new BinaryWriter(fs, Encoding.GetEncoding("GB2312"));

            // Holds the offsets of open block placeholders; each push is matched by a pop in
            // FillBlockHeader, so nested element blocks close before their family block.
            Stack<int> OffsetStack = new Stack<int>();
            int nextpos = 0;

            WriteVersion(br, ref nextpos);

            // The header block starts at offset 4, just after the version int.
            OffsetStack.Push(nextpos);
            WriteBlockHeader(br, ref nextpos);

            string RevitProjectName = GetProjectName(doc);

            WriteString(br, RevitProjectName, ref nextpos);


            //检测Struct族是否可导出
            foreach (var item in OutNodes)
            {
                // Families missing from GouJianMap are recorded as false and get no header entry.
                if ( !Param.GouJianMap.ContainsKey(item.familyName.Trim()))
                {
                    result.Add(item.familyName.Trim(), false);
                    continue;
                }

                result.Add(item.familyName.Trim(), true);
                // Header entry for a mapped family: its untrimmed name, class and key, as three
                // length-prefixed strings.
                WriteString(br, item.familyName, ref nextpos);
                string epclass = Param.GetRevitGouJianEpClass(item.familyName);
                WriteString(br, epclass, ref nextpos);

                string epskey = Param.GetRevitGouJianEpSkey(item.familyName);
                WriteString(br, epskey, ref nextpos);

             }

            //检测Serial族是否可导出
            if (SerialElement.Count > 0)
            {
                foreach (var item in SerialElement)
                {
                    // Serial and mesh families are marked exportable without a map lookup; their
                    // header entry holds the name and a fixed class string but no key.
                    result.Add(item.familyName.Trim(), true);
                    WriteString(br, item.familyName, ref nextpos);
                    WriteString(br, "serial", ref nextpos);

                  
                }
            }

            //检测Mesh族是否可导出
            if (MeshElement.Count > 0)
            {
                foreach (var item in MeshElement)
                {
                    result.Add(item.familyName.Trim(), true);
                    WriteString(br, item.familyName, ref nextpos);
                    WriteString(br, "polyface", ref nextpos);
                   }
            }



            // Closes the header block: its placeholder at offset 4 now holds the offset where the
            // family sections begin.
            FillBlockHeader(br, OffsetStack.Pop(), nextpos);

            //导出Struct族
            foreach (var item in OutNodes)
            {
                if (item == null) continue;

                string epclass = Param.GetRevitGouJianEpClass(item.familyName);

                // Only families whose class is "struct" are written here, although every mapped
                // family appears in the header.
                if (epclass == "struct")
                {
                    // Each family section is the NAME marker, then the family name, then a block
                    // whose end offset covers all its element blocks.
                    WriteString(br, "NAME", ref nextpos);
                    WriteString(br, item.familyName, ref nextpos);
                    OffsetStack.Push(nextpos);
                    WriteBlockHeader(br, ref nextpos);

                    foreach (Element e in item.elems)
                    {
                        // Each element gets its own block even when writing fails; when the writer
                        // returns false before writing anything, the block is just its 4-byte
                        // header.
                        OffsetStack.Push(nextpos);
                        WriteBlockHeader(br, ref nextpos);
                        bool ok = WriteOneStructElement(br, e, ref nextpos);
                        if (!ok)
                        {
                            Log.LogStr("族<" + item.familyName + ">元素" + e.Id + "导出失败");
                            // A single failed element marks the whole family as failed in result.
                            result[item.familyName.Trim()] = false;
                        }
                        FillBlockHeader(br, OffsetStack.Pop(), nextpos);
                    }
                    FillBlockHeader(br, OffsetStack.Pop(), nextpos);
                }
            }

            //导出Serial族
            foreach (var item in SerialElement)
            {
                if (item == null) continue;

                WriteString(br, "NAME", ref nextpos);
                WriteString(br, item.familyName, ref nextpos);
                OffsetStack.Push(nextpos);
                WriteBlockHeader(br, ref nextpos);

                foreach (Element e in item.elems)
                {
                    OffsetStack.Push(nextpos);
                    WriteBlockHeader(br, ref nextpos);
                    // Exceptions from the serial writer are logged with their message only; unlike
                    // a false return, they leave result unchanged.
                    try
                    {
                        bool ok = WriteOneSerialElement(br, e, ref nextpos);
                        if (!ok)
                        {
                            Log.LogStr("族<" + item.familyName + ">元素" + e.Id + "导出失败");
                            result[item.familyName.Trim()] = false;
                        }
                    }
                    catch (Exception ev)
                    {
                        Log.LogStr("族<" + item.familyName + ">元素" + e.Id + "导出失败");
                        Log.LogStr(ev.Message);
                    }
                    FillBlockHeader(br, OffsetStack.Pop(), nextpos);
                }
                FillBlockHeader(br, OffsetStack.Pop(), nextpos);
            }



            //导出Mesh族
            foreach (var item in MeshElement)
            {
                if (item == null) continue;

                WriteString(br, "NAME", ref nextpos);
                WriteString(br, item.familyName, ref nextpos);
                OffsetStack.Push(nextpos);
                WriteBlockHeader(br, ref nextpos);

                foreach (Element e in item.elems)
                {
                    OffsetStack.Push(nextpos);
                    WriteBlockHeader(br, ref nextpos);
                    // Same handling as the serial loop: a false return marks the family failed,
                    // while an exception is only logged.
                    try
                    {
                        bool ok = WriteOnePolyfaceElement(br, e, ref nextpos);
                        if (!ok)
                        {
                            Log.LogStr("族<" + item.familyName + ">元素" + e.Id + "导出失败");
                            result[item.familyName.Trim()] = false;
                        }
                    }
                    catch (Exception ev)
                    {
                        Log.LogStr("族<" + item.familyName + ">元素" + e.Id + "导出失败");
                        Log.LogStr(ev.Message);
                    }
                    FillBlockHeader(br, OffsetStack.Pop(), nextpos);
                }
                FillBlockHeader(br, OffsetStack.Pop(), nextpos);
            }

            // Trailer written last; every block offset above points before it.
            WriteChunkEnd(br);

            br.Close();
            fs.Close();


            // Opens Explorer on the folder that holds the written file.
            Process.Start("explorer", Path.GetDirectoryName(sfd.FileName));

        }










        /// <summary>
        /// Runs on its own thread. ShowDialog blocks that thread until the form is closed, and its
        /// message loop is where SetImportProgressVal's Invoke calls run. The bar fills the 200×50
        /// client area and takes values from 0 to 100.
        /// </summary>
        public static void CreateImportProgress()
        {
            // 创建一个进度条
            ImportForm = new System.Windows.Forms.Form();
            ImportForm.StartPosition = FormStartPosition.CenterParent;
            ImportForm.FormBorderStyle = FormBorderStyle.None; // 无边框
            ImportForm.Size = new System.Drawing.Size(200, 50);
            ImportProgress = new ProgressBar();
            ImportProgress.Location = new System.Drawing.Point(0, 0);
            ImportProgress.Size = ImportForm.ClientSize;
            ImportProgress.Maximum = 100;

            ImportForm.Controls.Add(ImportProgress);

            // 显示进度条
            ImportForm.ShowDialog();
        }




        /// <summary>
        /// Delegate type that wraps the lambda passed to Control.Invoke.
        /// </summary>
        delegate void SetProgressValueFunc(int v);
        /// <summary>
        /// The value is only set when a cross-thread invoke is needed. A call made on the form's
        /// own thread does nothing, and so does one made before the form thread has created the
        /// progress bar.
        /// </summary>
        public static void SetImportProgressVal(int val)
        {
            if (ImportProgress != null && ImportProgress.InvokeRequired)
            {
                // The lambda ignores its argument and uses the captured val.
                ImportProgress.Invoke(new SetProgressValueFunc(v => {
                    ImportProgress.Value = val;
                }), new object[] { val });
            }

        }



        /// <summary>
        /// Reads three doubles, X then Y then Z, in millimetres and converts each one to Revit
        /// internal units; 24 bytes in all.
        /// </summary>
        public static XYZ ReadRevitPoint(BinaryReader br)
        {
            XYZ pnt = new XYZ(Utils.ConvertCadValToRevitInternal(br.ReadDouble()),
                              Utils.ConvertCadValToRevitInternal(br.ReadDouble()),
                              Utils.ConvertCadValToRevitInternal(br.ReadDouble()));
            return pnt;
        }

        /// <summary>
        /// Reads three doubles as they are, with no millimetre conversion; ReadGeometryObject uses
        /// this for its vector fields.
        /// </summary>
        public static XYZ ReadRevitVec(BinaryReader br)
        {
            XYZ pnt = new XYZ(br.ReadDouble(),
                              br.ReadDouble(),
                              br.ReadDouble());
            return pnt;
        }

        /// <summary>
        /// One millimetre length converted to internal units; 1000 reads as about 3.2808 feet.
        /// </summary>
        public static double ReadRevitDouble(BinaryReader br)
        {
            return Utils.ConvertCadValToRevitInternal(br.ReadDouble());
        }


        /// <summary>
        /// A vertex is an int followed by a point, 4 + 24 = 28 bytes, which is the item size
        /// ReadRevitProfileLoop passes to ReadCount.
        /// </summary>
        public static EpProfileVertex ReadRevitProfileVertex(BinaryReader br)
        {
            EpProfileVertex vertex = new EpProfileVertex(br.ReadInt32(),ReadRevitPoint(br));
            return vertex;
        }

        /// <summary>
        /// Reads an int count and throws InvalidDataException when count × itemSize exceeds the
        /// bytes left after it. The product is taken as a long so that a large count cannot
        /// overflow. Example: a count of 10 with 28-byte items needs 280 bytes, so it throws when
        /// 200 remain. A negative count passes the check and makes the callers' loops run zero
        /// times.
        /// </summary>
        static int ReadCount(BinaryReader br, int itemSize)
        {
            int count = br.ReadInt32();
            long remaining = br.BaseStream.Length - br.BaseStream.Position;
            if ((long)count * itemSize > remaining)
                throw new InvalidDataException("Count " + count + " exceeds remaining file data");
            return count;
        }

        public static List<EpProfileVertex> ReadRevitProfileLoop(BinaryReader br)
        {
            int count = ReadCount(br, 28);

            List<EpProfileVertex> plist = new List<EpProfileVertex>();
            for ( int i=0; i< count;i++)
            {
                plist.Add(ReadRevitProfileVertex(br));
            }


            return plist;
        }


        /// <summary>
        /// Reads an int shape type, then that shape's fields in a fixed order, and appends the
        /// trailing int fields and the document. The list goes to the matching ShapeUtil converter,
        /// which receives the values by position. Several pairs of types share one layout and
        /// converter (1/2, 3/4, 6/7, 15/16, 17/18). Points and most lengths are converted from
        /// millimetres; values read with br.ReadDouble directly keep their stored number. An
        /// unknown type consumes one int and returns null, which ImportElements skips.
        /// </summary>
        public static GeometryObject ReadGeometryObject(BinaryReader br, Document doc)
        {
            int shape_type;

            shape_type = br.ReadInt32();

            List < object > objs = new List<object>();
            switch (shape_type)
            {
                case 0:
                    objs.Add(ReadRevitPoint(br));
                    objs.Add(ReadRevitPoint(br));
                    objs.Add(ReadRevitDouble(br));
                    objs.Add(br.ReadInt32());
                    objs.Add(doc);
                    return ShapeUtil.ConvertCynToRevitShape(objs);

                case 1:
                case 2:
                    objs.Add(ReadRevitPoint(br));
                    objs.Add(ReadRevitVec(br));
                    objs.Add(ReadRevitVec(br));
                    objs.Add(ReadRevitPoint(br));
                    objs.Add(br.ReadInt32());
                    objs.Add(doc);
                    return ShapeUtil.ConvertBoxToRevitShape(objs);

                case 3:
                case 4:
                    objs.Add(ReadRevitPoint(br));
                    objs.Add(ReadRevitPoint(br));
                    objs.Add(ReadRevitDouble(br));
                    objs.Add(ReadRevitDouble(br));
                    objs.Add(br.ReadInt32());
                    objs.Add(doc);
                    return ShapeUtil.ConvertConeToRevitShape(objs);


                case 5:
                    objs.Add(ReadRevitPoint(br));
                    objs.Add(ReadRevitDouble(br));
                    objs.Add(ReadRevitDouble(br));
                    objs.Add(ReadRevitDouble(br));
                    objs.Add(ReadRevitVec(br));
                    objs.Add(br.ReadInt32());
                    objs.Add(doc);
                    return ShapeUtil.ConvertOvalToRevitShape(objs);


                case 6:
                case 7:
                    objs.Add(ReadRevitPoint(br));
                    objs.Add(ReadRevitPoint(br));
                    objs.Add(ReadRevitPoint(br));
                    objs.Add(br.ReadInt32());
                    objs.Add(br.ReadInt32());
                    objs.Add(doc);
                    return ShapeUtil.ConvertPrismToRevitShape(objs);


                case 8:
                    objs.Add(ReadRevitProfileLoop(br));
                    objs.Add(ReadRevitPoint(br));
                    objs.Add(ReadRevitVec(br));
                    objs.Add(br.ReadDouble());
                    objs.Add(br.ReadInt32());
                    objs.Add(doc);
                    return ShapeUtil.ConvertRevolveToRevitShape(objs);


                case 9:
                    objs.Add(ReadRevitPoint(br));
                    objs.Add(ReadRevitVec(br));   //h
                    objs.Add(ReadRevitVec(br));   //n
                    objs.Add(ReadRevitDouble(br));  //VX1
                    objs.Add(ReadRevitDouble(br));  //VY1
                    objs.Add(ReadRevitDouble(br));  //VX2
                    objs.Add(ReadRevitDouble(br));  //VY2
                    objs.Add(br.ReadInt32());

                    objs.Add(doc);
                    return ShapeUtil.ConvertSaddleToRevitShape(objs);

                case 10:
                    objs.Add(ReadRevitPoint(br));
                    objs.Add(ReadRevitPoint(br));
                    objs.Add(ReadRevitVec(br));
                    objs.Add(ReadRevitDouble(br));
                    objs.Add(br.ReadInt32());
                    objs.Add(doc);
                    return ShapeUtil.ConvertScylinderToRevitShape(objs);

                case 11:
                    objs.Add(ReadRevitPoint(br));
                    objs.Add(ReadRevitDouble(br));
                    objs.Add(br.ReadInt32());
                    objs.Add(doc);
                    return ShapeUtil.ConvertSphToRevitShape(objs);


                case 12:
                    // Outer loop first, then a hole count (each hole needs at least its own 4-byte
                    // count, hence item size 4), then each hole loop.
                    objs.Add(ReadRevitProfileLoop(br));
                    int cnt = ReadCount(br, 4);
                    List<List<EpProfileVertex>> holes = new List<List<EpProfileVertex>>();
                    for ( int i=0; i<cnt; i++)
                        holes.Add(ReadRevitProfileLoop(br));
                    objs.Add(holes);
                    // The vector is normalized, so only its direction is passed on.
                    objs.Add(ReadRevitVec(br).Normalize());
                    objs.Add(ReadRevitDouble(br));

                    objs.Add(br.ReadInt32());
                    objs.Add(doc);
                    return ShapeUtil.ConvertSpolygonToRevitShape(objs);

                case 13:
                    objs.Add(ReadRevitPoint(br));
                    objs.Add(ReadRevitPoint(br));
                    objs.Add(ReadRevitVec(br));  //h
                    objs.Add(ReadRevitVec(br));  //n
                    objs.Add(ReadRevitDouble(br));  //radius
                    objs.Add(ReadRevitDouble(br));  //VX2
                    objs.Add(ReadRevitDouble(br));  //VY2
                    objs.Add(br.ReadInt32());

                    objs.Add(doc);
                    return ShapeUtil.ConvertSqucirToRevitShape(objs);


                case 14:
                    objs.Add(ReadRevitPoint(br));
                    objs.Add(ReadRevitVec(br));   //h
                    objs.Add(ReadRevitVec(br));   //n
                    objs.Add(ReadRevitVec(br));   //n

                    objs.Add(ReadRevitDouble(br));  //radius
                    objs.Add(ReadRevitDouble(br));  //VX1
                    objs.Add(ReadRevitDouble(br));  //VY1
                    objs.Add(ReadRevitDouble(br));  //VX2
                    objs.Add(ReadRevitDouble(br));  //VY2
                    objs.Add(ReadRevitDouble(br));  //VX3
                    objs.Add(br.ReadInt32());
                    objs.Add(doc);
                    return ShapeUtil.ConvertSquconeToRevitShape(objs);


                case 15:
                case 16:
                    objs.Add(ReadRevitPoint(br));
                    objs.Add(ReadRevitPoint(br));
                    objs.Add(ReadRevitVec(br));
                    objs.Add(br.ReadDouble());   //axix_angle
                    objs.Add(ReadRevitDouble(br));  //radius
                    objs.Add(ReadRevitDouble(br));  //VX1
                    objs.Add(ReadRevitDouble(br));  //VY1
                    objs.Add(ReadRevitDouble(br));
                    objs.Add(br.ReadInt32());

                    objs.Add(doc);
                    return ShapeUtil.ConvertSqutorusToRevitShape(objs);

                case 17:
                case 18:
                    objs.Add(ReadRevitPoint(br));
                    objs.Add(ReadRevitPoint(br));
                    objs.Add(ReadRevitVec(br));   //h
                    objs.Add(br.ReadDouble());  //radius
                    objs.Add(ReadRevitDouble(br));   //tube_radius_inner
                    objs.Add(ReadRevitDouble(br));   //tube_radius
                    objs.Add(br.ReadInt32());   //ifprim

                    objs.Add(doc);
                    return ShapeUtil.ConvertTorusToRevitShape(objs);

                case 19:
                    objs.Add(ReadRevitPoint(br));
                    objs.Add(ReadRevitPoint(br));
                    objs.Add(ReadRevitPoint(br));
                    objs.Add(ReadRevitDouble(br));
                    objs.Add(br.ReadInt32());
                    objs.Add(doc);
                    return ShapeUtil.ConvertWedgeToRevitShape(objs);

                default:
                    objs.Add(br.ReadInt32());
                    objs.Add(doc);
                    return null;

            }

        }











        /// <summary>
        /// Asks for a file, checks that it ends in the ENDE trailer, then reads tagged records from
        /// the start while a second thread shows progress. The first int bounds the records to
        /// read; each GEO: record reads its geometry and then a new bound. A non-empty geometry
        /// list becomes one generic-model element under the last OBJID: id, or under the default id
        /// before any OBJID: record. At the end the log opens in Notepad and the form and streams
        /// are closed.
        /// </summary>
        public static void ImportElements(Document doc)
        {

            OpenFileDialog sfd = new OpenFileDialog();
            sfd.Title = "选择导入文件";
            sfd.Filter = "EEM文件|*.eem||";


            sfd.ShowDialog();

            if (sfd.FileName == "")
                return;

            // FileMode.Open throws if the file does not exist.
            var fs = new FileStream(sfd.FileName, FileMode.Open);
            var br = new BinaryReader(fs, Encoding.GetEncoding("GB2312"));





            // Empties Export.log so that it holds only this import's entries.
            Log.InitialLog();
            // The last four characters must read ENDE; otherwise an error dialog is shown and
            // nothing is imported.
            br.BaseStream.Seek(-4, SeekOrigin.End);

            string endchunk = new string(br.ReadChars(4));
            if (endchunk != "ENDE")
            {
                Autodesk.Revit.UI.TaskDialog.Show("ERROR", "文件校验失败");
                br.Close();
                fs.Close();
                return;
            }

            long filesize = br.BaseStream.Length;

            Log.LogStr("FILESIZE:" + filesize.ToString());

            // Returns to the start before the reading loop, since the trailer check left the
            // position at the end.
            br.BaseStream.Seek(0, SeekOrigin.Begin);
            // The progress form runs on a separate thread so that its modal ShowDialog does not
            // block this loop.
            Thread thread = new Thread(CreateImportProgress);
            thread.Start();


            // Every element created below uses this single direct-shape type.
            DirectShapeType dt = ShapeUtil.GetDirectShapeType(doc, "PelrilinModel");



            // The first int bounds the loop, which stops once the position recorded after a record
            // passes this value.
            long nextpos = br.ReadInt32();

            long cur_p = 0;
            string pelrilin_id = "Pelrilin:Model";
            while (true)
            {
                // cur_p is the position after the previous record, so the loop exits on the first
                // pass after reading has gone beyond nextpos.
                if (cur_p > nextpos)
                    break;

                // Tag string: an int length followed by that many characters; ReadCount with item
                // size 1 checks that enough bytes remain.
                int tag_len = ReadCount(br, 1);
                String tag = new string(br.ReadChars(tag_len));
                List<GeometryObject> list = new List<GeometryObject>();
                if (tag == "GEO:")
                {
                    int cnt = ReadCount(br, 4);
                    for (int i = 0; i < cnt; i++)
                    {
                        // A position exactly one byte before nextpos ends the geometry list early,
                        // even if fewer than cnt objects have been read.
                        if (br.BaseStream.Position == nextpos - 1 )
                        {
                            break;
                        }

                        GeometryObject go = ReadGeometryObject(br, doc);
                        
                        if (go != null)
                            list.Add(go);
                    }


                    // The geometry list is followed by the next bound offset, which the exit check
                    // then compares against.
                    nextpos = br.ReadInt32();

                }
                else if (tag == "OBJID:")
                {
                    // This id is used by every following GEO: record until another OBJID: replaces
                    // it.
                    pelrilin_id = "Pelrilin:" + br.ReadUInt64();
                }


                
                // Each created element gets the same fixed parameter entry.
                var param = new Dictionary<string, string>();
                param.Add("ep3dtestparam", "pelrilin000高佳科技");

                // Records other than GEO:, and GEO: records whose shapes all came back null,
                // create no element.
                if(list.Count>0)
                Elements.CreateElement(doc, pelrilin_id,
                            BuiltInCategory.OST_GenericModel,
                            dt.Id, list.ToArray(),param);

                // Percentage of the file read so far, from the position before this record; for
                // example, 5,000 of 20,000 bytes gives 25.
                SetImportProgressVal((int)(cur_p / (float)filesize * 100));


              
     



                // The logged positions give a per-record trace in Export.log.
                cur_p = br.BaseStream.Position;
                Log.LogStr(cur_p.ToString());
            }

            Log.OpenLog();
            // Closing the form ends its ShowDialog, which lets the progress thread finish.
            ImportForm.Close();
            br.Close();
            fs.Close();

            

        }
        /// <summary>
        /// Closes the progress form if one has been created.
        /// </summary>
        public static void EndImport()
        {
            if (ImportForm != null)
                ImportForm.Close();
        }

    }
}
