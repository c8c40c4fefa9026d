/*
 * Wraps a drawing database for data extraction. It either borrows a database (the working one, a
 * given one, or the database of an open document that matches a file name) or reads a drawing file
 * into a database it owns and later disposes. One lazily created read-only transaction serves
 * every lookup. The index methods use it to group entity ids by runtime class into one cached
 * dictionary, which block recursion and CreateEntity also write into. Clear releases the
 * transactions, the owned database and the cached index and ids, and Attach calls it before
 * switching databases.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using cv = EvnoTec.ZaldeLix.Colors.ColorValue;
using cad = EvnoTec.ZaldeLix.ApplicationServices.Core.Application;
using ap = EvnoTec.ZaldeLix.ApplicationServices;
using db = EvnoTec.ZaldeLix.DatabaseServices;
using gi = EvnoTec.ZaldeLix.GraphicsInterface;
using g = EvnoTec.ZaldeLix.Geometry;
using ct = EvnoTec.ZaldeLix.Colors;
using ed = EvnoTec.ZaldeLix.EditorInput;
using rx = EvnoTec.ZaldeLix.Runtime;
using ui = EvnoTec.ZaldeLix.Internal.Utils;
using ui2 = EvnoTec.ZaldeLix.Internal;
using ui3 = EvnoTec.ZaldeLix.Internal.PropertyInspector.CustomPropertyProvider;
using tr = EvnoTec.ZaldeLix.TestFramework.Interactive;
using wnd = EvnoTec.ZaldeLix.Windows;
using wnd2 = EvnoTec.ZaldeLix.Windows.Data;
using EvnoTec.ZaldeLix.DatabaseServices;
using EvnoTec.ZaldeLix.Runtime;
using EvnoTec.ZaldeLix.Windows.Data;

namespace EvnoTec.ZaldeLix.MidaVex
{
  /// <summary>
  /// Wrapper class for working with Database object
  /// </summary>
  public class MidaVexDatabaseWrapper
  {
    protected db.Database m_db;
    /// <summary>
    /// True only when this wrapper must dispose m_db in Clear. TryReadDwgFile sets it, and so does
    /// Attach when autodispose is true; Detach resets it.
    /// </summary>
    protected bool m_needDispose;
    protected rx.ErrorStatus m_errorStatus;
    /// <summary>
    /// Entity ids grouped by runtime class; the cached result is reused only while requests carry
    /// the same flags as m_extractFlags.
    /// </summary>
    protected Dictionary<rx.RXClass, db.ObjectIdCollection> m_entityTypeIndex;
    protected MidaVexReadOnlyTrans m_trans;
    /// <summary>
    /// ObjectId.Null means not yet looked up.
    /// </summary>
    protected db.ObjectId m_modelSpaceId;
    protected ExtractFlags m_extractFlags;
    /// <summary>
    /// ObjectId.Null doubles as the not-yet-read marker, so a drawing without geolocation data is
    /// queried again on every access.
    /// </summary>
    protected db.ObjectId m_geoID;
    /// <summary>
    /// Read-only transactions on external reference databases; null until
    /// StartXrefDatabaseTransactions runs, and disposed by Clear.
    /// </summary>
    protected List<MidaVexReadOnlyTrans> m_xrefDbTrans;
    /// <summary>
    /// Null until IsAmepDrawing is first read; Clear does not reset it.
    /// </summary>
    protected bool? m_isAmepDrawing;

    /// <summary>
    /// Readonly transaction for this database
    /// </summary>
    public MidaVexReadOnlyTrans ReadOnlyTransaction
    {
      get
      {
        // Without a database there is nothing to open, so callers receive null instead of a
        // transaction.
        if (m_db == null)
        {
          return null;
        }
        if (m_trans == null)
        {
          // Created once and reused by every lookup until Clear disposes it.
          m_trans = new MidaVexReadOnlyTrans(m_db);
        }
        return m_trans;
      }
    }

    /// <summary>
    /// ModelSpace Blocktableref Id in the database.
    /// </summary>
    public db.ObjectId ModelSpaceId
    {
      get
      {
        if (m_modelSpaceId.IsNull)
        {
          m_modelSpaceId = SymbolUtilityServices.GetBlockModelSpaceId(m_db);
        }
        return m_modelSpaceId;
      }
    }

    /// <summary>
    /// Geolocation Object Id
    /// </summary>
    public db.ObjectId GeoObjectId
    {
      get
      {
        if (m_geoID.IsNull)
        {
          try
          {
            // Reading the geolocation object can throw; the exception is reported and the id stays
            // Null.
            m_geoID = m_db.GeoDataObject;
          }
          catch(System.Exception ex)
          {
            m_geoID = ObjectId.Null;

            RibbonUpdataEngine.NetExceptionProcess(ex);
          }
        }
        return m_geoID;
      }
    }

    /// <summary>
    /// Llast error status
    /// </summary>
    public rx.ErrorStatus ErrorStatus
    {
      get { return m_errorStatus; }
    }

    /// <summary>
    /// Database object.
    /// </summary>
    public db.Database db
    {
      get { return m_db; }
    }

    /// <summary>
    /// Is current database amep drawing
    /// </summary>
    public bool IsAmepDrawing
    {
      get
      {
        if (!m_isAmepDrawing.HasValue)
        {
          // Evaluated once per wrapper and cached.
          m_isAmepDrawing = ui.IsAmepDrawing(m_db);
        }
        return m_isAmepDrawing.GetValueOrDefault();
      }
    }

    /// <summary>
    /// Construct a new wrapper for the Data Extraction objects from current working database.
    /// </summary>
    public MidaVexDatabaseWrapper()
    {
      Attach(HostApplicationServices.WorkingDatabase, false);
    }

    /// <summary>
    /// Creates a new wrapper for the Data Extraction objects .
    /// </summary>
    /// <param name="db">Database to process.</param>
    public MidaVexDatabaseWrapper(db.Database db)
    {
      Attach(db, false);
    }

    public MidaVexDatabaseWrapper(string filename)
    {
      // Prefers a database already open as a document over reading the file again; only a database
      // read from the file is owned and disposed later.
      try
      {
        m_errorStatus = rx.ErrorStatus.OK;
        db.Database inMemdb = GetInMemoryDatabase(filename);
        if (inMemdb != null)
        {
          Attach(inMemdb, false);
        }
        else
        {
          // The return value is not checked: when it is false the wrapper holds no database and
          // ErrorStatus carries the reason.
          TryReadDwgFile(filename, FileShare.ReadWrite);
        }
      }
      catch (System.Exception e)
      {
        // Any other failure releases partial state, is reported, then rethrown to the caller.
        Clear();
        RibbonUpdataEngine.NetExceptionProcess(e);
        throw e;
      }
    }

    /// <summary>
    /// Builds the class-to-ids index from the given handles, or returns the cached index when flags
    /// match. Block references can also pull in the contents of their block definitions through
    /// CollectTypeInBlockTableRecord, which writes into the same dictionary.
    /// </summary>
    internal Dictionary<rx.RXClass, db.ObjectIdCollection> GetEntityTypeIndex(List<db.Handle> selectedObjects, ExtractFlags flags)
    {
      if (selectedObjects == null)
      {
        throw new NullReferenceException("Selected objects are empty");
      }

      // The cache key is only the flags, not the handle list, so a second call with other handles
      // but the same flags returns the first result.
      if (flags == m_extractFlags && m_entityTypeIndex != null)
      {
        return m_entityTypeIndex;
      }

      // Sized to the number of registered runtime classes, an upper bound on distinct keys.
      m_entityTypeIndex = new Dictionary<rx.RXClass, db.ObjectIdCollection>(rx.SystemObjects.ClassDictionary.Count);

      var trans = ReadOnlyTransaction;

      rx.RXClass lastRXClass = null;
      db.ObjectIdCollection lastIdCollection = null;

      foreach (var handle in selectedObjects)
      {
        // Handles that do not resolve in this database produce ids whose objects fail the casts
        // below and are skipped.
        var id = db.GetObjectId(false, handle, 0);

        rx.RXClass rxClass;
        db.ObjectIdCollection ids;

        // The geolocation object is not an Entity, so it takes its own branch and bypasses the
        // block checks and the last-class shortcut.
        if(id.Equals(GeoObjectId))
        {
          var geoloc = trans.GetObject(id) as GeoLocationData;
          if (geoloc == null) { continue; }
          rxClass = geoloc.GetRXClass();
        }
        else
        {
          var ent = trans.GetObject(id) as Entity;
          if (ent == null) { continue; }
          rxClass = ent.GetRXClass();
          if (rxClass == null) { continue; }

          // Exact type test: subclasses of BlockReference do not take this branch.
          if (ent.GetType() == typeof(BlockReference))
          {
            var br = ent as BlockReference;
            // The dynamic block definition is used so that contents of dynamic block instances are
            // indexed under their base definition.
            var btr = trans.GetObject(br.DynamicBlockTableRecord) as BlockTableRecord;
            if (btr != null && IsDesirableBlockTableRecordToExtractSubEntities(btr, flags))
            {
              CollectTypeInBlockTableRecord(trans, btr, flags, null);
            }
            // The definition may be expanded even when the reference itself is excluded; for
            // example an external reference with Nested set but Xref unset yields its inner
            // entities but not the reference.
            if (!IsDesirableBlockReference(br, flags))
            {
              continue;
            }
          }

          // Runs of the same class skip the dictionary lookup; e.g. Line, Line, Circle does one
          // lookup for the first Line, appends the second directly, then looks up Circle.
          if(rxClass == lastRXClass && lastIdCollection != null)
          {
            lastIdCollection.Add(id);
            continue;
          }
        }

        if (!m_entityTypeIndex.TryGetValue(rxClass, out ids))
        {
          ids = new db.ObjectIdCollection();
          m_entityTypeIndex[rxClass] = ids;
        }

        ids.Add(id);
        lastRXClass = rxClass;
        lastIdCollection = ids;
      }

      // Recorded only after a successful build, so an exception leaves the old flags paired with
      // the partially filled dictionary.
      m_extractFlags = flags;

      return m_entityTypeIndex;
    }

    /// <summary>
    /// Gathers candidate handles from the whole database according to flags, then delegates to the
    /// handle-based overload, which caches the result.
    /// </summary>
    internal Dictionary<rx.RXClass, db.ObjectIdCollection> GetEntityTypeIndex(ExtractFlags flags)
    {
      if (m_db == null)
      {
        throw new NullReferenceException("drawing db not initialized");
      }

      if (flags == m_extractFlags && m_entityTypeIndex != null)
      {
         return m_entityTypeIndex;
      }

      List<db.Handle> selected = new List<db.Handle>();

      var trans = ReadOnlyTransaction;

      // The geolocation object goes first so it is indexed alongside entities.
      if (!GeoObjectId.IsNull)
      {
        var ent = trans.GetObject(GeoObjectId) as GeoLocationData;
        if (ent != null)
        {
          selected.Add(GeoObjectId.Handle);
        }
      }

      var bt = trans.GetObject(m_db.BlockTableId) as BlockTable;
      if (bt == null)
      {
        return GetEntityTypeIndex(selected, flags);
      }

      // Block-only mode indexes block references instead of layout contents.
      if (flags.HasFlag(ExtractFlags.ExtractBlockOnly))
      {
        using (var bti = bt.GetEnumerator())
        {
          while (bti.MoveNext())
          {
            var btr = trans.GetObject(bti.Current) as BlockTableRecord;
            // Skips layouts, external-reference-dependent definitions, and anonymous definitions
            // whose names do not start with *U.
            if (btr == null || btr.IsLayout || btr.IsDependent
                || (btr.IsAnonymous && !btr.Name.StartsWith("*U", StringComparison.Ordinal)))
            {
              if (btr != null)
              {
                btr.Dispose();
              }
              continue;
            }
            // Both arguments true; the set of ids returned depends on the library's handling of
            // these flags.
            ObjectIdCollection blkRefIds = btr.GetBlockReferenceIds(true, true);
            for (int i = 0; i < blkRefIds.Count; i++)
            {
              ObjectId id = blkRefIds[i];
              // Ids are assumed grouped by database, so the first id from another database ends
              // the scan of this definition.
              if (id.OriginalDatabase != m_db)
              {
                break;
              }
              BlockReference blkRef = trans.GetObject(id) as BlockReference;
              if (blkRef == null)
              {
                continue;
              }
              ObjectId ownerId = blkRef.OwnerId;
              BlockTableRecord owner = trans.GetObject(ownerId) as BlockTableRecord;
              if (owner != null)
              {
                // References owned by definitions whose names start with *T are left out, and
                // Contains prevents a reference from being added twice; it scans the list, so cost
                // grows with the number already collected.
                if (!owner.Name.StartsWith("*T", StringComparison.Ordinal)
                  && !selected.Contains(id.Handle))
                {
                  selected.Add(id.Handle);
                }
                owner.Dispose();
              }
              blkRef.Dispose();
            }
            btr.Dispose();
          }
        }
      }
      else
      {
        using (var bti = bt.GetEnumerator())
        {
          while (bti.MoveNext())
          {
            var btr = trans.GetObject(bti.Current) as BlockTableRecord;
            // Keeps only layout records; with ModelSpaceOnly, paper-space layouts are dropped too.
            if (btr == null
                || (!btr.IsLayout
                    || (!SymbolUtilityServices.IsBlockModelSpaceName(btr.Name) && flags.HasFlag(ExtractFlags.ModelSpaceOnly))))
            {
              if (btr != null)
              {
                btr.Dispose();
              }
              continue;
            }
            // We use a foreach loop here to enumerate the btr.
            foreach (db.ObjectId id in btr)
            {
              selected.Add(id.Handle);
            }
            btr.Dispose();
          }
        }
      }

      return GetEntityTypeIndex(selected, flags);
    }

    /// <summary>
    /// Recursively adds the entities of a block definition to m_entityTypeIndex, following nested
    /// references when their definitions qualify. btrStack holds the names of definitions currently
    /// being descended into; a reference whose definition is already on it is skipped entirely,
    /// which stops endless recursion on cyclic nesting.
    /// </summary>
    private void CollectTypeInBlockTableRecord(MidaVexReadOnlyTrans trans, db.BlockTableRecord btr, ExtractFlags flags, Stack<string> btrStack)
    {
      if (btrStack == null)
      {
        // The top-level call passes null, so the outermost definition's name is never on the
        // stack.
        btrStack = new Stack<string>();
      }

      rx.RXClass lastRXClass = null;
      db.ObjectIdCollection lastIdCollection = null;

      using (var bti = btr.GetEnumerator())
        while (bti.MoveNext())
        {
          db.ObjectId id = bti.Current;

          var ent = trans.GetObject(id) as db.Entity;
          if (ent == null)
          {
            continue;
          }

          rx.RXClass rxClass = ent.GetRXClass();
          if (rxClass == null)
          {
            continue;
          }

          if (ent.GetType() == typeof(db.BlockReference))
          {
            var br = ent as db.BlockReference;
            var brBtr = trans.GetObject(br.DynamicBlockTableRecord) as db.BlockTableRecord;
            if (brBtr != null && IsDesirableBlockTableRecordToExtractSubEntities(brBtr, flags))
            {
              if (btrStack.Contains(brBtr.Name))
              {
                continue;
              }
              btrStack.Push(brBtr.Name);
              CollectTypeInBlockTableRecord(trans, brBtr, flags, btrStack);
              btrStack.Pop();
            }
            if (!IsDesirableBlockReference(br, flags))
            {
              continue;
            }
          }

          // rxClass is non-null here, so a match implies lastIdCollection was set on an earlier
          // pass.
          if (rxClass == lastRXClass)
          {
            lastIdCollection.Add(id);
            continue;
          }
          else
          {
            db.ObjectIdCollection ids;

            if (!m_entityTypeIndex.TryGetValue(rxClass, out ids))
            {
              ids = new db.ObjectIdCollection();
              m_entityTypeIndex[rxClass] = ids;
            }

            ids.Add(id);
            lastRXClass = rxClass;
            lastIdCollection = ids;
          }
        }
    }

    /// <summary>
    /// Decides whether a block definition's contents should be indexed: anonymous never; layouts
    /// yes, except paper spaces under ModelSpaceOnly; external references only with XrefDependent;
    /// other definitions only with Nested.
    /// </summary>
    internal static bool IsDesirableBlockTableRecordToExtractSubEntities(db.BlockTableRecord btr, ExtractFlags flags)
    {
      if (btr == null)
      {
        return false; //comply with guideline CA1062: Validate arguments of public methods
      }
      if (btr.IsAnonymous)
      {
        return false;
      }
      if (btr.IsLayout)
      {
        if (flags.HasFlag(ExtractFlags.ModelSpaceOnly)
            && btr.Name != SymbolUtilityServices.BlockModelSpaceName)
        {
          return false;
        }
        return true;
      }
      if (btr.IsFromExternalReference)
      {
        return flags.HasFlag(ExtractFlags.XrefDependent);
      }
      return flags.HasFlag(ExtractFlags.Nested);
    }

    /// <summary>
    /// Decides whether a reference itself is indexed, judged by its plain (non-dynamic) block
    /// definition: layouts never, external references only with Xref, dependent definitions only
    /// with XrefDependent, others always.
    /// </summary>
    private bool IsDesirableBlockReference(db.BlockReference blockRef, ExtractFlags flags)
    {
      if (blockRef == null)
      {
        return false; //comply with guideline CA1062: Validate arguments of public methods
      }

      db.BlockTableRecord btr = ReadOnlyTransaction.GetObject(blockRef.BlockTableRecord) as db.BlockTableRecord;
      if (btr == null || btr.IsLayout)
      {
        return false;
      }

      if (btr.IsFromExternalReference)
      {
        return flags.HasFlag(ExtractFlags.Xref);
      }

      return !btr.IsDependent || flags.HasFlag(ExtractFlags.XrefDependent);
    }

    /// <summary>
    /// Indexes every entity of every block definition except those named with a *T prefix, ignoring
    /// flags. It does nothing if any index already exists and does not touch m_extractFlags.
    /// </summary>
    private void BuildEntityTypeIndex()
    {
      if (m_db == null)
      {
        throw new NullReferenceException("drawing db not initialized");
      }

      // Check if index was already built
      if (m_entityTypeIndex != null)
      {
        return;
      }

      m_entityTypeIndex = new Dictionary<rx.RXClass, db.ObjectIdCollection>(rx.SystemObjects.ClassDictionary.Count);

      var trans = ReadOnlyTransaction;

      var blkTbl = trans.GetObject(m_db.BlockTableId) as db.BlockTable;
      if (blkTbl == null)
      {
        return;
      }

      rx.RXClass lastRXClass = null;
      db.ObjectIdCollection lastIdCollection = null;

      using (var bti = blkTbl.GetEnumerator())
      {
        while (bti.MoveNext())
        {
          var btr = trans.GetObject(bti.Current) as db.BlockTableRecord;
          if (btr == null || btr.Name.StartsWith("*T", StringComparison.Ordinal))
          {
            continue;
          }

          using (var btri = btr.GetEnumerator())
          while (btri.MoveNext())
          {
            var ent = trans.GetObject(btri.Current) as db.Entity;
            if (ent == null)
            {
              continue;
            }

            rx.RXClass rxClass = ent.GetRXClass();
            if (rxClass == null)
            {
              continue;
            }

            if (rxClass == lastRXClass)
            {
              lastIdCollection.Add(btri.Current);
              continue;
            }
            else
            {
              db.ObjectIdCollection ids;

              if (!m_entityTypeIndex.TryGetValue(rxClass, out ids))
              {
                ids = new db.ObjectIdCollection();
                m_entityTypeIndex[rxClass] = ids;
              }

              ids.Add(btri.Current);
              lastRXClass = rxClass;
              lastIdCollection = ids;
            }
          }
        }
      }
    }

    private bool TryReadDwgFile(string filename, FileShare mode)
    {
      try
      {
        // Set before reading, so the Clear in the catch block also disposes a partly read
        // database.
        m_needDispose = true;

        //Executed in the UI (primary) thread
        MidaVexSynchronizationContext.Send(() =>
          {
            m_db = new db.Database(false, true);

            ui.TryReadDwgFile(m_db, filename, mode, true, null);

            ui.TryResolveXrefs(m_db, false, false);
          }
        );

        return true;
      }
      catch (System.Exception ex)
      {
        RibbonUpdataEngine.NetExceptionProcess(ex);

        Clear();

        // These known file errors give a soft failure: Clear has already run, so the wrapper has
        // no database and ErrorStatus records the reason. Every other exception is rethrown.
        if (ex is rx.Exception)
        {
          m_errorStatus = (ex as rx.Exception).ErrorStatus;

          switch (m_errorStatus)
          {
            case rx.ErrorStatus.FileSharingViolation:
            case rx.ErrorStatus.FilePasswordProtected:
            case rx.ErrorStatus.CorruptDxfFile:
            case ErrorStatus.NotZwdwgFile:
            case rx.ErrorStatus.MissingDxfSection:
              return false;
          }
        }

        throw ex;
      }
    }

    /// <summary>
    /// Frees resources used by the unmanaged object.
    /// </summary>
    public void Dispose()
    {
      Clear();
    }

    /// <summary>
    /// Clear all objects that were potentially stored/cached inside.
    /// </summary>
    public void Clear()
    {
      // Order matters: transactions are disposed before the database they read from.
      if (m_trans != null)
      {
        m_trans.Dispose();
        m_trans = null;
      }
      if (m_xrefDbTrans != null)
      {
        foreach (var xrefTrans in m_xrefDbTrans)
        {
          if (xrefTrans != null)
          {
            xrefTrans.Dispose();
          }
        }
        m_xrefDbTrans = null;
      }
      // Only an owned database is disposed, on the primary thread; disposal errors are swallowed
      // so the fields below are still reset.
      if (m_needDispose)
      {
        m_needDispose = false;
        if (m_db != null)
        {
          try
          {
            MidaVexSynchronizationContext.Send(() => m_db.Dispose());
          }
          catch
          {
            //ignore errors
          }
        }
      }

      m_entityTypeIndex = null;
      m_modelSpaceId = ObjectId.Null;
      m_geoID = ObjectId.Null;
      m_db = null;
    }

    /// <summary>
    /// Attaches the unmanaged object to a managed wrapper.
    /// </summary>
    /// <param name="db">Database to process.</param>
    /// <param name="autodispose">If true, the unmanaged object will be destroyed in the destructor of the managed
    /// wrapper.</param>
    public void Attach(db.Database db, bool autodispose)
    {
      // Releases the previous database and caches first, so indexes and ids are never mixed across
      // databases.
      Clear();
      m_needDispose = autodispose;
      m_db = db;
    }

    /// <summary>
    /// Detaches from the unmanaged object.
    /// </summary>
    public void Detach()
    {
      m_needDispose = false;
      m_db = null;
    }

    /// <summary>
    /// Returns the database of the first open document that refers to the same file according to
    /// MidaVexUtils.AreFilesSame, or null when none does.
    /// </summary>
    public static db.Database GetInMemoryDatabase(string filename)
    {
      foreach (ap.Document doc in ap.Core.Application.DocumentManager)
      {
        if (MidaVexUtils.AreFilesSame(doc.Name, filename))
        {
          return doc.Database;
        }
      }
      return null;
    }

    /// <summary>
    /// Called when entity is created in database
    /// In case in-memory index was built adds object id to it
    /// </summary>
    /// <param name="rxClass"></param>
    internal db.ObjectId CreateEntity(rx.RXClass rxClass)
    {
      // Creates the entity through MidaVexUtils and records a valid id in the index under the
      // requested class. Invalid ids are returned without being indexed.
      var id = MidaVexUtils.CreateEntity(m_db, rxClass);
      if(id.IsValid)
      {
        if(m_entityTypeIndex == null)
        {
          // A dictionary created here holds only newly created entities.
          m_entityTypeIndex = new Dictionary<rx.RXClass, db.ObjectIdCollection>();
        }
        db.ObjectIdCollection ids;
        if (m_entityTypeIndex.TryGetValue(rxClass, out ids))
        {
          ids.Add(id);
        }
        else
        {
          ids = new db.ObjectIdCollection();
          ids.Add(id);
          m_entityTypeIndex[rxClass] = ids;
        }
      }

      return id;
    }

    /// <summary>
    /// Opens one read-only transaction per loaded external reference database. A second call does
    /// nothing, even when the first found none.
    /// </summary>
    internal void StartXrefDatabaseTransactions()
    {
      if(m_db == null)
      {
        throw new rx.Exception(rx.ErrorStatus.NoDatabase);
      }
      if (m_xrefDbTrans != null)
      {
        return;
      }

      m_xrefDbTrans = new List<MidaVexReadOnlyTrans>();

      var bt = ReadOnlyTransaction.GetObject(db.BlockTableId) as db.BlockTable;
      if (bt == null)
      {
        return;
      }

      foreach (db.ObjectId id in bt)
      {
        var btr = ReadOnlyTransaction.GetObject(id) as db.BlockTableRecord;
        if (btr != null
          && !btr.IsAnonymous
          && !btr.IsLayout
          && btr.IsFromExternalReference)
        {
          // Definitions that return no external reference database are skipped.
          var db = btr.GetXrefDatabase(false);
          if (db != null)
          {
            m_xrefDbTrans.Add(new MidaVexReadOnlyTrans(db));
          }
        }
      }
    }

  }
}
