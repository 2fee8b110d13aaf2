// Stand-in for the Plugin.InputKit package (not served here): the RadioButton that 001's
// ApprovalDataListPage.xaml (year filter) and DetailsPage (billability choice) use. Written from
// those callers only.
using System;
using Xamarin.Forms;

namespace Plugin.InputKit.Shared.Controls
{
    /// <summary>
    /// A tick label ("◉" when checked, "○" when not) beside the text label. Tapping it checks it,
    /// unchecks the other radios of its RadioButtonGroupView and raises Clicked. Setting IsChecked
    /// from code does the same but raises no Clicked.
    /// </summary>
    public class RadioButton : ContentView
    {
        public static readonly BindableProperty IsCheckedProperty =
            BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(RadioButton), false, BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) => ((RadioButton)bindable).OnIsCheckedChanged());

        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(RadioButton), null,
                propertyChanged: (bindable, oldValue, newValue) => ((RadioButton)bindable).textLabel.Text = (string)newValue);

        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(RadioButton), Color.Default,
                propertyChanged: (bindable, oldValue, newValue) => ((RadioButton)bindable).textLabel.TextColor = (Color)newValue);

        public static readonly BindableProperty TextFontSizeProperty =
            BindableProperty.Create(nameof(TextFontSize), typeof(double), typeof(RadioButton), 14.0,
                propertyChanged: (bindable, oldValue, newValue) => ((RadioButton)bindable).UpdateFontSize());

        public static readonly BindableProperty CircleColorProperty =
            BindableProperty.Create(nameof(CircleColor), typeof(Color), typeof(RadioButton), Color.Default,
                propertyChanged: (bindable, oldValue, newValue) => ((RadioButton)bindable).UpdateTick());

        public static readonly BindableProperty ColorProperty =
            BindableProperty.Create(nameof(Color), typeof(Color), typeof(RadioButton), Color.Default,
                propertyChanged: (bindable, oldValue, newValue) => ((RadioButton)bindable).UpdateTick());

        readonly Label tickLabel = new Label { VerticalTextAlignment = TextAlignment.Center };
        readonly Label textLabel = new Label { VerticalTextAlignment = TextAlignment.Center };

        public RadioButton()
        {
            Content = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 6,
                Children = { tickLabel, textLabel },
            };
            GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(OnTapped) });
            UpdateFontSize();
            UpdateTick();
        }

        /// <summary>
        /// Raised when a person taps the radio, after it is checked.
        /// </summary>
        public event EventHandler Clicked;

        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }

        public double TextFontSize
        {
            get { return (double)GetValue(TextFontSizeProperty); }
            set { SetValue(TextFontSizeProperty, value); }
        }

        /// <summary>
        /// The colour of the empty circle.
        /// </summary>
        public Color CircleColor
        {
            get { return (Color)GetValue(CircleColorProperty); }
            set { SetValue(CircleColorProperty, value); }
        }

        /// <summary>
        /// The colour of the tick when checked.
        /// </summary>
        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        void OnTapped()
        {
            if (!IsEnabled)
            {
                return;
            }
            IsChecked = true;
            Clicked?.Invoke(this, EventArgs.Empty);
        }

        void OnIsCheckedChanged()
        {
            UpdateTick();
            if (IsChecked && Parent is RadioButtonGroupView group)
            {
                group.UncheckAllBut(this);
            }
        }

        void UpdateTick()
        {
            tickLabel.Text = IsChecked ? "◉" : "○";
            tickLabel.TextColor = IsChecked ? Color : CircleColor;
        }

        void UpdateFontSize()
        {
            tickLabel.FontSize = TextFontSize;
            textLabel.FontSize = TextFontSize;
        }
    }
}
