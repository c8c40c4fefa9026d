/*
 * Holds a fixed list of fifteen languages, each with a display name, a three-letter code, a
 * culture locale and a decimal LCID string. ProductBase looks entries up by Locale, by Code and by
 * LCID, and takes the first match, so each of those values should stay unique within the list.
 */
using System.Collections.Generic;

namespace BriteZa.Bases
{
    internal class LanguageBase
    {
        public LanguageBase()
        {

        }

        /// <summary>
        /// Shared static list. A language added here also needs a Code entry in
        /// ProductBase.ZwcadmLcid, because A002/B002 products below version 2026 index that
        /// dictionary directly and throw on a missing key.
        /// </summary>
        public static List<Language> LanguageList = new List<Language>
        {
            new Language("English","ENG","en-US","1033"),
            new Language("Simplify Chinese","CHS","zh-CN","2052"),
            new Language("Traditional Chinese","CHT","zh-TW","1028"),
            new Language("Czech","CSY","cs-CZ","1029"),
            new Language("German","DEU","de-DE","1031"),
            new Language("Spanish","ESN","es-ES","3082"),
            new Language("French","FRA","fr-FR","1036"),
            new Language("Hungarian","HUN","hu-HU","1038"),
            new Language("Italian","ITA","it-IT","1040"),
            new Language("Japanese","JPN","ja-JP","1041"),
            new Language("Korean","KOR","ko-KR","1042"),
            new Language("Polish","PLK","pl-PL","1045"),
            new Language("Portuguese","PTB","pt-BR","1046"),
            new Language("Russian","RUS","ru-RU","1049"),
            new Language("Turkish","TRK","tr-TR","1055"),
        };

        public class Language
        {
            /// <summary>
            /// 语言名称
            /// </summary>
            public string Name { get; set; }

            /// <summary>
            /// 语言代码
            /// </summary>
            public string Code { get; set; }

            /// <summary>
            /// 语言简码
            /// </summary>
            public string Locale { get; set; }

            /// <summary>
            /// 语言LCID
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
            /// The string form is the locale, e.g. "zh-CN", which is the same value Product matches
            /// langLocale against.
            /// </summary>
            public override string ToString()
            {
                return Locale;
            }
        }
    }
}
