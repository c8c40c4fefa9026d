using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using MidaVex.Properties;
using EvnoTec.ZaldeLix.DatabaseServices;
using EvnoTec.ZaldeLix.Geometry;
using EvnoTec.ZaldeLix.Internal;
using EvnoTec.ZaldeLix.Internal.PropertyInspector;
using EvnoTec.ZaldeLix.Runtime;
using EvnoTec.ZaldeLix.Windows.Data;

namespace EvnoTec.ZaldeLix.MidaVex
{
  /// <summary>
  /// This class colleciones object type information
  /// and export the data according those types.
  /// 
  /// The general sequence of usages of this class:
  /// 1. collect object type information
  /// 2. change which object type to export
  /// 3. keep unused object type properties
  /// 4. extract the data
  /// </summary>
  public class MidaVexDataExtractor : IXmlSerializable
  {
    // below are serialized variable
    private MidaVexDataExtractorSettings m_settings;
    // above are serialized variable

    private Dictionary<string, IMidaVexObjectTypeDef> m_allTypeDescriptors;
    private Dictionary<string, IMidaVexObjectTypeDef> m_typeMap; // only contains selected types and properties
    private DataTable m_extractedData;
    private MidaVexDatabaseWrapper m_dbw;
    private bool m_isHaveSameUnits = true;
    private bool m_isHaveNonUniformBlocks = false;
    private double m_unitsFactor = 1.0;
    private Dictionary<string, MidaVexUnitSet> m_fileUnitInfos;
    private MidaVexDataExtractionManager m_extractionManager;	//Secondary Reference
    private Dictionary<ObjectId, List<MidaVexExtractedData>> m_cachedBlockData;
    private MidaVexProgressEventArgs m_progressEventArgs = new MidaVexProgressEventArgs();

    /// <summary>
    /// The constructor for the serializer.
    /// </summary>
    private MidaVexDataExtractor()
    {
    }

    /// <summary>
    /// The constructor for class MidaVexDataExtractor.
    /// </summary>
    /// <param name="extractionSettings">The manager for data extraction</param>
    public MidaVexDataExtractor(MidaVexDataExtractionManager extractionSettings)
    {
      m_extractionManager = extractionSettings;
      m_settings = new MidaVexDataExtractorSettings();
    }

    /// <summary>
    /// The progress event.
    /// </summary>
    public event MidaVexProgressHandler OnProgress;

    /// <summary>
    /// Export setting
    /// </summary>
    public MidaVexDataExtractorSettings Settings
    {
      get { return m_settings; }
      set { m_settings = value; }
    }

    /// <summary>
    /// All collected types and properties information
    /// key = global type name or global type name + '.' + propDispName
    /// </summary>
    public Dictionary<string, IMidaVexObjectTypeDef> AllTypesAndPropertiesMap
    {
      get { return m_allTypeDescriptors; }
    }

    /// <summary>
    /// All collected type and properties information
    /// </summary>
    public List<IMidaVexObjectTypeDef> AllTypesAndProperties
    {
      get
      {
        if(m_allTypeDescriptors == null)
          return null;
        
        return new List<IMidaVexObjectTypeDef>(m_allTypeDescriptors.Values);
      }
    }

    /// <summary>
    /// is a bool value that represents wether units is same in all of the 
    /// selected dwg files
    /// </summary>
    public bool IsHaveSameUnits
    {
      get { return m_isHaveSameUnits; }
    }

    /// <summary>
    /// Have non-uniform scaling blocks inserted?
    /// </summary>
    public bool IsHaveNonUniformBlocks
    {
      get { return m_isHaveNonUniformBlocks; }
    }

    /// <summary>
    /// A collection of unit information corresponding to each file.
    /// </summary>
    public Dictionary<string, MidaVexUnitSet> FileUnitInfos
    {
      get { return m_fileUnitInfos; }
    }

    /// <summary>
    /// The final extracted data that will export to excel or other format
    /// </summary>
    public DataTable ExtractedData
    {
      get { return m_extractedData; }
      set{ m_extractedData = value; }
    }

    internal MidaVexDataExtractionManager Parent
    {
      get { return m_extractionManager; }
      set { m_extractionManager = value; }
    }

    private MidaVexDatabaseWrapper CurrentDb
    {
      get { return m_dbw; }
    }

    // ----------------------------------------------------
    #region "Collect All Type And Properties"

