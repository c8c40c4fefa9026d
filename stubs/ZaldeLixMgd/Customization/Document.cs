// Stand-in for the CAD host's customization object model (EvnoTec.ZaldeLix.Customization.Document): the open customization files.
using System.Collections.Generic;
using System.IO;

namespace EvnoTec.ZaldeLix.Customization
{
    public partial class Document
    {
        // Where the host keeps its main customization file (a host setting).
        public static string MainCuiFileName;

        public static Document MainCuiDoc { get; private set; }

        public static CustomizationSection MainCuiFile
        {
            get { return null == MainCuiDoc ? null : MainCuiDoc.CUIFile; }
        }

        // Every open document; null while none is open.
        public static List<Document> Documents { get; private set; }

        public CustomizationSection CUIFile { get; private set; }

        public bool ReadOnly { get; private set; }

        private Document(CustomizationSection cuiFile, bool readOnly)
        {
            CUIFile = cuiFile;
            ReadOnly = readOnly;
            if (null == Documents)
                Documents = new List<Document>();
            Documents.Add(this);
        }

        public static void OpenMainCUIFile()
        {
            if (!string.IsNullOrEmpty(MainCuiFileName) && File.Exists(MainCuiFileName))
                MainCuiDoc = new Document(new CustomizationSection(MainCuiFileName), false);
        }

        public static Document OpenFileForPartial(string fileName, bool makeReadOnly)
        {
            return File.Exists(fileName) ? new Document(new CustomizationSection(fileName), makeReadOnly) : null;
        }

        // Whether another macro (not macroId) of an open file already uses the alias.
        public static bool isMarcoAliaExisted(string macroAlia, string macroId, out MenuMacro existed)
        {
            existed = null;
            if (null == Documents || string.IsNullOrEmpty(macroAlia))
                return false;
            foreach (Document doc in Documents)
                foreach (MacroGroup group in doc.CUIFile.MenuGroup.MacroGroups)
                    foreach (MenuMacro menuMacro in group.MenuMacros)
                        if (menuMacro.ElementID != macroId && 0 == string.Compare(menuMacro.macro.MacroAlia, macroAlia, true))
                        {
                            existed = menuMacro;
                            return true;
                        }
            return false;
        }

        public static void CloseAll()
        {
            MainCuiDoc = null;
            Documents = null;
        }
    }
}
