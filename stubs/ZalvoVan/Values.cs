// Stand-in for the host's ribbon core (EvnoTec.*): interfaces, event arguments and small value classes that ZalvoVan's files use.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Markup;
using EvnoTec.Windows;

namespace EvnoTec.Windows
{
  public interface ICommandTarget
  {
    ICommand CommandHandlerInternal { get; }
    void OnPreviewExecute(object param);
  }
  public interface IKeyboardActivatable { void Activate(); }
  public interface IRibbonContentUid { }
  public interface IRibbonAutomation { }
  public interface ISearchable { }

  public class HostEventArgs : EventArgs
  {
    public RibbonHostEventTargets Target { get; set; }
    public bool Handled { get; set; }
    public bool StopIfHandled { get; set; }
  }

  public class RibbonPropertyChangedEventArgs : PropertyChangedEventArgs
  {
    public RibbonPropertyChangedEventArgs(string propertyName, object oldValue, object newValue) : base(propertyName)
    {
      OldValue = oldValue; NewValue = newValue;
    }
    public object OldValue { get; }
    public object NewValue { get; }
  }

  public class SearchTextBoxTextChangedEventArgs : EventArgs
  {
    public SearchTextBoxTextChangedEventArgs(string text) { Text = text; }
    public string Text { get; }
  }

  /// <summary>Saved floating layout of a contextual panel.</summary>
  public class RibbonPanelConfig
  {
    public bool IsVisible { get; set; } = true;
    public bool IsFloating { get; set; }
    public int FloatingGroup { get; set; }
    public int FloatingOrder { get; set; }
    public Orientation FloatingOrientation { get; set; }
    public double FloatingLocationX { get; set; } = double.NaN;
    public double FloatingLocationY { get; set; } = double.NaN;
  }

  /// <summary>Pin state of an application-menu item read back from saved state.</summary>
  public struct PinnedState
  {
    public PinnedState(bool isPinned, int pinOrder) { IsPinned = isPinned; PinOrder = pinOrder; }
    public bool IsPinned { get; }
    public int PinOrder { get; }
  }

  /// <summary>Content of the application menu (Resources/appmenucontent.xaml): the menu items and the recent documents.</summary>
  [ContentProperty("Items")]
  public class MenuContent
  {
    public RibbonItemCollection Items { get; } = new RibbonItemCollection();
    public DocumentItemCollection RecentDocuments { get; } = new DocumentItemCollection();
  }

  /// <summary>A tooltip with an image, a title and a list of property/value rows.</summary>
  public class PreviewToolTip
  {
    public ImageSource Image { get; set; }
    public string Title { get; set; }
    public ObservableCollection<PropertyValuePair> Items { get; } = new ObservableCollection<PropertyValuePair>();
  }
  public class PropertyValuePair
  {
    public PropertyValuePair(object property, object value, string name) { Property = property; Value = value; Name = name; }
    public object Property { get; }
    public object Value { get; }
    public string Name { get; }
  }


  /// <summary>Holds the standard and the large image of an item.</summary>
  public class RibbonImageSource : BitmapSource
  {
    public RibbonImageSource() { }
    public RibbonImageSource(ImageSource image) { Image = image; }
    public ImageSource Image { get; set; }
    public ImageSource LargeImage { get; set; }
    public ImageSource LoadedImage => Image ?? LargeImage;
    public ImageSource LoadedLargeImage => LargeImage ?? Image;
    public void MergeLargeImage(RibbonImageSource other)
    {
      if (other?.LargeImage != null) LargeImage = other.LargeImage;
      if (other?.Image != null && Image == null) Image = other.Image;
    }
    public void ResetLargeImage() => LargeImage = null;
    protected override Freezable CreateInstanceCore() => new RibbonImageSource();
  }

  public class RibbonCommandItemBindings : DependencyObject
  {
    public static bool HasIsCheckedBinding(RibbonToggleButton button) =>
      button.Bindings != null && EvnoTec.Internal.Windows.RibbonToggleButtonBindings.HasCheckStateBinding(button);
    protected static void OnDependencyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) { }
  }

  /// <summary>Reads and writes a value through a binding by evaluating it on a scratch property of the holder.</summary>
  public static class RibbonItemBindings
  {
    public static object GetValue(DependencyObject holder, DependencyProperty property, System.Windows.Data.BindingBase binding)
    {
      System.Windows.Data.BindingOperations.SetBinding(holder, property, binding);
      return holder.GetValue(property);
    }
    public static void SetValue(DependencyObject holder, DependencyProperty property, System.Windows.Data.BindingBase binding, object value)
    {
      System.Windows.Data.BindingOperations.SetBinding(holder, property, binding);
      holder.SetCurrentValue(property, value);
    }
  }
}

namespace EvnoTec.Windows.Common
{
  /// <summary>The ribbon's string table (ID_RB* keys), read from ZalvoVan's RibbonText resources; a missing key reads as the key.</summary>
  public class LocalizeRibbonText
  {
    private static readonly System.Resources.ResourceManager mResources =
      new System.Resources.ResourceManager("ZalvoVan.Resources.RibbonText", typeof(LocalizeRibbonText).Assembly);
    public static LocalizeRibbonText Instance { get; } = new LocalizeRibbonText();
    public string this[string key] => mResources.GetString(key, CultureInfo.CurrentUICulture) ?? key;
  }
}

namespace EvnoTec.Private.Windows
{
  public class RibbonImageSourceConverter : TypeConverter
  {
    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) =>
      sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) =>
      value is string s ? new RibbonImageSource(new BitmapImage(new Uri(s, UriKind.RelativeOrAbsolute))) : base.ConvertFrom(context, culture, value);
  }
}