    /// <summary>
    /// Collecting the all types and properties in the dwg file.
    /// MUST call this method first!
    /// </summary>
    public bool CollectTypesAndProperties(string rootdir)
    {
      try
      {
        // Collection starts from a clean state; caches from an earlier run would carry stale
        // per-database information.
        ResetState();
        MidaVexDwgPropsCache.Clear();
        MidaVexIfcMapCache.Clear();

        m_allTypeDescriptors = new Dictionary<string, IMidaVexObjectTypeDef>();
        m_fileUnitInfos = new Dictionary<string, MidaVexUnitSet>();
        m_isHaveSameUnits = true;

        bool isReportProgress = HasProgressEventHandler();
        if(isReportProgress)
        {
          m_progressEventArgs.CancelExport = false;

          // With selected objects, only the current drawing is scanned, so progress reports a
          // single file.
          if (Settings.SelectedObjects.Count > 0)
          {
            m_progressEventArgs.TotalFileNum = 1;
            m_progressEventArgs.FileName = Settings.DrawingList.CurrentFile.Resolve(rootdir);
          }
          else
          {
            m_progressEventArgs.TotalFileNum = Settings.DrawingList.GetFileCount(rootdir);
            var enumer = Settings.DrawingList.GetEnumerator(rootdir);
            // Only the first file name is wanted for the initial progress message, so the loop
            // breaks at once.
            while (enumer.MoveNext())
            {
              m_progressEventArgs.FileName = enumer.Current.FullName;
              break;
            }
          }
          m_progressEventArgs.CurFileNum = 1;

          if(!NotifyProgress())
            return false;
        }

        // Collect entity types supported by native ZaldeLix
        if (!CollectNativeTypes(isReportProgress))
          return false;

        if (Settings.SelectedObjects.Count > 0)
        {
          // only export selected objects

          // Create a new dbwrapper, and get type indexer from selected objects
          if (SetCurrentDbw(Settings.DrawingList.CurrentFile.ToString()) != ErrorStatus.OK)
            return false;
          var indexer = CurrentDb.GetEntityTypeIndex(Settings.SelectedObjects, Settings.ExtractFlags);

          // collect all type and properties by native DWG
          CollectTypeAndPropertiesFromDatabase(CurrentDb, indexer, false);
        }
        else
        {
          MidaVexUnitSet currentDwgUnits = new MidaVexUnitSet();

          // collect all type and properties by native DWG
          int i = 0;
          var fileEnumerator = Settings.DrawingList.GetEnumerator(rootdir);
          for (; fileEnumerator.MoveNext(); i++)
          {
            string filename = fileEnumerator.Current.FullName;
            if (isReportProgress)
            {
              m_progressEventArgs.FileName = filename;
              m_progressEventArgs.CurFileNum = i + 1;
              if (!NotifyProgress())
                return false;
            }

            if ((new FileInfo(filename)).Exists == false)
              continue;

            ErrorStatus es = SetCurrentDbw(filename);
            if (es == ErrorStatus.OK)
            {
              MidaVexUnitSet fileUnits = MidaVexUnitSet.GetUnitSet(CurrentDb.db);

              // retrieve the first file units info
              if (i == 0)
                currentDwgUnits = fileUnits;
              else if (true == m_isHaveSameUnits)
              {
                if (false == MidaVexUnitSet.Equal(currentDwgUnits, fileUnits))
                  m_isHaveSameUnits = false;
              }

              // just record info
              m_fileUnitInfos.Add(filename, fileUnits);

              // collect all type and properties by native DWG
              var indexer = CurrentDb.GetEntityTypeIndex(Settings.ExtractFlags);
              if (!CollectTypeAndPropertiesFromDatabase(CurrentDb, indexer, isReportProgress))
                return false;
              //unused blocks that don't have any reference
              if (!CollectUnusedBlocks(CurrentDb, Settings.ExtractFlags, isReportProgress))
                return false;
            }
            else if (es == ErrorStatus.UserBreak)
              return false;
          }
        }

        // Find the collected selected types, and check it is exist in current dwg,
        // if not exist, we should collect them for showing.
        foreach (IMidaVexObjectTypeDef type in Settings.SelectedTypesAndProperties)
        {
          IMidaVexObjectTypeDef foundType;
          if (false == m_allTypeDescriptors.TryGetValue(type.GlobalName, out foundType))
          {
            var newType = type.CreateCopy();
            newType.IsInUse = false;
            m_allTypeDescriptors[newType.GlobalName] = newType;
          }
        }
      }
      catch (System.Exception ex)
      {
        ResetState();
        RibbonUpdataEngine.NetExceptionProcess(ex);
        // "throw ex" resets the stack trace to this frame.
        throw ex;
      }
      finally
      {
        // The database is released on every exit, including cancel and exception.
        ClearCurrentDbw();
      }

      return true;
    }

