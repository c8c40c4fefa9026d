// Stand-in for the CAD host's managed API (EvnoTec.ZaldeLix.ApplicationServices): the DIMLAYER system variable
// ("." uses the current layer) and finding a drawing's document.
using System.Linq;
using EvnoTec.ZaldeLix.DatabaseServices;

namespace EvnoTec.ZaldeLix.ApplicationServices.Core
{
    public static partial class Application
    {
        static Application()
        {
            SetSystemVariable("DIMLAYER", ".");
        }
    }
}

namespace EvnoTec.ZaldeLix.ApplicationServices
{
    public partial class DocumentCollection
    {
        public Document GetDocument(Database database)
        {
            return m_documents.FirstOrDefault(d => d.Database == database);
        }
    }
}
