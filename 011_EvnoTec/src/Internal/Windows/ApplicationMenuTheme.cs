/*
 * Holds the brushes, images, one effect and one opacity value that style an application menu, as a
 * single freezable object whose public properties are backed by WPF dependency properties. The
 * static constructor pairs each public static DependencyProperty field named "<X>Property" with
 * the public instance property named X. For each pair it registers a dependency property whose
 * default comes from a resource keyed "ApplicationMenu" + X, stores it in the field and adds it to
 * a private name map. Each property accessor then calls the shared Get or Set helper, which finds
 * the registered property in that map by the caller's member name. A new themed value therefore
 * needs a field and a property with the same base name, and its default is looked up under the
 * prefixed key.
 */
namespace EvnoTec.Internal.Windows
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Text.RegularExpressions;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Effects;
    using EvnoTec.Private.Windows;

    /// <summary>
    /// Derives from Freezable, so WPF can clone and freeze instances. Once an instance is frozen,
    /// any setter below throws InvalidOperationException, because Set goes through
    /// DependencyObject.SetValue, which Freezable guards. Reads work the same on frozen and
    /// unfrozen instances.
    /// </summary>
    public class ApplicationMenuTheme : Freezable
    {
        /// <summary>
        /// Maps a bare property name such as "Background" to its registered DependencyProperty. It
        /// is filled once in the static constructor and after that only read by Get and Set.
        /// Because it is private and is not of type DependencyProperty, the reflection scan over
        /// public static fields never picks it up.
        /// </summary>
        private static readonly Dictionary<string, DependencyProperty> mProperties;
        /// <summary>
        /// Like the fields below, this has no initializer and is assigned only by the reflection
        /// loop in the static constructor. The loop strips the "Property" suffix from the field
        /// name. It fills the field only if a public instance property of exactly that name is
        /// declared on this class; otherwise the field stays null.
        /// </summary>
        public static readonly DependencyProperty DisabledOpacityProperty;
        public static readonly DependencyProperty RecentDocumentImageProperty;
        public static readonly DependencyProperty OpenDocumentImageProperty;
        public static readonly DependencyProperty ViewImageProperty;
        public static readonly DependencyProperty PinnedImageProperty;
        public static readonly DependencyProperty UnpinnedImageProperty;
        public static readonly DependencyProperty SearchImageProperty;
        public static readonly DependencyProperty ClearSearchImageProperty;
        public static readonly DependencyProperty BackgroundProperty;
        public static readonly DependencyProperty BorderProperty;
        public static readonly DependencyProperty ForegroundProperty;
        public static readonly DependencyProperty DisabledForegroundProperty;
        public static readonly DependencyProperty InactiveForegroundProperty;
        public static readonly DependencyProperty ArrowProperty;
        public static readonly DependencyProperty SecondLevelBackgroundProperty;
        public static readonly DependencyProperty SecondLevelBorderProperty;
        public static readonly DependencyProperty SecondLevelTitleForegroundProperty;
        public static readonly DependencyProperty SecondLevelTitleSeparatorProperty;
        public static readonly DependencyProperty SecondLevelShadowProperty;
        public static readonly DependencyProperty NLevelBackgroundProperty;
        public static readonly DependencyProperty NLevelBorderProperty;
        public static readonly DependencyProperty MainSeparatorProperty;
        public static readonly DependencyProperty DocumentBackgroundProperty;
        public static readonly DependencyProperty DocumentBorderProperty;
        public static readonly DependencyProperty DocumentGroupForegroundProperty;
        public static readonly DependencyProperty DocumentGroupArrowProperty;
        public static readonly DependencyProperty DocumentGroupSeparatorProperty;
        public static readonly DependencyProperty DocumentGroupBackgroundRollOverProperty;
        public static readonly DependencyProperty DocumentGroupBorderRollOverProperty;
        public static readonly DependencyProperty DocumentGroupArrowRollOverProperty;
        public static readonly DependencyProperty DocumentGroupBackgroundPressedProperty;
        public static readonly DependencyProperty DocumentGroupBorderPressedProperty;
        public static readonly DependencyProperty DocumentGroupArrowPressedProperty;
        public static readonly DependencyProperty DocumentItemBackgroundSelectedProperty;
        public static readonly DependencyProperty DocumentItemBorderSelectedProperty;
        public static readonly DependencyProperty SearchBackgroundProperty;
        public static readonly DependencyProperty SearchBorderProperty;
        public static readonly DependencyProperty SearchMatchBackgroundProperty;
        public static readonly DependencyProperty SearchEmptyBackgroundProperty;
        public static readonly DependencyProperty SearchItemBorderSelectedProperty;
        public static readonly DependencyProperty SearchItemBackgroundSelectedProperty;
        public static readonly DependencyProperty SearchGroupForegroundProperty;
        public static readonly DependencyProperty SearchGroupSeparatorProperty;
        public static readonly DependencyProperty SearchLocationForegroundProperty;
        public static readonly DependencyProperty ButtonForegroundProperty;
        public static readonly DependencyProperty ButtonBackgroundProperty;
        public static readonly DependencyProperty ButtonBorderProperty;
        public static readonly DependencyProperty ButtonBackgroundRollOverProperty;
        public static readonly DependencyProperty ButtonBorderRollOverProperty;
        public static readonly DependencyProperty ButtonBackgroundPressedProperty;
        public static readonly DependencyProperty ButtonBorderPressedProperty;
        public static readonly DependencyProperty RadioButtonBackgroundProperty;
        public static readonly DependencyProperty RadioButtonBorderProperty;
        public static readonly DependencyProperty RadioButtonBackgroundRollOverProperty;
        public static readonly DependencyProperty RadioButtonBorderRollOverProperty;
        public static readonly DependencyProperty RadioButtonBackgroundPressedProperty;
        public static readonly DependencyProperty RadioButtonBorderPressedProperty;
        public static readonly DependencyProperty RadioButtonBackgroundCheckedProperty;
        public static readonly DependencyProperty RadioButtonBorderCheckedProperty;
        public static readonly DependencyProperty RadioButtonBackgroundCheckedRollOverProperty;
        public static readonly DependencyProperty RadioButtonBorderCheckedRollOverProperty;
        public static readonly DependencyProperty RadioButtonBackgroundCheckedPressedProperty;
        public static readonly DependencyProperty RadioButtonBorderCheckedPressedProperty;
        public static readonly DependencyProperty MainButtonBackgroundProperty;
        public static readonly DependencyProperty MainButtonBorderProperty;
        public static readonly DependencyProperty MainButtonBackgroundRollOverProperty;
        public static readonly DependencyProperty MainButtonBorderRollOverProperty;
        public static readonly DependencyProperty MainButtonBackgroundPressedProperty;
        public static readonly DependencyProperty MainButtonBorderPressedProperty;
        public static readonly DependencyProperty MainButtonBackgroundFocusedProperty;
        public static readonly DependencyProperty MainButtonBorderFocusedProperty;
        public static readonly DependencyProperty ScrollButtonBackgroundProperty;
        public static readonly DependencyProperty ScrollButtonBorderProperty;
        public static readonly DependencyProperty ScrollButtonBackgroundRollOverProperty;
        public static readonly DependencyProperty ScrollButtonBorderRollOverProperty;
        public static readonly DependencyProperty TextBoxBackgroundProperty;
        public static readonly DependencyProperty TextBoxBorderProperty;
        public static readonly DependencyProperty TextBoxBorderRollOverProperty;
        public static readonly DependencyProperty TextBoxBorderFocusedProperty;
        public static readonly DependencyProperty TextBoxButtonBackgroundProperty;
        public static readonly DependencyProperty TextBoxButtonBackgroundRollOverProperty;
        public static readonly DependencyProperty TextBoxButtonBackgroundPressedProperty;
        public static readonly DependencyProperty TextBoxButtonBorderProperty;
        public static readonly DependencyProperty TextBoxButtonBorderRollOverProperty;
        public static readonly DependencyProperty TextBoxButtonBorderPressedProperty;
        public static readonly DependencyProperty ItemBackgroundRollOverProperty;
        public static readonly DependencyProperty ItemBackgroundSelectedProperty;
        public static readonly DependencyProperty ItemBorderSelectedProperty;
        public static readonly DependencyProperty ItemSeparatorProperty;
        public static readonly DependencyProperty DropDownBackgroundProperty;
        public static readonly DependencyProperty DropDownBorderProperty;
        public static readonly DependencyProperty DropDownBackgroundRollOverProperty;
        public static readonly DependencyProperty DropDownBorderRollOverProperty;
        public static readonly DependencyProperty DropDownBackgroundSelectedProperty;
        public static readonly DependencyProperty DropDownBorderSelectedProperty;
        public static readonly DependencyProperty DropDownCheckmarkProperty;

        /// <summary>
        /// Runs once, before any instance exists or any of these fields is read, so the map is
        /// complete by the time a getter calls Get. An exception thrown here, for example by
        /// Register, surfaces as a TypeInitializationException on first use of the class and leaves
        /// the type unusable.
        /// </summary>
        static ApplicationMenuTheme()
        {
            mProperties = new Dictionary<string, DependencyProperty>();
            // Serves both as the type whose members are scanned and as the owner type passed to
            // Register.
            Type makeRef = typeof(ApplicationMenuTheme);
            // Takes only public static fields. Any of them that is not a DependencyProperty is
            // filtered out further down.
            FieldInfo[] fields = makeRef.GetFields(BindingFlags.Public | BindingFlags.Static);
            // Maps each property name to its type. DeclaredOnly keeps inherited properties such as
            // IsFrozen or Dispatcher from being treated as theme values. The recorded type becomes
            // the registered property type, so DisabledOpacity registers as double,
            // SecondLevelShadow as Effect and the image properties as ImageSource.
            Dictionary<string, Type> dictionary = (from i in makeRef.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                                                   select i).ToDictionary((PropertyInfo i) => i.Name, (PropertyInfo i) => i.PropertyType);
            // Captures everything before a trailing "Property". Because of the anchors, a name
            // must end in exactly that suffix and have at least one word character before it.
            // CultureInvariant keeps the match independent of the current culture.
            Regex singlePropertyRegex = new Regex("^(\\w+)Property$", RegexOptions.CultureInvariant);
            foreach (var t in 
                from a in
                    from f in fields
                    select new {
                        // Each field is paired with its match result so the filter below can test
                        // the field type and the name in a single pass.
                        f = f,
                        m = singlePropertyRegex.Match(f.Name)
                    }
                where a.f.FieldType == typeof(DependencyProperty) && a.m.Success
                select new ValueTuple<FieldInfo, string>(a.f, a.m.Groups[1].Value))
            {
                // Item1 is the field to fill and Item2 is the base name. For example, the field
                // SearchBorderProperty gives "SearchBorder".
                FieldInfo item = t.Item1;
                string str = t.Item2;
                Type type = null;
                // Registers only names that have a declared property with the same spelling. A
                // matching field with no such property stays null, and a Get or Set under a name
                // that never got registered throws KeyNotFoundException.
                if (dictionary.TryGetValue(str, out type))
                {
                    // Worked example: the base name "SearchBorder" gives the key
                    // "ApplicationMenuSearchBorder". The value found under that key becomes the
                    // default every instance reports until a local value is set.
                    string resourceKey = "ApplicationMenu" + str;
                    // The lookup runs once per property, during type initialization. The metadata
                    // keeps the object returned here, so replacing the resource later does not
                    // change the registered default.
                    object defaultValue = RibbonUtil.TryGetGenericResourceStrict(resourceKey);
                    // Registers under the bare name, not the prefixed key, with this class as
                    // owner and the property's declared type. WPF checks the default against that
                    // type at this point. The resource must therefore yield an instance of the
                    // type (a double for DisabledOpacity), or null for reference types; anything
                    // else throws ArgumentException. AffectsRender is passed on this single
                    // registration call, so every property gets it.
                    DependencyProperty property = DependencyProperty.Register(str, type, makeRef, new FrameworkPropertyMetadata(defaultValue, FrameworkPropertyMetadataOptions.AffectsRender));
                    // Stores the registered property in the static readonly field through
                    // reflection. This is done inside the static constructor, while static
                    // readonly fields can still be initialized.
                    item.SetValue(null, property);
                    // Keyed by the same bare name that CallerMemberName supplies from the property
                    // accessors, which is what lets Get and Set find the property.
                    mProperties.Add(str, property);
                    // Each property name is consumed once. After the loop, the dictionary holds
                    // only properties that had no matching field.
                    dictionary.Remove(str);
                }
            }
        }

        /// <summary>
        /// Shared getter. When no argument is passed, the compiler fills in the calling member's
        /// name, so inside the Background getter the name is "Background". It reads the effective
        /// value (the local value, or else the registered default) and casts it to T; for
        /// DisabledOpacity this unboxes a double. A caller whose name is not in the map throws
        /// KeyNotFoundException, so only accessors of registered properties may call it.
        /// </summary>
        private T Get<T>([CallerMemberName] string name = null) => 
            ((T) base.GetValue(mProperties[name]));

        /// <summary>
        /// Shared setter, resolved the same way. Inside a property setter the compiler supplies the
        /// property name, not the accessor name. The value is stored as a local value that
        /// overrides the registered default. WPF rejects a value of the wrong type and throws if
        /// this instance is frozen.
        /// </summary>
        private void Set(object value, [CallerMemberName] string name = null)
        {
            base.SetValue(mProperties[name], value);
        }

        /// <summary>
        /// Freezable calls this factory to create the blank copy that Clone and GetAsFrozen then
        /// fill with this instance's property values. It must return this exact type, or the copy
        /// would lack the registered properties.
        /// </summary>
        protected override Freezable CreateInstanceCore() => 
            new ApplicationMenuTheme();

        /// <summary>
        /// The only value-type property. Its getter unboxes the stored value, so its registered
        /// default must be a double; Register rejects a default of any other type, null included.
        /// </summary>
        public double DisabledOpacity
        {
            get => 
                this.Get<double>();
            set
            {
                this.Set(value);
            }
        }

        /// <summary>
        /// The image properties are registered as ImageSource, a reference type. A null default is
        /// therefore allowed and reads back as null through the cast in Get.
        /// </summary>
        public ImageSource RecentDocumentImage
        {
            get => 
                this.Get<ImageSource>();
            set
            {
                this.Set(value);
            }
        }

        public ImageSource OpenDocumentImage
        {
            get => 
                this.Get<ImageSource>();
            set
            {
                this.Set(value);
            }
        }

        public ImageSource ViewImage
        {
            get => 
                this.Get<ImageSource>();
            set
            {
                this.Set(value);
            }
        }

        public ImageSource PinnedImage
        {
            get => 
                this.Get<ImageSource>();
            set
            {
                this.Set(value);
            }
        }

        public ImageSource UnpinnedImage
        {
            get => 
                this.Get<ImageSource>();
            set
            {
                this.Set(value);
            }
        }

        public ImageSource SearchImage
        {
            get => 
                this.Get<ImageSource>();
            set
            {
                this.Set(value);
            }
        }

        public ImageSource ClearSearchImage
        {
            get => 
                this.Get<ImageSource>();
            set
            {
                this.Set(value);
            }
        }

        /// <summary>
        /// The Brush accessors, like every property below, hold no state of their own; the value
        /// lives in the dependency property store. A value applied straight to the dependency
        /// property, for example by a binding, is read back by this getter too.
        /// </summary>
        public Brush Background
        {
            get => 
                this.Get<Brush>();
            set
            {
                this.Set(value);
            }
        }

        public Brush Border
        {
            get => 
                this.Get<Brush>();
            set
            {
                this.Set(value);
            }
        }

        public Brush Foreground
        {
            get => 
                this.Get<Brush>();
            set
            {
                this.Set(value);
            }
        }

        public Brush DisabledForeground
        {
            get => 
                this.Get<Brush>();
            set
            {
                this.Set(value);
            }
        }

        public Brush InactiveForeground
        {
            get => 
                this.Get<Brush>();
            set
            {
                this.Set(value);
            }
        }

        public Brush Arrow
        {
            get => 
                this.Get<Brush>();
            set
            {
                this.Set(value);
            }
        }

        public Brush SecondLevelBackground
        {
            get => 
                this.Get<Brush>();
            set
            {
                this.Set(value);
            }
        }

        public Brush SecondLevelBorder
        {
            get => 
                this.Get<Brush>();
            set
            {
                this.Set(value);
            }
        }

        public Brush SecondLevelTitleForeground
        {
            get => 
                this.Get<Brush>();
            set
            {
                this.Set(value);
            }
        }

        public Brush SecondLevelTitleSeparator
        {
            get => 
                this.Get<Brush>();
            set
            {
                this.Set(value);
            }
        }

        /// <summary>
        /// Typed Effect rather than Brush, so its default resource must be an Effect or null.
        /// Get&lt;Effect&gt; is a reference cast, so a null value passes through unchanged.
        /// </summary>
        public Effect SecondLevelShadow
        {
            get => 
                this.Get<Effect>();
            set
            {
                this.Set(value);
            }
        }

        public Brush NLevelBackground
        {
            get => 
                this.Get<Brush>();
            set
            {
                this.Set(value);
            }
        }

        public Brush NLevelBorder
        {
            get => 
                this.Get<Brush>();
            set
            {
                this.Set(value);
            }
        }

        public Brush MainSeparator
        {
            get => 
                this.Get<Brush>();
            set
            {
                this.Set(value);
            }
        }

        public Brush DocumentBackground
        {
            get => 
                this.Get<Brush>();
            set
            {
                this.Set(value);
            }
        }

        public Brush DocumentBorder
        {
            get => 
                this.Get<Brush>();
            set
            {
                this.Set(value);
            }
        }

        public Brush DocumentGroupForeground
        {
            get => 
                this.Get<Brush>();
            set
            {
                this.Set(value);
            }
        }

        public Brush DocumentGroupArrow
        {
            get => 
                this.Get<Brush>();
            set
            {
                this.Set(value);
            }
        }

        public Brush DocumentGroupSeparator
        {
            get => 
                this.Get<Brush>();
            set
            {
                this.Set(value);
            }
        }

        public Brush DocumentGroupBackgroundRollOver
        {
            get => 
                this.Get<Brush>();
            set
            {
                this.Set(value);
            }
        }

        public Brush DocumentGroupBorderRollOver
        {
            get => 
                this.Get<Brush>();
            set
            {
                this.Set(value);
            }
        }

        public Brush DocumentGroupArrowRollOver
        {
            get => 
                this.Get<Brush>();
            set
            {
                this.Set(value);
            }
        }

        public Brush DocumentGroupBackgroundPressed
        {
            get => 
                this.Get<Brush>();
            set
            {
                this.Set(value);
            }
        }

        public Brush DocumentGroupBorderPressed
        {
            get => 
                this.Get<Brush>();
            set
            {
                this.Set(value);
            }
        }

        public Brush DocumentGroupArrowPressed
        {
            get => 
                this.Get<Brush>();
            set
            {
                this.Set(value);
            }
        }

        public Brush DocumentItemBackgroundSelected
        {
            get => 
                this.Get<Brush>();
            set
            {
                this.Set(value);
            }
        }

        public Brush DocumentItemBorderSelected
        {
            get => 
                this.Get<Brush>();
            set
            {
                this.Set(value);
            }
        }

        public Brush SearchBackground
        {
            get => 
                this.Get<Brush>();
            set
            {
                this.Set(value);
            }
        }

        public Brush SearchBorder
        {
            get => 
                this.Get<Brush>();
            set
            {
                this.Set(value);
            }
        }

        public Brush SearchMatchBackground
        {
            get => 
                this.Get<Brush>();
            set
            {
                this.Set(value);
            }
        }

        public Brush SearchEmptyBackground
        {
            get => 
                this.Get<Brush>();
            set
            {
                this.Set(value);
            }
        }

        public Brush SearchItemBorderSelected
        {
            get => 
                this.Get<Brush>();
            set
            {
                this.Set(value);
            }
        }

        public Brush SearchItemBackgroundSelected
        {
            get => 
                this.Get<Brush>();
            set
            {
                this.Set(value);
            }
        }

        public Brush SearchGroupForeground
        {
            get => 
                this.Get<Brush>();
            set
            {
                this.Set(value);
            }
        }

        public Brush SearchGroupSeparator
        {
            get => 
                this.Get<Brush>();
            set
            {
                this.Set(value);
            }
        }

        public Brush SearchLocationForeground
        {
            get => 
                this.Get<Brush>();
            set
            {
                this.Set(value);
            }
        }

        public Brush ButtonForeground
        {
            get => 
                this.Get<Brush>();
            set
            {
                this.Set(value);
            }
        }

        public Brush ButtonBackground
        {
            get => 
                this.Get<Brush>();
            set
            {
                this.Set(value);
            }
        }

        public Brush ButtonBorder
        {
            get => 
                this.Get<Brush>();
            set
            {
                this.Set(value);
            }
        }

        public Brush ButtonBackgroundRollOver
        {
            get => 
                this.Get<Brush>();
            set
            {
                this.Set(value);
            }
        }

        public Brush ButtonBorderRollOver
        {
            get => 
                this.Get<Brush>();
            set
            {
                this.Set(value);
            }
        }

        public Brush ButtonBackgroundPressed
        {
            get => 
                this.Get<Brush>();
            set
            {
                this.Set(value);
            }
        }

        public Brush ButtonBorderPressed
        {
            get => 
                this.Get<Brush>();
            set
            {
                this.Set(value);
            }
        }

        /// <summary>
        /// Pairing is purely by name. Renaming this property alone would leave
        /// RadioButtonBackgroundProperty null and make this getter throw KeyNotFoundException,
        /// because "RadioButtonBackground" would no longer be in the map.
        /// </summary>
        public Brush RadioButtonBackground
        {
            get => 
                this.Get<Brush>();
            set
            {
                this.Set(value);
            }
        }

        public Brush RadioButtonBorder
        {
            get => 
                this.Get<Brush>();
            set
            {
                this.Set(value);
            }
        }

        public Brush RadioButtonBackgroundRollOver
        {
            get => 
                this.Get<Brush>();
            set
            {
                this.Set(value);
            }
        }

        public Brush RadioButtonBorderRollOver
        {
            get => 
                this.Get<Brush>();
            set
            {
                this.Set(value);
            }
        }

        public Brush RadioButtonBackgroundPressed
        {
            get => 
                this.Get<Brush>();
            set
            {
                this.Set(value);
            }
        }

        public Brush RadioButtonBorderPressed
        {
            get => 
                this.Get<Brush>();
            set
            {
                this.Set(value);
            }
        }

        public Brush RadioButtonBackgroundChecked
        {
            get => 
                this.Get<Brush>();
            set
            {
                this.Set(value);
            }
        }

        public Brush RadioButtonBorderChecked
        {
            get => 
                this.Get<Brush>();
            set
            {
                this.Set(value);
            }
        }

        public Brush RadioButtonBackgroundCheckedRollOver
        {
            get => 
                this.Get<Brush>();
            set
            {
                this.Set(value);
            }
        }

        public Brush RadioButtonBorderCheckedRollOver
        {
            get => 
                this.Get<Brush>();
            set
            {
                this.Set(value);
            }
        }

        public Brush RadioButtonBackgroundCheckedPressed
        {
            get => 
                this.Get<Brush>();
            set
            {
                this.Set(value);
            }
        }

        public Brush RadioButtonBorderCheckedPressed
        {
            get => 
                this.Get<Brush>();
            set
            {
                this.Set(value);
            }
        }

        public Brush MainButtonBackground
        {
            get => 
                this.Get<Brush>();
            set
            {
                this.Set(value);
            }
        }

        public Brush MainButtonBorder
        {
            get => 
                this.Get<Brush>();
            set
            {
                this.Set(value);
            }
        }

        public Brush MainButtonBackgroundRollOver
        {
            get => 
                this.Get<Brush>();
            set
            {
                this.Set(value);
            }
        }

        public Brush MainButtonBorderRollOver
        {
            get => 
                this.Get<Brush>();
            set
            {
                this.Set(value);
            }
        }

        public Brush MainButtonBackgroundPressed
        {
            get => 
                this.Get<Brush>();
            set
            {
                this.Set(value);
            }
        }

        public Brush MainButtonBorderPressed
        {
            get => 
                this.Get<Brush>();
            set
            {
                this.Set(value);
            }
        }

        public Brush MainButtonBackgroundFocused
        {
            get => 
                this.Get<Brush>();
            set
            {
                this.Set(value);
            }
        }

        public Brush MainButtonBorderFocused
        {
            get => 
                this.Get<Brush>();
            set
            {
                this.Set(value);
            }
        }

        public Brush ScrollButtonBackground
        {
            get => 
                this.Get<Brush>();
            set
            {
                this.Set(value);
            }
        }

        public Brush ScrollButtonBorder
        {
            get => 
                this.Get<Brush>();
            set
            {
                this.Set(value);
            }
        }

        public Brush ScrollButtonBackgroundRollOver
        {
            get => 
                this.Get<Brush>();
            set
            {
                this.Set(value);
            }
        }

        public Brush ScrollButtonBorderRollOver
        {
            get => 
                this.Get<Brush>();
            set
            {
                this.Set(value);
            }
        }

        /// <summary>
        /// The default is fetched with the key "ApplicationMenu" + name. Renaming this property
        /// together with its field therefore also changes the resource key looked up, from
        /// "ApplicationMenuTextBoxBackground" to "ApplicationMenu" plus the new name.
        /// </summary>
        public Brush TextBoxBackground
        {
            get => 
                this.Get<Brush>();
            set
            {
                this.Set(value);
            }
        }

        public Brush TextBoxBorder
        {
            get => 
                this.Get<Brush>();
            set
            {
                this.Set(value);
            }
        }

        public Brush TextBoxBorderRollOver
        {
            get => 
                this.Get<Brush>();
            set
            {
                this.Set(value);
            }
        }

        public Brush TextBoxBorderFocused
        {
            get => 
                this.Get<Brush>();
            set
            {
                this.Set(value);
            }
        }

        public Brush TextBoxButtonBackground
        {
            get => 
                this.Get<Brush>();
            set
            {
                this.Set(value);
            }
        }

        public Brush TextBoxButtonBackgroundRollOver
        {
            get => 
                this.Get<Brush>();
            set
            {
                this.Set(value);
            }
        }

        public Brush TextBoxButtonBackgroundPressed
        {
            get => 
                this.Get<Brush>();
            set
            {
                this.Set(value);
            }
        }

        public Brush TextBoxButtonBorder
        {
            get => 
                this.Get<Brush>();
            set
            {
                this.Set(value);
            }
        }

        public Brush TextBoxButtonBorderRollOver
        {
            get => 
                this.Get<Brush>();
            set
            {
                this.Set(value);
            }
        }

        public Brush TextBoxButtonBorderPressed
        {
            get => 
                this.Get<Brush>();
            set
            {
                this.Set(value);
            }
        }

        public Brush ItemBackgroundRollOver
        {
            get => 
                this.Get<Brush>();
            set
            {
                this.Set(value);
            }
        }

        public Brush ItemBackgroundSelected
        {
            get => 
                this.Get<Brush>();
            set
            {
                this.Set(value);
            }
        }

        public Brush ItemBorderSelected
        {
            get => 
                this.Get<Brush>();
            set
            {
                this.Set(value);
            }
        }

        public Brush ItemSeparator
        {
            get => 
                this.Get<Brush>();
            set
            {
                this.Set(value);
            }
        }

        public Brush DropDownBackground
        {
            get => 
                this.Get<Brush>();
            set
            {
                this.Set(value);
            }
        }

        public Brush DropDownBorder
        {
            get => 
                this.Get<Brush>();
            set
            {
                this.Set(value);
            }
        }

        public Brush DropDownBackgroundRollOver
        {
            get => 
                this.Get<Brush>();
            set
            {
                this.Set(value);
            }
        }

        public Brush DropDownBorderRollOver
        {
            get => 
                this.Get<Brush>();
            set
            {
                this.Set(value);
            }
        }

        public Brush DropDownBackgroundSelected
        {
            get => 
                this.Get<Brush>();
            set
            {
                this.Set(value);
            }
        }

        public Brush DropDownBorderSelected
        {
            get => 
                this.Get<Brush>();
            set
            {
                this.Set(value);
            }
        }

        /// <summary>
        /// Adding a themed value after this one takes two things: a public static
        /// DependencyProperty field named &lt;Name&gt;Property and a public property named
        /// &lt;Name&gt; that calls Get and Set. The static constructor picks both up, so no other
        /// registration code is needed.
        /// </summary>
        public Brush DropDownCheckmark
        {
            get => 
                this.Get<Brush>();
            set
            {
                this.Set(value);
            }
        }


        /// <summary>
        /// Sets no local values, so a new instance reports the registered default for every
        /// property until a setter is called. CreateInstanceCore relies on this public
        /// parameterless constructor to make copies.
        /// </summary>
        public ApplicationMenuTheme()
        {

        }
    }
}