    /// <summary>
    /// Collect all entity types and its properties from the specified dwg.
    /// </summary>
    /// <param name="dbw">the database wrapper</param>
    /// <param name="classmap">the collected entity id list per class</param>
    /// <param name="bReportProgress">report progress if true, otherwise not report progress info</param>
    /// <returns>true if success, otherwise return false</returns>
    private bool CollectTypeAndPropertiesFromDatabase(
      MidaVexDatabaseWrapper dbw, Dictionary<RXClass, ObjectIdCollection> classmap, bool bReportProgress)
    {
      var blockRefClass = RXObject.GetClass(typeof(BlockReference));
      var minsertClass = RXObject.GetClass(typeof(MInsertBlock));

      MidaVexDwgPropsCache.GetInfo(dbw.db);

      // find each available type for block reference
      var trans = dbw.ReadOnlyTransaction;

      foreach (var pair in classmap)
      {
        if (bReportProgress && !NotifyProgress())
          return false;

        var aClass = pair.Key;
        var ids = pair.Value;

        if (ids == null || ids.Count <= 0)
          continue;

        // MInsert derives from BlockReference and is processed here as a block, and then also as
        // its own entity type; plain block references are handled only as blocks.
        if (aClass == blockRefClass || aClass == minsertClass)
        {
          // process block reference
          for (int i = 0; i < ids.Count; i++)
          {
            if (bReportProgress && !NotifyProgress())
              return false;

            ObjectId idTemp = ids[i];
            var blockRef = trans.GetObject(idTemp) as BlockReference;
            if (blockRef == null)
              continue;

            string dwgName; bool found;
            if (MidaVexIfcUtils.IsIfcBlockReference(blockRef, out dwgName, out found))
            {
              // Unknown IFC blocks are dropped here and not registered as ordinary blocks.
              if (found)
              {
                string key = MidaVexIfcTypeDef.GetKeyName(dwgName);

                if (!m_allTypeDescriptors.ContainsKey(key))
                  m_allTypeDescriptors[key] = new MidaVexIfcTypeDef(dwgName);

                MidaVexIfcTypeDef ifcType = m_allTypeDescriptors[key] as MidaVexIfcTypeDef;
                if (ifcType != null)
                {
                  ifcType.IsInUse = true;
                  ifcType.AddProperties(idTemp);
                }
              }
            }
            else
            {
              if (false == blockRef.DynamicBlockTableRecord.IsNull)
              {
                // process as a regular dynamic block
                var btr = trans.GetObject(blockRef.DynamicBlockTableRecord) as BlockTableRecord;
                // Anonymous, layout and nameless block records give no type.
                if (btr != null && !btr.IsAnonymous && !btr.IsLayout 
                  && !string.IsNullOrEmpty(btr.Name))
                {
                  string key = MidaVexBlockReferenceTypeDef.GetKeyName(btr.Name);

                  if (!m_allTypeDescriptors.ContainsKey(key))
                    m_allTypeDescriptors[key] = new MidaVexBlockReferenceTypeDef(btr.Name);

                  MidaVexBlockReferenceTypeDef blockType = m_allTypeDescriptors[key] as MidaVexBlockReferenceTypeDef;
                  if (blockType != null)
                  {
                    blockType.IsInUse = true;
                    blockType.AddProperties(idTemp);
                  }
                }
              }              
            }
          }

          // If it is a minsert object reference, then don't need process normal entity type
          if (aClass == blockRefClass)
            continue;
        }

        string keyName = MidaVexObjectTypeDef.GetKeyName(aClass);
        if (MidaVexObjectTypeDef.IsExcludedType(aClass))
            continue;

        IMidaVexObjectTypeDef type = null;
        if (!m_allTypeDescriptors.TryGetValue(keyName, out type))
            m_allTypeDescriptors[keyName] = type = new MidaVexObjectTypeDef(aClass, ids[0]);

        type.IsInUse = true;

        // Each solid's properties are added, since solids of one class can expose different
        // property sets.
        if(aClass == RXObject.GetClass(typeof(Solid3d)))
        {
          for (int i = 0; i < ids.Count; i++)
          {
            type.AddProperties(ids[i]);
          }
        }
        else if(MidaVexUtils.IsMultiFormEntityClass(aClass))
        {
          // For multi-form classes, properties are gathered once per distinct display name instead
          // of from the first id only.
          HashSet<string> names = new HashSet<string>();
          for (int i = 0; i < ids.Count; i++)
          {
              ObjectId id = ids[i];
              try
              {
                  string displayName = null;
                  // The display name is read through the synchronization context, because the
                  // property manager must be called on that context's thread.
                  MidaVexSynchronizationContext.Send(
                      new Action(() => { displayName = ObjectPropertyManagerProperties.GetEntityDisplayName(id); }));
                  if (!string.IsNullOrEmpty(displayName) && !names.Contains(displayName))
                  {
                      names.Add(displayName);
                      type.AddProperties(id);
                  }
              }
              catch (System.Exception e)
              {
                  RibbonUpdataEngine.NetExceptionProcess(e);
              }
          }
        }
        else
          type.AddProperties(ids[0]);
      }

      return true;
    }

    private bool CollectUnusedBlocks(
      MidaVexDatabaseWrapper dbw, ExtractFlags flags, bool bReportProgress = false)
    {
      if (dbw == null || dbw.db == null)
        return false;

       var trans = dbw.ReadOnlyTransaction;
      BlockTable btab = trans.GetObject(dbw.db.BlockTableId) as BlockTable;
      if (btab != null)
      {
        foreach (var btrId in btab)
        {
          if (bReportProgress && !NotifyProgress())
            return false;
          var btr = trans.GetObject(btrId) as BlockTableRecord;
          // Named, non-layout, non-anonymous blocks accepted by the extract flags are registered
          // even with no inserts, so they can still be selected.
          if (btr == null) continue;
          if (btr.IsAnonymous || btr.IsLayout) continue;
          if (!MidaVexDatabaseWrapper.IsDesirableBlockTableRecordToExtractSubEntities(
                btr, flags))
            continue;
          if (String.IsNullOrEmpty(btr.Name)) continue;

          var key = MidaVexBlockReferenceTypeDef.GetKeyName(btr.Name);
          IMidaVexObjectTypeDef foundType;
          if (false == m_allTypeDescriptors.TryGetValue(key,
                out foundType))
          {
            m_allTypeDescriptors[key] =
              foundType = new MidaVexBlockReferenceTypeDef(btr.Name);

            ((MidaVexBlockReferenceTypeDef) foundType).IsInUse = false;
          }
        }
      }
      return true;
    }

    /// <summary>
    /// Collect all object types supported by native ZaldeLix to the m_AllTypeDescriptors.
    /// </summary>
    /// <param name="bReportProgress">report progress if true, otherwise not report progress info</param>
    /// <returns>true if success, otherwise return false</returns>
    private bool CollectNativeTypes(bool bReportProgress)
    {
      //collect all native types and properties
      var db = new Database(true, true);
      var dbwNative = new MidaVexDatabaseWrapper(db);
      try
      {
        var entityTypes = GetAllEntityTypes();
        var blockRefClass = RXObject.GetClass(typeof (BlockReference));
        foreach (var entityType in entityTypes)
        {
          if (bReportProgress)
          {
            if (!NotifyProgress())
              return false;
          }
          if (entityType == blockRefClass)
            continue;	//skip block ref type

          string keyName = MidaVexObjectTypeDef.GetKeyName(entityType);
          IMidaVexObjectTypeDef type;
          if (MidaVexObjectTypeDef.IsExcludedType(entityType))
            continue;

          if (false == m_allTypeDescriptors.TryGetValue(keyName, out type))
          {
            var id = dbwNative.CreateEntity(entityType);
            if (id.IsValid)
            {
              m_allTypeDescriptors[keyName] = type = new MidaVexObjectTypeDef(entityType, id);
              type.IsInUse = false;
              type.AddProperties(id);
            }
          }
        }
      }
      finally
      {
        dbwNative.Dispose();
        db.Dispose();
      }

      return true;
    }

