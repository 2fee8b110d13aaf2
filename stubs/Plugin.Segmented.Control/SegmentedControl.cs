// Stand-in for the Plugin.Segmented.Control package (not served here): the SegmentedControl that
// 001's ApprovalDataListPage builds in code for its segments (e.g. Direct / Indirect). Written
// from that caller only.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Plugin.Segmented.Event;
using Xamarin.Forms;

namespace Plugin.Segmented.Control
{
    /// <summary>
    /// A row of segments, one per option in Children, with the one at SelectedSegment filled with
    /// TintColor. Setting SelectedSegment to another index (which tapping a segment does) raises
    /// OnSegmentSelected once; setting it to the index it has raises nothing.
    /// </summary>
    public class SegmentedControl : ContentView
    {
        public static readonly BindableProperty SelectedSegmentProperty =
            BindableProperty.Create(nameof(SelectedSegment), typeof(int), typeof(SegmentedControl), 0, BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) => ((SegmentedControl)bindable).OnSelectedSegmentChanged((int)newValue));

        public static readonly BindableProperty TintColorProperty =
            BindableProperty.Create(nameof(TintColor), typeof(Color), typeof(SegmentedControl), Color.Default,
                propertyChanged: (bindable, oldValue, newValue) => ((SegmentedControl)bindable).UpdateLook());

        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(SegmentedControl), Color.Default,
                propertyChanged: (bindable, oldValue, newValue) => ((SegmentedControl)bindable).UpdateLook());

        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(SegmentedControl), Color.Default,
                propertyChanged: (bindable, oldValue, newValue) => ((SegmentedControl)bindable).UpdateLook());

        public static readonly BindableProperty BorderWidthProperty =
            BindableProperty.Create(nameof(BorderWidth), typeof(double), typeof(SegmentedControl), 1.0,
                propertyChanged: (bindable, oldValue, newValue) => ((SegmentedControl)bindable).UpdateLook());

        readonly ObservableCollection<SegmentedControlOption> options = new ObservableCollection<SegmentedControlOption>();
        readonly Grid grid = new Grid { RowSpacing = 0 };

        public SegmentedControl()
        {
            Content = grid;
            options.CollectionChanged += (sender, e) => Rebuild();
            UpdateLook();
        }

        /// <summary>
        /// Raised when SelectedSegment changes, with the new index.
        /// </summary>
        public event EventHandler<SegmentSelectEventArgs> OnSegmentSelected;

        /// <summary>
        /// The segments, left to right. (Layout.Children, which this hides, still gives the
        /// control's one visual child, the grid the segments sit in.)
        /// </summary>
        public new IList<SegmentedControlOption> Children
        {
            get { return options; }
        }

        public int SelectedSegment
        {
            get { return (int)GetValue(SelectedSegmentProperty); }
            set { SetValue(SelectedSegmentProperty, value); }
        }

        /// <summary>
        /// The fill of the selected segment.
        /// </summary>
        public Color TintColor
        {
            get { return (Color)GetValue(TintColorProperty); }
            set { SetValue(TintColorProperty, value); }
        }

        /// <summary>
        /// The text colour of the segments that are not selected.
        /// </summary>
        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }

        public Color BorderColor
        {
            get { return (Color)GetValue(BorderColorProperty); }
            set { SetValue(BorderColorProperty, value); }
        }

        public double BorderWidth
        {
            get { return (double)GetValue(BorderWidthProperty); }
            set { SetValue(BorderWidthProperty, value); }
        }

        internal void Select(SegmentedControlOption option)
        {
            var index = options.IndexOf(option);
            if (index >= 0 && IsEnabled)
            {
                SelectedSegment = index;
            }
        }

        void OnSelectedSegmentChanged(int newValue)
        {
            UpdateLook();
            OnSegmentSelected?.Invoke(this, new SegmentSelectEventArgs { NewValue = newValue });
        }

        void Rebuild()
        {
            grid.Children.Clear();
            grid.ColumnDefinitions.Clear();
            for (int i = 0; i < options.Count; i++)
            {
                options[i].Owner = this;
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.Children.Add(options[i], i, 0);
            }
            UpdateLook();
        }

        /// <summary>
        /// The border shows as the grid's background around and between the segments.
        /// </summary>
        void UpdateLook()
        {
            grid.BackgroundColor = BorderColor;
            grid.Padding = new Thickness(BorderWidth);
            grid.ColumnSpacing = BorderWidth;
            for (int i = 0; i < options.Count; i++)
            {
                var selected = i == SelectedSegment;
                options[i].BackgroundColor = selected ? TintColor : Color.White;
                options[i].TextColor = selected ? Color.White : TextColor;
            }
        }
    }
}
