/*
 * Reads IFC mapping data from the extension dictionaries of drawing objects, using the fixed
 * dictionary and entry names declared here. IsIfcBlockReference decides whether a block reference
 * is an IFC element and whether it is usable. GetIfcHandle, ReadIfcHandleList and
 * GetGeneralProperties each read one entry from an object's extension dictionary, and
 * ReadIfcHandleDbHandleMap turns a dictionary of Xrecords into a lookup from IFC handle strings to
 * drawing handles. The methods open objects for read, report caught exceptions through
 * RibbonUpdataEngine.NetExceptionProcess, and return false instead of throwing.
 */
using System;
using System.Collections.Generic;
using EvnoTec.ZaldeLix.DatabaseServices;
using EvnoTec.ZaldeLix.Windows.Data;

namespace EvnoTec.ZaldeLix.MidaVex
{
  internal class MidaVexIfcUtils
  {
    public static readonly string IfcRootDictionaryName = "ZWIFCDWGMAPNEW";
    public static readonly string IfcMaterialDictionaryName = "IFC_MATERIAL_ENTITY_MAP";
    public static readonly string IfcPropertyDictionaryName = "IFC_PROPERTY_ENTITY_MAP";
    public static readonly string IfcPropertySetDictionaryName = "IFC_PROPERTYSET_ENTITY_MAP";
    public static readonly string IfcElementDictionaryName = "IFC_ELEMENT_ENTITY_MAP";
    public static readonly string IfcDictionaryHandleEntry = "IFC_Handle";
    public static readonly string IfcDictionaryTypeEntry = "IFC_Type";
    public static readonly string IfcDictionaryTreeNodeNameEntry = "IFC_TreeNodeName";
    public static readonly string IfcDictionaryGeneralEntry = "IFC_General";
    public static readonly string IfcDictionaryMaterialListEntry = "IFC_MaterialList";
    public static readonly string IfcDictionaryPropertyListEntry = "IFC_PropertyList";
    public static readonly string IfcDictionaryPropertySetListEntry = "IFC_PropertySetList";
    public static readonly string IfcElementTypeName = "ELEMENT";

    /// <summary>
    /// Returns true when the reference is tagged as an IFC element that has a tree node name and a
    /// handle of the form "#" plus an integer. isDesirable also requires that integer to be
    /// non-negative and a general entry to be present. For example, "#42" with a general entry
    /// gives true and isDesirable true, while "#-5" gives true with isDesirable false.
    /// </summary>
    public static bool IsIfcBlockReference(
      BlockReference blockReference,
      out string ifcName,
      out bool isDesirable)
    {
      ifcName = (string) null;
      isDesirable = false;
      // A reference without a valid extension dictionary is rejected before any object is opened.
      if (blockReference == null || !blockReference.ExtensionDictionary.IsValid)
        return false;
      try
      {
        DBDictionary extensionDictionary = blockReference.ExtensionDictionary.GetObject(OpenMode.ForRead) as DBDictionary;
        if (extensionDictionary == null)
          return false;
        string entryString1;
        // The type entry must equal the element type name under a case-sensitive comparison, and
        // the tree node name must not be empty. ifcName is assigned here, so it can stay set even
        // when a later check returns false.
        if (!MidaVexUtils.TryGetDictFirstString(extensionDictionary, MidaVexIfcUtils.IfcDictionaryTypeEntry, out entryString1) || entryString1 == null || string.Compare(entryString1, MidaVexIfcUtils.IfcElementTypeName) != 0 || !MidaVexUtils.TryGetDictFirstString(extensionDictionary, MidaVexIfcUtils.IfcDictionaryTreeNodeNameEntry, out ifcName) || string.IsNullOrEmpty(ifcName))
          return false;
        string entryString2;
        int result;
        if (!MidaVexUtils.TryGetDictFirstString(extensionDictionary, MidaVexIfcUtils.IfcDictionaryHandleEntry, out entryString2) || string.IsNullOrEmpty(entryString2) || !entryString2.StartsWith("#") || !int.TryParse(entryString2.Substring(1), out result))
          return false;
        isDesirable = result >= 0;
        if (isDesirable)
        {
          // A failing GetAt is treated as an absent entry. It clears only isDesirable, and the
          // method still returns true.
          try
          {
            isDesirable = !extensionDictionary.GetAt(MidaVexIfcUtils.IfcDictionaryGeneralEntry).IsNull;
          }
          catch
          {
            isDesirable = false;
          }
        }
        return true;
      }
      catch (Exception ex)
      {
        RibbonUpdataEngine.NetExceptionProcess(ex);
        return false;
      }
    }