    private RXClass[] GetAllEntityTypes()
    {
      List<RXClass> aList = new List<RXClass>();

      var entityClass = RXObject.GetClass(typeof(Entity));
      IDictionaryEnumerator iter = SystemObjects.ClassDictionary.GetEnumerator();
      try
      {
        while (iter.MoveNext())
        {
          RXClass rxClass = iter.Value as RXClass;
          if (rxClass == null)
            continue;
          if (rxClass.IsDerivedFrom(entityClass))
          {
            // Only entity classes in this fixed list of app names and class names are collected;
            // other entity classes are left out.
            if (rxClass.AppName== "ObjectDBX Classes" ||
                rxClass.AppName== "AcModelDocObj" ||
                rxClass.AppName== "AcDbPointCloudObj" ||
                rxClass.AppName== "AcGeolocationObj" ||
                rxClass.AppName== "ISM" ||
                rxClass.Name == "AcDbCamera" ||
                rxClass.Name == "AcDbLight" ||
                rxClass.Name == "AcDbMPolygon" ||
                rxClass.Name == "AcDbWipeout" ||
                rxClass.Name == "RText" ||
                rxClass.Name == "AcDbArcAlignedText")
            {
              aList.Add(rxClass);
            }
          }
        }
      }
      catch (System.Exception Exception)
      {
      // On an enumeration error, whatever classes were gathered so far are still returned.
      RibbonUpdataEngine.NetExceptionProcess(Exception);

      }
      return aList.ToArray();
    }

    private ErrorStatus SetCurrentDbw(string filename)
    {
      // The previous database is always released before another is opened, so only one drawing is
      // held open at a time.
      ClearCurrentDbw();
      try
      {
        m_dbw = new MidaVexDatabaseWrapper(filename);
        if (m_dbw.ErrorStatus == ErrorStatus.OK)
        {
          // Xref transactions are started so that xref databases can be read, as
          // ExtractXrefFileName does.
          m_dbw.StartXrefDatabaseTransactions();
        }
      }
      catch (System.Exception ex)
      {
        RibbonUpdataEngine.NetExceptionProcess(ex);
        return ErrorStatus.NotApplicable;
      }
      if (m_dbw.ErrorStatus == ErrorStatus.OK)
      {
        // The block cache is per database, since ObjectIds are valid only within the database that
        // issued them.
        m_cachedBlockData = new Dictionary<ObjectId, List<MidaVexExtractedData>>();
      }
      return m_dbw.ErrorStatus;
    }

    private void ClearCurrentDbw()
    {
      if (m_dbw != null)
      {
        m_dbw.Dispose();
        m_dbw = null;
      }
      m_cachedBlockData = null;
    }

    private void ResetState()
    {
      ClearCurrentDbw();
      m_extractedData = null;
      m_allTypeDescriptors = null;
      m_fileUnitInfos = null;
      m_typeMap = null;
      m_cachedBlockData = null;

      m_progressEventArgs.Reset();
    }

    private bool HasProgressEventHandler()
    {
      if (OnProgress == null)
        return false;

      // An event with zero subscribers is null, so the invocation-list check adds nothing beyond
      // the null test.
      Delegate[] handlers = OnProgress.GetInvocationList();
      return handlers != null && handlers.Length > 0;
    }

    private bool NotifyProgress()
    {
      if (OnProgress != null && m_progressEventArgs != null)
      {
        OnProgress(this, m_progressEventArgs);
        // A handler cancels by setting CancelExport on the shared args; false stops the caller.
        return (m_progressEventArgs.CancelExport == false);
      }

      return true;
    }
    #endregion

    // ------------------------------------------------------------
    #region "Extract Property Data"

