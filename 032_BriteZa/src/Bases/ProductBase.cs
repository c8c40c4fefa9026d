/*
 * Builds and parses the three installer GUIDs of a product from a product code, a main version and
 * a language, using lookup tables keyed by version, language and code. The primary Product
 * constructor checks all three inputs against those tables and LanguageBase.LanguageList, then
 * assembles each GUID segment by segment as a ZWGuid. The other two constructors turn a product
 * name plus build type, or an existing first GUID, into that same code, version and locale, then
 * chain into the primary constructor. ZWGuid keeps the five hyphen-separated segments in upper
 * case and converts between them and the braced string form.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BriteZa.Bases;

internal class ProductBase
{
    public static string UninstallerUUID = "{40D4439F-3158-45A8-894F-EC820EB11B6C}";

    /// <summary>
    /// Maps an upper-case language code to the third GUID segment that ZWCADM uses before version
    /// 2026; ParseProductFromGuid reads this table from value back to key, so the values must stay
    /// unique.
    /// </summary>
    public static Dictionary<string, string> ZwcadmLcid = new()
    {
        { "CHS", "0000" },
        { "CHT", "0001" },
        { "ENG", "0002" },
        { "JPN", "0003" },
        { "KOR", "0004" },
        { "DEU", "0005" },
        { "PLK", "0006" },
        { "TRK", "0007" },
        { "CSY", "0008" },
        { "ESN", "0009" },
        { "HUN", "0010" },
        { "ITA", "0011" },
        { "FRA", "0012" },
        { "PTB", "0013" },
        { "RUS", "0014" }
    };

    /// <summary>
    /// First GUID segment for each main version; ParseProductFromGuid recovers the version by
    /// searching these values, so each value must be unique and upper case, because parsed segments
    /// are upper-cased before the comparison.
    /// </summary>
    public static Dictionary<string, string> ZWGuidData1 = new()
    {
        { "2030", "B0534EDC" },
        { "2029", "E3EF45C8" },
        { "2028", "ED2E3E37" },
        { "2027", "D7163CDC" },
        { "2026", "CBC94276" },
        { "2025", "82434F95" },
        { "2024", "48395E65" }
    };

    /// <summary>
    /// Fifth GUID segment for each main version; a version must appear both here and in ZWGuidData1
    /// before a Product can be built.
    /// </summary>
    public static Dictionary<string, string> ZWGuidData5 = new()
    {
        { "2030", "05401B0967D7" },
        { "2029", "4C588D515586" },
        { "2028", "D41FDDB09373" },
        { "2027", "2B6CF6F68D09" },
        { "2026", "255782FFDEE0" },
        { "2025", "7E20F67BFF3C" },
        { "2024", "E52B17487B00" }
    };

    /// <summary>
    /// An "A" prefix marks an OEM build and "B" a plugin build of the same product. ZALDELIX has only
    /// an A code, so any request for it as a plugin produces B001 and is rejected.
    /// </summary>
    public static Dictionary<string, string> ProductCode = new()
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
        { "A012", "ZWCADGEO" },
        { "B012", "ZWCADGEO" },
        { "A013", "ZWAMEP" },
        { "B013", "ZWAMEP" }
    };

    /// <summary>
    /// A validated product with its three GUIDs; all properties are set once in the primary
    /// constructor and are read-only afterwards.
    /// </summary>
    public class Product
    {
        public string Code { get; }
        public string Name { get; }
        public string VersionType { get; }
        public ZWGuid FirstGuid { get; }
        public ZWGuid SecondGuid { get; }
        public ZWGuid ThirdGuid { get; }
        public string MainVersion { get; }
        public LanguageBase.Language Language { get; }

        public Product(string code, string mainVersion, string langLocale)
        {
            // Missing keys become empty strings, so one check below rejects an unknown version,
            // code or locale with the same exception.
            string productGuideData1 = ZWGuidData1.ContainsKey(mainVersion) ? ZWGuidData1[mainVersion] : string.Empty;
            string productGuideData5 = ZWGuidData5.ContainsKey(mainVersion) ? ZWGuidData5[mainVersion] : string.Empty;
            string guidData2 = code;
            string productName = ProductCode.ContainsKey(code) ? ProductCode[code] : string.Empty;
            // Locale matching uses ==, so it is exact and case-sensitive.
            LanguageBase.Language? lang = LanguageBase.LanguageList
                .FirstOrDefault(l => l.Locale == langLocale);
            if (string.IsNullOrEmpty(productGuideData1) ||
                string.IsNullOrEmpty(productGuideData5) ||
                string.IsNullOrEmpty(productName) || lang == null)
                throw new Exception("Invalid product data provided.");
            string guidData1;
            string guidData3;
            string guidData4;
            // Only ZWCADM varies its language segments by version; the other products carry the
            // language in the second GUID alone.
            if (code == "A002" || code == "B002")
            {
                // The parse always succeeds here, because every ZWGuidData1 key is numeric and the
                // version was checked above; "2025" takes this branch and "2026" the next one.
                if (int.TryParse(mainVersion, out int mainVersionNumber) && mainVersionNumber < 2026)
                {
                    // For example, version 2025 with a language whose Code maps to "0002" gives
                    // segments 3 and 4 of "0002-A001" in the first GUID, "<LCID>-A001" in the
                    // second and "0002-A200" in the third. An upper-cased Code missing from
                    // ZwcadmLcid throws KeyNotFoundException.
                    guidData1 = ZwcadmLcid[lang.Code.ToUpper()];
                    string guidData3_2 = lang.LCID;
                    guidData3 = guidData1;
                    guidData4 = "A001";
                    string guidData4_2 = "A001";
                    string guidData4_3 = "A200";
                    FirstGuid = new(productGuideData1, guidData2, guidData1, guidData4, productGuideData5);
                    SecondGuid = new(productGuideData1, guidData2, guidData3_2, guidData4_2, productGuideData5);
                    ThirdGuid = new(productGuideData1, guidData2, guidData3, guidData4_3, productGuideData5);
                }
                else
                {
                    // From 2026 the LCID fills segment 3 of all three GUIDs, so the second GUID
                    // differs from the first only by its fourth segment, A102.
                    guidData1 = lang.LCID;
                    string guidData2_2 = lang.LCID;
                    guidData3 = guidData1;
                    guidData4 = "A001";
                    string guidData4_2 = "A102";
                    string guidData4_3 = "A200";
                    FirstGuid = new(productGuideData1, guidData2, guidData1, guidData4, productGuideData5);
                    SecondGuid = new(productGuideData1, guidData2, guidData2_2, guidData4_2, productGuideData5);
                    ThirdGuid = new(productGuideData1, guidData2, guidData3, guidData4_3, productGuideData5);
                }
            }
            else
            {
                // Segment 3 is "0000" and carries no language, so these products' first GUID can
                // be parsed only if a locale is also supplied. The language appears only in the
                // second GUID, whose fourth segment is A101.
                guidData1 = "0000";
                string guidData2_2 = lang.LCID;
                guidData3 = guidData1;
                guidData4 = "A001";
                string guidData4_2 = "A101";
                string guidData4_3 = "A200";
                FirstGuid = new(productGuideData1, guidData2, guidData1, guidData4, productGuideData5);
                SecondGuid = new(productGuideData1, guidData2, guidData2_2, guidData4_2, productGuideData5);
                ThirdGuid = new(productGuideData1, guidData2, guidData3, guidData4_3, productGuideData5);
            }
            // Codes that reach this point are ProductCode keys, so they start with "A" (OEM) or
            // "B" (PLUGIN), and upper-casing leaves them unchanged.
            Code = code.ToUpper();
            Name = productName.ToUpper();
            VersionType = code.StartsWith("A") ? "OEM" : "PLUGIN";
            MainVersion = mainVersion;
            Language = lang;
        }

        /// <summary>
        /// The name and build type are turned into a code first; for example, ("zwarch", "plugin")
        /// becomes B003.
        /// </summary>
        public Product(string name, string versionType, string mainVersion, string langLocale) : this(GetProductCode(name, versionType), mainVersion, langLocale) { }

        /// <summary>
        /// Constructor chaining accepts only expressions, so the GUID is parsed three times, once
        /// for each tuple item. Any of the three parses throws on bad input before the primary
        /// constructor runs.
        /// </summary>
        public Product(string firstGuidData, string langLocal = "") : this(ParseProductFromGuid(firstGuidData, langLocal).Item1, ParseProductFromGuid(firstGuidData, langLocal).Item2, ParseProductFromGuid(firstGuidData, langLocal).Item3) { }

        public override string ToString()
        {
            // The first GUID shown here is the form that the GUID-based constructor accepts.
            return $"{Name}:{FirstGuid.GuidData}";
        }

        /// <summary>
        /// Reverses the primary constructor for a first GUID. Segment 2 is the product code,
        /// segment 1 is matched against ZWGuidData1 values to find the version, and segment 3
        /// yields the language only for ZWCADM.
        /// </summary>
        private static (string, string, string) ParseProductFromGuid(string firstGuidData, string langLocal)
        {
            var guid = new ProductBase.ZWGuid(firstGuidData);
            string productCode = guid.GuidData2;
            string productGuideData1 = guid.GuidData1;
            string productGuideData3 = guid.GuidData3;
            // A default KeyValuePair has a null Key, so an unknown first segment leaves
            // mainVersion null.
            string mainVersion = ZWGuidData1.FirstOrDefault(kv => kv.Value == productGuideData1).Key;
            if (!ProductCode.ContainsKey(productCode) || mainVersion == null)
                throw new Exception("Invalid product guid.");
            // The first GUID of other products holds "0000" in segment 3, so the locale must come
            // from the caller.
            if (productCode != "A002" && productCode != "B002" && string.IsNullOrEmpty(langLocal))
                throw new Exception("Language locale is required for this product.");
            LanguageBase.Language? lang = null;
            if (productCode == "A002" || productCode == "B002")
            {
                // int.Parse cannot fail here, because mainVersion is a ZWGuidData1 key.
                if (int.Parse(mainVersion) < 2026)
                {
                    // Maps the segment back to its ZwcadmLcid key, then compares that key with
                    // each Language.Code.
                    lang = LanguageBase.LanguageList
                        .FirstOrDefault(l => l.Code == ZwcadmLcid.FirstOrDefault(kv => kv.Value == productGuideData3).Key?.ToUpper());
                }
                else
                {
                    lang = LanguageBase.LanguageList
                        .FirstOrDefault(l => l.LCID == productGuideData3);
                }
            }
            else
            {
                lang = LanguageBase.LanguageList
                    .FirstOrDefault(l => l.Locale == langLocal);
            }
            if (lang == null)
                throw new Exception("Invalid product guid.");
            // Only the locale is returned, not the Language, so the primary constructor repeats
            // its own lookup and rebuilds all three GUIDs.
            return (productCode, mainVersion, lang.Locale);
        }

        private static string GetProductCode(string productName, string versionType)
        {
            // Only the argument is upper-cased, which works because every ProductCode value is
            // upper case. The three digits of the matching key are kept, whichever prefix it has.
            string? coreCode = ProductCode.FirstOrDefault(kv => kv.Value == productName.ToUpper()).Key;
            if (coreCode == null)
                throw new Exception("Invalid product name.");
            // Any type other than "OEM", in any letter case, yields a plugin code; ("ZWCADM",
            // "Oem") gives A002 and ("ZWCADM", "x") gives B002.
            if (versionType.ToUpper() == "OEM")
                coreCode = "A" + coreCode.Substring(1, 3);
            else
                coreCode = "B" + coreCode.Substring(1, 3);
            return coreCode;
        }
    }

    /// <summary>
    /// One GUID stored as five separate upper-case segments.
    /// </summary>
    public class ZWGuid
    {
        private string _guidData1;
        private string _guidData2;
        private string _guidData3;
        private string _guidData4;
        private string _guidData5;

        public string GuidData
        {
            // Doubled braces escape the literal braces, so segments A to E format as
            // "{A-B-C-D-E}".
            get => $"{{{_guidData1}-{_guidData2}-{_guidData3}-{_guidData4}-{_guidData5}}}";
            set
            {
                if (string.IsNullOrEmpty(value))
                    throw new Exception("The GUID is empty.");

                // Braces are removed only as a pair, and the segments are not checked for length
                // or hex digits. So "a-b-c-d-e" is accepted as "{A-B-C-D-E}", while "{a-b-c-d-e"
                // keeps its brace inside the first segment.
                string cleanValue = value.Trim();
                if (cleanValue.StartsWith("{") && cleanValue.EndsWith("}")) cleanValue = cleanValue.Substring(1, cleanValue.Length - 2);
                string[] parts = cleanValue.Split('-');
                if (parts.Length != 5) throw new Exception("Invalid GUID format.");
                _guidData1 = parts[0].ToUpper();
                _guidData2 = parts[1].ToUpper();
                _guidData3 = parts[2].ToUpper();
                _guidData4 = parts[3].ToUpper();
                _guidData5 = parts[4].ToUpper();
            }
        }
        /// <summary>
        /// Each segment setter upper-cases its value and throws on null, so lookups against the
        /// upper-case tables match whatever the case of the input.
        /// </summary>
        public string GuidData1
        {
            get => _guidData1;
            set => _guidData1 = value?.ToUpper() ?? throw new Exception($"Invalid value");
        }

        public string GuidData2
        {
            get => _guidData2;
            set => _guidData2 = value?.ToUpper() ?? throw new Exception($"Invalid value");
        }

        public string GuidData3
        {
            get => _guidData3;
            set => _guidData3 = value?.ToUpper() ?? throw new Exception($"Invalid value");
        }

        public string GuidData4
        {
            get => _guidData4;
            set => _guidData4 = value?.ToUpper() ?? throw new Exception($"Invalid value");
        }

        public string GuidData5
        {
            get => _guidData5;
            set => _guidData5 = value?.ToUpper() ?? throw new Exception($"Invalid value");
        }

        public ZWGuid(string guid)
        {
            GuidData = guid;
        }

        /// <summary>
        /// Segments are stored as given apart from upper-casing; hyphens inside a segment are not
        /// checked.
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
