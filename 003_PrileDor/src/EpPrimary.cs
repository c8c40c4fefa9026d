/*
 * Describes one geometric primitive as an integer kind plus a string-keyed parameter bag, and
 * turns it into a binary record, a text dump or a tolerance-based comparison. The type field picks
 * which keys of ps are read, so each kind needs its own fixed set: P1, P2 and R for 0; Ori, Axis,
 * Ang and profile vertices for 1; P1, P2, R1 and R2 for 2; ORI, X, Y, DIR, LEN and vertices for 3;
 * ORI, XVEC, YVEC, L, W and H for 4. Kind 5 instead triangulates the stored face and needs gtf. A
 * caller fills type and ps before calling SerialOut, ToString or IsEqualToPrimary.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace PrileDor {
    public class EpPrimary {
        public int type;//0-circle 1-revolve 2-rotate 3-extrude
        public Dictionary<string,object> ps;//reference for storing parameters
        /// <summary>
        /// Running byte count of the last SerialOut call; it is reset to 4 at the start of each
        /// call to cover the type int.
        /// </summary>
        public int bytes;
        /// <summary>
        /// Revit face behind the primitive; ToString and IsEqualToPrimary read its hash code, and
        /// kind 5 triangulates it.
        /// </summary>
        public Face face;
        /// <summary>
        /// Profile vertices for kinds 1 and 3, each serialized by its own SerialOut in list order.
        /// </summary>
        public List<EpProfileVertex> epv;
        public double detailfac = 0;//0-low 1-medium 2-mesh
        /// <summary>
        /// Transform applied to every triangulated vertex of kind 5, so it must be set before
        /// serializing that kind.
        /// </summary>
        public GiTransform gtf;
        /// <summary>
        /// Type -1 marks an unset primitive: SerialOut writes it and returns 0, and since -1 is
        /// below 4, ToString still reads face's hash code for it.
        /// </summary>
        public EpPrimary() {
            ps = new();
            type = -1;bytes = 0;
            epv = new List<EpProfileVertex>();
            detailfac = 0;
        }
        /// <summary>
        /// Writes the type int, then that kind's fields in a fixed order, and returns the bytes
        /// written; a reader must match this order field for field. A missing key throws
        /// KeyNotFoundException, and a value that is not an XYZ becomes null through as, so the
        /// following .X throws.
        /// </summary>
        public int SerialOut(BinaryWriter bw) {
            bytes = 4;
            bw.Write(type);
            if (type == 0) {
                XYZ xyz1 = ps["P1"] as XYZ, xyz2 = ps["P2"] as XYZ;
                bw.Write(xyz1.X); bw.Write(xyz1.Y); bw.Write(xyz1.Z); bytes += 24;
                bw.Write(xyz2.X); bw.Write(xyz2.Y); bw.Write(xyz2.Z); bytes += 24;
                // Parsing the text form accepts any boxed number, unlike the direct casts of kind
                // 4; kind 0 totals 4 + 24 + 24 + 8 = 60 bytes.
                bw.Write(double.Parse(ps["R"].ToString())); bytes += 8;
                return bytes;
            } else if(type == 1) {
                bw.Write(epv.Count); bytes += 4;
                foreach (var item in epv) {
                    bytes += item.SerialOut(bw);
                }
                XYZ xyz1 = ps["Ori"] as XYZ,xyz2 = ps["Axis"] as XYZ;
                bw.Write(xyz1.X); bw.Write(xyz1.Y); bw.Write(xyz1.Z); bytes+= 24;
                bw.Write(xyz2.X); bw.Write(xyz2.Y); bw.Write(xyz2.Z); bytes+= 24;
                // Kind 1 totals 4 for the type, 4 for the count, the vertex bytes, then 56 for
                // origin, axis and angle.
                bw.Write(double.Parse(ps["Ang"].ToString())); bytes += 8;
                return bytes;
            }else if(type == 2) {
                XYZ xyz1 = ps["P1"] as XYZ, xyz2 = ps["P2"] as XYZ;
                bw.Write(xyz1.X); bw.Write(xyz1.Y); bw.Write(xyz1.Z);bytes+=24;
                bw.Write(xyz2.X); bw.Write(xyz2.Y); bw.Write(xyz2.Z);bytes+=24;
                bw.Write(double.Parse(ps["R1"].ToString()));bytes+=8;
                // Kind 2 totals 4 + 48 + 16 = 68 bytes.
                bw.Write(double.Parse(ps["R2"].ToString()));bytes+=8;
                return bytes;
            }else if(type == 3) {
                bw.Write(epv.Count); bytes += 4;
                foreach (var item in epv) {
                    bytes += item.SerialOut(bw);
                }
                // A literal int 0 sits between the profile and the frame, so a reader must consume
                // 4 extra bytes here.
                bw.Write(0);bytes += 4;
                XYZ xyz1 = ps["ORI"] as XYZ, xyz2 = ps["X"] as XYZ,xyz3 = ps["Y"] as XYZ,xyz4 = ps["DIR"] as XYZ;
                bw.Write(xyz1.X); bw.Write(xyz1.Y); bw.Write(xyz1.Z); bytes += 24;
                // DIR is written second, before X and Y, not in the order the keys were read; with
                // LEN the frame adds 104 bytes.
                bw.Write(xyz4.X); bw.Write(xyz4.Y); bw.Write(xyz4.Z); bytes += 24;
                bw.Write(xyz2.X); bw.Write(xyz2.Y); bw.Write(xyz2.Z); bytes += 24;
                bw.Write(xyz3.X); bw.Write(xyz3.Y); bw.Write(xyz3.Z); bytes += 24;
                bw.Write(double.Parse(ps["LEN"].ToString())); bytes += 8;
                return bytes;
            } else if(type == 4) {
                XYZ xyz1 = ps["ORI"] as XYZ, xyz2 = ps["XVEC"] as XYZ, xyz3 = ps["YVEC"] as XYZ;
                bw.Write(xyz1.X); bw.Write(xyz1.Y); bw.Write(xyz1.Z); bytes += 24;
                bw.Write(xyz2.X); bw.Write(xyz2.Y); bw.Write(xyz2.Z); bytes += 24;
                bw.Write(xyz3.X); bw.Write(xyz3.Y); bw.Write(xyz3.Z); bytes += 24;
                // These direct casts throw InvalidCastException unless the boxed values are
                // doubles; kind 4 totals 4 + 72 + 24 = 100 bytes.
                bw.Write((double)(ps["L"])); bytes += 8;
                bw.Write((double)ps["W"]); bytes += 8;
                bw.Write((double)ps["H"]);bytes += 8;
                return bytes;
            }else if(type == 5) {
                //low and mid appearance
                if(face is PlanarFace or CylindricalFace) {
                    // Only planar and cylindrical faces reach this point, and detailfac is passed
                    // as the mesh level of detail.
                    Mesh mesh = face.Triangulate(detailfac);
                    IList<XYZ> vs = mesh.Vertices;
                    
                    
                    bw.Write(vs.Count); bytes += 4;
                    foreach (var item in vs) {
                        // Each vertex goes through Utils.ConvertRevitInternalPointToCad first and
                        // only then through gtf's transform.
                        XYZ itemp = gtf.tf.OfPoint(Utils.ConvertRevitInternalPointToCad(item));
                        bw.Write(itemp.X);
                        bw.Write(itemp.Y);
                        bw.Write(itemp.Z); bytes += 24;
                    }
                    // Triangles follow as three int indices into the vertex list above; for
                    // example 4 vertices and 2 triangles give 4 + 4 + 96 + 4 + 24 = 132 bytes.
                    bw.Write(mesh.NumTriangles); bytes += 4;
                    for (int i = 0; i < mesh.NumTriangles; i++) {
                        MeshTriangle mt0 = mesh.get_Triangle(i);
                        bw.Write(mt0.get_Index(0));bytes += 4;
                        bw.Write(mt0.get_Index(1));bytes += 4;
                        bw.Write(mt0.get_Index(2));bytes += 4;
                    }
                    return bytes;
                } else { 
                    return 0; 
                }
            } else {
                // Any other kind, including the unset -1, returns 0 after the type int has been
                // written.
                return 0;
            }
        }
        /// <summary>
        /// Builds a multi-line text dump per kind; kinds below 4 start with the face's hash code,
        /// so face must be set for them, and kinds above 4 give an empty string.
        /// </summary>
        public override string ToString() {
            string str = "";
            if(type < 4)str += "HashCode:" + face.GetHashCode().ToString() + "\n";
            if (type == 0) {
                XYZ xyz1 = ps["P1"] as XYZ, xyz2 = ps["P2"] as XYZ;
                return str + $"{xyz1}\n" + $"{xyz2}\n" + $"{ps["R"]}";
            } else if(type == 1) {
                string str1 = "";
                foreach (var item in epv) {
                    str1 += $"{item}" + "\n";
                }
                XYZ xyz1 = ps["Ori"] as XYZ, xyz2 = ps["Axis"] as XYZ;
                str1 += $"{xyz1}" + "\n";
                str1 += $"{xyz2}" + "\n";
                str1 += $"{ps["Ang"]}" + "\n";
                return str + str1;
            }else if(type == 2) {
                string str1 = "";
                str1 += $"{ps["P1"] as XYZ}"+"\n";
                str1 += $"{ps["P2"] as XYZ}"+ "\n";
                str1 += $"{ps["R1"]}"+ "\n";
                str1 += $"{ps["R2"]}"+ "\n";
                return str + str1;
            }else if(type == 3) {
                string str1 = "";
                // Kind 3 lists its frame before the profile vertices, the reverse of kind 1.
                str1 += "DIR:" + ps["DIR"] + "\n";
                str1 += "LEN:" + ps["LEN"] + "\n";
                str1 += "ORI:" + ps["ORI"] + "\n";
                str1 += "X:" + ps["X"] + "\n";
                str1 += "Y:" + ps["Y"] + "\n";
                foreach (var item in epv) {
                    str1 += $"{item}" + "\n";
                }
                return str + str1;
            }else if(type == 4) {
                string str1 = "";
                str1 += $"ORI:" + ps["ORI"] + "\n";
                str1 += $"XVEC:" + ps["XVEC"] + "\n";
                str1 += $"YVEC:" + ps["YVEC"] + "\n";
                str1 += $"L:" + ps["L"] + "\n";
                str1 += $"W:" + ps["W"] + "\n";
                str1 += $"H:" + ps["H"] + "\n";
                return str + str1;
            } else { return ""; }
        }
        /// <summary>
        /// Returns false at the first differing field, comparing points with Revit's
        /// IsAlmostEqualTo or GeometryUtil.IsEqual and scalars with GeometryUtil.IsEqual. Kinds 1
        /// and 3 need both vertex lists non-empty, since they compare this list's first vertex with
        /// both the first and the last vertex of pr.
        /// </summary>
        public bool IsEqualToPrimary(EpPrimary pr) {
            if(pr.type != this.type)return false;
            if(type == 0) {
                XYZ xyz1 = ps["P1"] as XYZ, xyz2 = pr.ps["P1"] as XYZ;
                if(!xyz1.IsAlmostEqualTo(xyz2))return false;
                XYZ xyz3 = ps["P2"] as XYZ, xyz4 = pr.ps["P2"] as XYZ;
                if(!xyz3.IsAlmostEqualTo(xyz4)) return false;
                // These unboxing casts require R to be stored as a double, stricter than the
                // parsing in SerialOut.
                if(!GeometryUtil.IsEqual((double)ps["R"], (double)pr.ps["R"])) return false;
                
            } else if(type == 1) {
                XYZ xyz1 = ps["Ori"] as XYZ, xyz2 = pr.ps["Ori"] as XYZ;
                if(!xyz1.IsAlmostEqualTo(xyz2))return false;
                XYZ xyz3 = ps["Axis"] as XYZ, xyz4 = pr.ps["Axis"] as XYZ;
                if(!xyz3.IsAlmostEqualTo(xyz4))return false;
                if(!GeometryUtil.IsEqual((double)ps["Ang"], (double)pr.ps["Ang"])) return false;
                if(!GeometryUtil.IsEqual(epv[0].vertex, pr.epv[0].vertex) || !GeometryUtil.IsEqual(epv[0].vertex, pr.epv.Last().vertex)) return false;
            } else if(type == 2) {
                if(!GeometryUtil.IsEqual(ps["P1"] as XYZ,pr.ps["P1"] as XYZ)) return false;
                if(!GeometryUtil.IsEqual(ps["P2"] as XYZ,pr.ps["P2"] as XYZ)) return false;
                if(!GeometryUtil.IsEqual((double)ps["R1"],(double)pr.ps["R1"])) return false;
                if(!GeometryUtil.IsEqual((double)ps["R2"],(double)pr.ps["R2"])) return false;
            } else if(type == 3) {
                if(!GeometryUtil.IsEqual(ps["ORI"] as XYZ, pr.ps["ORI"] as XYZ)) return false;
                if(!GeometryUtil.IsEqual(ps["X"] as XYZ, pr.ps["X"] as XYZ)) return false;
                if(!GeometryUtil.IsEqual(ps["Y"] as XYZ, pr.ps["Y"] as XYZ)) return false;
                if(!GeometryUtil.IsEqual(ps["DIR"] as XYZ, pr.ps["DIR"] as XYZ)) return false;
                if(!GeometryUtil.IsEqual((double)ps["LEN"], (double)pr.ps["LEN"])) return false;
                // The count check comes before any indexing, so lists of different length return
                // false early.
                if(epv.Count != pr.epv.Count) return false;
                
                if(!GeometryUtil.IsEqual(epv[0].vertex, pr.epv[0].vertex) || !GeometryUtil.IsEqual(epv[0].vertex, pr.epv.Last().vertex)) return false;
            } else if(type == 4) {
                if(!GeometryUtil.IsEqual((double)ps["L"], (double)pr.ps["L"])) return false;
                if(!GeometryUtil.IsEqual((double)ps["W"], (double)pr.ps["W"])) return false;
                if(!GeometryUtil.IsEqual((double)ps["H"], (double)pr.ps["H"])) return false;
                if(!GeometryUtil.IsEqual(ps["XVEC"] as XYZ, pr.ps["XVEC"] as XYZ)) return false;
                if(!GeometryUtil.IsEqual(ps["YVEC"] as XYZ, pr.ps["YVEC"] as XYZ)) return false;
                if(!GeometryUtil.IsEqual(ps["ORI"] as XYZ, pr.ps["ORI"] as XYZ)) return false;
                // Kind 4 returns here and skips the logging below.
                return true;
            }
            // Matches of kinds 0 to 3 log the kind and both faces' hash codes, so both faces must
            // be non-null.
            GeometryUtil.LogInfo(GeometryUtil.GlobalLogControl, "facetype:" + type.ToString());
            GeometryUtil.LogInfo(GeometryUtil.GlobalLogControl, "facecode:" + this.face.GetHashCode());
            GeometryUtil.LogInfo(GeometryUtil.GlobalLogControl, "samefacecode:" + pr.face.GetHashCode());
            return true;
        }
    }
}
