/*
 * Builds and fills the property list for block references of one block name. On the first
 * AddProperties call it scans the block definition's attribute definitions and records each tag
 * with a running index per tag, and for constant definitions also their fixed text. Every call
 * then adds any attribute reference on the given reference whose key is not yet listed.
 * AddProperty filters what enters m_props, and GetAllAttributePropValues matches a reference's
 * attribute values to the listed attribute definitions by tag and order. The bInit flag is shared,
 * so whichever method reaches its bInit check first is the only one that scans the definition.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvnoTec.ZaldeLix.DatabaseServices;
using EvnoTec.ZaldeLix.Runtime;
using EvnoTec.ZaldeLix.Windows.Data;

namespace EvnoTec.ZaldeLix.MidaVex
{
    public class MidaVexBlockReferenceTypeDef : MidaVexObjectTypeDef
    {
        /// <summary>
        /// Set once the block definition has been scanned by either AddProperties or
        /// GetAllAttributePropValues; nothing resets it, so this instance reads the definition's
        /// attribute definitions at most once.
        /// </summary>
        private bool bInit = false;

        public override string GlobalName
        {
            // The key is derived from the full block name, so "X|Door" gives
            // "MidaVexBlockReferenceTypeDef.X|Door", not the shortened display name.
            get { return GetKeyName(m_globalName); }
        }

        /// <summary>
        /// Becomes true once any attribute definition or reference with a non-empty tag has been
        /// seen; nothing sets it back to false.
        /// </summary>
        public bool HasAttribute { get; private set; }

        /// <summary>
        /// Only HasAttribute is set here; the block-name constructor is the one that sets the class
        /// and the names.
        /// </summary>
        public MidaVexBlockReferenceTypeDef()
        {
            HasAttribute = false;
        }

        /// <summary>
        /// Keeps the full name as the global name and uses the text after the last '|' as the
        /// display name, so "X|Door" displays as "Door"; a name without '|' is used unchanged.
        /// </summary>
        public MidaVexBlockReferenceTypeDef(string blockName)
        {
            m_rxClass = RXObject.GetClass(typeof(BlockReference));
            m_globalName = blockName;
            if (m_globalName.Contains("|"))
                m_displayName = m_globalName.Substring(m_globalName.LastIndexOf('|') + 1);
            else
                m_displayName = m_globalName;
        }

        /// <summary>
        /// The same prefixing backs GlobalName, so type defs for different block names get distinct
        /// keys.
        /// </summary>
        public static string GetKeyName(string blockName)
        {
            return "MidaVexBlockReferenceTypeDef." + blockName;
        }

        public override void AddProperties(ObjectId id)
        {
            if (!bInit)//通过图块名获取属性需要打开图块定义，效率不高，因此从图块中第一次读取时初始化相关信息，然后保存到ZwDxAttributePropertyDef类型的属性列表m_props中。
            {
                bInit = true;//在首次尝试后就设置标志，不管结果如何都不再尝试解析。
                // Base properties are added before any attribute definitions, and also only on
                // this first call.
                base.AddProperties(id);
                try
                {
                    BlockReference br = id.GetObject(OpenMode.ForRead) as BlockReference;
                    // Returning here still leaves bInit set, so if the first id is not a block
                    // reference, the definition is not scanned by later calls.
                    if (null == br)
                        return;

                    ObjectId idBtr = br.BlockTableRecord;
                    BlockTableRecord btr = idBtr.GetObject(OpenMode.ForRead) as BlockTableRecord;
                    if (btr == null)
                        return;

                    if (btr.HasAttributeDefinitions)
                    {
                        //先枚举图块中的所有属性定义对象，包括常量和变量属性等，此处以遇到的顺序为准
                        Dictionary<string, int> counter = new Dictionary<string, int>();//记录相关属性Tag的个数，由于可能存在多个相同属性Tag的变量属性，使用序号进行区分。
                        // Indexes run per tag in enumeration order, so tags A, B, A get indexes 0,
                        // 0 and 1.
                        foreach (ObjectId idChild in btr)
                        {
                            if (RXObject.GetClass(typeof(AttributeDefinition)) == idChild.ObjectClass)//仅处理属性定义对象。
                            {
                                // A failure on one definition is reported and the loop moves on to
                                // the next child.
                                try
                                {
                                    AttributeDefinition ad = idChild.GetObject(OpenMode.ForRead) as AttributeDefinition;
                                    if (ad == null)
                                        continue;

                                    string tag = ad.Tag;
                                    if (string.IsNullOrEmpty(tag))
                                        continue;

                                    HasAttribute = true;

                                    int n;//顺序计数
                                    if (!counter.TryGetValue(tag, out n))
                                        n = 0;
                                    // n is the index of this occurrence, and the stored count is
                                    // the index the next occurrence of the same tag will get.
                                    counter[tag] = n + 1;

                                    //获取常量属性的值，常量属性值在块参照中不会改变，应该和图块定义中保持一致。
                                    string valueConstant = null;
                                    // Only constant definitions carry a value here; variable ones
                                    // pass null, so their value is later read from each reference.
                                    if (ad.Constant)
                                    {
                                        // A multiline attribute definition keeps its text in its
                                        // MText object, so the text is read from there instead of
                                        // TextString.
                                        if (ad.IsMTextAttributeDefinition)
                                        {
                                            MText text = ad.MTextAttributeDefinition;
                                            if (text != null)
                                            {
                                                valueConstant = text.Text;
                                            }
                                        }
                                        else
                                        {
                                            valueConstant = ad.TextString;
                                        }
                                    }

                                    //构造一个ZwDxAttributePropertyDef实例并加入到图块属性列表m_props中。
                                    AddProperty(new MidaVexAttributePropertyDef(tag, n, valueConstant));
                                }
                                catch (System.Exception e)
                                {
                                    RibbonUpdataEngine.NetExceptionProcess(e);
                                }
                            }
                        }
                    }
                }
                catch (System.Exception e)
                {
                    RibbonUpdataEngine.NetExceptionProcess(e);
                }
            }

            //第一次添加后，后续插入过来的块参照对象可能会添加块参照中特有的属性。
            try
            {
                // Runs on every call, including the first, so attributes that exist on some
                // reference but not in the definition are added as such references are met.
                BlockReference br = id.GetObject(OpenMode.ForRead) as BlockReference;
                if (null == br)
                    return;

                AttributeCollection attCol = br.AttributeCollection;
                if (null == attCol)
                    return;

                // A fresh counter per reference, so indexes restart at 0 for each block reference.
                Dictionary<string, int> counter = new Dictionary<string, int>();//记录相关属性Tag的个数，由于可能存在多个相同Tag的属性，因此使用一个字典结构记录数量
                // If the enumerator is not an ObjectIterator, this reference adds nothing here.
                ObjectIterator iter = attCol.GetEnumerator() as ObjectIterator;
                if (null == iter)
                    return;

                while (iter.MoveNext())
                {
                    ObjectId idAttr = (ObjectId)iter.Current; //引用的属性对象
                    AttributeReference attr = idAttr.GetObject(OpenMode.ForRead) as AttributeReference;
                    if (attr == null)
                        continue;
                    if (string.IsNullOrEmpty(attr.Tag))
                        continue;

                    int n;//顺序计数
                    if (!counter.TryGetValue(attr.Tag, out n))
                        n = 0;
                    counter[attr.Tag] = n + 1;

                    // For example, a reference with two "NO" attributes checks "NO" and then
                    // "NO(1)".
                    string prop = n == 0 ? attr.Tag : string.Format("{0}({1})", attr.Tag, n);//若tag属性唯一，那么原样输出，若非唯一，则加序号区别
                    if (!m_props.ContainsKey(prop))
                    {
                        if (!HasAttribute)
                            HasAttribute = true;

                        // Added with a null constant, so its value is always taken from a
                        // reference's attribute.
                        AddProperty(new MidaVexAttributePropertyDef(attr.Tag, n, null));
                    }
                }
            }
            catch (System.Exception e)
            {
                RibbonUpdataEngine.NetExceptionProcess(e);
            }
        }

        public override void AddProperty(IMidaVexObjectPropertyDef prop)
        {
            if (prop != null && prop is MidaVexObjectPropertyDef)
            {
                // Definitions in category 2945 are dropped before anything else is checked.
                if (prop.CategoryId == 2945) //过滤掉块分类的属性(避免重复插入)
                {
                    return;
                }
            }

            // The first definition stored under a GlobalName wins, and later ones with the same
            // key are ignored.
            if (m_props.ContainsKey(prop.GlobalName))
            {
                return;
            }

            // Attribute definitions, and category 2942 definitions other than "Origin", are stored
            // without further checks; everything else has to pass IsValidExtractableProperty.
            if (prop is MidaVexAttributePropertyDef
                || (prop as MidaVexObjectPropertyDef) is MidaVexObjectPropertyDef orgProp
                    && (orgProp.CategoryId == 2942
                        && orgProp.RawPropName.CompareTo("Origin") != 0))  //几何分类中除位置以外的属性直接添加
            {
                m_props[prop.GlobalName] = prop;
            }
            else if (IsValidExtractableProperty(prop))//其它为普通属性时，如果忽略指定的属性列表中存在该属性则忽略(如位置属性)，否则添加
            {
                m_props[prop.GlobalName] = prop;
            }
        }

        /// <summary>
        /// Writes values into propValues under each attribute definition's GlobalName, overwriting
        /// those keys and leaving others alone. It does nothing unless obj is a BlockReference
        /// whose definition opens and m_props already holds attribute definitions.
        /// </summary>
        public override void GetAllAttributePropValues(DBObject obj, Dictionary<string, object> propValues)
        {
            if (propValues == null || null == obj || !(obj is BlockReference blkRef))
                return;

            ObjectId idBtr = blkRef.BlockTableRecord;
            BlockTableRecord btr = idBtr.GetObject(OpenMode.ForRead) as BlockTableRecord;
            if (btr == null)
                return;

            //收集ZwDxBlockReferenceTypeDef中的所属的属性定义(对应图块定义中的属性)。
            List<MidaVexAttributePropertyDef> propDefs = (from prop in m_props.Values
                                                       where prop is MidaVexAttributePropertyDef
                                                       select prop).OfType<MidaVexAttributePropertyDef>().ToList();
            // With no attribute definitions listed there is nothing to fill, and bInit stays
            // unchanged.
            if (propDefs == null || propDefs.Count == 0)
                return;

            // This pass only updates constants of definitions already in m_props and adds none; if
            // AddProperties has already scanned, constants come from what it stored.
            if (!bInit)//仅在第一次时从图块定义中收集常量属性的值
            {
                bInit = true;
                //先枚举图块中的所有属性定义对象，包括常量和变量属性等，此处以遇到的顺序为准
                Dictionary<string, int> counter = new Dictionary<string, int>();//记录相关属性Tag的个数，由于可能存在多个相同属性Tag的变量属性，使用序号进行区分。
                foreach (ObjectId idChild in btr)
                {
                    if (RXObject.GetClass(typeof(AttributeDefinition)) == idChild.ObjectClass)//仅处理属性定义对象。
                    {
                        try
                        {
                            AttributeDefinition ad = idChild.GetObject(OpenMode.ForRead) as AttributeDefinition;
                            if (ad == null)
                                continue;

                            string tag = ad.Tag;
                            if (string.IsNullOrEmpty(tag))
                                continue;


                            int n;//顺序计数
                            if (!counter.TryGetValue(tag, out n))
                                n = 0;

                            // The key is built the same way as in AddProperties so it can be
                            // looked up in m_props.
                            string prop = n == 0 ? tag : string.Format("{0}({1})", tag, n); //实际属性名称，如果有多个相同的Tag，则加索引区分。
                            counter[tag] = n + 1;

                            //获取常量属性的值，常量属性值在块参照中不会改变，应该和图块定义中保持一致。
                            string valueConstant = null;
                            if (ad.Constant)
                            {
                                if (ad.IsMTextAttributeDefinition)
                                {
                                    MText text = ad.MTextAttributeDefinition;
                                    if (text != null)
                                    {
                                        valueConstant = text.Text;
                                    }
                                }
                                else
                                {
                                    valueConstant = ad.TextString;
                                }

                                //更新已有属性定义中的常量值。
                                if (m_props.ContainsKey(prop))
                                {
                                    // A constant whose key is missing or whose entry is not an
                                    // attribute definition is skipped.
                                    if ((m_props[prop] as MidaVexAttributePropertyDef) is MidaVexAttributePropertyDef attrDef)
                                        attrDef.ValueConstant = valueConstant;
                                }
                            }
                        }
                        catch (System.Exception e)
                        {
                            RibbonUpdataEngine.NetExceptionProcess(e);
                        }
                    }
                }
            }

            //读取图块参照中各个属性参照的值，按顺序读取即可
            Dictionary<string, Queue<string>> valueAttrs = new Dictionary<string, Queue<string>>();//记录对应属性Tag的值队列
            AttributeCollection attCol = blkRef.AttributeCollection;
            // Values are queued per tag in collection order, so attributes A, B, A give A → [v1,
            // v3] and B → [v2].
            for (int i = 0; i < attCol.Count; i++)
            {
                ObjectId idAttr = attCol[i]; //引用的属性对象
                try
                {
                    AttributeReference attr = idAttr.GetObject(OpenMode.ForRead) as AttributeReference;
                    if (attr == null || string.IsNullOrEmpty(attr.Tag))
                        continue;

                    // An MText attribute whose MText is null is queued as an empty string, which
                    // keeps later values of that tag in their positions.
                    string strValue = string.Empty;
                    //直接获取对应属性块参考中的值
                    if (attr.IsMTextAttribute)
                    {
                        MText attrMText = attr.MTextAttribute;
                        if (attrMText != null)
                        {
                            strValue = attrMText.Text;
                        }
                    }
                    else
                    {
                        strValue = attr.TextString;
                    }


                    if (!valueAttrs.ContainsKey(attr.Tag))
                        valueAttrs[attr.Tag] = new Queue<string>();//第一次创建时为空
                    valueAttrs[attr.Tag].Enqueue(strValue);
                }
                catch { }
            }

            // Each variable definition takes the next queued value for its tag, so definitions
            // sharing a tag receive values in the order they are enumerated. When a tag's queue is
            // empty or absent, no entry is written.
            foreach (MidaVexAttributePropertyDef p in propDefs)
            {
                if (p != null)
                {
                    //优先为不为空的常量属性赋值
                    string valueConstant = p.ValueConstant;
                    // A constant definition whose text is empty also takes this path and reads
                    // from the reference like a variable one.
                    if (string.IsNullOrEmpty(valueConstant))//为空时表示为变量属性
                    {
                        //从valueAttrs中出队，仅在队列不为空时(避免出队出现InvalidOperationException异常)。
                        if (valueAttrs.TryGetValue(p.Tag, out Queue<string> valQue) && valQue != null && valQue.Count > 0)
                        {
                            propValues[p.GlobalName] = valQue.Dequeue();//按顺序读取值队列valueAttrs
                        }
                    }
                    else
                    {
                        //常量属性直接使用其值
                        propValues[p.GlobalName] = valueConstant;
                    }
                }
            }
        }
    }
}
