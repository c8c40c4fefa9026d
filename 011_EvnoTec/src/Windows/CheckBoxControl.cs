/*
 * Implements a check box built on ToggleButton that carries a Text value and a brush for disabled
 * text, and takes its default style from its own type key. Clicking cycles IsChecked only between
 * true and false, and each toggle reports the control to ComponentManager together with its
 * DataContext as a RibbonItem. A property-change override keeps IsChecked from being null when
 * three-state mode is off, once the control is initialized.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using EvnoTec.Private.Windows;

namespace EvnoTec.Windows
{
    [PublicApi]
    public class CheckBoxControl : ToggleButton, IKeyboardActivatable
    {
        #region Fields

        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register( "Text", typeof( string ), typeof( CheckBoxControl ), new PropertyMetadata( "" ) );

        public static readonly DependencyProperty DisabledTextForegroundProperty =
            DependencyProperty.Register( "DisabledTextForeground", typeof( System.Windows.Media.Brush ), typeof( CheckBoxControl ), new FrameworkPropertyMetadata( null, FrameworkPropertyMetadataOptions.AffectsRender ) );

        #endregion
        #region Properties

        public System.Windows.Media.Brush DisabledTextForeground
        {
            get
            {
                return ( System.Windows.Media.Brush )GetValue( DisabledTextForegroundProperty );
            }
            set
            {
                SetValue( DisabledTextForegroundProperty, value );
            }
        }
        [PublicApi]
        [Localizability( LocalizationCategory.Text )]
        public string Text
        {
            get
            {
                return ( string )GetValue( TextProperty );
            }
            set
            {
                SetValue( TextProperty, value );
            }
        }

        #endregion
        #region Constructors

        public CheckBoxControl()
        {
            // Three-state is on by default, so IsChecked may start as null.
            this.IsThreeState = true;
        }
        static CheckBoxControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata( typeof( CheckBoxControl ), new FrameworkPropertyMetadata( typeof( CheckBoxControl ) ) );
        }

        #endregion
        #region Methods

        protected override void OnToggle()
        {
            // Null and false both become true, and true becomes false, so a click never produces
            // the indeterminate state.
            IsChecked = !( IsChecked == true );
            // The DataContext is passed as a RibbonItem, or as null when it is not one.
            ComponentManager.FireUIElementActivatedEvent( this, DataContext as RibbonItem );
        }

        public void Activate()
        {
            // OnClick is ToggleButton's click path, which calls OnToggle, so keyboard activation
            // behaves the same way as a mouse click.
            OnClick();
        }

        #endregion
        #region Event Handlers

        // work around .net bug : if IsThreeState is false, default value of IsChecked should be false not null
        //		http://connect.microsoft.com/VisualStudio/feedback/ViewFeedback.aspx?FeedbackID=296329
        protected override void OnPropertyChanged( DependencyPropertyChangedEventArgs e )
        {
            base.OnPropertyChanged( e );
            if( e.Property == ToggleButton.IsThreeStateProperty )
            {
                // Turning three-state off on an initialized control turns an indeterminate state
                // into unchecked.
                if( ( bool )e.NewValue == false && this.IsInitialized )
                {
                    if( !IsChecked.HasValue )
                    {
                        IsChecked = false;
                    }
                }
            }
            if( e.Property == ToggleButton.IsCheckedProperty )
            {
                if( !IsThreeState && this.IsInitialized && e.NewValue == null )
                {
                    // Setting IsChecked to null on an initialized, two-state control throws.
                    // Before initialization, null is accepted.
                    throw new ArgumentException( "IsChecked can't be set to null when IsThreeState is false." );
                }
            }
        }
        #endregion
    }
}
