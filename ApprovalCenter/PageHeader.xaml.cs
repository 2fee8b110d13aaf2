/*
 * Builds a page header whose bindable properties drive its title label and side-menu button. The
 * constructor loads the XAML, then wires a tap on SliderMenuButton to set IsSlide.
 * OnPropertyChanged copies HeaderTitle and IsTitleVisible into TxtTitle. Whenever IsSlide changes,
 * it also fills an empty Username from Model.DataModel.FullName. Every property is registered
 * two-way, so a host page bound to IsSlide or Username both reads and writes them.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ApprovalCenter
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PageHeader
    {
        /// <summary>
        /// Defaults to false. Setting it to a value it already holds raises no change, so a tap
        /// while it is still true does nothing until something resets it to false.
        /// </summary>
        public static readonly BindableProperty IsSlideProperty = BindableProperty.Create(nameof(IsSlide), typeof(bool),
            typeof(PageHeader), false, BindingMode.TwoWay);

        public static readonly BindableProperty IsAppearFromRightProperty = BindableProperty.Create(nameof(IsAppearFromRight),
            typeof(bool), typeof(PageHeader), false, BindingMode.TwoWay);

        public static readonly BindableProperty UsernameProperty = BindableProperty.Create(nameof(Username), typeof(string),
            typeof(PageHeader), "", BindingMode.TwoWay);

        static StackLayout _panel = new StackLayout();
        static bool _PanelShowing = false;
        public PageHeader()
        {
            // Must come first, because it creates SliderMenuButton and TxtTitle from the XAML, and
            // the code below and OnPropertyChanged use them.
            InitializeComponent();


            SliderMenuButton.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    // Setting true asks the host page, through the two-way binding, to open the
                    // side menu; the menu sets it back to false when it closes.
                    IsSlide = true;
                })
            });
        }



        #region Private Properties

        private static bool PanelShowing
        {
            get { return _PanelShowing; }
            set
            {
                _PanelShowing = value;

            }
        }

        #endregion
        public bool IsSlide
        {
            get { return (bool)GetValue(IsSlideProperty); }
            set
            {
                SetValue(IsSlideProperty, value);
            }
        }

        public bool IsAppearFromRight
        {
            get { return (bool)GetValue(IsAppearFromRightProperty); }
            set
            {
                SetValue(IsAppearFromRightProperty, value);
            }
        }
        public string Username
        {
            get { return (string)GetValue(UsernameProperty); }
            set
            {
                SetValue(UsernameProperty, value);
            }
        }

        public static readonly BindableProperty HeaderTitleProperty = BindableProperty.Create(nameof(HeaderTitle), typeof(string),
           typeof(PageHeader), "", BindingMode.TwoWay);

        /// <summary>
        /// The name is registered as IsTitleVisible, not as this field's name. OnPropertyChanged
        /// matches on PropertyName, so it reacts to that registered name.
        /// </summary>
        public static readonly BindableProperty HeaderTitleVisibleProperty = BindableProperty.Create(nameof(IsTitleVisible), typeof(bool),
           typeof(PageHeader), false, BindingMode.TwoWay);

        /// <summary>
        /// The logo and header icon default to shown, while the title defaults to hidden through
        /// the false default above.
        /// </summary>
        public static readonly BindableProperty CompanyLogoVisibleProperty = BindableProperty.Create(nameof(IsCompanyLogoVisible), typeof(bool),
            typeof(PageHeader), true, BindingMode.TwoWay);

        public static readonly BindableProperty HeaderIconProperty = BindableProperty.Create(nameof(HeaderIcon), typeof(string),
            typeof(PageHeader), "", BindingMode.TwoWay);

        public static readonly BindableProperty IsHeaderIconVisibleProperty = BindableProperty.Create(nameof(IsHeaderIconVisible), typeof(bool),
            typeof(PageHeader), true, BindingMode.TwoWay);

        public string HeaderTitle
        {
            get { return (string)GetValue(HeaderTitleProperty); }
            set
            {
                SetValue(HeaderTitleProperty, value);
            }
        }
        public bool IsTitleVisible
        {
            get { return (bool)GetValue(HeaderTitleVisibleProperty); }
            set
            {
                SetValue(HeaderTitleVisibleProperty, value);
            }
        }

        public bool IsCompanyLogoVisible
        {
            get { return (bool)GetValue(CompanyLogoVisibleProperty); }
            set
            {
                SetValue(CompanyLogoVisibleProperty, value);
            }
        }

        public string HeaderIcon
        {
            get { return (string)GetValue(HeaderIconProperty); }
            set
            {
                SetValue(HeaderIconProperty, value);
            }
        }
        public bool IsHeaderIconVisible
        {
            get { return (bool)GetValue(IsHeaderIconVisibleProperty); }
            set
            {
                SetValue(IsHeaderIconVisibleProperty, value);
            }
        }

       

        /// <summary>
        /// Runs for every property change on this object, but acts on only three names; all other
        /// names just pass through to the base call.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);
            // A default value raises no change, so TxtTitle keeps its initial text until
            // HeaderTitle is first set to a different value.
            if(propertyName == HeaderTitleProperty.PropertyName)
            {
                TxtTitle.Text = HeaderTitle;
            }
            else if (propertyName == HeaderTitleVisibleProperty.PropertyName)
            {
                TxtTitle.IsVisible = IsTitleVisible;
            }
            else if (propertyName == IsSlideProperty.PropertyName)
            {
                // Fires on both opening and closing, since IsSlide changes either way. For
                // example, with Username "" and FullName "A B", Username becomes "A B". A
                // non-empty Username is never overwritten. Setting it re-enters this method with
                // Username's name, which matches no branch.
                if(string.IsNullOrEmpty(Username) && !string.IsNullOrEmpty(Model.DataModel.FullName))
                {
                    Username = Model.DataModel.FullName;
                }
            }
        }

     
    }
}
