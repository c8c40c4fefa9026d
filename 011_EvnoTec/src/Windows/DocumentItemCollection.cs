using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using EvnoTec.Private.Windows;
using EvnoTec.Windows;

namespace EvnoTec.Windows
{
	/// <summary>
	/// A collection of <see cref="DocumentItem"/> objects.
	/// </summary>
	[PublicApi()]
	public class DocumentItemCollection : ObservableCollection<DocumentItem>
	{
	}
	/// <summary>
	/// An RibbonCommandItem that represents a .DWG/.DWT file
	/// </summary>
	[PublicApi()]
	public class DocumentItem : RibbonCommandItem
	{
		/// <summary>
		/// Identifies the <see cref="FullName"/> property.
		/// </summary>
		public static readonly string FullNamePropertyName = "FullName";
		/// <summary>
		/// Identifies the <see cref="LastAccessTime"/> property.
		/// </summary>
		public static readonly string LastAccessTimePropertyName = "LastAccessTime";
		/// <summary>
		/// Identifies the <see cref="LastWriteTime"/> property.
		/// </summary>
		public static readonly string LastWriteTimePropertyName = "LastWriteTime";
		/// <summary>
		/// Identifies the <see cref="LastSavedBy"/> property.
		/// </summary>
		public static readonly string LastSavedByPropertyName = "LastSavedBy";
		/// <summary>
		/// Identifies the <see cref="CurrentlyOpenBy"/> property.
		/// </summary>
		public static readonly string CurrentlyOpenByPropertyName = "CurrentlyOpenBy";
		/// <summary>
		/// Identifies the <see cref="FileSize"/> property.
		/// </summary>
		public static readonly string FileSizePropertyName = "FileSize";
		/// <summary>
		/// Identifies the <see cref="Platform"/> property.
		/// </summary>
		public static readonly string PlatformPropertyName = "Platform";
		/// <summary>
		/// Identifies the <see cref="Version"/> property.
		/// </summary>
		public static readonly string VersionPropertyName = "Version";
		/// <summary>
		/// Identifies the <see cref="IsPinned"/> property.
		/// </summary>
		public static readonly string IsPinnedPropertyName = "IsPinned";
		/// <summary>
		/// Identifies the <see cref="FileId"/> property.
		/// </summary>

		public static readonly string FileIdPropertyName = "FileId";


		
		/// <summary>
		/// Identifies the <see cref="PreviewImage"/> property.
		/// </summary>
		[PublicApi()]
		public static readonly string PreviewImagePropertyName = "PreviewImage";
		/// <summary>
		/// Identifies the <see cref="PreviewImageOverride"/> property.
		/// </summary>
		public static readonly string PreviewImageOverridePropertyName = "PreviewImageOverride";

		/// <summary>
		/// Gets or sets the RegIndex property.
		/// </summary>
		public int RegIndex
		{
			// Unlike the other properties, this setter raises no change notification and does not
			// touch the tooltip.
			get { return ValueForInt32["mRegIndex"]; }
			set
			{
				ValueForInt32["mRegIndex"] = value;
			}
		}

		/// <summary>
		/// Gets or sets the FullName property.
		/// </summary>
		[DefaultValue(null)]
		public string FullName
		{
			get { return Str["msFullName"]; }
			// Each setter returns early on an equal value, so repeated assignments raise no
			// notification and keep the cached tooltip.
			set
			{
				if (Str["msFullName"] == value)
					return;
				Str["msFullName"] = value;
				// FullName is the tooltip title, so the cached default tooltip must be dropped and
				// rebuilt on next read.
				ResetDefaultToolTip();
				NotifyPropertyChanged(FullNamePropertyName);
			}
		}

		/// <summary>
		/// Gets or sets the FileId property.
		/// </summary>
		[DefaultValue(null)]
		public string FileId
		{
			get { return Str["msFileId"]; }
			// FileId is not shown in the tooltip, so changing it leaves the cached tooltip in
			// place.
			set
			{
				if (Str["msFileId"] == value)
					return;
				Str["msFileId"] = value;
				NotifyPropertyChanged(FileIdPropertyName);
			}
		}

