/*
 * Loads the rules a spec parser works from. initSettings fills fixed field lists per category and
 * reads per-category column lists from settings.ini next to the executable. initSpecFile then
 * reads a spec file the user picks and turns it into regular-expression patterns. In that file the
 * first four lines are separator strings; each later line is either a category name (pipe,
 * fittings, flan, valve, boltnut) or a rule line starting with "[". Each piece of a rule line goes
 * through generateRegExp, and the results are stored in cellReg by category and first field, with
 * the placeholder names in specUserFields. initSettings must run first, because generateRegExp
 * rejects any category that is not a key of specFields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection.Emit;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace AutoSpecGenParse
{
    class Settings
    {
        /// <summary>
        /// Category set by the most recent category header line in initSpecFile and read by
        /// splitFirstTemplate; it stays empty until a header is seen.
        /// </summary>
        private static string curCata = "";
        /// <summary>
        /// Field names per category. In the shown code only the keys matter: generateRegExp refuses
        /// a category that is not one of them.
        /// </summary>
        public static Dictionary<string, List<string>> specFields = new Dictionary<string, List<string>>();
        public static List<string> notCareFields = new List<string>() { "cname", "mat", "matcode", "note" };
        /// <summary>
        /// Keyed by a rule line's first field; each inner list holds the placeholder names of one
        /// rule line in order of appearance, so index n names the pattern's (n+1)-th capture group
        /// across that line's pieces.
        /// </summary>
        public static Dictionary<string, List<List<string>>> specUserFields = new Dictionary<string, List<List<string>>>();
        /// <summary>
        /// The four separator lines from the top of the spec file: entries 0 and 1 split rule
        /// lines, and entries 2 and 3 are removed from each generated pattern.
        /// </summary>
        public static List<string> splitString = new List<string>();
        /// <summary>
        /// Category, then a rule line's first field, then one list of patterns per rule line with
        /// that first field.
        /// </summary>
        public static Dictionary<string, Dictionary<string, List<List<string>>>> cellReg = new Dictionary<string, Dictionary<string, List<List<string>>>>();

        public static Dictionary<string,List<string>> matchcol;
        /// <summary>
        /// Must run only once per process, because Dictionary.Add throws when a key already exists.
        /// </summary>
        public static void initSettings()
        {
            //pipe没有专门的字段名称
            specFields.Add("fittings", new string[] { "item", "stan", "stanserial", "type", "min-dn", " max-dn",
                "sch", "thick", "pn" , "et1", "et2" , "et3" , "et4"}.ToList());
            specFields.Add("flan", new string[] { "item", "stan", "stanserial", "type", "min-dn", "max-dn",
                "pn" , "et1", "et2" , "et3" , "et4"}.ToList());

            specFields.Add("valve", new string[] { "item", "stan", "tag", "type", "min-dn", "max-dn",
                "pn" , "et1", "et2"  }.ToList());

            specFields.Add("boltnut", new string[] { "flanStd", "flanEndtype", "flanRat", "stdSer", "min-dn", "max-dn","item" }.ToList());



            // A key that is missing or empty in the ini file gets no entry, so callers must check
            // ContainsKey before reading a category.
            matchcol = new Dictionary<string, List<string>>();
            // A missing settings.ini also yields an empty string, because ReadIniData returns
            // String.Empty without reading anything.
            string temps = Utils.OperateIniFile.ReadIniData("Match", "pipe", "", System.IO.Path.Combine(Application.StartupPath, "settings.ini"));
            if (temps != "")
            {
                matchcol.Add("pipe", temps.Split(',').ToList());
            }
            temps = Utils.OperateIniFile.ReadIniData("Match", "fittings", "", System.IO.Path.Combine(Application.StartupPath, "settings.ini"));
            if (temps != "")
            {
                matchcol.Add("fittings", temps.Split(',').ToList());
            }
            temps = Utils.OperateIniFile.ReadIniData("Match", "flan", "", System.IO.Path.Combine(Application.StartupPath, "settings.ini"));
            if (temps != "")
            {
                matchcol.Add("flan", temps.Split(',').ToList());
            }
            temps = Utils.OperateIniFile.ReadIniData("Match", "valve", "", System.IO.Path.Combine(Application.StartupPath, "settings.ini"));
            if (temps != "")
            {
                matchcol.Add("valve", temps.Split(',').ToList());
            }
            temps = Utils.OperateIniFile.ReadIniData("Match", "boltnut", "", System.IO.Path.Combine(Application.StartupPath, "settings.ini"));
            if (temps != "")
            {
                matchcol.Add("boltnut", temps.Split(',').ToList());
            }
        }


        /// <summary>
        /// Turns one rule piece into a pattern and appends each placeholder name to temps, which
        /// the caller shares across all pieces of a line. Example: "DN{min-dn}" becomes "DN{(.+)}"
        /// with "min-dn" added, and "{stan\3}" becomes "{(...)}" with "stan" added, before the
        /// separator strings are stripped.
        /// </summary>
        private static string generateRegExp(string cata, string input, ref List<string> temps)
        {
            // pipe has no field list of its own, so it is checked against the fittings entry.
            if (cata == "pipe")
                cata = "fittings";
            string temp = input;
            if (!specFields.ContainsKey(cata))
                return "";
            // Literal parentheses are escaped first, so only the groups inserted below capture
            // anything.
            temp = temp.Replace("(", "\\(");
            temp = temp.Replace(")", "\\)");


            // Lookbehind and lookahead return only the text between the braces; the braces
            // themselves stay in temp.
            var ms = Regex.Matches(temp, @"(?<=\{)[^}]*(?=\})");
            for (int i = 0; i < ms.Count; i++)
            {
                string val = ms[i].Groups[0].Value;

                // Only word characters, hyphens and backslashes may appear in a placeholder;
                // anything else ends the whole process after the message.
                string error = Regex.Match(val, @"[^\w\-\\]").Groups[0].Value;
                if (error != "")
                {
                    MessageBox.Show("字段"+temp+"中存在非法字符,解析失败", "错误");
                    
                    Environment.Exit(0);
                }

                // "name\n" means a fixed width: it becomes a group of exactly n dots.
                int index = val.IndexOf('\\');
                if(index!=-1)
                {
                    temps.Add(val.Substring(0,index));
                    // The text after the backslash must parse as an integer, otherwise int.Parse
                    // throws.
                    index = int.Parse(val.Substring(index+1));
                    temp = temp.Replace(val,"("+new string('.',index)+")");
                }
                else
                {
                    temp = temp.Replace(val, "(.+)");
                    temps.Add(val);
                }



            }

            // Removes every occurrence of the third and fourth header strings from the whole
            // pattern.
            temp = temp.Replace(splitString[2], "");
            temp = temp.Replace(splitString[3], "");
            return temp;
        }

        /// <summary>
        /// Converts one rule line into patterns. Piece 0 is the key, and each later piece becomes
        /// one pattern. A line whose pieces yield no placeholder at all is rejected.
        /// </summary>
        private static bool splitFirstTemplate(string[] fileds,
            ref Dictionary<string, List<List<string>>> onecata)
        {
            List<List<string>> onstd = new List<List<string>>();
            List<string> keysdescribe = new List<string>();
            List<string> keys= new List<string>();
            // Starts at 1 because piece 0 is the key, not a pattern.
            for (int i = 1; i < fileds.Length; i++)
            {
                var temp = generateRegExp(curCata,fileds[i],ref keysdescribe);
                keys.Add(temp);
            }
            // An unknown category also ends up here, because generateRegExp then returns ""
            // without adding any names.
            if (keysdescribe.Count == 0 || keys.Count == 0)
                return false;
            // specUserFields is not split by category, so the same first field under two
            // categories adds to one shared list.
            if (!specUserFields.ContainsKey(fileds[0]))
            {               
                specUserFields.Add(fileds[0],new List<List<string>>() { keysdescribe });
            }
            else
                specUserFields[fileds[0]].Add(keysdescribe);

            
          
            
            // onecata is the same dictionary object stored in cellReg, so adding here updates
            // cellReg directly.
            onstd.Add(keys);
            if (!onecata.ContainsKey(fileds[0]))
                onecata.Add(fileds[0], onstd);
            else
                onecata[fileds[0]].Add(keys);

            
            return true;      
        }
        private static bool splitSecondTemplate(string[] fileds,
            ref Dictionary<string, List<List<string>>> onecata)
        {
            List<List<string>> onstd = new List<List<string>>();

            if (!onecata.ContainsKey(fileds[0]))
                onecata.Add(fileds[0], onstd);
            return false;
        }


        /// <summary>
        /// Template 0 selects the first template and 1 the second; any other value returns false,
        /// which makes initSpecFile report a parse failure.
        /// </summary>
        private static bool splitFiledsFromString(string[] fileds, int template,
            ref Dictionary<string, List<List<string>>> onecata)
        {
            if (template == 0)
                return splitFirstTemplate(fileds, ref onecata);
            else if (template == 1)
                return splitSecondTemplate(fileds, ref onecata);
            return false;
        }


        /// <summary>
        /// Returns false if the user cancels, if the file has fewer than five lines, or if any line
        /// fails to parse; in the last case the data gathered so far stays in the static
        /// collections.
        /// </summary>
        public static bool initSpecFile(int template)
        {

            string filename = Utils.SelectFile("请选择等级规则文件","spec文件|*.spec|txt文件|*.txt");
            // SelectFile returns "" when the dialog is cancelled.
            if (filename == "")
                return false;
            var specs = System.IO.File.ReadAllLines(filename).ToArray();
            // Four separator lines plus at least one content line are needed.
            if (specs.Length < 5)
                return false;
            string splitstr0 = specs[0];
            string splitstr1 = specs[1];
            string splitstr2 = specs[2];
            string splitstr3 = specs[3];
            // splitString is appended to, not cleared, so the entries 2 and 3 that generateRegExp
            // reads come from the first file loaded in the process.
            splitString.AddRange(new List<string>() { splitstr0, splitstr1, splitstr2, splitstr3 });

            Dictionary<string, List<List<string>>> tempcata = null ;
            // Header comparisons are exact after trimming. A header starts a fresh dictionary for
            // the rule lines that follow it.
            for (int i = 4; i < specs.Length; i++)
            {
                if (specs[i].Trim() == "pipe")
                {
                    curCata = "pipe";
                    tempcata = new Dictionary<string, List<List<string>>>();
                    continue;
                }
                if (specs[i].Trim() == "fittings")
                {
                    curCata = "fittings";
                    tempcata = new Dictionary<string, List<List<string>>>();
                    continue;
                }
                if (specs[i].Trim() == "flan")
                {
                    curCata = "flan";
                    tempcata = new Dictionary<string, List<List<string>>>();
                    continue;
                }
                if (specs[i].Trim() == "valve")
                {
                    curCata = "valve";
                    tempcata = new Dictionary<string, List<List<string>>>();
                    continue;
                }
                if (specs[i].Trim() == "boltnut")
                {
                    curCata = "boltnut";
                    tempcata = new Dictionary<string, List<List<string>>>();
                    continue;
                }

                // Blank lines also fail here, since "" does not start with "[".
                if (!specs[i].Trim().StartsWith("["))
                {
                    MessageBox.Show("等级文件解析失败,原因无法解析的分类:"+specs[i]+"\n可解析的分类有pipe,fittings,flan,valve(需大小写匹配)", "错误");
                    return false;
                }
                    

                // Empty pieces are dropped, so separators next to each other do not shift the
                // field indices.
                string[] fileds = specs[i].Split(new string[] { splitstr0, splitstr1}, StringSplitOptions.RemoveEmptyEntries);

                // cellReg keeps the first dictionary stored for a category. A rule line that comes
                // before any header is stored under "" with a null dictionary, and its parse then
                // fails because "" matches no specFields key.
                if(!cellReg.ContainsKey(curCata))
                    cellReg.Add(curCata, tempcata);

                if (!splitFiledsFromString(fileds, template,ref tempcata))
                {
                    MessageBox.Show("等级文件解析失败", "错误");
                    return false;
                }
            }
            return true;
        }

        public static string judgeValueIsSomething(string val, List<string> canBe)
        {
            return "";
        }
    }
}
