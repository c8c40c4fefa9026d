/*
 * Implements an application-menu item that presents its child items through two filtered views
 * over the same Items collection. TopListView shows the child ApplicationMenuItems whose GroupName
 * equals the AppearsOnTop marker, and BottomListView shows everything else. Once any added child
 * has a group name, the bottom view is grouped by GroupNameInternal. When a child's IsPinned
 * changes, its GroupNameInternal switches to "Pinned" or back to its GroupName, and the bottom
 * view is refreshed so it regroups. Pin order numbers come from a static counter that is shared by
 * every instance.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.ComponentModel;
using System.Collections.Specialized;

namespace EvnoTec.Windows
{
    [PublicApi]
    public class ApplicationMenuItem : RibbonMenuItem
    {
        #region Split

        [PublicApi]
        static public readonly string IsSplitPropertyName = "IsSplit";
        [PublicApi]
        [DefaultValue( false )]
        public bool IsSplit
        {
            get
            {
                return ValueForBoolean[ "mbIsSplit" ];
            }
            set
            {
                if( ValueForBoolean[ "mbIsSplit" ] != value )
                {
                    ValueForBoolean[ "mbIsSplit" ] = value;                    
                    this.NotifyPropertyChanged( IsSplitPropertyName );
                }
            }
        }

        #endregion
        #region AppearOnTop

        [PublicApi]
        static public readonly string AppearsOnTop = "_AppearsOnTop_";
        /// <summary>
        /// The view is created on the first get and cached under "mTopListView". It wraps
        /// this.Items, so it follows additions and removals without being rebuilt.
        /// </summary>
        public ListCollectionView TopListView
        {
            get
            {
                if( this.ValueForListCollectionView[ "mTopListView" ] == null )
                {
                    this.ValueForListCollectionView[ "mTopListView" ] = new ListCollectionView( this.Items );
                    this.ValueForListCollectionView[ "mTopListView" ].Filter = new Predicate<object> ( this.IsInTopListView );
                    // Refresh applies the filter that was just set to the items already present.
                    this.ValueForListCollectionView[ "mTopListView" ].Refresh();
                }
                return this.ValueForListCollectionView[ "mTopListView" ];
            }
        }

        private bool IsInTopListView( object obj )
        {
            ApplicationMenuItem appMenuItem = obj as ApplicationMenuItem;
            if( appMenuItem != null )
            {
                // Only children whose GroupName exactly equals the AppearsOnTop marker go to the
                // top view.
                return ( appMenuItem.GroupName == AppearsOnTop );
            }
            return false;
        }

        #endregion
        #region BottomListView

        public ListCollectionView BottomListView
        {
            get
            {
                if( this.ValueForListCollectionView[ "mBottomListView" ] == null )
                {
                    this.ValueForListCollectionView[ "mBottomListView" ] = new ListCollectionView( this.Items );
                    this.ValueForListCollectionView[ "mBottomListView" ].Filter = new Predicate<object>( this.IsInBottomListView );
                    this.ValueForListCollectionView[ "mBottomListView" ].Refresh();
                }
                return this.ValueForListCollectionView[ "mBottomListView" ];
            }
        }

        private bool IsInBottomListView( object obj )
        {
            // This is the exact complement of the top filter, so every child appears in exactly
            // one of the two views, including children that are not ApplicationMenuItems.
            return !IsInTopListView( obj );
        }

        #endregion
        #region SplitKeyTip

        [PublicApi]
        static public readonly string SplitKeyTipPropertyName = "SplitKeyTip";
        [PublicApi]
        [DefaultValue( null )]
        public string SplitKeyTip
        {
            get
            {
                return Str[ "msSplitKeyTip" ];
            }
            set
            {
                // The value is cut to its first three characters before it is compared; for
                // example, "ABCD" is stored as "ABC", and null is stored as null. Setting "ABCD"
                // while "ABC" is already stored raises no notification.
                string tmp = value;
                if( tmp != null && tmp.Length > 3 )
                {
                    tmp = tmp.Substring( 0, 3 );
                }
                if( Str[ "msSplitKeyTip" ] != tmp )
                {
                    Str[ "msSplitKeyTip" ] = tmp;
                    this.NotifyPropertyChanged( SplitKeyTipPropertyName );
                }
            }
        }

        #endregion
        #region IsPinable

        static public readonly string IsPinablePropertyName = "IsPinable";
        [DefaultValue( false )]
        public bool IsPinable
        {
            get
            {
                return ValueForBoolean[ "mbIsPinable" ];
            }
            set
            {
                if( ValueForBoolean[ "mbIsPinable" ] != value )
                {
                    ValueForBoolean[ "mbIsPinable" ] = value;
                    this.NotifyPropertyChanged( IsPinablePropertyName );
                }
            }
        }

        #endregion
        #region IsPinned

        static public readonly string IsPinnedPropertyName = "IsPinned";
        [DefaultValue( false )]
        public bool IsPinned
        {
            get
            {
                return ValueForBoolean[ "mbIsPinned" ];
            }
            set
            {
                if( ValueForBoolean[ "mbIsPinned" ] != value )
                {
                    ValueForBoolean[ "mbIsPinned" ] = value;
                    // Unpinning always clears the order back to -1.
                    if( !ValueForBoolean[ "mbIsPinned" ] )
                    {
                        this.PinOrder = -1;
                    }
                    else if (this.PinOrder == -1)
                    {
                        // Post-increment takes the current counter value and then advances it.
                        // With the counter at 0, the first item pinned gets PinOrder 0 and the
                        // counter becomes 1. An item that keeps a PinOrder other than -1 is not
                        // renumbered.
                        this.PinOrder = MaxPinOrder++;
                    }
                    this.NotifyPropertyChanged( IsPinnedPropertyName );
                }
            }
        }

        #endregion
        #region PinOrder

        static public readonly string PinOrderPropertyName = "PinOrder";
        [DefaultValue( -1 )]
        public int PinOrder
        {
            get
            {
                return ValueForInt32[ "mnPinOrder" ];
            }
            set
            {
                if( ValueForInt32[ "mnPinOrder" ] != value )
                {
                    ValueForInt32[ "mnPinOrder" ] = value;
                    this.NotifyPropertyChanged( PinOrderPropertyName );
                    
                }
            }
        }

        private static readonly string PinnedGroupName = "Pinned";

        /// <summary>
        /// This is static, so one counter is shared across all ApplicationMenuItem instances.
        /// </summary>
        static private int mnMaxPinOrder = 0;
        static internal int MaxPinOrder
        {
            get
            {
                return mnMaxPinOrder;
            }
            set
            {
                mnMaxPinOrder = value;
            }
        }

        #endregion

        #region GroupName

        /// <summary>
        /// The bottom view groups on this value. The setter raises no change notification, so a new
        /// value shows up in grouping only after the view is refreshed, which Items_PropertyChanged
        /// does.
        /// </summary>
        public string GroupNameInternal
        {
            get
            {
                return Str[ "msGroupNameInternal" ];
            }
            set
            {
                Str[ "msGroupNameInternal" ] = value;
            }
        }

        #endregion
        #region Shortcut

        [DefaultValue( null )]
        public string Shortcut
        {
            get
            {
                return Str[ "msShortcut" ];
            }
            set
            {
                if( Str[ "msShortcut" ] != value )
                {
                    Str[ "msShortcut" ] = value;

                    this.NotifyPropertyChanged( "Shortcut" );
                }
            }
        }
        #endregion
        #region MaxDescriptionLines

        [PublicApi]
        [DefaultValue( 0 )]
        public int MaxDescriptionLines
        {
            get
            {
                return ValueForInt32[ "mnMaxDescriptionLines" ];
            }
            set
            {
                if( ValueForInt32[ "mnMaxDescriptionLines" ] != value )
                {
                    ValueForInt32[ "mnMaxDescriptionLines" ] = value;
                    NotifyPropertyChanged( "MaxDescriptionLines" );
                }
            }
        }
        #endregion
        #region ApplicationMenuItem

        public ApplicationMenuItem()
        {
            // The value is written to storage directly rather than through PinOrder, so no
            // notification fires during construction. -1 is the "unpinned" value that the IsPinned
            // setter checks for.
            this.ValueForInt32[ "mnPinOrder" ] = -1;

            this.Items.CollectionChanged += Items_CollectionChanged;
            // The item listens to its own notifications so that GroupNameInternal follows
            // GroupName.
            this.PropertyChanged += ApplicationMenuItem_PropertyChanged;
        }

        private void Items_CollectionChanged( object sender, NotifyCollectionChangedEventArgs e )
        {
            // Only Add actions are handled. Removals, resets and moves leave the grouping and
            // subscriptions as they are.
            if( e.Action != NotifyCollectionChangedAction.Add || e.NewItems == null )
                return;

            foreach( RibbonItem item in e.NewItems )
            {
                var topItem = item as ApplicationMenuItem;
                if( topItem != null )
                {
                    if( !string.IsNullOrEmpty( topItem.GroupName ) )
                    {
                        // Reading BottomListView creates the view if it does not exist yet. The
                        // Count check makes sure the GroupNameInternal grouping is added only
                        // once.
                        if( BottomListView.GroupDescriptions?.Count == 0 )
                        {
                            BottomListView.GroupDescriptions.Add( new PropertyGroupDescription( "GroupNameInternal" ) );
                        }
                    }
                    // Each added child ApplicationMenuItem is watched so that pin changes can move
                    // it between groups.
                    item.PropertyChanged += Items_PropertyChanged;
                }
                
            }
        }

        private void Items_PropertyChanged( object sender, PropertyChangedEventArgs e )
        {
            // Nothing happens until the bottom view has been created, because there is no view to
            // regroup before then.
            if( e.PropertyName == ApplicationMenuItem.IsPinnedPropertyName && this.ValueForListCollectionView[ "mBottomListView" ] != null )
            {
                ApplicationMenuItem item = sender as ApplicationMenuItem;
                if( item != null )
                {
                    // A pinned item is regrouped under "Pinned", and an unpinned item returns to
                    // its own GroupName.
                    item.GroupNameInternal = item.IsPinned ? PinnedGroupName : item.GroupName;
                }
                this.ValueForListCollectionView[ "mBottomListView" ].Refresh();
            }
        }

        private void ApplicationMenuItem_PropertyChanged( object sender, PropertyChangedEventArgs e )
        {
            if( e.PropertyName == RibbonItem.GroupNamePropertyName )
            {
                ApplicationMenuItem item = sender as ApplicationMenuItem;
                if( item != null )
                {
                    // Mirrors every GroupName change into GroupNameInternal, which is the value
                    // used for grouping.
                    item.GroupNameInternal = item.GroupName;
                }
            }
        }

        #endregion
    }
}
