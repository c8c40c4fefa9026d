/*
 * Keeps a process-wide static table that maps a parent name to the entries registered under it,
 * each keyed by its type name. TypeRegisterEntry attributes call RegisterType while they are being
 * constructed, so the table fills only after reflection has created those attributes.
 * GetTypesNameDerivedFrom reads the names filed under one parent. GetTypesDerivedFrom builds on it
 * to turn those names into Type objects from a given assembly. Lookups for a parent that has not
 * been registered return null.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using ZwBase.Metadata;

namespace ZwBase.AssemblyEx
{
    [ProgramInfo("EvdeVio", "0.1")]
    public static class AssemblyTypeRegisterTable
    {
        /// <summary>
        /// registering the type
        /// </summary>
        public static void RegisterType(string parentName, TypeRegisterEntry newEntry)
        {
            // A null or empty parent name or a null entry is ignored without error, so nothing is
            // registered and the caller sees no exception.
            if (string.IsNullOrEmpty(parentName) || null == newEntry)
            {
                return;
            }

            // at first look at the parent type
            if (!AssemblyTypeRegisterTable.m_typeTable.ContainsKey(parentName))
            {
                // new parent
                Dictionary<string, TypeRegisterEntry> entries = new Dictionary<string, TypeRegisterEntry>();
                // A parent enters the outer table only together with its first entry, so every
                // inner dictionary holds at least one entry.
                entries.Add(newEntry.TypeName, newEntry);

                AssemblyTypeRegisterTable.m_typeTable.Add(parentName, entries);
            }
            else
            {
                Dictionary<string, TypeRegisterEntry> entries = AssemblyTypeRegisterTable.m_typeTable[parentName];
                if (null == entries)
                {
                    throw new MetadataException("AssemblyTypeRegisterTable", "RegisterType", string.Format("the registed table of type \"{0}\" is null", parentName));
                }

                // parent exist,seek the type
                if (entries.ContainsKey(newEntry.TypeName))
                {
                    // A type name may appear once per parent. Registering it again under the same
                    // parent throws, while the same name under another parent goes into that
                    // parent's own dictionary.
                    throw new MetadataException("AssemblyTypeRegisterTable", "RegisterType", 
                                                string.Format("coustom Attribute : \"{0}\" can not be got more than once", typeof(TypeRegisterEntry).FullName));
                }
                else
                {
                    // type dosent exist,add it
                    entries.Add(newEntry.TypeName, newEntry);
                }
            }

        }

        /// <summary>
        /// Returns the names filed under the given parent in the inner dictionary's enumeration
        /// order. It returns null for a null name or an unregistered parent.
        /// </summary>
        public static string[] GetTypesNameDerivedFrom(string typeName)
        {
            if (null == typeName)
            {
                return null;
            }

            if (!AssemblyTypeRegisterTable.m_typeTable.ContainsKey(typeName))
            {
                return null;
            }

            Dictionary<string, TypeRegisterEntry> entries = AssemblyTypeRegisterTable.m_typeTable[typeName];
            if (null == entries)
            {
                return null;
            }

            string[] instances = new string[entries.Count];

            int i = 0;
            foreach (KeyValuePair<string, TypeRegisterEntry> pair in entries)
            {
                // Null or empty names still take a slot, left null, so the array length equals the
                // entry count.
                if (null == pair.Value || string.IsNullOrEmpty(pair.Value.TypeName))
                {
                    instances[i++] = null;
                }
                else
                {
                    instances[i++] = pair.Value.TypeName;
                }
            }

            return instances;
        }

        public static Type[] GetTypesDerivedFrom(Assembly assembly, string typeName)
        {
            if (null == assembly)
            {
                return null;
            }

            string[] instances = AssemblyTypeRegisterTable.GetTypesNameDerivedFrom(typeName);
            if (null == instances || 0 == instances.Length)
            {
                return null;
            }

            Type[] types = new Type[instances.Length];
            for (int i = 0; i < instances.Length; ++i)
            {
                if (null == instances[i])
                {
                    types[i] = null;
                }
                else
                {
                    // With false, Assembly.GetType returns null instead of throwing for a name not
                    // found in this assembly, so types[i] stays aligned with the names even when
                    // some fail to resolve.
                    types[i] = assembly.GetType(instances[i], false);
                }
            }

            return types;
        }


        //
        //  store the tpye parent link : parent,(type name,custInfo)
        //
        private static readonly Dictionary<string, Dictionary<string, TypeRegisterEntry>> m_typeTable = 
            new Dictionary<string, Dictionary<string, TypeRegisterEntry>>();
    }

}
