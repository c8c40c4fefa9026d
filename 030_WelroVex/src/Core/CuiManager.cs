/*
 * Keeps one shared manager that loads a main menu file and, recursively, the partial files it
 * lists. Every loaded database is keyed by its file name without extension. loadCuix unloads
 * everything first, so each call starts a fresh set.
 */
using System.IO;
using ZcUd;

namespace WelroVex
{
    /// <summary>The menu files loaded for a migration: a main one and, by name, the partial ones it names.</summary>
    public class Manager
    {
        private static Manager s_manager;

        public static Manager GetManager() { return s_manager ?? (s_manager = new Manager()); }

        public Database MainDatabase { get; private set; }

        public NamedDatabaseSet InternalNamedDatabaseSet { get; } = new NamedDatabaseSet();

        public FilerStatus loadCuix(string file)
        {
            unloadAllCuix();
            Database main;
            FilerStatus status = Load(file, out main);
            MainDatabase = main;
            return status;
        }

        private FilerStatus Load(string file, out Database db)
        {
            FilerStatus status = Database.Open(file, out db);
            // A failed open returns at once. A name already in the set is not stored again and its
            // partials are not walked, so files naming one another stop recursing. Two files of
            // one name keep only the first. The main file's status is returned.
            if (status != FilerStatus.eOk || InternalNamedDatabaseSet.NamedDicts.ContainsKey(Path.GetFileNameWithoutExtension(file))) return status;
            InternalNamedDatabaseSet.NamedDicts[Path.GetFileNameWithoutExtension(file)] = db;
            Database partial;
            foreach (string f in db.PartialCuixFiles) Load(f, out partial);
            return status;
        }

        public void unloadAllCuix()
        {
            InternalNamedDatabaseSet.NamedDicts.Clear();
            MainDatabase = null;
        }
    }
}
