// Stand-in for Xamarin.Forms.Platform.Android's renderers (the Android platform is not served
// here): the renderer base that follows its element (OnElementChanged, OnElementPropertyChanged),
// EntryRenderer whose FormsEditText holds the text and mirrors what is typed into it (through
// its input filters) into the Entry's Text, the colour and density conversions, and Platform,
// which creates the renderer registered with [assembly: ExportRenderer] for an element.
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms.Internals;
using AColor = Android.Graphics.Color;
using AContext = Android.Content.Context;
using AComplexUnitType = Android.Util.ComplexUnitType;
using AEditText = Android.Widget.EditText;
using AView = Android.Views.View;
using AViewGroup = Android.Views.ViewGroup;

namespace Xamarin.Forms.Platform.Android
{
    public interface IVisualElementRenderer : IDisposable
    {
        VisualElement Element { get; }

        AView View { get; }

        void SetElement(VisualElement element);
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }

        public TElement NewElement { get; }
    }

    /// <summary>
    /// A native view group that draws one element: SetElement runs OnElementChanged, and each
    /// PropertyChanged of the element runs OnElementPropertyChanged, until Dispose.
    /// </summary>
    public class VisualElementRenderer<TElement> : AViewGroup, IVisualElementRenderer where TElement : VisualElement
    {
        protected VisualElementRenderer(AContext context) : base(context)
        {
        }

        public TElement Element { get; private set; }

        public AViewGroup ViewGroup => this;

        VisualElement IVisualElementRenderer.Element => Element;

        AView IVisualElementRenderer.View => this;

        void IVisualElementRenderer.SetElement(VisualElement element)
        {
            SetElement((TElement)element);
        }

        public void SetElement(TElement element)
        {
            var oldElement = Element;
            if (oldElement != null)
            {
                oldElement.PropertyChanged -= OnElementPropertyChanged;
            }
            Element = element;
            if (element != null)
            {
                element.PropertyChanged += OnElementPropertyChanged;
            }
            OnElementChanged(new ElementChangedEventArgs<TElement>(oldElement, element));
            UpdateLayout();
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e)
        {
        }

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == VisualElement.WidthProperty.PropertyName || e.PropertyName == VisualElement.HeightProperty.PropertyName
                || e.PropertyName == VisualElement.XProperty.PropertyName || e.PropertyName == VisualElement.YProperty.PropertyName)
            {
                UpdateLayout();
            }
        }

        /// <summary>The view takes the element's bounds, in pixels.</summary>
        void UpdateLayout()
        {
            if (Element == null || Element.Width < 0 || Element.Height < 0)
            {
                return;
            }
            Layout((int)Context.ToPixels(Element.X), (int)Context.ToPixels(Element.Y),
                (int)Context.ToPixels(Element.X + Element.Width), (int)Context.ToPixels(Element.Y + Element.Height));
        }

        public void Dispose()
        {
            if (Element != null)
            {
                Element.PropertyChanged -= OnElementPropertyChanged;
                Platform.Forget(Element);
            }
        }
    }

    public class FormsEditText : AEditText
    {
        public FormsEditText(AContext context) : base(context)
        {
        }
    }

    /// <summary>
    /// Draws an Entry with a FormsEditText (Control): the Entry's text, placeholder, font size
    /// and colour go to the control, and what is typed into the control goes to the Entry's Text.
    /// </summary>
    public class EntryRenderer : VisualElementRenderer<Entry>
    {
        public EntryRenderer(AContext context) : base(context)
        {
        }

        public FormsEditText Control { get; private set; }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement == null)
            {
                return;
            }
            if (Control == null)
            {
                Control = new FormsEditText(Context);
                Control.TextChanged += OnControlTextChanged;
                AddView(Control);
            }
            UpdateText();
            Control.Hint = e.NewElement.Placeholder;
            Control.SetTextSize(AComplexUnitType.Sp, (float)e.NewElement.FontSize);
            UpdateTextColor();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (Control == null || Element == null)
            {
                return;
            }
            if (e.PropertyName == Entry.TextProperty.PropertyName)
            {
                UpdateText();
            }
            else if (e.PropertyName == Entry.PlaceholderProperty.PropertyName)
            {
                Control.Hint = Element.Placeholder;
            }
            else if (e.PropertyName == Entry.FontSizeProperty.PropertyName)
            {
                Control.SetTextSize(AComplexUnitType.Sp, (float)Element.FontSize);
            }
            else if (e.PropertyName == Entry.TextColorProperty.PropertyName)
            {
                UpdateTextColor();
            }
        }

        void UpdateText()
        {
            string text = Element.Text ?? "";
            if (Control.Text != text)
            {
                Control.Text = text;
            }
        }

        void UpdateTextColor()
        {
            if (!Element.TextColor.IsDefault)
            {
                Control.SetTextColor(Element.TextColor.ToAndroid());
            }
        }

        void OnControlTextChanged(object sender, EventArgs e)
        {
            if (Element != null && (Element.Text ?? "") != Control.Text)
            {
                ((IElementController)Element).SetValueFromRenderer(Entry.TextProperty, Control.Text);
            }
        }
    }

    /// <summary>
    /// The renderers of elements: the type registered for an element type with
    /// [assembly: ExportRenderer] (Forms.Init registers them), and the one created for an element.
    /// </summary>
    public static class Platform
    {
        static readonly ConditionalWeakTable<VisualElement, IVisualElementRenderer> s_renderers =
            new ConditionalWeakTable<VisualElement, IVisualElementRenderer>();

        /// <summary>The renderer type registered for the element type or its nearest base, or null.</summary>
        public static Type GetRendererType(Type elementType)
        {
            return Registrar.Registered.GetHandlerType(elementType);
        }

        /// <summary>
        /// Creates the registered renderer for the element with the context, sets its element
        /// (which runs OnElementChanged) and keeps it for GetRenderer. Null when no renderer is
        /// registered for the element's type; the element's existing renderer when it has one.
        /// </summary>
        public static IVisualElementRenderer CreateRendererWithContext(VisualElement element, AContext context)
        {
            IVisualElementRenderer renderer;
            if (s_renderers.TryGetValue(element, out renderer))
            {
                return renderer;
            }
            Type type = GetRendererType(element.GetType());
            if (type == null)
            {
                return null;
            }
            renderer = (IVisualElementRenderer)Activator.CreateInstance(type, context);
            s_renderers.Add(element, renderer);
            renderer.SetElement(element);
            return renderer;
        }

        public static IVisualElementRenderer GetRenderer(VisualElement element)
        {
            IVisualElementRenderer renderer;
            return s_renderers.TryGetValue(element, out renderer) ? renderer : null;
        }

        internal static void Forget(VisualElement element)
        {
            s_renderers.Remove(element);
        }
    }

    public static class ColorExtensions
    {
        /// <summary>The Forms colour as an Android colour; Color.Default (no colour) is transparent.</summary>
        public static AColor ToAndroid(this Color self)
        {
            if (self.IsDefault)
            {
                return AColor.Transparent;
            }
            return new AColor((int)Math.Round(self.R * 255), (int)Math.Round(self.G * 255), (int)Math.Round(self.B * 255), (int)Math.Round(self.A * 255));
        }
    }

    public static class ContextExtensions
    {
        /// <summary>Density-independent units to pixels at the display's density.</summary>
        public static float ToPixels(this AContext self, double dp)
        {
            return (float)(dp * self.Resources.DisplayMetrics.Density);
        }
    }
}
