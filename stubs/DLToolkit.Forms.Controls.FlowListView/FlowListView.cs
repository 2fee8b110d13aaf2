// Stand-in for the DLToolkit.Forms.Controls.FlowListView package (not served here): the
// FlowListView that 001's HomePage.xaml shows its app tiles in, and the FlowListView.Init() that
// App calls. Written from those callers only.
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Input;
using Xamarin.Forms;

namespace DLToolkit.Forms.Controls
{
    /// <summary>
    /// A ListView whose rows each hold FlowColumnCount items of FlowItemsSource, every item shown
    /// through FlowColumnTemplate. The ListView's own ItemsSource is the list of rows (each row an
    /// IList of items) and its ItemTemplate makes the row cells, so whatever walks ListView rows
    /// sees them. Tapping an item's view sets FlowLastTappedItem and runs FlowItemTappedCommand.
    /// </summary>
    public class FlowListView : ListView
    {
        public static readonly BindableProperty FlowItemsSourceProperty =
            BindableProperty.Create(nameof(FlowItemsSource), typeof(IEnumerable), typeof(FlowListView), null,
                propertyChanged: OnFlowItemsSourceChanged);

        public static readonly BindableProperty FlowColumnTemplateProperty =
            BindableProperty.Create(nameof(FlowColumnTemplate), typeof(DataTemplate), typeof(FlowListView), null,
                propertyChanged: (bindable, oldValue, newValue) => ((FlowListView)bindable).BuildRows());

        public static readonly BindableProperty FlowColumnCountProperty =
            BindableProperty.Create(nameof(FlowColumnCount), typeof(int), typeof(FlowListView), 1,
                validateValue: (bindable, value) => (int)value > 0,
                propertyChanged: (bindable, oldValue, newValue) => ((FlowListView)bindable).BuildRows());

        public static readonly BindableProperty FlowItemTappedCommandProperty =
            BindableProperty.Create(nameof(FlowItemTappedCommand), typeof(ICommand), typeof(FlowListView), null);

        public static readonly BindableProperty FlowLastTappedItemProperty =
            BindableProperty.Create(nameof(FlowLastTappedItem), typeof(object), typeof(FlowListView), null,
                BindingMode.TwoWay);

        public FlowListView()
        {
            ItemTemplate = new DataTemplate(() => new FlowRowCell(this));
            BuildRows();
        }

        /// <summary>
        /// The package needs this called once at start-up; here there is nothing to set up, as
        /// the control registers nothing with the platform.
        /// </summary>
        public static void Init()
        {
        }

        public IEnumerable FlowItemsSource
        {
            get { return (IEnumerable)GetValue(FlowItemsSourceProperty); }
            set { SetValue(FlowItemsSourceProperty, value); }
        }

        public DataTemplate FlowColumnTemplate
        {
            get { return (DataTemplate)GetValue(FlowColumnTemplateProperty); }
            set { SetValue(FlowColumnTemplateProperty, value); }
        }

        public int FlowColumnCount
        {
            get { return (int)GetValue(FlowColumnCountProperty); }
            set { SetValue(FlowColumnCountProperty, value); }
        }

        public ICommand FlowItemTappedCommand
        {
            get { return (ICommand)GetValue(FlowItemTappedCommandProperty); }
            set { SetValue(FlowItemTappedCommandProperty, value); }
        }

        public object FlowLastTappedItem
        {
            get { return GetValue(FlowLastTappedItemProperty); }
            set { SetValue(FlowLastTappedItemProperty, value); }
        }

        static void OnFlowItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var list = (FlowListView)bindable;
            if (oldValue is INotifyCollectionChanged oldCollection)
            {
                oldCollection.CollectionChanged -= list.OnFlowItemsCollectionChanged;
            }
            if (newValue is INotifyCollectionChanged newCollection)
            {
                newCollection.CollectionChanged += list.OnFlowItemsCollectionChanged;
            }
            list.BuildRows();
        }

        void OnFlowItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            BuildRows();
        }

        /// <summary>
        /// Cuts FlowItemsSource into rows of FlowColumnCount items and gives them to the ListView.
        /// </summary>
        void BuildRows()
        {
            var rows = new List<IList<object>>();
            if (FlowItemsSource != null)
            {
                List<object> row = null;
                foreach (var item in FlowItemsSource)
                {
                    if (row == null || row.Count == FlowColumnCount)
                    {
                        row = new List<object>();
                        rows.Add(row);
                    }
                    row.Add(item);
                }
            }
            ItemsSource = rows;
        }

        /// <summary>
        /// What tapping an item does: it becomes FlowLastTappedItem and FlowItemTappedCommand runs
        /// with it, when the command allows.
        /// </summary>
        internal void OnItemTapped(object item)
        {
            FlowLastTappedItem = item;
            var command = FlowItemTappedCommand;
            if (command != null && command.CanExecute(item))
            {
                command.Execute(item);
            }
        }

        /// <summary>
        /// One row: a grid of FlowColumnCount equal columns, each holding FlowColumnTemplate's view
        /// for one item of the row (its BindingContext) inside a view that carries the tap gesture.
        /// </summary>
        class FlowRowCell : ViewCell
        {
            readonly FlowListView owner;

            public FlowRowCell(FlowListView owner)
            {
                this.owner = owner;
            }

            protected override void OnBindingContextChanged()
            {
                base.OnBindingContextChanged();
                var grid = new Grid { ColumnSpacing = 0, RowSpacing = 0 };
                for (int i = 0; i < owner.FlowColumnCount; i++)
                {
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                }
                if (BindingContext is IList<object> row && owner.FlowColumnTemplate != null)
                {
                    for (int i = 0; i < row.Count; i++)
                    {
                        grid.Children.Add(CreateItemView(row[i]), i, 0);
                    }
                }
                View = grid;
            }

            View CreateItemView(object item)
            {
                var template = owner.FlowColumnTemplate;
                if (template is DataTemplateSelector selector)
                {
                    template = selector.SelectTemplate(item, owner);
                }
                var content = template.CreateContent();
                var itemView = new ContentView
                {
                    Content = content is ViewCell cell ? cell.View : (View)content,
                    BindingContext = item,
                };
                itemView.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(() => owner.OnItemTapped(item)),
                });
                return itemView;
            }
        }
    }
}
