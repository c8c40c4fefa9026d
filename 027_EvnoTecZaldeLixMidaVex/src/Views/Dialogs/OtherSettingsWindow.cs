using System.Windows.Controls;
using EvnoTec.ZaldeLix.MidaVex.Resources;
using EvnoTec.ZaldeLix.MidaVex.ViewModels.Steps;

namespace EvnoTec.ZaldeLix.MidaVex.Views.Dialogs
{
    /// <summary>The data source's extraction settings: what is extracted (blocks, xrefs, xrefs in block counts) and from where.</summary>
    public class OtherSettingsWindow : DialogWindowBase
    {
        private readonly CheckBox _fromBlocks;
        private readonly CheckBox _fromXrefs;
        private readonly CheckBox _includeXrefs;
        private readonly RadioButton _modelSpace;
        private readonly RadioButton _allObjects;

        public OtherSettingsWindow(bool extractFromBlocks, bool extractFromExternalReferences, bool includeExternalReferencesInBlockCount, ExtractionScope scope)
            : base(TextResources.OtherSettingsWindowTitle)
        {
            Add(new Label { Content = TextResources.OtherSettingsExtractionSettingsHeader });
            _fromBlocks = AddCheckBox(TextResources.OtherSettingsExtractFromBlocksLabel, extractFromBlocks);
            _fromXrefs = AddCheckBox(TextResources.OtherSettingsExtractFromExternalRefsLabel, extractFromExternalReferences);
            _includeXrefs = AddCheckBox(TextResources.OtherSettingsIncludeExternalRefsLabel, includeExternalReferencesInBlockCount);
            Add(new Label { Content = TextResources.OtherSettingsExtractionScopeHeader });
            _modelSpace = Add(new RadioButton { Content = TextResources.OtherSettingsModelSpaceLabel, IsChecked = scope == ExtractionScope.ModelSpaceObjects });
            _allObjects = Add(new RadioButton { Content = TextResources.OtherSettingsAllObjectsLabel, IsChecked = scope == ExtractionScope.AllDrawingObjects });
            AddOkCancel();
        }

        public bool ExtractFromBlocks => _fromBlocks.IsChecked == true;

        public bool ExtractFromExternalReferences => _fromXrefs.IsChecked == true;

        public bool IncludeExternalReferencesInBlockCount => _includeXrefs.IsChecked == true;

        public ExtractionScope Scope => _modelSpace.IsChecked == true ? ExtractionScope.ModelSpaceObjects : ExtractionScope.AllDrawingObjects;
    }
}
