/*
 * Represents a selectable object entry in a list, with a fixed identity and kind plus an editable
 * alias and two change-notifying flags. The kind passed at construction never changes. ObjectType,
 * IsBlock and IsIfcBlock are therefore computed on read and raise no change notifications.
 */
using System;
using EvnoTec.ZaldeLix.MidaVex.Infrastructure;

namespace EvnoTec.ZaldeLix.MidaVex.Models
{
    public class SelectableObjectItem : ViewModelBase
    {
        public enum Type
        {
            Unknown,
            NonBlock,
            NormalBlock,
            IfcBlock
        }

        private bool _isSelected;
        private bool _isChecked;
        private string _alias;
        private Type _type;

        public SelectableObjectItem(string globalName, string displayName, string alias, Type type, bool hasAttributes, bool isInUse)
        {
            GlobalName = globalName;
            DisplayName = displayName;
            _alias = alias;
            _type = type;
            HasAttributes = hasAttributes;
            IsInUse = isInUse;
        }

        public string GlobalName { get; }

        public string DisplayName { get; }

        public string Alias
        {
            get => _alias;
            set => SetProperty(ref _alias, value);
        }

        /// <summary>
        /// Maps the kind to a localized label; Unknown, or any other value, yields an empty string.
        /// </summary>
        public string ObjectType
        {
            get
            {
                switch (_type)
                {
                    case Type.NonBlock:
                        return ElmeRia.Properties.ElmeRiaRes.IDS_ZALDELIX_SELECTOBJECTS_TYPE_NONBLOCK;

                    case Type.NormalBlock:
                        return ElmeRia.Properties.ElmeRiaRes.IDS_ZALDELIX_SELECTOBJECTS_TYPE_BLOCK;

                    case Type.IfcBlock:
                        return ElmeRia.Properties.ElmeRiaRes.IDS_ZALDELIX_SELECTOBJECTS_TYPE_IFC;

                    default:
                        return "";
                }
            }
        }

        /// <summary>
        /// True only for NormalBlock; IFC blocks report false here and true from IsIfcBlock.
        /// </summary>
        public bool IsBlock
        {
            get
            {
                return _type == Type.NormalBlock;
            }
        }

        public bool IsIfcBlock
        {
            get
            {
                return _type == Type.IfcBlock;
            }
        }

        public bool HasAttributes { get; }

        public bool IsInUse { get; }

        /// <summary>
        /// IsSelected and IsChecked are separate fields here, so setting one leaves the other
        /// unchanged.
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        public bool IsChecked
        {
            get => _isChecked;
            set => SetProperty(ref _isChecked, value);
        }
    }
}
