/*
 * Builds three GUID strings for a product from its four-character code, a main version and a
 * language, taking segments from static lookup tables. Product runs this derivation in its main
 * constructor. The name-based constructor first maps a name and an OEM/PLUGIN choice to a code,
 * and the GUID-based constructor reverses the derivation from a first GUID. ZWGuid stores five
 * hyphen-separated segments in upper case and formats them as a braced string. Unknown codes,
 * versions or locales raise exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BriteZa.Bases
{
    /// <summary>
    /// ZWGuidData1 and ZWGuidData5 are keyed by main version and supply the first and fifth
    /// segments. ProductCode is keyed by code, where an 'A' prefix means OEM and 'B' means PLUGIN.
    /// ZwcadmLcid is keyed by language Code and covers every Code in LanguageBase.LanguageList.
    /// </summary>
    internal class ProductBase
    {
        // 所有产品共用的卸载GUID
        public static string UninstallerUUID = "{40D4439F-3158-45A8-894F-EC820EB11B6C}";

        // ZWCADM 特有的GUID数据字段，获取方式见文档
        public static Dictionary<string, string> ZwcadmLcid = new Dictionary<string, string>
        {
            {"CHS","0000"},
            {"CHT","0001"},
            {"ENG","0002"},
            {"JPN","0003"},
            {"KOR","0004"},
            {"DEU","0005"},
            {"PLK","0006"},
            {"TRK","0007"},
            {"CSY","0008"},
            {"ESN","0009"},
            {"HUN","0010"},
            {"ITA","0011"},
            {"FRA","0012"},
            {"PTB","0013"},
            {"RUS","0014"},
        };

        // 每个版本特有的GUID数据字段
        public static Dictionary<string, string> ZWGuidData1 = new Dictionary<string, string>
        {
            {"2026", "CBC94276"},
            {"2025", "82434F95"},
            {"2024", "48395E65"},
        };

        // 每个版本特有的GUID数据字段
        public static Dictionary<string, string> ZWGuidData5 = new Dictionary<string, string>
        {
            {"2026", "255782FFDEE0"},
            {"2025", "7E20F67BFF3C"},
            {"2024", "E52B17487B00"},
        };

        // 产品代码对应的产品名和版本类型（OEM/PLUGIN）
        // 不在这里记录语言和MainVersion，原因是他们是任意的，由用户自定义，可以动态生成
        public static Dictionary<string, string> ProductCode = new Dictionary<string, string>
        {
            {"A001","ZALDELIX"},
            {"A002","ZWCADM"},
            {"B002","ZWCADM"},
            {"A003","ZWARCH"},
            {"B003","ZWARCH"},
            {"A004","AMEP"},
            {"B004","AMEP"},
            {"A005","WT"},
            {"B005","WT"},
            {"A006","HVAC"},
            {"B006","HVAC"},
            {"A007","ELEC"},
            {"B007","ELEC"},
            {"A008","ZWCADL"},
            {"B008","ZWCADL"},
            {"A009","ZWMEP_WSD"},
            {"B009","ZWMEP_WSD"},
            {"A010","ZWMEP_EAP"},
            {"B010","ZWMEP_EAP"},
            {"A011","ZWMEP_HVAC"},
            {"B011","ZWMEP_HVAC"},
            {"A012","ZWCADGEO"},
            {"B012","ZWCADGEO"},
        };

        public ProductBase() { }

        /// <summary>
        /// 代表一个产品
        /// </summary>
        public class Product
        {
            public string Code { get; }
            public string Name { get; }
            public string VersionType { get; }
            /// <summary>
            /// The three GUIDs share the first, second and fifth segments and differ only in the
            /// third and fourth.
            /// </summary>
            public ZWGuid FirstGuid { get; }
            public ZWGuid SecondGuid { get; }
            public ZWGuid ThirdGuid { get; }
            public string MainVersion { get; }

            public LanguageBase.Language Language { get; }

            /// <summary>
            /// All inputs are validated before anything is built: code, version and locale must
            /// match table entries exactly (the locale is compared case-sensitively), otherwise a
            /// generic exception is thrown.
            /// </summary>
            public Product(string code, string mainVersion, string langLocale)
            {
                string z1 = ProductBase.ZWGuidData1.ContainsKey(mainVersion) ? ProductBase.ZWGuidData1[mainVersion] : string.Empty;
                string z5 = ProductBase.ZWGuidData5.ContainsKey(mainVersion) ? ProductBase.ZWGuidData5[mainVersion] : string.Empty;
                string pc = code;
                string pn = ProductBase.ProductCode.ContainsKey(code) ? ProductBase.ProductCode[code] : string.Empty;
                LanguageBase.Language lg = LanguageBase.LanguageList.FirstOrDefault(l => l.Locale == langLocale);

                if (string.IsNullOrEmpty(z1) || string.IsNullOrEmpty(z5) || string.IsNullOrEmpty(pn) || lg == null)
                {
                    throw new Exception("Invalid product data provided.");
                }

                if (code == "A002" || code == "B002")
                {
                    // Below 2026, the first and third GUIDs carry the ZwcadmLcid value and the
                    // second carries the LCID. For "de-DE" that is 0005, 1031, 0005, with fourth
                    // segments A001, A001, A200. An unparsable version would fall to the 2026
                    // layout, but every version key in the tables is numeric.
                    if (int.TryParse(mainVersion, out int v) && v < 2026)
                    {
                        string dl0 = ProductBase.ZwcadmLcid[lg.Code.ToUpper()];
                        string dl1 = lg.LCID;
                        string dl2 = dl0;
                        string dg1 = "A001";
                        string dg2 = "A001";
                        string dg3 = "A200";

                        FirstGuid = new ZWGuid(z1, pc, dl0, dg1, z5);
                        SecondGuid = new ZWGuid(z1, pc, dl1, dg2, z5);
                        ThirdGuid = new ZWGuid(z1, pc, dl2, dg3, z5);
                    }
                    else
                    {
                        // From 2026, all three GUIDs carry the LCID, and the second GUID's fourth
                        // segment is A102.
                        string dl1 = lg.LCID;
                        string dl2 = lg.LCID;
                        string dl3 = dl1;
                        string dg1 = "A001";
                        string dg2 = "A102";
                        string dg3 = "A200";

                        FirstGuid = new ZWGuid(z1, pc, dl1, dg1, z5);
                        SecondGuid = new ZWGuid(z1, pc, dl2, dg2, z5);
                        ThirdGuid = new ZWGuid(z1, pc, dl3, dg3, z5);
                    }
                }
                else
                {
                    // For other codes, only the second GUID carries the LCID. For example, "A005",
                    // "2025", "de-DE" gives {z1-A005-0000-A001-z5}, {z1-A005-1031-A101-z5} and
                    // {z1-A005-0000-A200-z5}, with z1 and z5 taken from the 2025 rows.
                    string dl0 = "0000";
                    string dl1 = lg.LCID;
                    string dl2 = dl0;
                    string dg1 = "A001";
                    string dg2 = "A101";
                    string dg3 = "A200";

                    FirstGuid = new ZWGuid(z1, pc, dl0, dg1, z5);
                    SecondGuid = new ZWGuid(z1, pc, dl1, dg2, z5);
                    ThirdGuid = new ZWGuid(z1, pc, dl2, dg3, z5);
                }

                // The code is stored upper-cased, but the lookups above were exact, so a
                // lower-case code has already failed there; the first letter decides the version
                // type.
                Code = code.ToUpper();
                Name = pn.ToUpper();
                VersionType = code.StartsWith("A") ? "OEM" : "PLUGIN";
                MainVersion = mainVersion;
                Language = lg;
            }

            /// <summary>
            /// ("wt", "plugin") resolves to B005. A name whose only code starts with A, such as the
            /// A001 entry, yields B001 when PLUGIN is requested, and the main constructor then
            /// throws because B001 is not in ProductCode.
            /// </summary>
            public Product(string name, string versionType, string mainVersion, string langLocale) : this(GetProductCode(name, versionType), mainVersion, langLocale)
            {
            }

            /// <summary>
            /// ParseProductFromGuid runs once per tuple element, so the GUID is parsed three times
            /// with the same result; langLocal matters only for codes other than A002/B002.
            /// </summary>
            public Product(string firstGuidData, string langLocal = "") : this(
                ParseProductFromGuid(firstGuidData, langLocal).Item1,
                ParseProductFromGuid(firstGuidData, langLocal).Item2,
                ParseProductFromGuid(firstGuidData, langLocal).Item3)
            {
            }

            public override string ToString()
            {
                return Name + ":" + FirstGuid.GuidData;
            }

            /// <summary>
            /// 解析第一个GUID数据以获取产品信息
            /// </summary>
            /// <param name="firstGuidData">第一个 GUID 数据</param>
            /// <param name="langLocal">语言地区</param>
            private static (string, string, string) ParseProductFromGuid(string firstGuidData, string langLocal)
            {
                // Segment two gives the code, and segment one is matched by value in ZWGuidData1
                // to recover the main version; an unmatched value leaves mv null, which fails the
                // check below.
                var zw = new ZWGuid(firstGuidData);
                string pc = zw.GuidData2;
                string z1 = zw.GuidData1;
                string dl2 = zw.GuidData3;
                string mv = ProductBase.ZWGuidData1.FirstOrDefault(kv => kv.Value == z1).Key;

                if (!ProductBase.ProductCode.ContainsKey(pc) || mv == null)
                {
                    throw new Exception("Invalid product guid.");
                }

                // Other products put "0000" in the first GUID's third segment, so their language
                // cannot be recovered and has to be passed in.
                if (pc != "A002" && pc != "B002" && string.IsNullOrEmpty(langLocal))
                {
                    throw new Exception("Language locale is required for this product.");
                }

                // 处理语言代码
                LanguageBase.Language lg = null;
                if (pc == "A002" || pc == "B002")
                {
                    // For A002/B002, the language comes from segment three: below 2026 through a
                    // reverse lookup in ZwcadmLcid (0005 → DEU → de-DE), and from 2026 by LCID;
                    // langLocal is ignored.
                    if (int.Parse(mv) < 2026)
                    {
                        // A segment missing from the table gives a default pair whose Key is null,
                        // so lc and then lg become null and the guard below throws.
                        string lc = ProductBase.ZwcadmLcid.FirstOrDefault(kv => kv.Value == dl2).Key?.ToUpper();
                        lg = LanguageBase.LanguageList.FirstOrDefault(l => l.Code == lc);
                    }
                    else
                    {
                        lg = LanguageBase.LanguageList.FirstOrDefault(l => l.LCID == dl2);
                    }
                }
                else
                {
                    lg = LanguageBase.LanguageList.FirstOrDefault(l => l.Locale == langLocal);
                }
                if (lg == null)
                {
                    throw new Exception("Invalid product guid.");
                }

                return (pc, mv, lg.Locale);
            }

            private static string GetProductCode(string productName, string versionType)
            {
                // The name is upper-cased before matching, and versionType is compared after
                // upper-casing, so anything other than "OEM" picks the B prefix; only the three
                // characters after the matched code's first letter are kept.
                var pc = ProductBase.ProductCode.FirstOrDefault(kv => kv.Value == productName.ToUpper()).Key;
                if (pc == null)
                {
                    throw new Exception("Invalid product name.");
                }
                return versionType.ToUpper() == "OEM" ? "A" + pc.Substring(1, 3) : "B" + pc.Substring(1, 3);
            }
        }

        /// <summary>
        /// 代表一个产品ID
        /// </summary>
        public class ZWGuid
        {
            private string _guidData1;
            private string _guidData2;
            private string _guidData3;
            private string _guidData4;
            private string _guidData5;

            /// <summary>
            /// The getter rebuilds "{s1-s2-s3-s4-s5}". The setter accepts a GUID with or without
            /// surrounding braces and stores the five parts upper-cased.
            /// </summary>
            public string GuidData
            {
                get
                {
                    return $"{{{_guidData1}-{_guidData2}-{_guidData3}-{_guidData4}-{_guidData5}}}";
                }
                set
                {
                    if (string.IsNullOrEmpty(value))
                    {
                        throw new Exception("The GUID is empty.");
                    }
                    string v = value.Trim();
                    // Braces are stripped only as a matching pair; with a single brace, it stays
                    // inside the first or last segment.
                    if (v.StartsWith("{") && v.EndsWith("}"))
                    {
                        v = v.Substring(1, v.Length - 2);
                    }
                    string[] parts = v.Split('-');
                    // Only the number of parts is checked, not their length or characters, so
                    // "a-b-c-d-e" is accepted.
                    if (parts.Length != 5)
                    {
                        throw new Exception("Invalid GUID format.");
                    }
                    _guidData1 = parts[0].ToUpper();
                    _guidData2 = parts[1].ToUpper();
                    _guidData3 = parts[2].ToUpper();
                    _guidData4 = parts[3].ToUpper();
                    _guidData5 = parts[4].ToUpper();
                }
            }

            public string GuidData1
            {
                get { return _guidData1; }
                set
                {
                    // Each segment setter rejects only null and lets empty strings through;
                    // Product checks its table values for emptiness itself.
                    string v = value?.ToUpper();
                    if (v == null) throw new Exception("Invalid value");
                    _guidData1 = v;
                }
            }

            public string GuidData2
            {
                get { return _guidData2; }
                set
                {
                    string v = value?.ToUpper();
                    if (v == null) throw new Exception("Invalid value");
                    _guidData2 = v;
                }
            }

            public string GuidData3
            {
                get { return _guidData3; }
                set
                {
                    string v = value?.ToUpper();
                    if (v == null) throw new Exception("Invalid value");
                    _guidData3 = v;
                }
            }

            public string GuidData4
            {
                get { return _guidData4; }
                set
                {
                    string v = value?.ToUpper();
                    if (v == null) throw new Exception("Invalid value");
                    _guidData4 = v;
                }
            }

            public string GuidData5
            {
                get { return _guidData5; }
                set
                {
                    string v = value?.ToUpper();
                    if (v == null) throw new Exception("Invalid value");
                    _guidData5 = v;
                }
            }

            public ZWGuid(string guid)
            {
                GuidData = guid;
            }

            /// <summary>
            /// Assigns through the segment setters, so each part is upper-cased as it is stored.
            /// </summary>
            public ZWGuid(string guidData1, string guidData2, string guidData3, string guidData4, string guidData5)
            {
                GuidData1 = guidData1;
                GuidData2 = guidData2;
                GuidData3 = guidData3;
                GuidData4 = guidData4;
                GuidData5 = guidData5;
            }

            public override string ToString()
            {
                return GuidData;
            }
        }

    }
}
