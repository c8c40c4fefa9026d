/*
 * Carries a create window's inputs as public fields; a Purpose left unset is CreateNewExtraction,
 * the enum's zero-valued first member.
 */
namespace EvnoTec.ZaldeLix.MidaVex.Models
{
    public class CreateWindowParams
    {
        public CreatePurpose Purpose;
        public string DatalinkName;
        public string ZextPath;
        public MidaVexDataExtractionManager ExtractionSettings;

        /// <summary>
        /// Purpose for showing create window
        /// </summary>
        public enum CreatePurpose
        {
            CreateNewExtraction,
            EditExistExtractionLink
        }
    }
}
