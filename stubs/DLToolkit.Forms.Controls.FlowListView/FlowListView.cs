// Replacement for DLToolkit's FlowListView: a ListView that lays FlowItemsSource out FlowColumnCount
// to a row with FlowColumnTemplate and raises FlowItemTapped with the tapped item.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms;

namespace DLToolkit.Forms.Controls
{
    /// <summary>
    /// A list shown as rows of FlowColumnCount items; each item's view comes from FlowColumnTemplate.
    /// </summary>
    public class FlowListView : ListView
    {
        public static readonly BindableProperty FlowItemsSourceProperty =
            BindableProperty.Create(nameof(FlowItemsSource), typeof(IEnumerable), typeof(FlowListView),
                propertyChanged: (b, o, n) => ((FlowListView)b).OnFlowItemsSourceChanged(o as IEnumerable, n as IEnumerable));

        public static readonly BindableProperty FlowColumnCountProperty =
            BindableProperty.Create(nameof(FlowColumnCount), typeof(int), typeof(FlowListView), 1,
                propertyChanged: (b, o, n) => ((FlowListView)b).BuildRows());

        public static readonly BindableProperty FlowColumnTemplateProperty =
            BindableProperty.Create(nameof(FlowColumnTemplate), typeof(DataTemplate), typeof(FlowListView),
                propertyChanged: (b, o, n) => ((FlowListView)b).BuildRows());

        public FlowListView()
        {
            SelectionMode = ListViewSelectionMode.None;
            ItemTemplate = new DataTemplate(() => new FlowRowCell(this));
        }

        /// <summary>
        /// Raised with the item (not the row) whose view was tapped.
        /// </summary>
        public event EventHandler<ItemTappedEventArgs> FlowItemTapped;

        public IEnumerable FlowItemsSource
        {
            get => (IEnumerable)GetValue(FlowItemsSourceProperty);
            set => SetValue(FlowItemsSourceProperty, value);
        }

        public int FlowColumnCount
        {
            get => (int)GetValue(FlowColumnCountProperty);
            set => SetValue(FlowColumnCountProperty, value);
        }

        public DataTemplate FlowColumnTemplate
        {
            get => (DataTemplate)GetValue(FlowColumnTemplateProperty);
            set => SetValue(FlowColumnTemplateProperty, value);
        }

        /// <summary>
        /// Scrolls to the row that holds the item; does nothing when no row holds it.
        /// </summary>
        public void FlowScrollTo(object item, ScrollToPosition position, bool animated)
        {
            var row = (ItemsSource as IEnumerable<IList<object>>)?.FirstOrDefault(r => r.Contains(item));
            if (row != null)
                ScrollTo(row, position, animated);
        }

        /// <summary>
        /// The view for one item: FlowColumnTemplate's content bound to the item, tappable.
        /// </summary>
        internal View CreateColumnView(object item)
        {
            var template = FlowColumnTemplate is DataTemplateSelector selector
                ? selector.SelectTemplate(item, this)
                : FlowColumnTemplate;
            var content = template?.CreateContent();
            var view = content as View ?? (content as ViewCell)?.View;
            if (view == null)
                return null;
            view.BindingContext = item;
            view.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => FlowItemTapped?.Invoke(this, new ItemTappedEventArgs(null, item)))
            });
            return view;
        }

        private void OnFlowItemsSourceChanged(IEnumerable oldSource, IEnumerable newSource)
        {
            if (oldSource is INotifyCollectionChanged oldObservable)
                oldObservable.CollectionChanged -= OnFlowItemsCollectionChanged;
            if (newSource is INotifyCollectionChanged newObservable)
                newObservable.CollectionChanged += OnFlowItemsCollectionChanged;
            BuildRows();
        }

        private void OnFlowItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => BuildRows();

        /// <summary>
        /// Cuts FlowItemsSource into rows of FlowColumnCount items and shows them.
        /// </summary>
        private void BuildRows()
        {
            var columns = Math.Max(1, FlowColumnCount);
            var rows = new List<IList<object>>();
            foreach (var item in FlowItemsSource ?? Enumerable.Empty<object>())
            {
                if (rows.Count == 0 || rows[rows.Count - 1].Count == columns)
                    rows.Add(new List<object>(columns));
                rows[rows.Count - 1].Add(item);
            }
            ItemsSource = rows;
        }

        /// <summary>
        /// One row: a Grid of FlowColumnCount equal columns holding the row's item views.
        /// </summary>
        private class FlowRowCell : ViewCell
        {
            private readonly FlowListView _owner;
            private readonly Grid _grid = new Grid { ColumnSpacing = 0, RowSpacing = 0 };

            public FlowRowCell(FlowListView owner)
            {
                _owner = owner;
                View = _grid;
            }

            protected override void OnBindingContextChanged()
            {
                base.OnBindingContextChanged();
                _grid.Children.Clear();
                _grid.ColumnDefinitions.Clear();
                if (!(BindingContext is IList<object> row))
                    return;
                for (var i = 0; i < Math.Max(1, _owner.FlowColumnCount); i++)
                    _grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                for (var i = 0; i < row.Count; i++)
                {
                    var view = _owner.CreateColumnView(row[i]);
                    if (view != null)
                        _grid.Children.Add(view, i, 0);
                }
            }
        }
    }
}