		/// <summary>
		/// Gets or sets the LastAccessTime property.
		/// </summary>
		[DefaultValue(null)]
		public DateTime LastAccessTime
		{
			get { return ValueForDateTime["mLastAccessTime"]; }
			// Not shown in the tooltip, so no tooltip reset is needed here.
			set
			{
				if (ValueForDateTime["mLastAccessTime"] == value)
					return;
				ValueForDateTime["mLastAccessTime"] = value;
				NotifyPropertyChanged(LastAccessTimePropertyName);
			}
		}
		/// <summary>
		/// Gets or sets the LastWriteTime property.
		/// </summary>
		[DefaultValue(null)]
		public DateTime LastWriteTime
		{
			get { return ValueForDateTime["mLastWriteTime"]; }
			set
			{
				if (ValueForDateTime["mLastWriteTime"] == value)
					return;
				ValueForDateTime["mLastWriteTime"] = value;
				// LastWriteTime feeds the "date modified" row of the default tooltip.
				ResetDefaultToolTip();
				NotifyPropertyChanged(LastWriteTimePropertyName);
			}
		}
		/// <summary>
		/// Gets or sets the LastSavedBy property.
		/// </summary>
		[DefaultValue(null)]
		public string LastSavedBy
		{
			get { return Str["msLastSavedBy"]; }
			set
			{
				if (Str["msLastSavedBy"] == value)
					return;
				Str["msLastSavedBy"] = value;
				ResetDefaultToolTip();
				NotifyPropertyChanged(LastSavedByPropertyName);
			}
		}
		/// <summary>
		/// Gets or sets the CurrentlyOpenBy property.
		/// </summary>
		[DefaultValue(null)]
		public string CurrentlyOpenBy
		{
			get { return Str["msCurrentlyOpenBy"]; }
			set
			{
				if (Str["msCurrentlyOpenBy"] == value)
					return;
				Str["msCurrentlyOpenBy"] = value;
				ResetDefaultToolTip();
				NotifyPropertyChanged(CurrentlyOpenByPropertyName);
			}
		}
		/// <summary>
		/// Gets or sets the FileSize property.
		/// </summary>
		[DefaultValue(0)]
		public ulong FileSize
		{
			get { return ValueForUInt64["mFileSize"]; }
			// FileSize and Platform are not part of the default tooltip and never reset it.
			set
			{
				if (ValueForUInt64["mFileSize"] == value)
					return;
				ValueForUInt64["mFileSize"] = value;
				NotifyPropertyChanged(FileSizePropertyName);
			}
		}
		/// <summary>
		/// Gets or sets the Platform property.
		/// </summary>
		[DefaultValue(null)]
		public string Platform
		{
			get { return Str["msPlatform"]; }
			set
			{
				if (Str["msPlatform"] == value)
					return;
				Str["msPlatform"] = value;
				NotifyPropertyChanged(PlatformPropertyName);
			}
		}
		/// <summary>
		/// Gets or sets the Version property.
		/// </summary>
		[DefaultValue(null)]
		public string Version
		{
			get { return Str["msVersion"]; }
			set
			{
				if (Str["msVersion"] == value)
					return;
				Str["msVersion"] = value;
				ResetDefaultToolTip();
				NotifyPropertyChanged(VersionPropertyName);
			}
		}
		/// <summary>
		/// Gets or sets the IsPinned property.
		/// </summary>
		[DefaultValue(false)]
		public bool IsPinned
		{
			get { return ValueForBoolean["mbIsPinned"]; }
			set
			{
				if (ValueForBoolean["mbIsPinned"] == value)
					return;
				ValueForBoolean["mbIsPinned"] = value;
				NotifyPropertyChanged(IsPinnedPropertyName);
			}
		}
		/// <summary>
		/// Controls which info is shown in the Default Tool tip.
		/// </summary>
		[DefaultValue(DocumentItemToolTipAttributes.All)]
		[PublicApi()]
		public DocumentItemToolTipAttributes DocumentItemToolTipAttributes
		{
			get { return ValueForDocumentItemToolTipAttributes["mDocumentItemToolTipAttributes"]; }
			set
			{
				if (ValueForDocumentItemToolTipAttributes["mDocumentItemToolTipAttributes"] == value)
					return;
				// No change notification is raised for this property. RefreshToolTip only builds a
				// tooltip when none is set, so the flags are used only when no tooltip exists yet.
				ValueForDocumentItemToolTipAttributes["mDocumentItemToolTipAttributes"] = value;
				RefreshToolTip();
			}
		}

