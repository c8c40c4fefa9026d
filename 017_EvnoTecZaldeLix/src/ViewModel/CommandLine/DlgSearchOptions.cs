/*
 * Holds the command-line search settings as dependency properties so they can take part in WPF
 * binding, plus a small name/enabled pair type for listing searchable content. Every property is
 * registered with no metadata, so an unset bool reads false and an unset short reads 0. Each CLR
 * property is a thin wrapper over GetValue/SetValue, so bindings and code see the same stored
 * value.
 */
using System.Windows;
using EvnoTec.ZaldeLix.Analytics;

namespace EvnoTec.ZaldeLix.ViewModel.CommandLine
{
    public class DlgSearchOptions : DependencyObject
    {
        /// <summary>
        /// The registered name is kept equal to the CLR property name, as WPF binding and XAML
        /// expect; the same holds for every registration below.
        /// </summary>
        public static readonly DependencyProperty AutoCompleteProperty =
            DependencyProperty.Register("AutoComplete", typeof(bool), typeof(DlgSearchOptions));

        public static readonly DependencyProperty AutoCorrectProperty =
            DependencyProperty.Register("AutoCorrect", typeof(bool), typeof(DlgSearchOptions));

        public static readonly DependencyProperty SupportAutoCorrectProperty =
            DependencyProperty.Register("SupportAutoCorrect", typeof(bool), typeof(DlgSearchOptions));

        public static readonly DependencyProperty RememberMisTypeProperty =
            DependencyProperty.Register("RememberMisType", typeof(bool), typeof(DlgSearchOptions));

        /// <summary>
        /// Typed as short with no validation callback, so any value from -32768 to 32767 is stored.
        /// Passing a boxed int instead of a short to SetValue fails the type check.
        /// </summary>
        public static readonly DependencyProperty MisTypeTimesProperty =
            DependencyProperty.Register("MisTypeTimes", typeof(short), typeof(DlgSearchOptions));

        public static readonly DependencyProperty DisplaySysvarProperty =
            DependencyProperty.Register("DisplaySysvar", typeof(bool), typeof(DlgSearchOptions));

        public static readonly DependencyProperty SeparateSysvarProperty =
            DependencyProperty.Register("SeparateSysvar", typeof(bool), typeof(DlgSearchOptions));

        public static readonly DependencyProperty MidStringProperty =
            DependencyProperty.Register("MidString", typeof(bool), typeof(DlgSearchOptions));

        /// <summary>
        /// Shares MisTypeTimes' short typing and lack of range checks.
        /// </summary>
        public static readonly DependencyProperty DelayTimeProperty =
            DependencyProperty.Register("DelayTime", typeof(short), typeof(DlgSearchOptions));

        public static readonly DependencyProperty SortByUsageProperty =
            DependencyProperty.Register("SortByUsage", typeof(bool), typeof(DlgSearchOptions));

        public static readonly DependencyProperty SearchContentProperty =
            DependencyProperty.Register("SearchContent", typeof(bool), typeof(DlgSearchOptions));

        /// <summary>
        /// The unboxing cast cannot meet null, since an unset bool property yields false rather
        /// than null.
        /// </summary>
        public bool AutoComplete
        {
            get { return (bool)this.GetValue(AutoCompleteProperty); }
            set { this.SetValue(AutoCompleteProperty, value); }
        }

        public bool AutoCorrect
        {
            get { return (bool)this.GetValue(AutoCorrectProperty); }
            set { this.SetValue(AutoCorrectProperty, value); }
        }

        public bool SupportAutoCorrect
        {
            get { return (bool)this.GetValue(SupportAutoCorrectProperty); }
            set { this.SetValue(SupportAutoCorrectProperty, value); }
        }

        public bool RememberMisType
        {
            get { return (bool)this.GetValue(RememberMisTypeProperty); }
            set { this.SetValue(RememberMisTypeProperty, value); }
        }

        /// <summary>
        /// The setter receives a short, so the value boxed into SetValue already has the registered
        /// type.
        /// </summary>
        public short MisTypeTimes
        {
            get { return (short)this.GetValue(MisTypeTimesProperty); }
            set { this.SetValue(MisTypeTimesProperty, value); }
        }

        public bool DisplaySysvar
        {
            get { return (bool)this.GetValue(DisplaySysvarProperty); }
            set { this.SetValue(DisplaySysvarProperty, value); }
        }

        public bool SeparateSysvar
        {
            get { return (bool)this.GetValue(SeparateSysvarProperty); }
            set { this.SetValue(SeparateSysvarProperty, value); }
        }

        public bool MidString
        {
            get { return (bool)this.GetValue(MidStringProperty); }
            set { this.SetValue(MidStringProperty, value); }
        }

        public short DelayTime
        {
            get { return (short)this.GetValue(DelayTimeProperty); }
            set { this.SetValue(DelayTimeProperty, value); }
        }

        public bool SortByUsage
        {
            get { return (bool)this.GetValue(SortByUsageProperty); }
            set { this.SetValue(SortByUsageProperty, value); }
        }

        public bool SearchContent
        {
            get { return (bool)this.GetValue(SearchContentProperty); }
            set { this.SetValue(SearchContentProperty, value); }
        }

        /// <summary>
        /// Adds nothing; all state lives in the dependency properties, which start at their
        /// defaults.
        /// </summary>
        public DlgSearchOptions()
        {
        }

        /// <summary>
        /// A plain holder pairing a content name with an on/off flag; it has no change
        /// notification, so bindings will not see later edits.
        /// </summary>
        public class ContentItem
        {
            public string Name { get; set; }
            public bool Enabled { get; set; }
            /// <summary>
            /// Stores both values as given; a null name is accepted.
            /// </summary>
            public ContentItem(string name, bool enabled)
            {
                this.Name = name;
                this.Enabled = enabled;
            }
        }
    }
}
