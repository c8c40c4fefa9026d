// Stand-in for the host's ribbon core (EvnoTec.Windows, EvnoTec.Internal.Windows): the themed resources and host-window
// events that the host's WPF pieces (part 017) use.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using EvnoTec.Windows.Common;

namespace EvnoTec.Windows
{
  /// <summary>A binding to a resource of the current theme, by key.</summary>
  public class ThemeBinding : Binding
  {
    public ThemeBinding() { }
    public ThemeBinding(string resourceKey) : base("[" + resourceKey + "]") { Source = ObservableThemedImageSource.Instance.Images; }
  }

  /// <summary>The current theme's images and texts by key; texts are the ribbon's string table (ID_RB*).</summary>
  public class ObservableThemedImageSource
  {
    public static ObservableThemedImageSource Instance { get; } = new ObservableThemedImageSource();
    public ThemedTexts TextStrs { get; } = new ThemedTexts();
    /// <summary>Images set by the host's theme; a key it never set reads as null.</summary>
    public ThemedImages Images { get; } = new ThemedImages();

    public class ThemedTexts
    {
      public string this[string key] => LocalizeRibbonText.Instance[key];
    }
    public class ThemedImages
    {
      private readonly Dictionary<string, ImageSource> mImages = new Dictionary<string, ImageSource>();
      public ImageSource this[string key]
      {
        get => mImages.TryGetValue(key, out ImageSource image) ? image : null;
        set => mImages[key] = value;
      }
    }
  }
}

namespace EvnoTec.Internal.Windows
{
  /// <summary>The new size of a window that hosts a ribbon or toolbox.</summary>
  public class RibbonHostWindowSizeEventArgs : EventArgs
  {
    public RibbonHostWindowSizeEventArgs(Size size) { Size = size; }
    public Size Size { get; }
  }

  /// <summary>Supplies the items a popup pane shows.</summary>
  public interface IProvideItems { }
}
