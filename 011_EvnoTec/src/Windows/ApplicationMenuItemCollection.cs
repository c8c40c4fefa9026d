using System.Collections.ObjectModel;

namespace EvnoTec.Windows
{
  /// <summary>
  /// Represents a collection of ApplicationMenuItem objects.
  /// </summary>
  [PublicApi]
  public class ApplicationMenuItemCollection : ObservableCollection<ApplicationMenuItem>
  {
    /// <summary>
    /// Initializes a new instance of the ApplicationMenuItemCollection class.
    /// </summary>
    public ApplicationMenuItemCollection()
      : base()
    { }
  }
}
