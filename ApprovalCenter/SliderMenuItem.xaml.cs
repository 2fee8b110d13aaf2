/*
 * Implements a reusable menu-row view whose bindable properties (title, icon, icon visibility,
 * page name, version-label visibility, bold title) are applied to named child elements from the
 * XAML whenever they change. The constructor creates a SliderMenuVM, makes it the BindingContext
 * and gives it commands that run this view's own animations. PageName is also copied into that
 * view model. One animation fades the row briefly; the other walks up the visual tree to find the
 * enclosing SliderMenu and asks it to animate its panel.
 */
using System;
using System.Threading.Tasks;
using ApprovalCenter.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ApprovalCenter
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SliderMenuItem : ContentView
    {
        /// <summary>
        /// View model created once per item in the constructor; it is also the BindingContext, so
        /// XAML bindings and the forwarded PageName share the same instance.
        /// </summary>
        SliderMenuVM sVM;
        public SliderMenuItem()
        {
            InitializeComponent();
            sVM = new SliderMenuVM(Navigation);
            BindingContext = sVM;

            // The commands are assigned here rather than inside the view model because the
            // animations need this view and its parents.
            sVM.AnimateStackLayoutCommand = new Command(AnimateStackLayout);
            if (ControlType == "SliderMenu")
            {
                sVM.AnimateSliderMenuCommand = new Command(async () => { await AnimateSliderMenu(); });
            }

            // App.AppVersionName is read once here; later only the label's visibility changes,
            // through VersionNumberVisible.
            SliderMenuVersionName.Text = "Ver: " + App.AppVersionName;

        }

        /// <summary>
        /// Each bindable property below has a CLR wrapper further down, and changes to any of them
        /// arrive in OnPropertyChanged, which applies the value to the matching XAML element.
        /// </summary>
        public static readonly BindableProperty MenuIconVisibleProperty = BindableProperty.Create(
         propertyName: "MenuIconVisible",
         returnType: typeof(Boolean),
         defaultValue: true,
         declaringType: typeof(SliderMenuItem));

        public static readonly BindableProperty MenuTitleProperty = BindableProperty.Create(
         propertyName: "MenuTitle",
         returnType: typeof(String),
         defaultValue: "",
         declaringType: typeof(SliderMenuItem));

        public static readonly BindableProperty MenuIconProperty = BindableProperty.Create(
         propertyName: "MenuIcon",
         returnType: typeof(String),
         defaultValue: "",
         declaringType: typeof(SliderMenuItem));

        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(
         propertyName: "TextColor",
         returnType: typeof(String),
         defaultValue: "",
         declaringType: typeof(SliderMenuItem));

        public static readonly BindableProperty PageNameProperty = BindableProperty.Create(
         propertyName: "PageName",
         returnType: typeof(String),
         defaultValue: "",
         declaringType: typeof(SliderMenuItem));

        public static readonly BindableProperty ControlTypeProperty = BindableProperty.Create(
         propertyName: "ControlType",
         returnType: typeof(String),
         defaultValue: "",
         declaringType: typeof(SliderMenuItem));


        public static readonly BindableProperty VersionNumberVisibleProperty = BindableProperty.Create(
         propertyName: "VersionNumberVisible",
         returnType: typeof(Boolean),
         defaultValue: true,
         declaringType: typeof(SliderMenuItem));

        public static readonly BindableProperty IsBoldTitleProperty = BindableProperty.Create(
         propertyName: "IsBoldTitle",
         returnType: typeof(Boolean),
         defaultValue: false,
         declaringType: typeof(SliderMenuItem));
        /// <summary>
        /// The wrappers only get and set the bindable values; all side effects live in
        /// OnPropertyChanged, so setting a value from code, XAML or a binding causes the same
        /// update.
        /// </summary>
        public bool MenuIconVisible

        {

            get

            {

                return (bool)GetValue(MenuIconVisibleProperty);

            }

            set

            {

                SetValue(MenuIconVisibleProperty, value);

            }

        }
        public String MenuTitle

        {

            get

            {

                return (String)GetValue(MenuTitleProperty);

            }

            set

            {

                SetValue(MenuTitleProperty, value);

            }

        }

        public String MenuIcon

        {

            get

            {

                return (String)GetValue(MenuIconProperty);

            }

            set

            {

                SetValue(MenuIconProperty, value);

            }

        }

        public String TextColor

        {

            get

            {

                return (String)GetValue(TextColorProperty);

            }

            set

            {

                SetValue(TextColorProperty, value);

            }

        }

        public String PageName

        {

            get

            {

                return (String)GetValue(PageNameProperty);

            }

            set

            {

                SetValue(PageNameProperty, value);

            }

        }

        public String ControlType

        {

            get

            {

                return (String)GetValue(ControlTypeProperty);

            }

            set

            {

                SetValue(ControlTypeProperty, value);

            }

        }


        public bool VersionNumberVisible

        {

            get

            {

                return (bool)GetValue(VersionNumberVisibleProperty);

            }

            set

            {

                SetValue(VersionNumberVisibleProperty, value);

            }

        }



        public bool IsBoldTitle

        {

            get

            {

                return (bool)GetValue(IsBoldTitleProperty);

            }

            set

            {

                SetValue(IsBoldTitleProperty, value);

            }

        }


        /// <summary>
        /// Xamarin.Forms calls this after a property value changes. The base call runs first so
        /// normal change notification still happens. The name is then matched against each bindable
        /// property's name to update the right child element.
        /// </summary>
        protected override void OnPropertyChanged(String propertyName)
        {

            base.OnPropertyChanged(propertyName);

            if (propertyName == MenuTitleProperty.PropertyName)

                Label_SliderMenuItem.Text = MenuTitle;

            else if (propertyName == MenuIconProperty.PropertyName)

                ImgIcon_SliderMenuItem.Source = MenuIcon;

            else if (propertyName == MenuIconVisibleProperty.PropertyName)

                ImgIcon_SliderMenuItem.IsVisible = MenuIconVisible;

            else if (propertyName == TextColorProperty.PropertyName)
            {

            }

            else if (propertyName == PageNameProperty.PropertyName)
            {

                // Keeps the view model's copy of the page name in step with the value set on this
                // item.
                sVM.PageName = PageName;
            }

            else if (propertyName == VersionNumberVisibleProperty.PropertyName)
            {
                SliderMenuVersionName.IsVisible = VersionNumberVisible;
            }
            else if (propertyName == IsBoldTitleProperty.PropertyName)
            {
                // The bold flag sets both the font attribute and a named resource style. True
                // picks "LblBold14" and false picks "LblReg14", looked up in
                // Application.Current.Resources each time the flag changes.
                Label_SliderMenuItem.FontAttributes = IsBoldTitle ? FontAttributes.Bold : FontAttributes.None;
                Label_SliderMenuItem.Style = Application.Current.Resources[IsBoldTitle ? "LblBold14" : "LblReg14"] as Style;
            }


        }


        /// <summary>
        /// This is async void so it can be passed straight to a Command; callers cannot await it.
        /// The full blink takes about 200 ms: a 50 ms fade to half opacity, a 100 ms hold, then 50
        /// ms back to full.
        /// </summary>
        public async void AnimateStackLayout()
        {
            // The anchor is set near the centre. It affects scaling and rotation only, not the
            // fades below.
            this.AnchorX = 0.48;
            this.AnchorY = 0.48;

            await this.FadeTo(0.5, 50, Easing.Linear);
            await Task.Delay(100);
            await this.FadeTo(1, 50, Easing.Linear);
        }

        /// <summary>
        /// Returns a Task so the command lambda in the constructor can await the panel animation.
        /// </summary>
        public async Task AnimateSliderMenu()
        {
            // Looks for the SliderMenu three StackLayouts above this item. Each ?. step yields
            // null as soon as a parent is missing or is not the expected type.
            SliderMenu slider = (((this.Parent as StackLayout)
                                  ?.Parent as StackLayout)
                                  ?.Parent as StackLayout)
                                  ?.Parent as SliderMenu;

            // The second lookup allows one extra StackLayout level between the item and the
            // SliderMenu.
            if (slider == null)
            {
                slider = ((((this.Parent as StackLayout)
                                ?.Parent as StackLayout)
                                ?.Parent as StackLayout)
                                ?.Parent as StackLayout)
                                ?.Parent as SliderMenu;
            }

            // The panel animation itself belongs to SliderMenu; this method only locates it.
            await slider.AnimatePanel();

        }
    }
}
