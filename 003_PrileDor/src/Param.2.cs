/*
 * Loads the export configuration (Map.ini, RevitParam.ini, MapRule.ini and three GB2312 JSON files
 * from the assembly folder) into static maps, and turns a Revit element into a dictionary of named
 * values for export. Initial must run first: it clears and refills the maps and sets curdoc, which
 * GetLevel needs. For one element, GetRevitParamEntry takes the element key from
 * Elements.GetElementKey and finds its class and skey in GouJianMap. It collects the raw values
 * listed in the element's RevitParam section, evaluates the skey's rule expressions with those
 * values substituted, and then settles the insertion point, directions and custom family
 * properties. The serial and polyface entries export geometry primitives instead, and the
 * remaining methods read, append or conditionally write the INI files.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Autodesk.Revit.DB;

namespace PrileDor
{
    class Param
    {
        public struct GouJian
        {
            /// <summary>
            /// gjClass and gjSkey hold the trimmed class and skey values of a Map.ini section; the
            /// two flags stay as raw strings defaulting to "0", and only the exact text "1" turns
            /// the level offset on in GetRevitParamEntry.
            /// </summary>
            public string gjClass, gjSkey,
                gjUseLevelCacuInspt,    //梁、柱由于插入点在底部，需要增加标高偏移
                gjUseGeometry           //板等需要使用修改过的geometry，用GeometryInstance实体替代原始geometry的1条曲线生成
                ;
        }

        public struct ParamStruct
        {
            /// <summary>
            /// Maps each key of one RevitParam.ini section to its raw text: "GET" means read the
            /// value from Revit, "x,y,z" is used for RefDir and ZDir, and anything else is a
            /// literal value.
            /// </summary>
            public Dictionary<string, string> ps;
        }

        public struct ParamRule
        {
            /// <summary>
            /// Maps each key of one MapRule.ini section, whose section name is an skey, to an
            /// expression or to a comma list for the special keys handled in GetRevitParamEntry.
            /// </summary>
            public Dictionary<string, string> rules;
        }

        /// <summary>
        /// The six file names below are plain names, and every reader and writer in this class
        /// combines them with Utils.GetAssemblyPath().
        /// </summary>
        private static string MapFile = "Map.ini";

        private static string MapRuleFile = "MapRule.ini";

        private static string RevitParamFile = "RevitParam.ini";

        private static string RevitInternalParamFile = "RevitInternalParam.json";

        private static string ViewDetailFile = "ViewDetail.json";

        private static string FamilyParamFile = "FamilyParam.json";

        /// <summary>
        /// Set at the end of Initial; GetLevel resolves level ids through it, so level lookups need
        /// Initial to have run.
        /// </summary>
        public static Autodesk.Revit.DB.Document curdoc = null;

        //revit族名到构件的映射表
        public static Dictionary<string, GouJian> GouJianMap = new Dictionary<string, GouJian>();

        //构件到Revit计算参数的映射表
        private static Dictionary<string, ParamStruct> RevitParamMap = new Dictionary<string, ParamStruct>();

        //型号到上述表中Revit计算参数的计算规则 的映射表
        public static Dictionary<string, ParamRule> ParamRuleMap = new Dictionary<string, ParamRule>();

        /// <summary>
        /// Keyed by parameter name; each entry has a "type" string and an "id" number that
        /// GetRevitParam casts to BuiltInParameter.
        /// </summary>
        private static JSONObject RevitInternalParam = new JSONObject();

        /// <summary>
        /// Keyed by element key; entries carry "type" and "fac", read by GetViewDetail and
        /// GetViewDetailFac.
        /// </summary>
        private static JSONObject ViewDetailParam = new JSONObject();

        /// <summary>
        /// Keyed by element key; each entry is a list of custom parameter names that are copied
        /// into the exported dictionaries.
        /// </summary>
        private static JSONObject FamilyParam = new JSONObject();

        /// <summary>
        /// Returns the class for the element's key; a key without a Map.ini section is logged and
        /// gives null instead of throwing.
        /// </summary>
        public static string GetRevitGouJianEpClass(Autodesk.Revit.DB.Element e)
        {
            string key = Elements.GetElementKey(e);
            try
            {
                return GouJianMap[key].gjClass;
            }
            catch (KeyNotFoundException)
            {   
                Log.LogStr("\n" + key + "未定义转换规则");
                return null;
            }
        }

        /// <summary>
        /// Same lookup for callers that already hold the element key.
        /// </summary>
        public static string GetRevitGouJianEpClass(string key)
        {
            try
            {
                return GouJianMap[key].gjClass;
            }
            catch (KeyNotFoundException)
            {
                Log.LogStr("\n" + key + "未定义转换规则");
                return null;
            }
        }

        /// <summary>
        /// Returns the skey, which selects the MapRule.ini section; a missing key is logged and
        /// gives null.
        /// </summary>
        public static string GetRevitGouJianEpSkey(Autodesk.Revit.DB.Element e)
        {
            string key = Elements.GetElementKey(e);
            try
            {
                return GouJianMap[key].gjSkey;
            }
            catch (KeyNotFoundException)
            {
                Log.LogStr("\n" + key + "未定义转换规则");
                return null;
            }
        }

        public static string GetRevitGouJianEpSkey(string key)
        {
            try
            {
                return GouJianMap[key].gjSkey;
            }
            catch (KeyNotFoundException)
            {
                Log.LogStr("\n" + key + "未定义转换规则");
                return null;
            }
        }

        //获得构件标高
        public static double GetLevel(Autodesk.Revit.DB.Element e, string key="")
        {
            // Picks which built-in level parameter to read; only the four exact names below change
            // it, and any other key, including the default "", uses SCHEDULE_LEVEL_PARAM.
            BuiltInParameter p = BuiltInParameter.SCHEDULE_LEVEL_PARAM;
            if (key == "SCHEDULE_BASE_LEVEL_PARAM")
                p = BuiltInParameter.SCHEDULE_BASE_LEVEL_PARAM;
            if (key == "SCHEDULE_TOP_LEVEL_PARAM")
                p = BuiltInParameter.SCHEDULE_TOP_LEVEL_PARAM;
            if (key == "STAIRS_BASE_LEVEL_PARAM")
                p = BuiltInParameter.STAIRS_BASE_LEVEL_PARAM;
            if (key == "STAIRS_TOP_LEVEL_PARAM")
                p = BuiltInParameter.STAIRS_TOP_LEVEL_PARAM;
            
            // The parameter holds a level id; the level's elevation is converted with
            // Utils.ConvertRevitInternalValToCad.
            ElementId level_id=e.get_Parameter(p).AsElementId();
            Autodesk.Revit.DB.Level l = curdoc.GetElement(level_id) as Autodesk.Revit.DB.Level;
            return Utils.ConvertRevitInternalValToCad(l.Elevation);
        }

        /// <summary>
        /// Prefers the display text of the parameter when it parses as a number; otherwise it falls
        /// back to the raw AsDouble value passed through Utils.ConvertCadValToRevitInternal.
        /// </summary>
        public static string GetDoubleParam(Autodesk.Revit.DB.Element e, BuiltInParameter p)
        {
            string valStr = e.get_Parameter(p).AsValueString();
            try
            {
                double.Parse(valStr);
            }
            catch
            {
                double val = Utils.ConvertCadValToRevitInternal(e.get_Parameter(p).AsDouble());
                return val.ToString();
            }
            return valStr;
        }

        //得到参数表里的参数值
        public static string GetRevitParam(Autodesk.Revit.DB.Element e, string key)
        {
            // Only names defined in RevitInternal param JSON can be read; anything else gives
            // null, which GetRevitParamEntry treats as "try special values".
            if (!RevitInternalParam.HasField(key)) return null;

            // The quotes are stripped because the JSON text form of a string value keeps its
            // quotation marks.
            string Type = RevitInternalParam[key]["type"].ToString().Replace("\"", "").Trim();
            int val = (int)RevitInternalParam[key]["id"].n;

            // "volume" and "area" scale the numeric result, by 1000^3 and 1000^2; for example an
            // area value of 12.5 becomes 12500000. "level" ignores the id and maps the key through
            // GetLevel.
            if (Type == "double")
                return GetDoubleParam(e, (BuiltInParameter)val);
            else if (Type == "string")
                return e.get_Parameter((BuiltInParameter)val).AsElementId().ToString();
            else if (Type == "level")
                return GetLevel(e, key).ToString();
            else if(Type=="volume")
                return (double.Parse(GetDoubleParam(e, (BuiltInParameter)val))*1000*1000*1000).ToString();
            else if (Type == "area")
                return (double.Parse(GetDoubleParam(e, (BuiltInParameter)val)) * 1000 * 1000).ToString();
            else if (key == "INSLEN")
            {
                // INSLEN and REFLEN are only reached when their JSON type is none of the types
                // above, and they measure the element along direction index 0 or 1.
                return GeometryUtil.GetDirLen(e, 0).ToString();
            }
            else if (key == "REFLEN")
            {
                return GeometryUtil.GetDirLen(e, 1).ToString();
            }
            
            return null;
            
        }

        //得到自定义的参数值
        public static string GetCustomParamByName(Autodesk.Revit.DB.Element ele, string paramName)
        {
            // Reads a user-defined parameter by name and returns its value as text whatever its
            // storage type; a missing or empty parameter, or another storage type, gives null.
            Parameter para=ele.LookupParameter(paramName);
            if (para == null) return null;
            if (!para.HasValue) return null;

            switch (para.StorageType)
            {
                case StorageType.String:
                    return para.AsString();
                case StorageType.Double:
                    // The double is returned as stored by Revit, with no unit conversion, unlike
                    // GetDoubleParam.
                    return para.AsDouble().ToString();
                case StorageType.Integer:
                    return para.AsInteger().ToString();
                case StorageType.ElementId:
                    return para.AsElementId().ToString();
            }

            return null;
        }

        //建筑细部程度
        public static int GetViewDetail(Autodesk.Revit.DB.Element e)
        {
            // Returns the detail type from ViewDetail.json for the element key, limited to 0, 1 or
            // 2; a missing key gives 0 and an out-of-range value such as 5 is also turned into 0.
            string key = Elements.GetElementKey(e);
            //通过族名搜索
            if (ViewDetailParam.HasField(key))
            {
                //细部类型参数查找
                int Type = int.Parse(ViewDetailParam[key]["type"].ToString());   //从0

                if (Type > 2 || Type < 0) Type = 0;

                return Type;
            }
            else
                return 0;
        }

        //建筑细部程度
        public static double GetViewDetailFac(Autodesk.Revit.DB.Element e)
        {
            // Same lookup for the "fac" factor, limited to the range 0 to 1; for example 1.5 or
            // -0.2 becomes 0, and a missing key gives 0.
            string key = Elements.GetElementKey(e);
            //通过族名搜索
            if (ViewDetailParam.HasField(key))
            {
                //细部类型参数查找
                double Fac = double.Parse(ViewDetailParam[key]["fac"].ToString());   //从0

                if (Fac > 1 || Fac < 0) Fac = 0;

                return Fac;
            }
            else
                return 0;
        }

        /// <summary>
        /// Returns the custom parameter names listed in FamilyParam.json for the element key, or an
        /// empty list when the key is absent.
        /// </summary>
        public static List<string> GetFamilyProperty(Autodesk.Revit.DB.Element e)
        {
            List<string> eps = new List<string>();

            string key = Elements.GetElementKey(e);

            if (FamilyParam.HasField(key))
            {
                foreach (JSONObject s in FamilyParam[key].list)
                    eps.Add(s.str);
            }

            return eps;
        }

      //获取额外的Revit所带的信息（扫掠体楼梯、栏杆……）
      public static Dictionary<string, Object> GetSpecialRevitParam(Autodesk.Revit.DB.Element e, string key)
      {
          // Only keys containing "STAIR51" produce values, taken from the geometry; any other key
          // yields an empty but non-null dictionary.
          Dictionary<string, Object> ep = new Dictionary<string, object>();
          
          if (key.Contains("STAIR51"))
          {
              GeometryUtil.GetStair51InsptAndDirByGeometry(e, ref ep);
          }

          return ep;
      }

      //获取/计算Revit参数
      public static string GetRevitParam(Autodesk.Revit.DB.Element e, string en, string key)
        {

            // The RevitParam.ini file is read again on each call; section en is the element key,
            // an empty value gives null, "GET" or "get" reads from Revit through
            // RevitInternalParam, and any other text is returned as a literal.
            string filename = System.IO.Path.Combine(Utils.GetAssemblyPath(), RevitParamFile);
            string val = INI.ReadIniData(en, key, "", filename);
            if (val.Trim() == "")
                return null;
            else if (val.Trim() == "GET" || val.Trim() == "get")
                return GetRevitParam(e, key);
            else return val;
        }

        //如果需要，根据系列参数重新计算插入点/转化Revit内部值
        public static Autodesk.Revit.DB.XYZ reCacuInsptByParam(string epkey, Autodesk.Revit.DB.XYZ inspt, Autodesk.Revit.DB.XYZ insdir, Autodesk.Revit.DB.XYZ refdir, string[] offsets, string[] offdirs, Dictionary<string, string> realval)
        {
            // Both arrays must pair one offset expression with one direction name; a length
            // mismatch is logged and thrown.
            if (offsets.Length != offdirs.Length)
            {
                Log.LogStr("\n插入点偏移值和偏移方向不对等 " + epkey);
                Log.LogStr(offsets.Length.ToString());
                Log.LogStr(offdirs.Length.ToString());
                throw new System.Exception();
            }

            for (int i = 0; i < offsets.Length; i++)
            {
                // Each known value name is replaced by its text before evaluation; this is plain
                // substring replacement, so a name contained in a longer name is replaced there
                // too.
                foreach (var r in realval)
                        offsets[i] = offsets[i].Replace(r.Key, r.Value);
                // Example: offset "h*0.5" with h = 300 gives 150, and with direction ZDIR the
                // point moves 150 along insdir × refdir; a direction name other than the three
                // below leaves the point unchanged.
                double val = double.Parse(Utils.Eval(offsets[i]).ToString());
                if (offdirs[i] == "INSDIR")
                    inspt = inspt + insdir * val;
                else if (offdirs[i] == "REFDIR")
                    inspt = inspt + refdir * val;
                else if (offdirs[i] == "ZDIR")
                    inspt = inspt + insdir.CrossProduct(refdir)  * val;
            }
            return inspt;
        
        }

        //oriexp需要等于 "h*0.1;"
        public static Object TryEvalOneExp(Autodesk.Revit.DB.Element e, string oriexp, Dictionary<string, string> realval)
        {
             // Expects text like "h*0.1;". After substituting known values it evaluates; if
             // evaluation fails with an undeclared-variable message, it reads that variable from
             // Revit, substitutes it and retries, so each retry resolves one more name.
             try{
                foreach (var r in realval)
                    oriexp = oriexp.Replace(r.Key, r.Value);

                //因为Eval函数里的挨个解释过程会每一行给他补个分号，所以这里为了判断需要补下分号
                if (oriexp.Last<char>() != ';') oriexp += ";";
                return Utils.Eval(oriexp);
            }
             catch (System.Exception ex)
            { 
                Log.LogStr(ex.Message + "准备再次尝试计算");
                // The variable name is cut from the exception text between this prefix and the
                // closing quote, so this depends on the wording of the Eval error message.
                int index = ex.Message.IndexOf("未声明变量“");
                Log.LogStr(index.ToString());
                if (index >= 0)
                {
                    string exvar = ex.Message.Substring(index + "未声明变量“".Length);
                    exvar = exvar.Substring(0, exvar.IndexOf("”"));
                    Log.LogStr(exvar);
                    string newval = Param.GetRevitParam(e, exvar);
                    // When the variable cannot be read from Revit the recursion stops and null is
                    // returned; callers then keep the unevaluated text or skip the key.
                    if (newval != null)
                    {
                        oriexp = oriexp.Replace(exvar, newval);
                        Log.LogStr("NEWEXP:" + oriexp);
                        var res = TryEvalOneExp(e, oriexp, realval);
                        return res;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Builds the export dictionary for one element; any missing key, Map.ini section,
        /// RevitParam section or rule section gives an empty dictionary rather than null.
        /// </summary>
        public static Dictionary<string, Object> GetRevitParamEntry(Autodesk.Revit.DB.Element e)
        {
            Dictionary<string, Object> ep = new Dictionary<string, object>();

            string key = Elements.GetElementKey(e);

            //return null；则导出原有构建
            if (key == null) return ep;

            if (!(GouJianMap.ContainsKey(key)))
                return ep;

            if (!(RevitParamMap.ContainsKey(key)))
                return ep;

            // The rule section is found by the trimmed skey, while the other two maps use the
            // element key.
            string skey = GouJianMap[key].gjSkey.Trim();
            if (!(ParamRuleMap.ContainsKey(skey))) 
                return ep;

            ParamStruct p = RevitParamMap[key];
            Dictionary<string, string> realVals = new Dictionary<string, string>();
            // Filled at most once, on the first parameter that cannot be read; after that it is
            // non-null even when empty, so later unreadable keys do not try again.
            Dictionary<string, Object> moreVals = null;  //包含更多关于RevitParam的Parameter函数能返回的值

            foreach (var s in p.ps)
            {
                string val = s.Value;

                // Directions from the RevitParam section are stored as XYZ, and the same key still
                // runs through GetRevitParam below, so its "x,y,z" text also lands in realVals.
                if (s.Key == "RefDir")
                {
                    string[] a = val.Split(',');
                    XYZ y = new XYZ(double.Parse(a[0]), double.Parse(a[1]), double.Parse(a[2]));
                    ep.Add("RefDir", y);
                }
                else if (s.Key == "ZDir")
                {
                    string[] a = val.Split(',');
                    XYZ z = new XYZ(double.Parse(a[0]), double.Parse(a[1]), double.Parse(a[2]));
                    ep.Add("ZDir", z);
                }

                // realVals holds every readable value as text; rule expressions below refer to
                // these values by key name.
                string eval = GetRevitParam(e, key, s.Key);
                if (eval != null)
                    realVals.Add(s.Key, eval);
                else
                {
                    if (moreVals == null)
                    {
                        // Only the key that failed first decides the special values; a non-STAIR51
                        // key here yields an empty set.
                        moreVals = GetSpecialRevitParam(e, s.Key);
                        if (moreVals != null)
                        {
                            foreach (var v in moreVals)
                                realVals.Add(v.Key, v.Value.ToString());
                        }
                    }
                }
            }

            ParamRule rule = ParamRuleMap[skey];

            foreach (var s in rule.rules)
            {
                string val = s.Value;

                //Rule里的方向总是优先于Revit里创建族时已经配好的值
                if (s.Key == "RefDir")
                {
                    string[] a = val.Split(',');
                    XYZ x = new XYZ(double.Parse(a[0]), double.Parse(a[1]), double.Parse(a[2]));
                    if (!(ep.ContainsKey("RefDir")))
                        ep.Add("RefDir", x);
                }
                else if (s.Key == "ZDir")
                {
                    string[] a = val.Split(',');
                    XYZ z = new XYZ(double.Parse(a[0]), double.Parse(a[1]), double.Parse(a[2]));
                    if (!(ep.ContainsKey("ZDir")))
                        ep.Add("ZDir", z);
                }
                else if (s.Key == "INSOFFSETDIR")
                {
                    // Kept as an array of direction names and paired later, by position, with the
                    // INSOFFSET parts.
                    ep.Add(s.Key, s.Value.Split(','));
                }
                else if (s.Key == "INSOFFSET")
                {
                    string[] parts= s.Value.Split(',');

                    // Each part that evaluates now is replaced by its result; parts that fail stay
                    // as text and are substituted and evaluated again in reCacuInsptByParam.
                    for (int i = 0; i < parts.Length; i++)
                    {
                        Object r = TryEvalOneExp(e, parts[i], realVals);
                        if (r != null)
                            parts[i] = r.ToString();
                    }

                    ep.Add(s.Key, parts);
                }
                else if (s.Key == "HOSTID")
                {
                    // Requires HOST_ID_PARAM to have been collected from the RevitParam section;
                    // otherwise the indexer throws.
                    ep.Add("HOSTID", realVals["HOST_ID_PARAM"]);
                }
                else if (s.Key == "LOOPVERTEX")
                {
                     // Floor outline export: the value is "countName,startIndex", so with "N,1"
                     // and four vertices ep gets N = 4 and P1 to P4. The origin is converted to
                     // CAD units, while the vertices are stored as GetFloorLoopVertex returns
                     // them.
                     XYZ oriLocation=new XYZ();
                     List<XYZ> verts=new List<XYZ>();

                    GeometryUtil.GetFloorLoopVertex(e,ref oriLocation,verts);
                    ep.Add("INSPT",Utils.ConvertRevitInternalPointToCad(oriLocation));
                    ep.Add("INSDIR", new XYZ(1, 0, 0));
                    ep.Add("REFDIR", new XYZ(0, 1, 0));

                    string[] pts=val.Split(',');
                    ep.Add(pts[0],verts.Count);

                    int startIndex=int.Parse(pts[1]);
                    for (int i = 0; i < verts.Count; i++)
                        ep.Add("P" + (startIndex + i).ToString(), verts[i]);

                    // Returns at once, so rules after this one, special values, insertion point
                    // handling and custom properties are all left out.
                    return ep;
                }
                 else
                {
                    // General rule: the expression is substituted and evaluated, and a successful
                    // result is also added to realVals so rules read after it can use it by name.
                    foreach (var r in realVals)
                            val = val.Replace(r.Key, r.Value);

                    //因为Eval函数里的挨个解释过程会每一行给他补个分号，所以这里为了判断需要补下分号
                    if (val.Last<char>() != ';') val += ";";

                    Object o = TryEvalOneExp(e, val, realVals);
                    if (o != null)
                    {
                        ep.Add(s.Key, o);
                        if (!realVals.ContainsKey(s.Key))
                            realVals.Add(s.Key, ep[s.Key].ToString());
                    }
                }
            }

            // Special values never replace rule results; if they already supply InsPt, the stored
            // point is returned and the computed one below is not used.
            if (moreVals != null)
            {
                foreach (var v in moreVals)
                    if (!ep.ContainsKey(v.Key))
                        ep.Add(v.Key, v.Value);
                //如果有坐标定义了 就不要用每个导出机器根据配置文件计算的坐标替换定义好的坐标
                if (moreVals.ContainsKey("InsPt"))
                    return ep;
            }

            // Without a direction from the configuration, RefDir starts as a zero vector and zDir
            // as null before the element geometry is queried.
            XYZ insPt = null, insDir = null;
            XYZ refDir = ep.ContainsKey("RefDir") ? ep["RefDir"] as XYZ : new XYZ();
            XYZ zDir = ep.ContainsKey("ZDir") ? ep["ZDir"] as XYZ : null;
            //如果有RefDir，那么refDirFound返回1，否则返回0，loc返回正确的refDir
            
           
         
            
            bool refDirFound = Elements.GetElementInsptAndDir(e, ref insPt, ref insDir, ref refDir, zDir) ;
            // A direction found on the element replaces the configured one; otherwise the
            // configured or zero vector is stored.
            if (refDirFound) ep["RefDir"] = refDir;
            if (!ep.ContainsKey("RefDir")) ep.Add("RefDir", refDir);

            
            // The point is converted to CAD units before the level and offsets are applied, so
            // offsets are taken in CAD units.
            insPt = Utils.ConvertRevitInternalPointToCad(insPt);

            //插入点往上
            if (GouJianMap[key].gjUseLevelCacuInspt == "1")
            {
                // For flagged families the level elevation from SCHEDULE_LEVEL_PARAM is added
                // along Z.
                insPt += XYZ.BasisZ * GetLevel(e);
            }

            if (ep.ContainsKey("INSOFFSET") && ep.ContainsKey("INSOFFSETDIR"))
            {
                string[] offstets = (string[])ep["INSOFFSET"];
                string[] offstetdirs = (string[])ep["INSOFFSETDIR"];
                insPt = reCacuInsptByParam(key, insPt, insDir, refDir, offstets, offstetdirs, realVals);
            }

            // These keys only serve the calculation above and are removed before the dictionary is
            // returned.
            ep.Remove("INSOFFSETDIR");
            ep.Remove("INSOFFSET");
            ep.Remove("ZDir");

            // Add throws if a rule key or special value already produced InsPt or InsDir under
            // these exact names.
            ep.Add("InsPt", insPt);
            ep.Add("InsDir", insDir);


            //添加自定义属性
            List<string> cus = GetFamilyProperty(e);
            foreach (var r in cus)
            {
                ep.Add(r, GetCustomParamByName(e, r));
            }

            return ep;
        }

        //序列化获得Reivt的系列参数
        public static Dictionary<string, Object> GetRevitSerialParamEntry(Autodesk.Revit.DB.Element e, bool dup=true)
        {
            // Exports the element as geometry primitives; with no primitives the dictionary stays
            // empty. Otherwise it holds metadata, custom properties and keys geo0, geo1 and so on
            // in list order. The dup flag is passed to GeometryUtil unchanged.
            Dictionary<string, Object> ep = new Dictionary<string, object>();

            List<EpPrimary> prims = GeometryUtil.GetElementEpPrimary(e, dup);
            if (prims.Count == 0)
                return ep;

            ep.Add("importType", "revit");
            ep.Add("revitFamilyName", Elements.GetElementKey(e));
            ep.Add("revitCategory", Elements.GetElementCate(e));

            List<string> cus = GetFamilyProperty(e);
            foreach (var r in cus)
            {
               ep.Add(r, GetCustomParamByName(e, r));
            }

            for (int i = 0; i < prims.Count; i++ )
            {
                ep.Add("geo" + i.ToString(), prims[i]);
            }

            return ep;
        }

        //取具有复杂网面几何结构的系列参数
        public static Dictionary<string, Object> GetRevitPolyfaceParamEntry(Autodesk.Revit.DB.Element e)
        {
            // Same layout as the serial entry, but built from polyface primitives for elements
            // with complex mesh geometry.
            Dictionary<string, Object> ep = new Dictionary<string, object>();
            List<EpPrimary> prims = GeometryUtil.GetElementEpPolyface(e);
            if (prims.Count == 0)
                return ep;

            ep.Add("importType", "revit");
            ep.Add("revitFamilyName", Elements.GetElementKey(e));
            ep.Add("revitCategory", Elements.GetElementCate(e));

            List<string> cus = GetFamilyProperty(e);
            foreach (var r in cus)
            {
                ep.Add(r, GetCustomParamByName(e, r));
            }

            for (int i = 0; i < prims.Count; i++)
            {
                ep.Add("geo" + i.ToString(), prims[i]);
            }

            return ep;
        }

        //将Revit族模型转化一为EP3D所需的构件类别以及
        //通过这个得到EP的做法类型/交易编码
        public static Dictionary<string, GouJian> GetGouJianMap()
        {
            // Fills the shared GouJianMap from Map.ini without clearing it; blank section names
            // and sections lacking class or skey are skipped. For duplicate trimmed names the
            // first one wins.
            string filename = System.IO.Path.Combine(Utils.GetAssemblyPath(), MapFile);

            List<string> sect = INI.ReadSections(filename);
            string[] ss = sect.ToArray();
            foreach (string s in ss)
            {
                if (s.Trim() == "")
                {
                    continue;
                }
                string cls = INI.ReadIniData(s, "class", "", filename);
                string skey = INI.ReadIniData(s, "skey", "", filename);
                if (cls == "" || skey == "")
                {
                    continue;
                }

                string gjUseLevelCacuInspt = INI.ReadIniData(s, "useLevelCalcInspt", "0", filename);
                string gjUseGeometry = INI.ReadIniData(s, "useGeometry", "0", filename);
                // Section names are trimmed here, while the RevitParam and rule maps keep them as
                // read, so matching keys must have no surrounding spaces.
                if (!(GouJianMap.ContainsKey(s.Trim())))
                {
                    GouJian a;
                    a.gjClass = cls.Trim();
                    a.gjSkey = skey.Trim();
                    a.gjUseLevelCacuInspt = gjUseLevelCacuInspt;
                    a.gjUseGeometry = gjUseGeometry;
                    GouJianMap.Add(s.Trim(), a);
                }
            }

            return GouJianMap;
        }

        /*
         * Revit字段与其句型数据（可以是变量，也可以是公式）的映射表，但也不是都可以计算
           
            #操作遗漏数据字段不象EP3D，不详细检查几何体属性，而从模型里读取计算公式（ 考虑到有Revit3ds和twinCad的统一时，这里的属性还是可以考虑的。 ）
            #计算公式详细见后
         */

        public static void GetRevitGouJianParamMap()
        {
            // Copies each RevitParam.ini section key by key; the first value of a repeated key or
            // section is kept.
            string filename = System.IO.Path.Combine(Utils.GetAssemblyPath(), RevitParamFile);
            List<string> sect = INI.ReadSections(filename);
            foreach (string s in sect)
            {
                ParamStruct a;
                a.ps = new Dictionary<string, string>();

                string[] kys = INI.ReadKeys(s, filename).ToArray();

                foreach (string k in kys)
                {
                    if (!(a.ps.ContainsKey(k)))
                        a.ps.Add(k, INI.ReadIniData(s, k, "", filename));
                }

                if (!RevitParamMap.ContainsKey(s))
                    RevitParamMap.Add(s, a);
            }
        }

        /*
         *    key（匹配转换表）
                （SKEY）
              需要参数 （INS_DIR,1,0,0)(IN_PTS,1,1,1)+LENGTH+WIDTH+HEIGHT+RADIUS……
              计算规则/计算公式
              详见+柱
         */

        public static void GetGouJianRuleMap()
        {
            // Same loading for MapRule.ini, giving one rule set per skey section.
            string filename = System.IO.Path.Combine(Utils.GetAssemblyPath(), MapRuleFile);
            List<string> sect = INI.ReadSections(filename);
            foreach (string s in sect)
            {
                ParamRule a;
                a.rules = new Dictionary<string, string>();

                string[] kys = INI.ReadKeys(s,filename).ToArray();

                foreach (string k in kys)
                {
                    if (!(a.rules.ContainsKey(k)))
                        a.rules.Add(k, INI.ReadIniData(s, k, "", filename));
                }

                if (!ParamRuleMap.ContainsKey(s))
                    ParamRuleMap.Add(s, a);
            }
        }

        //收集按照Revit格式存储的Key-Value对应表
        public static void GetRevitInternalParam()
        {
                // Unlike the two JSON loaders below, this one has no existence check, so a missing
                // file makes File.ReadAllText throw out of Initial.
                string filename = System.IO.Path.Combine(Utils.GetAssemblyPath(), RevitInternalParamFile);
                RevitInternalParam = JSONObject.Create(System.IO.File.ReadAllText(filename, Encoding.GetEncoding("GB2312")));    
        }

        //建筑细部程度
        public static void GetViewDetailParam()
        {
            // When the file is absent the previous ViewDetailParam object stays in place.
            string filename = System.IO.Path.Combine(Utils.GetAssemblyPath(), ViewDetailFile);
            if (System.IO.File.Exists(filename))
                ViewDetailParam = JSONObject.Create(System.IO.File.ReadAllText(filename, Encoding.GetEncoding("GB2312")));    
        }

        /// <summary>
        /// When the file is absent the previous FamilyParam object stays in place.
        /// </summary>
        public static void GetFamilyParam()
        {
            string filename = System.IO.Path.Combine(Utils.GetAssemblyPath(), FamilyParamFile);
            if (System.IO.File.Exists(filename))
                FamilyParam = JSONObject.Create(System.IO.File.ReadAllText(filename, Encoding.GetEncoding("GB2312")));
        }

        /// <summary>
        /// Clears the three INI maps and the internal parameter JSON first, because the loaders
        /// only add entries; ViewDetailParam and FamilyParam are not reset. curdoc is set last.
        /// </summary>
        public static void Initial(Autodesk.Revit.DB.Document doc)
        {
            RevitParamMap.Clear();
            ParamRuleMap.Clear();
            GouJianMap.Clear();
            RevitInternalParam = new JSONObject();

            GetGouJianMap();
            GetRevitGouJianParamMap();
            GetGouJianRuleMap();

            GetRevitInternalParam();

            GetViewDetailParam();
            GetFamilyParam();

            curdoc = doc;
        }

        /// <summary>
        /// Builds default Map.ini values for a new section: class "struct", the given skey, and
        /// UseGeometry "1" only for plat_plines.
        /// </summary>
        public static Dictionary<string, string> GetMapValBySkey(string skey)
        {
            Dictionary<string, string> ep = new Dictionary<string, string>();
            ep.Add("class", "struct");
            ep.Add("skey", skey);
            if (skey == "plat_plines")
                ep.Add("UseGeometry", "1");
            return ep;
        }

        /// <summary>
        /// Builds default RevitParam.ini values for a known skey, all marked GET so they are read
        /// from Revit; unknown skeys start empty.
        /// </summary>
        public static Dictionary<string, string> GetRevitParamValBySkey(string skey, string extra = "")
        {
            Dictionary<string, string> ep = new Dictionary<string, string>();
            if (skey == "wall_rect")
            {
                ep.Add("CURVE_ELEM_LENGTH", "GET");
                ep.Add("WALL_USER_HEIGHT_PARAM", "GET");
                ep.Add("WALL_BASE_OFFSET", "GET");
            }
            else if (skey == "arcolumn_rect")
            {
                ep.Add("FAMILY_TOP_LEVEL_OFFSET_PARAM", "GET");
                ep.Add("FAMILY_BASE_LEVEL_OFFSET_PARAM", "GET");
                ep.Add("SCHEDULE_BASE_LEVEL_PARAM", "GET");
                ep.Add("SCHEDULE_TOP_LEVEL_PARAM", "GET");
            }
            else if (skey == "door")
            {
                ep.Add("HOST_ID_PARAM", "GET");
                ep.Add("INSTANCE_HEAD_HEIGHT_PARAM", "GET");
                ep.Add("INSTANCE_SILL_HEIGHT_PARAM", "GET");
                ep.Add("HOST_VOLUME_COMPUTED", "GET");
            }
            else if (skey == "door2")
            {
                ep.Add("HOST_ID_PARAM", "GET");
                ep.Add("INSTANCE_HEAD_HEIGHT_PARAM", "GET");
                ep.Add("INSTANCE_SILL_HEIGHT_PARAM", "GET");
                ep.Add("HOST_VOLUME_COMPUTED", "GET");
            }
            else if (skey == "window")
            {
                ep.Add("HOST_ID_PARAM", "GET");
                ep.Add("INSTANCE_HEAD_HEIGHT_PARAM", "GET");
                ep.Add("INSTANCE_SILL_HEIGHT_PARAM", "GET");
                ep.Add("HOST_VOLUME_COMPUTED", "GET");
            }
            else if (skey == "plat_plines")
            {
                ep.Add("HOST_AREA_COMPUTED", "GET");
                ep.Add("HOST_VOLUME_COMPUTED", "GET");
            }
            else if (skey == "arbeam_rect")
            {
                ep.Add("INSTANCE_LENGTH_PARAM", "GET");
            }

            if (extra.Trim() != "")
            {
                // Extra lines are "name=value" separated by CRLF; only the text between the first
                // and second '=' is kept, a line without '=' throws, and a name already added
                // above makes Add throw.
                string[] extas = extra.Split(new string[]{"\r\n"}, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < extas.Length; i++)
                {
                    string[] para = extas[i].Split('=');
                    ep.Add(para[0], para[1]);
                }
            }
            return ep;
        }

        //同Display_Map
        public static string GetMapText()
        {
            // Returns the whole Map.ini text decoded as GB2312.
            return System.IO.File.ReadAllText(System.IO.Path.Combine(Utils.GetAssemblyPath(), MapFile), Encoding.GetEncoding("GB2312"));
        }

        //同Display_Rule
        public static string GetMapRuleText()
        {
            // Returns the whole MapRule.ini text decoded as GB2312.
            return System.IO.File.ReadAllText(System.IO.Path.Combine(Utils.GetAssemblyPath(), MapRuleFile), Encoding.GetEncoding("GB2312"));
        }

        //同Display_Param
        public static string GetRevitParamText()
        {
            // Returns the whole RevitParam.ini text decoded as GB2312.
            return System.IO.File.ReadAllText(System.IO.Path.Combine(Utils.GetAssemblyPath(), RevitParamFile), Encoding.GetEncoding("GB2312"));
        }

        /// <summary>
        /// Full path of Map.ini next to the assembly.
        /// </summary>
        internal static string MapFilePath()
        {
            return System.IO.Path.Combine(Utils.GetAssemblyPath(), MapFile);
        }

        /// <summary>
        /// Appends raw text to Map.ini; the in-memory map only reflects it after the next Initial.
        /// </summary>
        public static void AppendMapText(string text)
        {
            System.IO.File.AppendAllText(System.IO.Path.Combine(Utils.GetAssemblyPath(), MapFile), text, Encoding.GetEncoding("GB2312"));
        }

        /// <summary>
        /// Appends raw text to MapRule.ini; ParamRuleMap only reflects it after the next Initial.
        /// </summary>
        public static void AppendMapRuleText(string text)
        {
            System.IO.File.AppendAllText(System.IO.Path.Combine(Utils.GetAssemblyPath(), MapRuleFile), text, Encoding.GetEncoding("GB2312"));
        }

        /// <summary>
        /// Appends raw text to RevitParam.ini; RevitParamMap only reflects it after the next
        /// Initial.
        /// </summary>
        public static void AppendRevitParamText(string text)
        {
            System.IO.File.AppendAllText(System.IO.Path.Combine(Utils.GetAssemblyPath(), RevitParamFile), text, Encoding.GetEncoding("GB2312"));
        }

        /// <summary>
        /// Skips sections already in the loaded GouJianMap; sections written since the last Initial
        /// are not in the map, so they are not detected here.
        /// </summary>
        public static void SafeWriteMapIni(string SectionName, Dictionary<string, string> vals)
        {
            if (GouJianMap.ContainsKey(SectionName))
                return;
            INI.WriteSections(SectionName, vals, System.IO.Path.Combine(Utils.GetAssemblyPath(), MapFile));
        }

        /// <summary>
        /// Same check against the loaded RevitParamMap before writing a RevitParam.ini section.
        /// </summary>
        public static void SafeWriteRevitParamIni(string SectionName, Dictionary<string, string> vals)
        {
            if (RevitParamMap.ContainsKey(SectionName))
                return;

            INI.WriteSections(SectionName, vals, System.IO.Path.Combine(Utils.GetAssemblyPath(), RevitParamFile));
        }
    }
}
