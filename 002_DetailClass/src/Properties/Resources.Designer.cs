namespace DetailClass.Properties
{
    /// <summary>
    ///   一个强类型的资源类，用于查找本地化的字符串等。
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   返回此类使用的缓存的 ResourceManager 实例。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("DetailClass.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   覆盖当前线程的 CurrentUICulture 属性，对
        ///   使用此强类型资源类的所有资源查找执行重写。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string addfiledprompt {
            get {
                return ResourceManager.GetString("addfiledprompt", resourceCulture);
            }
        }
        
        internal static string addattri {
            get {
                return ResourceManager.GetString("addattri", resourceCulture);
            }
        }
        
        internal static string addattriprompt {
            get {
                return ResourceManager.GetString("addattriprompt", resourceCulture);
            }
        }
        
        internal static string addclass {
            get {
                return ResourceManager.GetString("addclass", resourceCulture);
            }
        }
        
        internal static string addfiled {
            get {
                return ResourceManager.GetString("addfiled", resourceCulture);
            }
        }
        
        internal static string addsubclass {
            get {
                return ResourceManager.GetString("addsubclass", resourceCulture);
            }
        }
        
        internal static string allattri {
            get {
                return ResourceManager.GetString("allattri", resourceCulture);
            }
        }
        
        internal static string attricn {
            get {
                return ResourceManager.GetString("attricn", resourceCulture);
            }
        }
        
        internal static string attriinstance {
            get {
                return ResourceManager.GetString("attriinstance", resourceCulture);
            }
        }
        
        internal static string attriconv {
            get {
                return ResourceManager.GetString("attriconv", resourceCulture);
            }
        }
        
        internal static string classattr {
            get {
                return ResourceManager.GetString("classattr", resourceCulture);
            }
        }
        
        internal static string classexist {
            get {
                return ResourceManager.GetString("classexist", resourceCulture);
            }
        }
        
        internal static string classprompt {
            get {
                return ResourceManager.GetString("classprompt", resourceCulture);
            }
        }
        
        internal static string title {
            get {
                return ResourceManager.GetString("title", resourceCulture);
            }
        }
        
        internal static string delattri {
            get {
                return ResourceManager.GetString("delattri", resourceCulture);
            }
        }
        
        internal static string delclass {
            get {
                return ResourceManager.GetString("delclass", resourceCulture);
            }
        }
        
        internal static string delfiled {
            get {
                return ResourceManager.GetString("delfiled", resourceCulture);
            }
        }
        
        internal static string exist {
            get {
                return ResourceManager.GetString("exist", resourceCulture);
            }
        }
        
        internal static string listview1_c1 {
            get {
                return ResourceManager.GetString("listview1_c1", resourceCulture);
            }
        }
        
        internal static string listview1_c2 {
            get {
                return ResourceManager.GetString("listview1_c2", resourceCulture);
            }
        }
        
        internal static string listview2_c1 {
            get {
                return ResourceManager.GetString("listview2_c1", resourceCulture);
            }
        }
        
        internal static string saveclass {
            get {
                return ResourceManager.GetString("saveclass", resourceCulture);
            }
        }
        
        internal static string savefiled {
            get {
                return ResourceManager.GetString("savefiled", resourceCulture);
            }
        }
        
        internal static string valprompt {
            get {
                return ResourceManager.GetString("valprompt", resourceCulture);
            }
        }
    }
}
