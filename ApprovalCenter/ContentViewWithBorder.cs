/*
 * Adds four bindable border settings (corner radius, stroke color, stroke thickness and a clip
 * flag) to a content view. Their values live in the Xamarin.Forms property store, so XAML, styles
 * or bindings can set them. This class only stores them.
 */
using Xamarin.Forms;

namespace ApprovalCenter
{
    public class ContentViewWithBorder : ContentView
    {
        /// <summary>
        /// Unset values read back as zero, Transparent, zero and false.
        /// </summary>
        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.Create(nameof(CornerRadius), typeof(double), typeof(ContentViewWithBorder), default(double));

        public static readonly BindableProperty StrokeProperty =
            BindableProperty.Create(nameof(Stroke), typeof(Xamarin.Forms.Color), typeof(ContentViewWithBorder), Xamarin.Forms.Color.Transparent);

        public static readonly BindableProperty StrokeThicknessProperty =
            BindableProperty.Create(nameof(StrokeThickness), typeof(double), typeof(ContentViewWithBorder), default(double));

        public static readonly BindableProperty IsClippedToBorderProperty
        = BindableProperty.Create(nameof(IsClippedToBorder), typeof(bool), typeof(ContentViewWithBorder), false);

        public double CornerRadius
        {
            // The cast matches the double type registered for this property. The wrappers add no
            // logic, so calling SetValue directly behaves the same.
            get => (double)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }
        public Xamarin.Forms.Color Stroke
        {
            get => (Xamarin.Forms.Color)GetValue(StrokeProperty);
            set => SetValue(StrokeProperty, value);
        }

        public double StrokeThickness
        {
            get => (double)GetValue(StrokeThicknessProperty);
            set => SetValue(StrokeThicknessProperty, value);
        }

        public bool IsClippedToBorder
        {
            get => (bool)GetValue(IsClippedToBorderProperty);
            set => SetValue(IsClippedToBorderProperty, value);
        }

        /// <summary>
        /// Element is a plain auto-property, unlike the others, so it raises no change notification
        /// and cannot be a binding target.
        /// </summary>
        public object Element { get; set; }
    }
}