    /// <summary>
    /// Extracting the selected types and selected properties from the specified dwg.
    /// MUST call CollectTypesAndProperties first.
    /// </summary>
    public bool ExtractPropertyData(string rootdir)
    {
      try
      {
        // Clear the current and filter selected type map
        m_typeMap = new Dictionary<string, IMidaVexObjectTypeDef>();
        foreach (IMidaVexObjectTypeDef type in Settings.SelectedTypesAndProperties)
        {
          m_typeMap[type.GlobalName] = type;
        }

        m_isHaveNonUniformBlocks = false;

        bool isReportProgress = HasProgressEventHandler();
        if (isReportProgress)
        {
          m_progressEventArgs.CancelExport = false;

          if (Settings.SelectedObjects.Count > 0)
          {
            m_progressEventArgs.TotalFileNum = 1;
            m_progressEventArgs.FileName = Settings.DrawingList.CurrentFile.Resolve(rootdir);
          }
          else
          {
            m_progressEventArgs.TotalFileNum = Settings.DrawingList.GetFileCount(rootdir);
            var enumer = Settings.DrawingList.GetEnumerator(rootdir);
            while (enumer.MoveNext())
            {
              m_progressEventArgs.FileName = enumer.Current.FullName;
              break;
            }
          }
          m_progressEventArgs.CurFileNum = 1;

          if (!NotifyProgress())
            return false;
        }

        // Create extracted data
        m_extractedData = CreateExtractedDataTable();

        MidaVexDwgPropsCache.Clear();
        MidaVexIfcMapCache.Clear();

        var extractedDataList = new List<DataTable>();

        // extract property values from current/selected dwgs
        if (Settings.SelectedObjects.Count > 0)
        {
          try
          {
            var dataTable = ExtractPropertyDataFromFile(Settings.DrawingList.CurrentFile.Resolve(rootdir), rootdir);
            if (dataTable == null)
              return false;
            extractedDataList.Add(dataTable);
          }
          catch (MidaVexUserCancelExtractException)
          {
            // User cancel
            return false;
          }
          catch (System.Exception ex)
          {
              RibbonUpdataEngine.NetExceptionProcess(ex);

          }
        }
        else
        {
          // export all selected dwgs
          int i = 0;
          var fileEnumerator = Settings.DrawingList.GetEnumerator(rootdir);
          while (fileEnumerator.MoveNext())
          {
            var filename = fileEnumerator.Current.FullName;
            if (isReportProgress)
            {
              m_progressEventArgs.CurFileNum = ++i;
              m_progressEventArgs.FileName = filename;
              if (!NotifyProgress())
                return false;	//user cancel
            }

            // Missing files are skipped silently but still counted in the progress numbering.
            if (File.Exists(filename) == false)
              continue;

            try
            {
              var dataTable = ExtractPropertyDataFromFile(filename, rootdir);
              if (dataTable != null)
                extractedDataList.Add(dataTable);
            }
            catch (MidaVexUserCancelExtractException)
            {
              return false;
            }
            catch (System.Exception ex) 
            {
              RibbonUpdataEngine.NetExceptionProcess(ex);

            }
          }
        }

        // merge/copy all rows into m_exportData;
        foreach (DataTable table in extractedDataList)
        {
          foreach (DataRow row in table.Rows)
          {
            try
            {
              m_extractedData.ImportRow(row);
            }
            catch (System.Exception ex)
            {
              RibbonUpdataEngine.NetExceptionProcess(ex);

            }
          }
        }
        // A handler may set CancelExport during the last notification without a further check, so
        // cancellation is read once more here.
        return isReportProgress ? (m_progressEventArgs.CancelExport == false) : true;
      }
      catch (EvnoTec.ZaldeLix.Runtime.Exception)
      {
      }
      catch (System.Exception ex) 
      {
      RibbonUpdataEngine.NetExceptionProcess(ex);

      }
      // Any failure, including a swallowed ZaldeLix runtime exception, leaves no partial result.
      m_extractedData = null;
      return false;
    }

    private DataTable ExtractPropertyDataFromFile(string filename, string rootdir)
    {
      // Clone copies only the schema, not the rows. Each file fills its own table, and
      // ExtractPropertyData merges them afterwards with ImportRow.
      var table = m_extractedData.Clone();
      bool bReportProgress = HasProgressEventHandler();
      try
      {
        if (SetCurrentDbw(filename) != ErrorStatus.OK)
          return null;

        var trans = CurrentDb.ReadOnlyTransaction;

        MidaVexDwgPropsCache.GetInfo(CurrentDb.db);

        // calculate property value conversion rate
        UnitsValue fileUnits = CurrentDb.db.Insunits;
        UnitsValue curUnits = EvnoTec.ZaldeLix.DatabaseServices.HostApplicationServices.WorkingDatabase.Insunits;
        // No conversion when either unit is undefined, both match, or the drawing is flagged AMEP;
        // AMEP values are taken as already in working units. Otherwise, for example, inches to
        // millimetres gives a factor of 25.4.
        if (fileUnits == UnitsValue.Undefined || curUnits == UnitsValue.Undefined || fileUnits == curUnits || CurrentDb.IsAmepDrawing)
          m_unitsFactor = 1.0; // same units or unknown units then no conversions
        else
          m_unitsFactor = Utils.GetUnitsConversion(fileUnits, curUnits);
        // Collect xref file names.
        ExtractXrefFileName(CurrentDb.db, rootdir);

		ObjectIdCollection idsToExport = GetEntitiesToExtractFrom(CurrentDb);
        for(var j = 0; j < idsToExport.Count; j++)
        {
          ObjectId id = idsToExport[j];

          if(bReportProgress)
          {
            if (!NotifyProgress())
              throw new MidaVexUserCancelExtractException();
          }
          List<MidaVexExtractedData> extractedDataList = new List<MidaVexExtractedData>();
          try
          {
            // A false result skips only this object's rows; the loop goes on with the next id.
            if (!ExtractPropertyDataFromObject(id, extractedDataList))
              continue;
          }
          catch (MidaVexUserCancelExtractException ex)
          {
            // Cancellation is rethrown so it is not treated as a per-object failure and skipped
            // like other exceptions below.
            throw ex;
          }
          catch (System.Exception ex)
          {
           RibbonUpdataEngine.NetExceptionProcess(ex);
            continue;
          }

          foreach (var extractedData in extractedDataList)
          {
            var row = table.NewRow();
            // set filed values                        
            foreach (var pair in extractedData.NameValuePairs)
              row[pair.Key] = pair.Value;
            // set object id path
            StringBuilder hsb = new StringBuilder(extractedData.IdPath.Count * 20);
            foreach (var idd in extractedData.IdPath)
            {
              if (hsb.Length > 0) hsb.Append(" ");
              hsb.Append(idd.Handle.ToString());
            }
            // The handle path lists handles separated by spaces, outermost first. For example, an
            // entity inside a block inserted in model space yields "<insert handle> <entity
            // handle>".
            row["ZcDxHandleData"] = hsb.ToString();

            table.Rows.Add(row);
          }
        }
        return table;
      }
      finally
      {
        ClearCurrentDbw();
      }
    }

