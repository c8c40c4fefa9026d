/*
 * Builds and parses product identifiers written as five dash-separated groups in braces. A Product
 * takes groups 1 and 5 from tables keyed by main version, uses the product code as group 2, and
 * fills groups 3 and 4 from fixed strings or the language to produce three GUIDs. The
 * single-string constructor reverses this: it parses a first GUID back into code, version and
 * locale, then delegates to the main constructor. ZWGuid stores the five groups in upper case and
 * joins or splits them. The static tables are shared by both directions, so an entry added to one
 * must stay consistent with the others.
 */
using System.Collections.Generic;
using System.Linq;

namespace BriteZa.Tools
{
    internal class ProductTool
    {
        /// <summary>
        /// Gives group 3 for products A002/B002 before 2026, looked up by the upper-cased language
        /// code; every code in LanguageList has an entry, so the indexer finds one for any listed
        /// language, and the values are also searched in reverse when parsing.
        /// </summary>
        public static Dictionary<string, string> ZwcadmLcid = new Dictionary<string, string>
        {
            {"CHS", "0000"},
            {"CHT", "0001" },
            {"ENG", "0002" },
            {"JPN", "0003" },
            {"KOR", "0004" },
            {"DEU", "0005" },
            {"PLK", "0006" },
            {"TRK", "0007" },
            {"CSY", "0008" },
            {"ESN", "0009" },
            {"HUN", "0010" },
            {"ITA", "0011" },
            {"FRA", "0012" },
            {"PTB", "0013" },
            {"RUS", "0014" },
        };
        /// <summary>
        /// Group 1 per main version; ParseProductFromGuid finds the version by searching these
        /// values, so each value must be distinct.
        /// </summary>
        public static Dictionary<string, string> ZWGuidData1 = new Dictionary<string, string>
        {
            {"2026", "CBC94276"},
            {"2025", "82434F95"},
            {"2024", "48395E65"}
        };
        /// <summary>
        /// Group 5 per main version; it needs the same keys as ZWGuidData1, because a version
        /// missing from either makes the Product constructor throw.
        /// </summary>
        public static Dictionary<string, string> ZWGuidData5 = new Dictionary<string, string>
        {
            {"2026", "255782FFDEE0"},
            {"2025", "7E20F67BFF3C"},
            {"2024", "E52B17487B00" },
        };
        /// <summary>
        /// Codes starting with "A" become OEM and all others PLUGIN; A001 has no B entry, so asking
        /// for ZALDELIX as PLUGIN yields "B001", which the main constructor rejects.
        /// </summary>
        public static Dictionary<string, string> ProductCode = new Dictionary<string, string>
        {
            { "A001", "ZALDELIX" },
            { "A002", "ZWCADM" },
            { "B002", "ZWCADM" },
            { "A003", "ZWARCH" },
            { "B003", "ZWARCH" },
            { "A004", "AMEP" },
            { "B004", "AMEP" },
            { "A005", "WT" },
            { "B005", "WT" },
            { "A006", "HVAC" },
            { "B006", "HVAC" },
            { "A007", "ELEC" },
            { "B007", "ELEC" },
            { "A008", "ZWCADL" },
            { "B008", "ZWCADL" },
            { "A009", "ZWMEP_WSD" },
            { "B009", "ZWMEP_WSD" },
            { "A010", "ZWMEP_EAP" },
            { "B010", "ZWMEP_EAP" },
            { "A011", "ZWMEP_HVAC" },
            { "B011", "ZWMEP_HVAC" },
            { "A012", "ZWGEO" },
            { "B012", "ZWGEO" },
        };
        public class Product
        {
            /// <summary>
            /// The product code, e.g., "A001", "B002".
            /// </summary>
            public string Code { get; }
            /// <summary>
            /// The product name, e.g., "ZALDELIX", "ZWCADM".
            /// </summary>
            public string Name { get; }
            /// <summary>
            /// The version type of the product, e.g., "OEM", "PLUGIN".
            /// </summary>
            public string VersionType { get; }
            /// <summary>
            /// The first GUID of the product.
            /// </summary>
            public ZWGuid FirstGuid { get; }
            /// <summary>
            /// The second GUID of the product.
            /// </summary>
            public ZWGuid SecondGuid { get; }
            /// <summary>
            /// The third GUID of the product.
            /// </summary>
            public ZWGuid ThirdGuid { get; }
            /// <summary>
            /// The main version of the product, e.g., "2026", "2025", "2024".
            /// </summary>
            public string MainVersion { get; }
            /// <summary>
            /// The language of the product.
            /// </summary>
            public LanguageTool.Language Language { get; }
            /// <summary>
            /// Main constructor. Example: code "A003", version "2025", locale "de-DE" takes the
            /// last branch and gives {g1-A003-0000-A001-g5}, {g1-A003-1031-A101-g5} and
            /// {g1-A003-0000-A200-g5}, where g1 and g5 are the 2025 entries of the two tables.
            /// </summary>
            public Product(string code, string mainVersion, string langLocale)
            {
                // An unknown version leaves an empty group here, which the check below turns into
                // an exception.
                string guidData1 = ZWGuidData1.ContainsKey(mainVersion) ? ZWGuidData1[mainVersion] : string.Empty;
                string guidData5 = ZWGuidData5.ContainsKey(mainVersion) ? ZWGuidData5[mainVersion] : string.Empty;
                string guidData2 = code;
                string productName = ProductCode.ContainsKey(code) ? ProductCode[code] : string.Empty;
                // The locale must match exactly, including case, e.g. "ja-JP" and not "ja-jp".
                LanguageTool.Language lang = new LanguageTool().LanguageList.FirstOrDefault(l => l.Locale == langLocale);
                // Any missing piece throws before any property is set, so a half-built Product
                // never escapes.
                if (string.IsNullOrEmpty(guidData1) || string.IsNullOrEmpty(guidData5) || string.IsNullOrEmpty(productName) || lang == null)
                {
                    throw new System.Exception("Invalid product data provided.");
                }
                if (code == "A002" || code == "B002")
                {
                    // Every accepted version is a numeric table key, so the parse succeeds for any
                    // version that passed the check above.
                    if(int.TryParse(mainVersion, out int version) && version < 2026)
                    {
                        // Before 2026 the first and third GUIDs carry the ZwcadmLcid digits and
                        // the second the LCID; Japanese 2024 gives {g1-A002-0003-A001-g5},
                        // {g1-A002-1041-A001-g5} and {g1-A002-0003-A200-g5}.
                        var guidData3 = ZwcadmLcid[lang.Code.ToUpper()];
                        var guidData4 = lang.LCID;
                        var guidData3_ = guidData3;
                        string guidData2_ = "A001";
                        string guidData2__ = "A001";
                        string guidData4_ = "A200";
                        FirstGuid = new ZWGuid(guidData1, guidData2, guidData3, guidData2_, guidData5);
                        SecondGuid = new ZWGuid(guidData1, guidData2, guidData4, guidData2__, guidData5);
                        ThirdGuid = new ZWGuid(guidData1, guidData2, guidData3_, guidData4_, guidData5);
                    }
                    else
                    {
                        // From 2026 all three GUIDs carry the LCID in group 3 and differ only in
                        // group 4 (A001, A102, A200); Korean 2026 gives {g1-A002-1042-A001-g5} and
                        // so on.
                        string guidData3 = lang.LCID;
                        string guidData4 = lang.LCID;
                        var guidData3_ = guidData3;
                        string guidData2_ = "A001";
                        string guidData4_ = "A102";
                        string guidData3__ = "A200";
                        FirstGuid = new ZWGuid(guidData1, guidData2, guidData3, guidData2_, guidData5);
                        SecondGuid = new ZWGuid(guidData1, guidData2, guidData4, guidData4_, guidData5);
                        ThirdGuid = new ZWGuid(guidData1, guidData2, guidData3_, guidData3__, guidData5);
                    }
                }
                else
                {
                    // For all other products the first and third GUIDs have "0000" in group 3 and
                    // so are the same for every language; only the second carries the LCID. This
                    // is why parsing these products needs the locale passed in.
                    string guidData3 = "0000";
                    string guidData4 = lang.LCID;
                    var guidData3_ = guidData3;
                    string guidData2_ = "A001";
                    string guidData4_ = "A101";
                    string guidData3__ = "A200";
                    FirstGuid = new ZWGuid(guidData1, guidData2, guidData3, guidData2_, guidData5);
                    SecondGuid = new ZWGuid(guidData1, guidData2, guidData4, guidData4_, guidData5);
                    ThirdGuid = new ZWGuid(guidData1, guidData2, guidData3_, guidData3__, guidData5);
                }
                Code = code.ToUpper();
                Name = productName.ToUpper();
                // Only the first letter decides the type, so any code starting with "A" is OEM.
                VersionType = code.StartsWith("A") ? "OEM" : "PLUGIN";
                MainVersion = mainVersion;
                Language = lang;
            }
            /// <summary>
            /// Turns a name and version type into a code first; the name is upper-cased before
            /// lookup, and any version type other than "OEM" (compared without case) gives the "B"
            /// code.
            /// </summary>
            public Product(string name, string versionType, string mainVersion, string langLocale)
                : this(GetProductCode(name, versionType), mainVersion, langLocale)
            {
            }
            /// <summary>
            /// The GUID is parsed three times, once per argument, because a constructor initializer
            /// cannot keep a local; any parse failure throws before the main constructor runs.
            /// langLocal is ignored for A002/B002, whose language comes from group 3.
            /// </summary>
            public Product(string firstGuidData, string langLocal = "")
                : this(ParseProductFromGuid(firstGuidData, langLocal).Code, ParseProductFromGuid(firstGuidData, langLocal).MainVersion, ParseProductFromGuid(firstGuidData, langLocal).LangLocal)
            {
            }
            public override string ToString()
            {
                // Shows the name and first GUID, e.g. "ZWARCH:{...}".
                return $"{Name}:{FirstGuid.GuidData}";
            }
            /// <summary>
            /// Recovers the arguments for the main constructor from a first GUID: group 2 is the
            /// code, group 1 is looked up in reverse to find the version (null when absent), and
            /// the language comes from group 3 or from langLocal.
            /// </summary>
            private static (string Code, string MainVersion, string LangLocal) ParseProductFromGuid(string firstGuidData, string langLocal)
            {
                ZWGuid firstGuid = new ZWGuid(firstGuidData);
                string guidData2 = firstGuid.GuidData2;
                string guidData1 = firstGuid.GuidData1;
                string guidData3 = firstGuid.GuidData3;
                string mainVersion = ZWGuidData1.FirstOrDefault(kv => kv.Value == guidData1).Key;
                if (!ProductCode.ContainsKey(guidData2) || mainVersion == null)
                {
                    throw new System.Exception("Invalid product guid.");
                }
                // For products other than A002/B002, group 3 of the first GUID is always "0000",
                // so the language can only come from the caller.
                if (guidData2 != "A002" && guidData2 != "B002" && string.IsNullOrEmpty(langLocal))
                {
                    throw new System.Exception("Language locale is required for this product.");
                }
                LanguageTool.Language lang = null;
                if (guidData2 == "A002" || guidData2 == "B002")
                {
                    // Safe because mainVersion is a key of ZWGuidData1, and every key there is
                    // numeric.
                    if (int.Parse(mainVersion) < 2026)
                    {
                        // Pre-2026 group 3 is mapped back through ZwcadmLcid to a language code,
                        // then to a Language; e.g. "0003" gives "JPN" and then ja-JP. A second
                        // GUID, whose group 3 is an LCID, finds nothing here and throws below.
                        lang = new LanguageTool().LanguageList.FirstOrDefault(l => l.Code == ZwcadmLcid.FirstOrDefault(kv => kv.Value == guidData3).Key?.ToUpper());
                    }
                    else
                    {
                        // From 2026 group 3 is the LCID itself, e.g. "1042" gives ko-KR.
                        lang = new LanguageTool().LanguageList.FirstOrDefault(l => l.LCID == guidData3);
                    }
                }
                else
                {
                    // The locale is taken as given and must match a listed locale exactly, or the
                    // check below throws.
                    lang = new LanguageTool().LanguageList.FirstOrDefault(l => l.Locale == langLocal);
                }

                if (lang == null)
                {
                    throw new System.Exception("Invalid product guid.");
                }
                return (guidData2, mainVersion, lang.Locale);
            }
            private static string GetProductCode(string productName, string versionType)
            {
                // Either key of an A/B pair may be found; only its three digits are kept, so which
                // one is found does not matter.
                string code = ProductCode.FirstOrDefault(kv => kv.Value == productName.ToUpper()).Key;
                if (code == null)
                {
                    throw new System.Exception("Invalid product name.");
                }
                // Keeps the digits and swaps the prefix, e.g. "A002" with "plugin" gives "B002".
                return "OEM".Equals(versionType.ToUpper()) ? "A" + code.Substring(1, 3) : "B" + code.Substring(1, 3);
            }
        }
        /// <summary>
        /// Holds the five groups of a GUID-like string in upper case; only the number of groups is
        /// checked, not their length or characters.
        /// </summary>
        public class ZWGuid
        {
            string _guidData1;
            string _guidData2;
            string _guidData3;
            string _guidData4;
            string _guidData5;
            /// <summary>
            /// The getter always adds braces. The setter trims the text, strips one surrounding
            /// pair of braces if present, and requires exactly five dash-separated parts, so
            /// "a-b-c-d-e" is accepted and stored as A, B, C, D, E.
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
                        throw new System.Exception("The GUID is empty.");
                    }
                    string data = value.Trim();
                    if (data.StartsWith("{") && data.EndsWith("}"))
                    {
                        data = data.Substring(1, data.Length - 2);
                    }
                    string[] data5 = data.Split('-');
                    if (data5.Length != 5)
                    {
                        throw new System.Exception("Invalid GUID format.");
                    }
                    _guidData1 = data5[0].ToUpper();
                    _guidData2 = data5[1].ToUpper();
                    _guidData3 = data5[2].ToUpper();
                    _guidData4 = data5[3].ToUpper();
                    _guidData5 = data5[4].ToUpper();
                }
            }
            /// <summary>
            /// Null throws; an empty string is accepted and stored as is, so callers that need
            /// non-empty groups must check first, as the Product constructor does.
            /// </summary>
            public string GuidData1
            {
                get
                {
                    return _guidData1;
                }
                set
                {
                    _guidData1 = value?.ToUpper() ?? throw new System.Exception("Invalid value");
                }
            }
            public string GuidData2
            {
                get
                {
                    return _guidData2;
                }
                set
                {
                    _guidData2 = value?.ToUpper() ?? throw new System.Exception("Invalid value");
                }
            }
            public string GuidData3
            {
                get
                {
                    return _guidData3;
                }
                set
                {
                    _guidData3 = value?.ToUpper() ?? throw new System.Exception("Invalid value");
                }
            }
            public string GuidData4
            {
                get
                {
                    return _guidData4;
                }
                set
                {
                    _guidData4 = value?.ToUpper() ?? throw new System.Exception("Invalid value");
                }
            }
            public string GuidData5
            {
                get
                {
                    return _guidData5;
                }
                set
                {
                    _guidData5 = value?.ToUpper() ?? throw new System.Exception("Invalid value");
                }
            }

            /// <summary>
            /// Parses a full GUID string through the GuidData setter, which throws on empty input
            /// or a wrong part count.
            /// </summary>
            public ZWGuid(string guid)
            {
                GuidData = guid;
            }
            /// <summary>
            /// Sets each group through its property, so each is upper-cased and a null group
            /// throws.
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
