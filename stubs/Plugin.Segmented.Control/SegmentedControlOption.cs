// Stand-in for the Plugin.Segmented.Control package (not served here): one segment of the
// SegmentedControl that 001's ApprovalDataListPage fills with its Tuple.Segment names.
using Xamarin.Forms;

namespace Plugin.Segmented.Control
{
    /// <summary>
    /// One segment: its Text in a label; tapping it selects it in its SegmentedControl.
    /// HeightRequest is the View's own.
    /// </summary>
    public class SegmentedControlOption : ContentView
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(SegmentedControlOption), null,
                propertyChanged: (bindable, oldValue, newValue) => ((SegmentedControlOption)bindable).label.Text = (string)newValue);

        readonly Label label = new Label
        {
            HorizontalTextAlignment = TextAlignment.Center,
            VerticalTextAlignment = TextAlignment.Center,
        };

        public SegmentedControlOption()
        {
            Content = label;
            GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => Owner?.Select(this)) });
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        internal Color TextColor
        {
            get { return label.TextColor; }
            set { label.TextColor = value; }
        }

        internal SegmentedControl Owner { get; set; }
    }
}
