/*
 * Sorting support for a ListView with a GridView. Clicking a normal column header cycles that
 * column through unsorted, ascending and descending. SortByColumn records the direction on the
 * columns as an attached property and drives a ChainedComparer installed as the
 * ListCollectionView's CustomSort. InitializeView installs that comparer, applies any column
 * already marked with a direction and pins Auto column widths. It runs from SortByColumn and
 * whenever the ListView's View changes, which the header row presenter's Loaded handler arranges.
 * The collection view must be a ListCollectionView, because it is cast directly.
 */
namespace AlviVik.XAMLUtilities {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Controls;
    using System.Windows.Automation;
    using System.Reflection;
    using System.ComponentModel;
    using System.Collections;
    using System.Windows.Threading;
    using System.Windows.Media.Animation;
    using System.Windows.Controls.Primitives;
using System.Windows.Markup;

    public partial class SortableListViewResources {
        /// <summary>
        /// Three distinct keys, told apart by the ids 0, 1 and 2, under which the sort templates
        /// and the indicator brush are looked up.
        /// </summary>
        public static ResourceKey SortAscendingTemplateKey = new ComponentResourceKey(typeof(SortableListViewResources), 0);
        public static ResourceKey SortDescendingTemplateKey = new ComponentResourceKey(typeof(SortableListViewResources), 1);
        public static ResourceKey SortIndicatorBrushKey = new ComponentResourceKey(typeof(SortableListViewResources), 2);

        #region IsSortInitialized

        /// <summary>
        /// Set to true on the GridView at the end of every SortByColumn call that has a grid.
        /// </summary>
        public static readonly DependencyProperty IsSortInitializedProperty = DependencyProperty.RegisterAttached("IsSortInitialized", typeof(bool), typeof(SortableListViewResources), new UIPropertyMetadata(false));

        public static bool GetIsSortInitialized(DependencyObject obj) {
            return (bool)obj.GetValue(IsSortInitializedProperty);
        }

        public static void SetIsSortInitialized(DependencyObject obj, bool value) {
            obj.SetValue(IsSortInitializedProperty, value);
        }

        #endregion
        #region SortDirection

        /// <summary>
        /// At most one column of the grid holds a non-null value after SortByColumn, because it
        /// clears all the others.
        /// </summary>
        public static readonly DependencyProperty SortDirectionProperty = DependencyProperty.RegisterAttached("SortDirection", typeof(ListSortDirection?), typeof(SortableListViewResources), new UIPropertyMetadata(default(ListSortDirection?)));

        public static ListSortDirection? GetSortDirection(GridViewColumn obj) {
            return (ListSortDirection?)obj.GetValue(SortDirectionProperty);
        }

        public static void SetSortDirection(GridViewColumn obj, ListSortDirection? value) {
            obj.SetValue(SortDirectionProperty, value);
        }

        #endregion
        #region SortProperty

        /// <summary>
        /// Names the item property a column sorts by; when it is unset, the path of the column's
        /// DisplayMemberBinding is used instead.
        /// </summary>
        public static readonly DependencyProperty SortPropertyProperty = DependencyProperty.RegisterAttached("SortProperty", typeof(string), typeof(GridViewColumn), new UIPropertyMetadata(null));

        public static string GetSortProperty(GridViewColumn obj) {
            return (string)obj.GetValue(SortPropertyProperty);
        }

        public static void SetSortProperty(GridViewColumn obj, string value) {
            obj.SetValue(SortPropertyProperty, value);
        }

        #endregion
        #region CellStyle

        public static readonly DependencyProperty CellStyleProperty = DependencyProperty.RegisterAttached("CellStyle", typeof(Style), typeof(SortableListViewResources), new UIPropertyMetadata(null));

        public static Style GetCellStyle(DependencyObject obj) {
            return (Style)obj.GetValue(CellStyleProperty);
        }

        public static void SetCellStyle(DependencyObject obj, Style value) {
            obj.SetValue(CellStyleProperty, value);
        }

        #endregion

        /// <summary>
        /// Looked up once through reflection and read by GetDesiredWidth for any column.
        /// </summary>
        static PropertyInfo columnDesiredWidthProperty = typeof(GridViewColumn).GetProperty("DesiredWidth", BindingFlags.Instance | BindingFlags.NonPublic);

        public static double GetDesiredWidth(GridViewColumn column) {
            return (double)columnDesiredWidthProperty.GetValue(column, null);
        }

        public SortableListViewResources() {
            InitializeComponent();
        }

        /// <summary>
        /// Order of the click cycle: null, Ascending, Descending, then back to null.
        /// </summary>
        static ListSortDirection?[] directions = new ListSortDirection?[] { default(ListSortDirection?), ListSortDirection.Ascending, ListSortDirection.Descending };

