// Stand-in for Teigha.Runtime: the runtime services, the module linker, RX classes and the
// property dictionary of a device.
using System;
using System.Collections.Generic;
using System.IO;

namespace Teigha.Runtime
{
    /// <summary>The runtime of the library; the stand-in needs no set-up.</summary>
    public class Services : IDisposable
    {
        public void Dispose() { }
    }

    public class RXClass
    {
        internal RXClass(string name) { Name = name; }

        public string Name { get; }
    }

    public class RXObject : IDisposable
    {
        /// <summary>The class of the object, named as the library names it.</summary>
        public RXClass GetRXClass() { return new RXClass(ClassName); }

        internal virtual string ClassName { get { return "AcRxObject"; } }

        public virtual void Dispose() { }
    }

    public static class SystemObjects
    {
        public static DynamicLinker DynamicLinker { get; } = new DynamicLinker();
    }

    public class DynamicLinker
    {
        /// <summary>Loads a module by file name; a graphics module (.txv) gives the stand-in's blank renderer.</summary>
        public RXObject LoadModule(string moduleFileName, bool silent, bool asApp)
        {
            if (Path.GetExtension(moduleFileName).ToLowerInvariant() == ".txv") return new GraphicsSystem.GsModule();
            throw new ArgumentException("no such module in the stand-in: " + moduleFileName);
        }
    }

    public class RxVariant
    {
        public RxVariant(int value) { Value = value; }

        public RxVariant(IntPtr value) { Value = value; }

        public RxVariant(bool value) { Value = value; }

        internal object Value { get; }
    }

    /// <summary>Named properties; holds the names it was made with, and their values.</summary>
    public class Dictionary : RXObject
    {
        readonly Dictionary<string, RxVariant> items = new Dictionary<string, RxVariant>();

        internal Dictionary(params string[] names)
        {
            foreach (var name in names) items[name] = null;
        }

        public bool Contains(string name) { return items.ContainsKey(name); }

        public void AtPut(string name, RxVariant value)
        {
            if (!items.ContainsKey(name)) throw new ArgumentException("no property " + name);
            items[name] = value;
        }

        internal RxVariant this[string name] { get { return items[name]; } }
    }
}
