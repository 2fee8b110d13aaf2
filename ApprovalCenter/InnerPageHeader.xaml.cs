/*
 * A reusable page header that shows a title, an optional select-all toggle and a back button.
 * Three bindable properties hold its settings, and OnPropertyChanged copies the title and
 * select-all visibility onto the child controls. The select-all label's text is the toggle's only
 * state, and a page can reset it through ResetSelectButton.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ApprovalCenter
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InnerPageHeader : ContentView
    {
        public InnerPageHeader()
        {
            InitializeComponent();

            // The title starts as the selected approval center name and stays that way until
            // HeaderTitle changes, because the empty default raises no change.
            TxtTitle.Text = App.SelectedApprovalCenterName;
        }

        public static readonly BindableProperty HeaderTitleProperty = BindableProperty.Create(
            nameof(HeaderTitle),
            typeof(string),
            typeof(InnerPageHeader),
            defaultValue: "", defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// This is registered under the name IsTitleVisible, so that is its PropertyName.
        /// </summary>
        public static readonly BindableProperty HeaderTitleVisibleProperty = BindableProperty.Create(
            nameof(IsTitleVisible),
            typeof(bool),
            typeof(InnerPageHeader),
            defaultValue: false, defaultBindingMode: BindingMode.TwoWay);

        public static readonly BindableProperty IsSelectAllVisibleProperty = BindableProperty.Create(
            nameof(IsSelectAllVisible),
            typeof(bool),
            typeof(InnerPageHeader),
            defaultValue: false, defaultBindingMode: BindingMode.TwoWay);

        public string HeaderTitle
        {
            get => (string)GetValue(HeaderTitleProperty);
            set => SetValue(HeaderTitleProperty, value);
        }

        public bool IsTitleVisible
        {
            get => (bool)GetValue(HeaderTitleVisibleProperty);
            set => SetValue(HeaderTitleVisibleProperty, value);
        }

        public bool IsSelectAllVisible
        {
            get => (bool)GetValue(IsSelectAllVisibleProperty);
            set => SetValue(IsSelectAllVisibleProperty, value);
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);

            // Property names are compared with the registered names, so only these two properties
            // reach the child controls.
            if (propertyName == HeaderTitleProperty.PropertyName)
            {
                // Update Header
                this.TxtTitle.Text = this.HeaderTitle;
            }
            else if (propertyName == IsSelectAllVisibleProperty.PropertyName)
            {
                this.SelectButton.IsVisible = this.IsSelectAllVisible;
            }

        }

        public event EventHandler SelectAllClick;
        private void SelectButton_Tapped(object sender, EventArgs e)
        {
            // With no subscriber, a tap does nothing and the label is not toggled.
            if (this.SelectAllClick != null)
            {

                if (LblSelect.Text == "Select All")
                {
                    LblSelect.Text = "Unselect All";
                }
                else
                {
                    LblSelect.Text = "Select All";
                }
                // The label is sent as the sender, so the handler reads the new text; a tap on
                // "Select All" sends "Unselect All".
                this.SelectAllClick(this.LblSelect, e);
            }
        }

        public void ResetSelectButton(string buttonText)
        {
            this.LblSelect.Text = buttonText;
        }

        void BackButton_Tapped(System.Object sender, System.EventArgs e)
        {
            // This pops the main page's navigation stack, and the returned task is not awaited.
            App.Current.MainPage.Navigation.PopAsync();
        }
    }
}