    /// <summary>
    /// Extract property values of block and its content block table records.
    /// </summary>
    /// <param name="id"> the object id</param>
    /// <param name="results">the extracted data list</param>
    /// <returns>true if success, otherwise return false</returns>
    private bool ExtractPropertyDataFromObject(ObjectId id, List<MidaVexExtractedData> results)
    {
      try
      {
        List<ObjectId> processedBtrs = new List<ObjectId>();

        var trans = CurrentDb.ReadOnlyTransaction;
        var obj = trans.GetObject(id);
        var ent = obj as Entity;
        // Invisible top-level entities count as success with no rows, so the caller does not treat
        // them as failures.
        if (ent != null && !ent.Visible)
          return true; // invisible entities are ignored.

        List<ObjectId> objectPath = new List<ObjectId>();
        objectPath.Add(id);
        Dictionary<string, object> extDataMap = null;
        try
        {
          // A failure reading this object's own values drops only its own row; nested block
          // contents are still extracted below.
          extDataMap = ExtractPropertyValues(obj);
        }
        catch (System.Exception ex)
        {
          // property exception for some property values of an object.
          extDataMap = null;
        RibbonUpdataEngine.NetExceptionProcess(ex);
        }

        if (extDataMap != null)
        {
          var data = new MidaVexExtractedData(extDataMap, objectPath);
          results.Add(data);
        }

        var blockRef = obj as BlockReference;
        // Nested contents are walked only for block references that pass IsDesirableBlockRef;
        // other objects yield at most their own row.
        if (blockRef == null || !IsDesirableBlockRef(blockRef))
          return true;

        var nestedData = new List<MidaVexExtractedData>();
        if (!ExtractPropertyDataFromBlockTableRecord(
          blockRef.BlockTableRecord, processedBtrs, nestedData, blockRef.BlockTransform))
        {
          return false;
        }

        foreach (var data in nestedData)
        {
          MidaVexExtractedData mergedData = new MidaVexExtractedData(data, objectPath);
          results.Add(mergedData);
        }

        return true;
      }
      catch (MidaVexUserCancelExtractException ex)
      {
        throw ex;
      }
      catch (System.Exception ex)
      {
        RibbonUpdataEngine.NetExceptionProcess(ex);
        return false;
      }
    }

    private void ExtractXrefFileName(Database db, string rootdir)
    {
      var trans = CurrentDb.ReadOnlyTransaction;

      if (db == null)
      {
        throw new EvnoTec.ZaldeLix.Runtime.Exception(ErrorStatus.NoDatabase);
      }
      BlockTable table = trans.GetObject(db.BlockTableId) as BlockTable;
      if (table == null)
      {
        return;	// this may occur when one of xref file is corrupted.
      }

      foreach (ObjectId blockId in table)
      {
        BlockTableRecord blockTableRecord = trans.GetObject(blockId) as BlockTableRecord;
        if (blockTableRecord == null)
          continue;
        if (blockTableRecord.IsAnonymous || blockTableRecord.IsLayout)
          continue;
        if (!blockTableRecord.IsFromExternalReference)
          continue;

        // false keeps the xref unresolved; only already-loaded xref databases contribute file
        // names.
        Database xdb = blockTableRecord.GetXrefDatabase(false);	//Won't resolve external references if invoked at alien thread.
        if (xdb != null)
        {
          var fiXref = new MidaVexFileInfo(rootdir, xdb.Filename);
          // Xref files found during extraction are added to the drawing list.
          m_settings.DrawingList.AddXrefFile(fiXref);
        }
      }
    }

    /// <summary>
    /// Extracting property value from the specified block table record id
    /// and any of block references it contains.
    /// </summary>
    /// <param name="btrId">the block table record id</param>
    /// <param name="processedBtrs">the processed block table records</param>
    /// <param name="results">MidaVexExtractedData list</param>
    /// <param name="transform">amendatory matrix, default is Matrix3d.Identity</param>
    /// <returns>true if success, otherwise return false</returns>
    private bool ExtractPropertyDataFromBlockTableRecord(ObjectId btrId,
      List<ObjectId> processedBtrs, List<MidaVexExtractedData> results, Matrix3d transform)
    {
      bool bReportProgress = HasProgressEventHandler();

      processedBtrs.Add(btrId);
      try
      {
        // recursive iterate all objects in the table
        var trans = CurrentDb.ReadOnlyTransaction;

        var btr = trans.GetObject(btrId) as BlockTableRecord;
        if (btr == null)
          return false;

        List<ObjectId> objectPath = new List<ObjectId>() { btrId };
        foreach (ObjectId id in btr)
        {
          if (bReportProgress)
          {
            if (!NotifyProgress())
              throw new MidaVexUserCancelExtractException();
          }

          var obj = trans.GetObject(id);
          var ent = obj as Entity;
          if (ent != null && !ent.Visible)
            continue; // ignore invisible entities.

          objectPath.Add(id);
          try
          {
            var extDataMap = ExtractPropertyValues(obj, transform);
            if(extDataMap != null)
            {
              var data = new MidaVexExtractedData(extDataMap, objectPath);
              results.Add(data);
            }

            var blockRef = obj as BlockReference;
            if (blockRef == null || !IsDesirableBlockRef(blockRef))
              continue;
            // Transforms compose from the outside in: the nested insert's own BlockTransform is
            // premultiplied by the accumulated parent transform, so values are reported in the
            // frame of the top-level reference.
            var nestedTransform = blockRef.BlockTransform.PreMultiplyBy(transform);
            var nestedBtr = blockRef.BlockTableRecord;
            // processedBtrs holds only the records on the current recursion path, not every record
            // seen. A block that contains itself is cut off here, while the same block reached
            // from two different parents is still extracted both times.
            if (processedBtrs.Contains(nestedBtr))
              continue;

            // extract properties of nested block table record
            var nestedData = new List<MidaVexExtractedData>();
            if (!ExtractPropertyDataFromBlockTableRecord(nestedBtr,
              processedBtrs, nestedData, nestedTransform))
            {
              return false;
            }
            foreach (var data in nestedData)
            {
              MidaVexExtractedData mergedData = new MidaVexExtractedData(data, objectPath);
              results.Add(mergedData);
            }
          }
          finally
          {
            // Every id pushed onto objectPath above is popped here on all exits, including
            // continue and return, so the path never carries a sibling's id.
            objectPath.RemoveAt(objectPath.Count - 1);
          }
        }

        return true;
      }
      finally
      {
        // Popping in finally keeps processedBtrs equal to the current path even when a cancel
        // exception or an early false return unwinds the recursion.
        processedBtrs.RemoveAt(processedBtrs.Count - 1);
      }
    }

