// Stand-in for the CAD host's managed API (EvnoTec.ZaldeLix.Runtime): run-time class descriptions, one per
// stand-in .NET type, named as the host names its classes ("AcDb" + type name).
using System;
using System.Collections.Generic;

namespace EvnoTec.ZaldeLix.Runtime
{
    public abstract partial class RXObject
    {
        /// <summary>For the stand-in's managed objects, which own no native pointer.</summary>
        protected internal RXObject()
        {
        }

        private static readonly Dictionary<Type, RXClass> s_classes = new Dictionary<Type, RXClass>();

        /// <summary>The class description of a stand-in type (created on first use).</summary>
        public static RXClass GetClass(Type type)
        {
            if (type == null)
                return null;
            lock (s_classes)
            {
                RXClass cls;
                if (!s_classes.TryGetValue(type, out cls))
                {
                    cls = new RXClass(type, typeof(RXObject).IsAssignableFrom(type.BaseType) ? GetClass(type.BaseType) : null);
                    s_classes[type] = cls;
                    SystemObjects.ClassDictionary.Register(cls);
                }
                return cls;
            }
        }

        public virtual RXClass GetRXClass()
        {
            return GetClass(GetType());
        }
    }

    public partial class RXClass : RXObject
    {
        internal RXClass(Type type, RXClass parent)
        {
            ManagedType = type;
            MyParent = parent;
            Name = "AcDb" + type.Name;
            AppName = "ObjectDBX Classes";
        }

        public Type ManagedType { get; }

        public RXClass MyParent { get; }

        public string Name { get; }

        public string AppName { get; }

        public string DxfName
        {
            get { return ManagedType.Name.ToUpperInvariant(); }
        }

        public bool IsDerivedFrom(RXClass other)
        {
            for (RXClass c = this; c != null; c = c.MyParent)
                if (c == other)
                    return true;
            return false;
        }

        /// <summary>Creates an object of this class with its parameterless constructor.</summary>
        public RXObject Create()
        {
            return Activator.CreateInstance(ManagedType) as RXObject;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
