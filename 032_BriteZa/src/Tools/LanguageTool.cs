/*
 * Holds a fixed table of fifteen languages, each pairing a display name, a three-letter code, a
 * culture locale and a Windows LCID string; other code picks an entry by matching one of these
 * fields.
 */
using System.Collections.Generic;

namespace BriteZa.Tools
{
    internal class LanguageTool
    {
        /// <summary>
        /// An instance field, so each new LanguageTool builds its own copy of the list; ProductTool
        /// creates a fresh one for every lookup.
        /// </summary>
        public List<Language> LanguageList = new List<Language>
        {
            new Language("English",             "ENG", "en-US", "1033"),
            new Language("Simplify Chinese",    "CHS", "zh-CN", "2052"),
            new Language("Traditional Chinese", "CHT", "zh-TW", "1028"),
            new Language("Czech",               "CSY", "cs-CZ", "1029"),
            new Language("German",              "DEU", "de-DE", "1031"),
            new Language("Spanish",             "ESN", "es-ES", "3082"),
            new Language("French",              "FRA", "fr-FR", "1036"),
            new Language("Hungarian",           "HUN", "hu-HU", "1038"),
            new Language("Italian",             "ITA", "it-IT", "1040"),
            new Language("Japanese",            "JPN", "ja-JP", "1041"),
            new Language("Korean",              "KOR", "ko-KR", "1042"),
            new Language("Polish",              "PLK", "pl-PL", "1045"),
            new Language("Portuguese",          "PTB", "pt-BR", "1046"),
            new Language("Russian",             "RUS", "ru-RU", "1049"),
            new Language("Turkish",             "TRK", "tr-TR", "1055")
        };
        public class Language
        {
            public string Name { get; set; }
            public string Code { get; set; }
            public string Locale { get; set; }
            /// <summary>
            /// Kept as a four-digit decimal string, e.g. "1033", because ProductTool places it
            /// unchanged into a GUID group.
            /// </summary>
            public string LCID { get; set; }
            public Language(string name, string code, string locale, string lcid)
            {
                Name = name;
                Code = code;
                Locale = locale;
                LCID = lcid;
            }
            /// <summary>
            /// Returns the locale, e.g. "de-DE", so a Language shown in a list or printed appears
            /// as its locale rather than its name.
            /// </summary>
            public override string ToString()
            {
                return Locale;
            }
        }
    }
}