        private void GridViewColumnHeader_Click(object sender, RoutedEventArgs e) {
            var listView = Utilities.FindAncestor(typeof(ItemsControl), sender as DependencyObject) as ItemsControl;

            var header = sender as GridViewColumnHeader;
            // Only Normal headers sort; padding and floating headers are ignored.
            if (header == null || header.Role != GridViewColumnHeaderRole.Normal)
                return;

            var direction = GetSortDirection(header.Column);
            // Steps to the next entry and wraps around. Ascending at index 1 gives (1+1)%3 = 2,
            // which is Descending; Descending gives (2+1)%3 = 0, which is null and clears the
            // sort.
            var finalDirection = directions[(Array.IndexOf(directions, direction) + 1) % directions.Length];

            SortByColumn(listView.GetValue(ListView.ViewProperty) as GridView, CollectionViewSource.GetDefaultView(listView.ItemsSource), header.Column, finalDirection);
        }

        public static void SortByColumn(GridView grid, ICollectionView view, GridViewColumn column, ListSortDirection? direction) {
            if (grid != null) {
                foreach (var c in grid.Columns) {
                    if (c != column) {
                        SetSortDirection(c, default(ListSortDirection?));
                    }
                }
            }
            SetSortDirection(column, direction);

            // Without a CustomSort, InitializeView installs the comparer. For a non-null direction
            // it finds this column, just set while all others were cleared, and re-enters
            // SortByColumn for it, which does the sorting. The local comparer stays null, so this
            // call skips the block below.
            var comparer = view == null ? null : (ChainedComparer)((ListCollectionView)view).CustomSort;
            if (comparer == null) {
                InitializeView(grid, view);
            }
            if (comparer != null) {
                // The PropertyComparer is the first link of the chain that InitializeView
                // installs.
                var propertyComparer = comparer.Comparers[0] as PropertyComparer;
                if (direction != null) {
                    var propertyName = GetSortProperty(column);
                    if (propertyName == null) {
                        var binding = column.DisplayMemberBinding as Binding;
                        if (binding != null) {
                            propertyName = binding.Path.Path;
                        }
                    }
                    SlowOperationHelper.Instance.DoPossiblySlowAction("Sort", () => {
                        // Refresh runs only when SetParameters returns true.
                        if (propertyComparer.SetParameters(view, direction, propertyName)) {
                            view.Refresh();
                        }
                    });
                } else {
                    SlowOperationHelper.Instance.DoPossiblySlowAction("Sort", () => {
                        // Clearing the property name turns the column sort off; the refresh is
                        // skipped when no sort property was set.
                        if (propertyComparer.PropertyName != null) {
                            propertyComparer.PropertyName = null;
                            view.Refresh();
                        }
                    });
                }
            }
            if (grid != null)
                SetIsSortInitialized(grid, true);
        }

        #region BindableViewValue

        public static readonly DependencyProperty BindableViewValueProperty = DependencyProperty.RegisterAttached("BindableViewValue", typeof(BindableValue), typeof(SortableListViewResources), new UIPropertyMetadata(null));

        public static BindableValue GetBindableViewValue(DependencyObject obj) {
            return (BindableValue)obj.GetValue(BindableViewValueProperty);
        }

        public static void SetBindableViewValue(DependencyObject obj, BindableValue value) {
            obj.SetValue(BindableViewValueProperty, value);
        }

        #endregion
        private void GridViewHeaderRowPresenter_Loaded(object sender, EventArgs e) {
            var listView = Utilities.FindAncestor(typeof(ListView), sender as DependencyObject) as ListView;

            // Arranges for SortedListView_ViewChanged to run whenever the ListView's View property
            // changes, so a swapped-in GridView gets its own sort setup.
            BindableValue.EnableBoundPropertyChanged(listView, true, ListView.ViewProperty, null, new DependencyPropertyChangedEventHandler(SortedListView_ViewChanged));
        }

        void SortedListView_ViewChanged(object sender, DependencyPropertyChangedEventArgs e) {
            var listView = sender as ListView;
            var grid = listView.View as GridView;

            InitializeView(grid, CollectionViewSource.GetDefaultView(listView.ItemsSource));
        }

        public static void InitializeView(GridView grid, ICollectionView view) {
            if (grid != null && view != null) {
                var initialSortedColumn = grid.Columns.FirstOrDefault(c => GetSortDirection(c) != null);
                var listCollectionView = (ListCollectionView)view;
                // An existing CustomSort is kept, so the comparer and its current settings survive
                // repeated calls.
                if (listCollectionView.CustomSort == null) {
                    listCollectionView.CustomSort = new ChainedComparer {
                        Comparers = { new PropertyComparer(), System.Collections.Comparer.Default }
                    };
                }
                // The first column declared with a direction sets the initial sort.
                if (initialSortedColumn != null) {
                    SortByColumn(grid, view, initialSortedColumn, GetSortDirection(initialSortedColumn));
                }
                // Change widths from "Auto" to actual sizes
                foreach (var c in grid.Columns) {
                    // Columns whose ActualWidth is zero have not been laid out yet and keep their
                    // Auto width.
                    if (double.IsNaN(c.Width) && c.ActualWidth != 0) {
                        c.Width = c.ActualWidth;
                    }
                }
            }
        }
    }
}