    private Dictionary<string, object> ExtractPropertyValues(DBObject obj)
    {
      Matrix3d identity = Matrix3d.Identity;
      return ExtractPropertyValues(obj, identity);
    }

    /// <summary>
    /// Extract all property values from the specified object
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="trans"></param>
    /// <returns>Dictionary</returns>
    private Dictionary<string, object> ExtractPropertyValues(DBObject obj, Matrix3d trans)
    {
      IMidaVexObjectTypeDef typeDef = FindBestTypeDescriptor(obj);
      if (typeDef == null)
        return null;

      // m_unitsFactor is the factor set for the current file in ExtractPropertyDataFromFile, so
      // this must run only after that setup.
      Dictionary<string, object> values = typeDef.GetAllPropValues(obj, m_unitsFactor, trans);

      //guess property type based on property value.
      //because per type defined property maybe not the same for each entity.
      foreach (var pair in values)
      {
        var value = pair.Value;
        if (value != null)
          m_extractedData.Columns[pair.Key].DataType = value.GetType();
      }

      return values;
    }

    private IMidaVexObjectTypeDef FindBestTypeDescriptor(DBObject obj)
    {
      IMidaVexObjectTypeDef typeDesc = null;
      // Tables derive from BlockReference, but they are excluded so they are looked up by class
      // like ordinary entities.
      if (obj is BlockReference && !(obj is Table))
      {
        BlockReference br = (obj as BlockReference);
        string key = null;

        string name;
        bool bKnown;
        if (MidaVexIfcUtils.IsIfcBlockReference(br, out name, out bKnown))
        {
          if (!bKnown)
            return null; // Only known IFC type will be exported

          key = MidaVexIfcTypeDef.GetKeyName(name);
        }
        else if (!br.Name.StartsWith("*T", StringComparison.Ordinal))
        {
          // T blocks should be ignored, as well
          // Get the dynamic block's name if dynamic block, or its normal name
          ObjectId id = br.IsDynamicBlock ? br.DynamicBlockTableRecord : br.BlockTableRecord;

          var trans = CurrentDb.ReadOnlyTransaction;
          var btr = trans.GetObject(id) as BlockTableRecord;

          if (btr != null)
            key = MidaVexBlockReferenceTypeDef.GetKeyName(btr.Name);
        }
        else
          return null;	// Ignore T blocks

        // Only types present in m_typeMap, the selected types, produce rows; an empty key also
        // yields null.
        if (string.IsNullOrEmpty(key) || !m_typeMap.TryGetValue(key, out typeDesc))
          return null; // a block that is not exported, or not known/supported
      }
      else
      {
        // get the best-match type not only excatly same type.
        string keyName = MidaVexObjectTypeDef.GetKeyName(obj.GetRXClass());
        // The lookup is by the object's exact class key; a class not among the selected types
        // gives null, and the object is skipped.
        m_typeMap.TryGetValue(keyName, out typeDesc);
      }

      return typeDesc;
    }

    /// <summary>
    /// Check if the BlockReference is to be exported as one of standard types.
    /// </summary>
    /// <param name="blockRef">the block reference</param>
    /// <returns></returns>
    private bool IsDesirableBlockRef(BlockReference blockRef)
    {
      if (blockRef == null || !blockRef.Visible)
        return false;

      var trans = CurrentDb.ReadOnlyTransaction;
      var btr = trans.GetObject(blockRef.BlockTableRecord) as BlockTableRecord;
      if (btr == null || btr.IsLayout)
        return false;

      // Anonymous records are walked only when the insert is dynamic; other anonymous blocks such
      // as hatches or dimensions are skipped.
      if (btr.IsAnonymous && !blockRef.IsDynamicBlock)
        return false;

      // Xref-based blocks are controlled by the XrefDependent flag and ordinary blocks by the
      // Nested flag.
      var isDesirableBlock = btr.IsFromExternalReference ?
        Settings.ExtractFlags.HasFlag(ExtractFlags.XrefDependent) :
        Settings.ExtractFlags.HasFlag(ExtractFlags.Nested);

      if (isDesirableBlock)
      {
        //if property values is needed, use matrix to transform.
        if (!blockRef.ScaleFactors.IsProportional())
        {
          m_isHaveNonUniformBlocks = true;
          return false;
        }
          
      }

      return isDesirableBlock;
    }

