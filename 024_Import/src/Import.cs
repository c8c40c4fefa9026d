/*
 * Exposes a set of embedded binary resources as static byte[] properties, each looked up by a
 * fixed key through one lazily created ResourceManager bound to the "Import.Import" resource set
 * in this assembly. Every getter takes the same path: it asks the shared manager for its key under
 * the optional Culture override, then casts the returned object to byte[]. The Culture setter is
 * the only shared state callers can change, and it affects every lookup made after it is set. No
 * getter decodes, checks or keeps the bytes itself, so interpreting them is left to the code that
 * reads the property.
 */
namespace Import {
    /// <summary>
    ///   Реализует класс ресурсов со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и перезапустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Import {
        
        /// <summary>
        /// Holds the manager built on first access through the ResourceManager property. It stays
        /// null until then and is never reset, so every later lookup shares one instance.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;
        
        /// <summary>
        /// Culture passed to every GetObject call. While it is null, the manager resolves resources
        /// for the current thread's CurrentUICulture and falls back through parent cultures to the
        /// neutral resources.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        /// <summary>
        /// The constructor is kept internal and nothing here needs an instance, because every
        /// member is static.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Import() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                // The manager is created on first use rather than in a static initializer. There
                // is no lock, so two threads arriving together may each build a manager, and
                // whichever assignment runs last is kept.
                if (object.ReferenceEquals(resourceMan, null)) {
                    // The base name must match the embedded resource Import.Import.resources. The
                    // constructor does not check this, so a mismatch shows up only as
                    // MissingManifestResourceException on the first GetObject call.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Import.Import", typeof(Import).Assembly);
                    resourceMan = temp;
                }
                // Returns the cached instance. Callers may use it directly to look up keys that
                // have no typed property here.
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                // Returns null unless a caller has set a culture, which means lookups follow the
                // thread's UI culture.
                return resourceCulture;
            }
            set {
                // The value is stored in a static field, so it applies process-wide to every later
                // getter call on any thread, not only on the thread that set it.
                resourceCulture = value;
            }
        }
        
        /// <summary>
        /// Like every byte[] property below, this repeats the lookup on each access. If the key is
        /// absent from all resource sets searched, GetObject returns null and the cast passes that
        /// null through to the caller.
        /// </summary>
        internal static byte[] PELRILINCataBlist {
            get {
                // The first call to any getter creates the shared manager through the
                // ResourceManager property. Only the literal key string decides which entry is
                // read, so renaming the property alone changes nothing.
                object obj = ResourceManager.GetObject("PELRILINCataBlist", resourceCulture);
                // The cast uses (byte[]) rather than "as". A resource stored as another type, such
                // as a string, therefore throws InvalidCastException here instead of returning
                // null.
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        /// A null result means the entry is missing, not that it is empty, because an empty entry
        /// comes back as a zero-length array.
        /// </summary>
        internal static byte[] PELRILINCataBlta {
            get {
                object obj = ResourceManager.GetObject("PELRILINCataBlta", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        /// The array is handed straight to the caller with no length or content check, so any
        /// parsing rules belong to the code that consumes it.
        /// </summary>
        internal static byte[] PELRILINCataBltp {
            get {
                object obj = ResourceManager.GetObject("PELRILINCataBltp", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        /// The entry is read under resourceCulture at call time. Setting Culture between two reads
        /// can therefore make the same property return bytes from different localized resource
        /// sets.
        /// </summary>
        internal static byte[] PELRILINCataBtse {
            get {
                object obj = ResourceManager.GetObject("PELRILINCataBtse", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] PELRILINCataCreateCata {
            get {
                object obj = ResourceManager.GetObject("PELRILINCataCreateCata", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        /// CreateCata and CreateCate differ by one letter but are unrelated keys. A mistyped key
        /// string still compiles and, when the neutral resources exist, simply returns null at run
        /// time.
        /// </summary>
        internal static byte[] PELRILINCataCreateCate {
            get {
                object obj = ResourceManager.GetObject("PELRILINCataCreateCate", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] PELRILINCataCreateGmse {
            get {
                object obj = ResourceManager.GetObject("PELRILINCataCreateGmse", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        /// CreateInsuScom, CreatePipeScom and CreateScom are three distinct entries. Lookup matches
        /// whole key names, so a shared suffix never makes one resolve to another.
        /// </summary>
        internal static byte[] PELRILINCataCreateInsuScom {
            get {
                object obj = ResourceManager.GetObject("PELRILINCataCreateInsuScom", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] PELRILINCataCreatePipeScom {
            get {
                object obj = ResourceManager.GetObject("PELRILINCataCreatePipeScom", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] PELRILINCataCreatePtse {
            get {
                object obj = ResourceManager.GetObject("PELRILINCataCreatePtse", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] PELRILINCataCreateScom {
            get {
                object obj = ResourceManager.GetObject("PELRILINCataCreateScom", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] PELRILINCataCreateSdte {
            get {
                object obj = ResourceManager.GetObject("PELRILINCataCreateSdte", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] PELRILINCataCreateSec {
            get {
                object obj = ResourceManager.GetObject("PELRILINCataCreateSec", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] PELRILINCataCreateSmte {
            get {
                object obj = ResourceManager.GetObject("PELRILINCataCreateSmte", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        /// ElbowPtaxi and the later Ptaxi are separate entries, so replacing the bytes of one
        /// leaves the other unchanged.
        /// </summary>
        internal static byte[] PELRILINCataElbowPtaxi {
            get {
                object obj = ResourceManager.GetObject("PELRILINCataElbowPtaxi", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] PELRILINCataLCYL {
            get {
                object obj = ResourceManager.GetObject("PELRILINCataLCYL", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] PELRILINCataLINE {
            get {
                object obj = ResourceManager.GetObject("PELRILINCataLINE", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] PELRILINCataLPYR {
            get {
                object obj = ResourceManager.GetObject("PELRILINCataLPYR", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] PELRILINCataLSNO {
            get {
                object obj = ResourceManager.GetObject("PELRILINCataLSNO", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] PELRILINCataPtaxi {
            get {
                object obj = ResourceManager.GetObject("PELRILINCataPtaxi", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] PELRILINCataPtca {
            get {
                object obj = ResourceManager.GetObject("PELRILINCataPtca", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        /// Sbol and the next key, SBOX, differ only in letter case and are stored as two separate
        /// entries. Each getter returns only its own entry.
        /// </summary>
        internal static byte[] PELRILINCataSbol {
            get {
                object obj = ResourceManager.GetObject("PELRILINCataSbol", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] PELRILINCataSBOX {
            get {
                object obj = ResourceManager.GetObject("PELRILINCataSBOX", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        /// ScomBoltArray is returned as one flat array like the others. Any structure inside the
        /// bytes is not examined here.
        /// </summary>
        internal static byte[] PELRILINCataScomBoltArray {
            get {
                object obj = ResourceManager.GetObject("PELRILINCataScomBoltArray", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] PELRILINCataSCTO {
            get {
                object obj = ResourceManager.GetObject("PELRILINCataSCTO", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] PELRILINCataSCYL {
            get {
                object obj = ResourceManager.GetObject("PELRILINCataSCYL", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] PELRILINCataSDSH {
            get {
                object obj = ResourceManager.GetObject("PELRILINCataSDSH", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] PELRILINCataSEXT {
            get {
                object obj = ResourceManager.GetObject("PELRILINCataSEXT", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] PELRILINCataSRTO {
            get {
                object obj = ResourceManager.GetObject("PELRILINCataSRTO", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] PELRILINCataSSLC {
            get {
                object obj = ResourceManager.GetObject("PELRILINCataSSLC", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] PELRILINCataSSPH {
            get {
                object obj = ResourceManager.GetObject("PELRILINCataSSPH", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        /// SVER closes the PELRILINCata group, which has 32 keys starting from PELRILINCataBlist,
        /// all fetched the same way.
        /// </summary>
        internal static byte[] PELRILINCataSVER {
            get {
                object obj = ResourceManager.GetObject("PELRILINCataSVER", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        /// The PELRILINCommon entries, like the other groups, are fetched by literal key, so case in
        /// the key string must match the .resx entry exactly.
        /// </summary>
        internal static byte[] PELRILINCommonCreateSite {
            get {
                // As with every property here, a missing PELRILINCommonCreateSite entry gives
                // null, not an exception, provided the neutral resource set itself is present.
                object obj = ResourceManager.GetObject("PELRILINCommonCreateSite", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] PELRILINCommonCreateTrueType {
            get {
                object obj = ResourceManager.GetObject("PELRILINCommonCreateTrueType", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] PELRILINCommonCreateUDA {
            get {
                object obj = ResourceManager.GetObject("PELRILINCommonCreateUDA", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] PELRILINCommonCreateZone {
            get {
                object obj = ResourceManager.GetObject("PELRILINCommonCreateZone", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        /// Despite its name, this property runs no query. It only returns the bytes stored under
        /// its key, like every other property.
        /// </summary>
        internal static byte[] PELRILINCommonGetPDMSVersion {
            get {
                object obj = ResourceManager.GetObject("PELRILINCommonGetPDMSVersion", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        /// Nine keys use the PELRILINCommon prefix, from CreateSite through SetProject.
        /// </summary>
        internal static byte[] PELRILINCommonSetAutoColour {
            get {
                object obj = ResourceManager.GetObject("PELRILINCommonSetAutoColour", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] PELRILINCommonSetClash {
            get {
                object obj = ResourceManager.GetObject("PELRILINCommonSetClash", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] PELRILINCommonSetDraft {
            get {
                object obj = ResourceManager.GetObject("PELRILINCommonSetDraft", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] PELRILINCommonSetProject {
            get {
                object obj = ResourceManager.GetObject("PELRILINCommonSetProject", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        /// The PELRILINEquip group has fifteen keys, CreateBox through CreateVertex, and each is
        /// read by its own independent lookup.
        /// </summary>
        internal static byte[] PELRILINEquipCreateBox {
            get {
                object obj = ResourceManager.GetObject("PELRILINEquipCreateBox", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] PELRILINEquipCreateCone {
            get {
                object obj = ResourceManager.GetObject("PELRILINEquipCreateCone", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] PELRILINEquipCreateCtor {
            get {
                object obj = ResourceManager.GetObject("PELRILINEquipCreateCtor", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] PELRILINEquipCreateCyli {
            get {
                object obj = ResourceManager.GetObject("PELRILINEquipCreateCyli", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] PELRILINEquipCreateDish {
            get {
                object obj = ResourceManager.GetObject("PELRILINEquipCreateDish", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] PELRILINEquipCreateEquip {
            get {
                object obj = ResourceManager.GetObject("PELRILINEquipCreateEquip", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] PELRILINEquipCreateExtru {
            get {
                object obj = ResourceManager.GetObject("PELRILINEquipCreateExtru", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] PELRILINEquipCreateLoop {
            get {
                object obj = ResourceManager.GetObject("PELRILINEquipCreateLoop", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        /// Reading CreateNozzle does not load or depend on CreateEquip or any other entry. No order
        /// of reads is enforced anywhere in this class.
        /// </summary>
        internal static byte[] PELRILINEquipCreateNozzle {
            get {
                object obj = ResourceManager.GetObject("PELRILINEquipCreateNozzle", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] PELRILINEquipCreatePyra {
            get {
                object obj = ResourceManager.GetObject("PELRILINEquipCreatePyra", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] PELRILINEquipCreateRevo {
            get {
                object obj = ResourceManager.GetObject("PELRILINEquipCreateRevo", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] PELRILINEquipCreateRtor {
            get {
                object obj = ResourceManager.GetObject("PELRILINEquipCreateRtor", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] PELRILINEquipCreateSlcy {
            get {
                object obj = ResourceManager.GetObject("PELRILINEquipCreateSlcy", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] PELRILINEquipCreateSnou {
            get {
                object obj = ResourceManager.GetObject("PELRILINEquipCreateSnou", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        /// Each read repeats the lookup. A caller that needs the bytes several times can keep the
        /// returned array in a local.
        /// </summary>
        internal static byte[] PELRILINEquipCreateVertex {
            get {
                object obj = ResourceManager.GetObject("PELRILINEquipCreateVertex", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        /// The PELRILINPipe group has eleven keys, AddCompProp through SetTeeCref.
        /// </summary>
        internal static byte[] PELRILINPipeAddCompProp {
            get {
                object obj = ResourceManager.GetObject("PELRILINPipeAddCompProp", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] PELRILINPipeCreateAngleComp {
            get {
                object obj = ResourceManager.GetObject("PELRILINPipeCreateAngleComp", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] PELRILINPipeCreateBranch {
            get {
                object obj = ResourceManager.GetObject("PELRILINPipeCreateBranch", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] PELRILINPipeCreateComponent {
            get {
                object obj = ResourceManager.GetObject("PELRILINPipeCreateComponent", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] PELRILINPipeCreateHeightComp {
            get {
                object obj = ResourceManager.GetObject("PELRILINPipeCreateHeightComp", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] PELRILINPipeCreatePipe {
            get {
                object obj = ResourceManager.GetObject("PELRILINPipeCreatePipe", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] PELRILINPipeSetBranchCref {
            get {
                object obj = ResourceManager.GetObject("PELRILINPipeSetBranchCref", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] PELRILINPipeSetBranchProp {
            get {
                object obj = ResourceManager.GetObject("PELRILINPipeSetBranchProp", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        /// SetCrossCrfa, SetNozzleCref and SetTeeCref each have their own entry. None is derived
        /// from or shares bytes with another in this code.
        /// </summary>
        internal static byte[] PELRILINPipeSetCrossCrfa {
            get {
                object obj = ResourceManager.GetObject("PELRILINPipeSetCrossCrfa", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] PELRILINPipeSetNozzleCref {
            get {
                object obj = ResourceManager.GetObject("PELRILINPipeSetNozzleCref", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] PELRILINPipeSetTeeCref {
            get {
                object obj = ResourceManager.GetObject("PELRILINPipeSetTeeCref", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        /// The PELRILINSupp group has four keys and ends with CreateStorageArea, just before
        /// VERSION.
        /// </summary>
        internal static byte[] PELRILINSuppConnectAtta {
            get {
                object obj = ResourceManager.GetObject("PELRILINSuppConnectAtta", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] PELRILINSuppCreate2d {
            get {
                object obj = ResourceManager.GetObject("PELRILINSuppCreate2d", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] PELRILINSuppCreateAtta {
            get {
                object obj = ResourceManager.GetObject("PELRILINSuppCreateAtta", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] PELRILINSuppCreateStorageArea {
            get {
                object obj = ResourceManager.GetObject("PELRILINSuppCreateStorageArea", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        /// VERSION is stored as bytes, not as a string. Comparing or displaying it needs the caller
        /// to decode it, and this class fixes no encoding for it.
        /// </summary>
        internal static byte[] VERSION {
            get {
                // The lookup uses the same resourceCulture, so a localized resource set could
                // supply a VERSION entry different from the neutral one.
                object obj = ResourceManager.GetObject("VERSION", resourceCulture);
                // A missing VERSION entry yields null, so callers must check for null before
                // reading its length.
                return ((byte[])(obj));
            }
        }
    }
}