    public static bool GetIfcHandle(DBObject obj, out string handle)
    {
      handle = (string) null;
      if (obj == null)
        return false;
      try
      {
        // Any exception raised while opening the dictionary or reading the entry is reported, and
        // the method then returns false.
        DBDictionary dictObj = obj.ExtensionDictionary.GetObject(OpenMode.ForRead) as DBDictionary;
        if (MidaVexUtils.TryGetDictFirstString(dictObj, MidaVexIfcUtils.IfcDictionaryHandleEntry, out handle))
          return true;
      }
      catch (Exception ex)
      {
        RibbonUpdataEngine.NetExceptionProcess(ex);
      }
      return false;
    }

    /// <summary>
    /// Each dictionary key becomes a map key, and the second value of its Xrecord is converted to a
    /// Handle. Records with fewer than two values are left out. A failing entry is reported and
    /// skipped so the rest still load, and the result is true even when the map is empty. Only a
    /// null dictionary gives false with a null map.
    /// </summary>
    public static bool ReadIfcHandleDbHandleMap(
      DBDictionary dictionary,
      out Dictionary<string, Handle> map)
    {
      map = (Dictionary<string, Handle>) null;
      if (dictionary == null)
        return false;
      map = new Dictionary<string, Handle>();
      using (DbDictionaryEnumerator dbDictEnumerator = dictionary.GetEnumerator())
      {
        while (dbDictEnumerator.MoveNext())
        {
          try
          {
            string key = dbDictEnumerator.Current.Key;
            if (dbDictEnumerator.Current.Value.GetObject(OpenMode.ForRead) is Xrecord xrecord && xrecord != null)
            {
              TypedValue[] typedValueArray = xrecord.Data.AsArray();
              if (typedValueArray != null && typedValueArray.Length > 1)
                map.Add(key, MidaVexUtils.StringToHandle(typedValueArray[1].Value as string));
            }
          }
          catch (Exception ex)
          {
            RibbonUpdataEngine.NetExceptionProcess(ex);
          }
        }
      }
      return true;
    }

    public static bool ReadIfcHandleList(DBObject obj, string entry, out string[] handles)
    {
      handles = (string[]) null;
      if (obj == null)
        return false;
      try
      {
        ObjectId extensionDictionary = obj.ExtensionDictionary;
        // The ObjectId variable is reused: it first holds the extension dictionary id and then the
        // id of the named entry.
        if (extensionDictionary.GetObject(OpenMode.ForRead) is DBDictionary dictionary && MidaVexUtils.TryGetAt(dictionary, entry, out extensionDictionary) && !extensionDictionary.IsNull && MidaVexUtils.TryGetXrecordStringList(extensionDictionary, out handles) && handles != null)
          return true;
      }
      catch (Exception ex)
      {
        RibbonUpdataEngine.NetExceptionProcess(ex);
      }
      return false;
    }

    public static bool GetGeneralProperties(
      DBObject obj,
      out Dictionary<string, string> properties)
    {
      properties = (Dictionary<string, string>) null;
      if (obj == null)
        return false;
      try
      {
        ObjectId extensionDictionary = obj.ExtensionDictionary;
        if (extensionDictionary.GetObject(OpenMode.ForRead) is DBDictionary dictionary && MidaVexUtils.TryGetAt(dictionary, MidaVexIfcUtils.IfcDictionaryGeneralEntry, out extensionDictionary) && !extensionDictionary.IsNull && MidaVexUtils.TryGetXrecordStringList(extensionDictionary, out string[] strings) && strings != null)
        {
          properties = new Dictionary<string, string>();
          // Strings are read in groups of four: a key, two value parts that are joined, and a
          // fourth part that is ignored. The bound Length - 3 keeps only complete groups, so 10
          // strings give groups at indices 0 and 4, and the last two strings are dropped.
          for (int index = 0; index < strings.Length - 3; index += 4)
          {
            string key = strings[index];
            string str1 = strings[index + 1] ?? "";
            string str2 = strings[index + 2] ?? "";
            // Empty keys are skipped, and for a repeated key the first occurrence is kept.
            if (!string.IsNullOrEmpty(key) && !properties.ContainsKey(key))
              properties.Add(key, str1 + str2);
          }
          return true;
        }
      }
      catch (Exception ex)
      {
        RibbonUpdataEngine.NetExceptionProcess(ex);
      }
      return false;
    }
  }
}
