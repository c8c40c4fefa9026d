/*
 * Keeps one lazily built drawing-properties item per database in a static dictionary shared by all
 * callers, so repeated requests for the same database reuse the first item until Clear empties the
 * whole cache.
 */
using System.Collections.Generic;
using g = EvnoTec.ZaldeLix.Geometry;

using ap = EvnoTec.ZaldeLix.ApplicationServices;
using cv = EvnoTec.ZaldeLix.Colors.ColorValue;
using cad = EvnoTec.ZaldeLix.ApplicationServices.Core.Application;
using db = EvnoTec.ZaldeLix.DatabaseServices;
using gi = EvnoTec.ZaldeLix.GraphicsInterface;
using ct = EvnoTec.ZaldeLix.Colors;
using ed = EvnoTec.ZaldeLix.EditorInput;
using rx = EvnoTec.ZaldeLix.Runtime;
using ui = EvnoTec.ZaldeLix.Internal.Utils;
using ui2 = EvnoTec.ZaldeLix.Internal;
using ui3 = EvnoTec.ZaldeLix.Internal.PropertyInspector.CustomPropertyProvider;
using tr = EvnoTec.ZaldeLix.TestFramework.Interactive;
using wnd = EvnoTec.ZaldeLix.Windows;
using wnd2 = EvnoTec.ZaldeLix.Windows.Data;

namespace EvnoTec.ZaldeLix.MidaVex
{
  /// <summary>
  /// Drawing properties cache per database
  /// </summary>
  internal class MidaVexDwgPropsCache
  {
    public static void Clear()
    {
      m_cache.Clear();
    }

    /// <summary>
    /// Builds the item on the first request for a database; later calls return that same instance.
    /// </summary>
    public static MidaVexDwgPropsCacheItem GetInfo(db.Database db)
    {
      MidaVexDwgPropsCacheItem i;
      if (!m_cache.TryGetValue(db, out i))
      {
        i = new MidaVexDwgPropsCacheItem(db);
        m_cache.Add(db, i);
      }

      return i;
    }

    /// <summary>
    /// Keyed by the database instance and never pruned per entry; only Clear removes items.
    /// </summary>
    protected static Dictionary<db.Database, MidaVexDwgPropsCacheItem> m_cache = new Dictionary<db.Database, MidaVexDwgPropsCacheItem>();
  }
}