		/// <summary>
		/// Gets or sets the PreviewImage property.
		/// </summary>
		[TypeConverter(typeof(EvnoTec.Private.Windows.RibbonImageSourceConverter))]
		[DefaultValue(null)]
		[PublicApi()]
		public ImageSource PreviewImage
		{
			get
			{
				// The getter returns the loaded image, not the stored RibbonImageSource wrapper.
				RibbonImageSource imageSource = ValueForRibbonImageSource["mPreviewImage"];
				return imageSource == null ? null : imageSource.LoadedImage;
			}
			set
			{
				if (ValueForRibbonImageSource["mPreviewImage"] == value)
					return;
				// Plain ImageSource values are wrapped so the getter can always go through
				// LoadedImage.
				if (value != null)
					ValueForRibbonImageSource["mPreviewImage"] = value as RibbonImageSource ?? new RibbonImageSource(value);
				else
					ValueForRibbonImageSource["mPreviewImage"] = null;
				ResetDefaultToolTip();
				NotifyPropertyChanged(PreviewImagePropertyName);
				// PreviewImageOverride defaults to PreviewImage, so listeners of both must be
				// told.
				NotifyPropertyChanged(PreviewImageOverridePropertyName);
			}
		}

		/// <summary>
		/// Gets the PreviewImageOverride property.
		/// </summary>
		public virtual ImageSource PreviewImageOverride
		{
			// The default tooltip takes its image from here, so an override changes the tooltip
			// image too.
			get { return PreviewImage; }
		}


		
		/// <summary>
		/// Gets the ToolTipOverride property.
		/// </summary>
		public override object ToolTipOverride
		{
			get
			{
				// The default tooltip is built lazily on each read, so edits made since the last
				// reset show up here.
				RefreshToolTip();
				return ToolTip;
			}
		}

		/// <summary>
		/// Builds the default tooltip only when no tooltip exists, neither one set by the caller
		/// nor a cached default, so a caller's ToolTip is never replaced. Rows follow a fixed
		/// order: date modified, version, last saved by, currently open by, each only if its flag
		/// is set.
		/// </summary>
		private void RefreshToolTip()
		{
			if (ToolTip != null
				|| ValueForPreviewToolTip["mDefaultToolTip"] != null)
				return;
			PreviewToolTip tip = new PreviewToolTip()
									 {
										 Image = PreviewImageOverride,
										 Title = FullName
									 };
			if ((ValueForDocumentItemToolTipAttributes["mDocumentItemToolTipAttributes"] & DocumentItemToolTipAttributes.DateModified) != 0)
				tip.Items.Add(new PropertyValuePair(
								  ComponentManager.Resources["DocPropDateModified"],
								  LastWriteTime,
								  LastWriteTimePropertyName));
			if ((ValueForDocumentItemToolTipAttributes["mDocumentItemToolTipAttributes"] & DocumentItemToolTipAttributes.VersionInfo) != 0)
				tip.Items.Add(new PropertyValuePair(
								  ComponentManager.Resources["DocPropVersionInfo"],
								  Version,
								  VersionPropertyName));
			if ((ValueForDocumentItemToolTipAttributes["mDocumentItemToolTipAttributes"] & DocumentItemToolTipAttributes.LastSavedBy) != 0)
				tip.Items.Add(new PropertyValuePair(
								  ComponentManager.Resources["DocPropLastSavedBy"],
								  LastSavedBy,
								  LastSavedByPropertyName));
			if ((ValueForDocumentItemToolTipAttributes["mDocumentItemToolTipAttributes"] & DocumentItemToolTipAttributes.CurrentlyOpenBy) != 0)
				tip.Items.Add(new PropertyValuePair(
								  ComponentManager.Resources["DocPropCurrentlyOpenBy"],
								  CurrentlyOpenBy,
								  CurrentlyOpenByPropertyName));
			ToolTip = tip;
			// Remembering our own tooltip lets ResetDefaultToolTip tell it apart from one assigned
			// by a caller.
			ValueForPreviewToolTip["mDefaultToolTip"] = tip;
		}

		/// <summary>
		/// Clears ToolTip only when it is the cached default; a tooltip set from outside is left
		/// untouched. The next ToolTipOverride read rebuilds it.
		/// </summary>
		private void ResetDefaultToolTip()
		{
			if (ValueForPreviewToolTip["mDefaultToolTip"] == null)
				return;
			ValueForPreviewToolTip["mDefaultToolTip"] = null;
			ToolTip = null;
		}
	}
}