    private DataTable CreateExtractedDataTable()
    {
      DataTable table = new DataTable();
      // The three ZcDx columns are fixed. ExtractPropertyDataFromFile writes "ZcDxHandleData" by
      // name, so renaming them breaks the row fill.
      table.Columns.Add("ZcDxHandleData", GetDataTableType(typeof(string)));
      table.Columns.Add("ZcDxObjectTypeGlobalName", GetDataTableType(typeof(string)));
      DataColumn dataColumn = new DataColumn();
      dataColumn.ColumnName = "ZcDxObjectTypeName";
      dataColumn.Caption = MidaVexRes.IDS_ZALDELIX_OBJECT_TYPE_NAME;
      dataColumn.DataType = typeof(string);
      table.Columns.Add(dataColumn);

      // create table columns from all selected properties
      HashSet<string> set = new HashSet<string>();
      foreach (IMidaVexObjectTypeDef type in Settings.SelectedTypesAndProperties)
      {
        foreach(var pair in type.PropertyMap)
        {
          var property = pair.Value;

          // Properties shared by several types map to one column keyed by GlobalName. A user
          // alias, when set, overrides the display caption.
          if (!set.Contains(property.GlobalName))
          {
            set.Add(property.GlobalName);

            string name;
            if(Parent.WizardSettings.PropertyNameAlias.TryGetValue(property.GlobalName, out name))
            {
              table.Columns.Add(property.GlobalName).Caption = name;
            }
            else
            {
              table.Columns.Add(property.GlobalName).Caption = property.DisplayName;
            }
          }
        }
      }

      return table;
    }

    private Type GetDataTableType(Type type)
    {
      if (null == type)
        return typeof(string);

      // Non-primitive types and bool are stored as strings; numeric primitives keep their own
      // type.
      if (type.IsPrimitive == false || type == typeof(bool))
        return typeof (string);

      return type;
    }

    /// <summary>
    /// Get a set of entity ids which need be extracted.
    /// </summary>
    /// <param name="dbw">the database wrapper</param>
    /// <returns>Collection of ObjectIds.</returns>
    private ObjectIdCollection GetEntitiesToExtractFrom(MidaVexDatabaseWrapper dbw)
    {
      ObjectIdCollection ids = new ObjectIdCollection();

      // IF it has selected objects, only extract these objects
      if (Settings.SelectedObjects.Count > 0)
      {
        // object id is dbid, so we need transfer it from handle to dbid.
        foreach (Handle handle in Settings.SelectedObjects)
        {
          // Selected objects are stored as handles, which stay stable across sessions, and are
          // mapped to ids of the open database here. Handles that no longer resolve are dropped.
          ObjectId id = dbw.db.GetObjectId(false, handle, 0);
          if (!id.IsNull && id.IsValid)
            ids.Add(id);
        }
      }
      else
      {
        var trans = dbw.ReadOnlyTransaction;
        var geoObjId = dbw.GeoObjectId;

        // otherwise extract entities from selected layout(model space or paper space)
        ObjectIdCollection layouts = GetLayoutIds(dbw);
        for (int i = 0; i < layouts.Count; i++)
        {
          ObjectId layoutId = layouts[i];
          // The geolocation object is not a block table record, so it is added as an id itself and
          // not iterated.
          if (geoObjId.Equals(layoutId))
          {
            ids.Add(layoutId);
            continue;
          }
          var layout = trans.GetObject(layoutId) as BlockTableRecord;
          if (layout == null)
            continue;
          foreach (ObjectId id in layout)
            ids.Add(id);
        }
      }
      return ids;
    }

    private ObjectIdCollection GetLayoutIds(MidaVexDatabaseWrapper dbw)
    {
      ObjectIdCollection ids = new ObjectIdCollection();
      // With ModelSpaceOnly only model space is returned; otherwise the geolocation object, if
      // present, comes first, followed by every layout record.
      if (Settings.ExtractFlags.HasFlag(ExtractFlags.ModelSpaceOnly))
      {
        ids.Add(dbw.ModelSpaceId);
        return ids;
      }

      var trans = dbw.ReadOnlyTransaction;
      // collect object id of all layouts
      var geoId = dbw.GeoObjectId;
      if (geoId != ObjectId.Null &&
          (trans.GetObject(geoId) as GeoLocationData) != null)
        ids.Add(geoId);

      BlockTable btable = trans.GetObject(dbw.db.BlockTableId) as BlockTable;
      if (btable != null)
      {
        foreach (ObjectId id in btable)
        {
          // The cast result is used without a null check, so every entry of the block table must
          // be a BlockTableRecord.
          if ((trans.GetObject(id) as BlockTableRecord).IsLayout)
            ids.Add(id);
        }
      }
      return ids;
    }
    #endregion


    // ------------------------------------------------------------
    #region "IXmlSerializable"

    /// <summary>
    /// Gets a schema for this xml stream.
    /// </summary>
    /// <returns>This implementation return always null; Use the attribute to specify a schema file.</returns>
    public XmlSchema GetSchema()
    {
      return null;
    }

    /// <summary>
    /// Write xml node for this class.
    /// </summary>
    /// <param name="writer"></param>
    public void WriteXml(XmlWriter writer)
    {
      writer.WriteStartElement("Settings");
      if (m_settings != null)
        m_settings.WriteXml(writer);
      writer.WriteEndElement();
    }

    /// <summary>
    /// Read Xml for this class.
    /// </summary>
    /// <param name="reader"></param>
    public void ReadXml(XmlReader reader)
    {
      // The reader is expected to be on this element's start tag. Unknown child elements are
      // skipped, so extra content from other writers does not break loading.
      reader.Read(); // Read over the start element.
      while (reader.NodeType != XmlNodeType.EndElement)
      {
        if (reader.NodeType != XmlNodeType.Element)
        {
          reader.Read();
          continue;
        }

        if (reader.Name == "Settings")
        {
          if (m_settings == null)
            m_settings = new MidaVexDataExtractorSettings();
          m_settings.ReadXml(reader);
        }
        else
        {
          //Ignore
          reader.Skip();
        }
      }

      // Read past the end element.
      reader.ReadEndElement();
    }
    #endregion
  }
}
