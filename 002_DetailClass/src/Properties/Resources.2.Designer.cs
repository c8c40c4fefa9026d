namespace DetailClass.Properties {
    
    
    /// <summary>
    ///   一个强类型的资源类，用于查找本地化的字符串等。
    /// </summary>
    // 此类是由 StronglyTypedResourceBuilder
    // 类通过类似于 ResGen 或 Visual Studio 的工具自动生成的。
    // 若要添加或移除成员，请编辑 .ResX 文件，然后重新运行 ResGen
    // (以 /str 作为命令选项)，或重新生成 VS 项目。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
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
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("DetailClass.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   使用此强类型的资源类，为所有资源查找
        ///   重写当前线程的 CurrentUICulture 属性。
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
        
        /// <summary>
        ///   查找类似 AddAttri 的本地化字符串。
        /// </summary>
        internal static string addattri {
            get {
                return ResourceManager.GetString("addattri", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 在“AddAttri”功能区，可设置新增属性 的本地化字符串。
        /// </summary>
        internal static string addattriprompt {
            get {
                return ResourceManager.GetString("addattriprompt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 AddClass 的本地化字符串。
        /// </summary>
        internal static string addclass {
            get {
                return ResourceManager.GetString("addclass", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 AddFiled 的本地化字符串。
        /// </summary>
        internal static string addfiled {
            get {
                return ResourceManager.GetString("addfiled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 在AddFiled功能区，可设置新加成员变量 的本地化字符串。
        /// </summary>
        internal static string addfiledprompt {
            get {
                return ResourceManager.GetString("addfiledprompt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 AddSubClass 的本地化字符串。
        /// </summary>
        internal static string addsubclass {
            get {
                return ResourceManager.GetString("addsubclass", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 AllAttri 的本地化字符串。
        /// </summary>
        internal static string allattri {
            get {
                return ResourceManager.GetString("allattri", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 属性名称： 的本地化字符串。
        /// </summary>
        internal static string attricn {
            get {
                return ResourceManager.GetString("attricn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 属性值需要转换为： 的本地化字符串。
        /// </summary>
        internal static string attriconv {
            get {
                return ResourceManager.GetString("attriconv", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 属性实例： 的本地化字符串。
        /// </summary>
        internal static string attriinstance {
            get {
                return ResourceManager.GetString("attriinstance", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 属性标题： 的本地化字符串。
        /// </summary>
        internal static string attrititle {
            get {
                return ResourceManager.GetString("attrititle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 属性列表 的本地化字符串。
        /// </summary>
        internal static string attrlv1desc {
            get {
                return ResourceManager.GetString("attrlv1desc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 某类型属性可以进行操作的值 的本地化字符串。
        /// </summary>
        internal static string attrlv2desc {
            get {
                return ResourceManager.GetString("attrlv2desc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 显示的相同属性描述 的本地化字符串。
        /// </summary>
        internal static string attrtvdesc {
            get {
                return ResourceManager.GetString("attrtvdesc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 (Bitmap) 的本地化资源。
        /// </summary>
        internal static System.Drawing.Bitmap back {
            get {
                object obj = ResourceManager.GetObject("back", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   查找类似 ClassAttr 的本地化字符串。
        /// </summary>
        internal static string classattr {
            get {
                return ResourceManager.GetString("classattr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 类名 已存在，请重新输入！ 的本地化字符串。
        /// </summary>
        internal static string classexist {
            get {
                return ResourceManager.GetString("classexist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 在classattri功能区，可设置类名 的本地化字符串。
        /// </summary>
        internal static string classprompt {
            get {
                return ResourceManager.GetString("classprompt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 DelAttri 的本地化字符串。
        /// </summary>
        internal static string delattri {
            get {
                return ResourceManager.GetString("delattri", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 DelClass 的本地化字符串。
        /// </summary>
        internal static string delclass {
            get {
                return ResourceManager.GetString("delclass", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 DelFiled 的本地化字符串。
        /// </summary>
        internal static string delfiled {
            get {
                return ResourceManager.GetString("delfiled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 已存在，请重新输入 的本地化字符串。
        /// </summary>
        internal static string exist {
            get {
                return ResourceManager.GetString("exist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 属性列表 的本地化字符串。
        /// </summary>
        internal static string listview1_c1 {
            get {
                return ResourceManager.GetString("listview1_c1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 属性类型 的本地化字符串。
        /// </summary>
        internal static string listview1_c2 {
            get {
                return ResourceManager.GetString("listview1_c2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 子类列表 的本地化字符串。
        /// </summary>
        internal static string listview2_c1 {
            get {
                return ResourceManager.GetString("listview2_c1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 显示树状图的第一层名称 的本地化字符串。
        /// </summary>
        internal static string lv1desc {
            get {
                return ResourceManager.GetString("lv1desc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 显示树状图的第二层名称 的本地化字符串。
        /// </summary>
        internal static string lv2desc {
            get {
                return ResourceManager.GetString("lv2desc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 SaveClass 的本地化字符串。
        /// </summary>
        internal static string saveclass {
            get {
                return ResourceManager.GetString("saveclass", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 SaveAttri 的本地化字符串。
        /// </summary>
        internal static string savefiled {
            get {
                return ResourceManager.GetString("savefiled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 标题： 的本地化字符串。
        /// </summary>
        internal static string title {
            get {
                return ResourceManager.GetString("title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 显示相同属性的描述 的本地化字符串。
        /// </summary>
        internal static string tvdesc {
            get {
                return ResourceManager.GetString("tvdesc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 属性值： 的本地化字符串。
        /// </summary>
        internal static string valprompt {
            get {
                return ResourceManager.GetString("valprompt", resourceCulture);
            }
        }
    }
}
