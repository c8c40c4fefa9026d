// Stand-in for the product's licence service, which CheckLicenseForm (032 BriteZa) asks whether a
// licence must be returned before an uninstall and which takes a licence back. The service can't
// be had here, so this stand-in always refuses; nothing can make it answer otherwise.
namespace LicenseService
{
    public static class LicenseClient
    {
        const string Refusal = "The licence service refused the request.";

        /// <summary>Asks whether a licence of the product and version is still held here; refused.</summary>
        public static bool TryQuery(string product, string version, string countFilePath, string callFilePath, out bool held, out string reason)
        {
            held = true;
            reason = Refusal;
            return false;
        }

        /// <summary>Asks to return the licence of the product and version; refused.</summary>
        public static bool TryReturn(string product, string version, string countFilePath, string callFilePath, out string reason)
        {
            reason = Refusal;
            return false;
        }
    }
}
