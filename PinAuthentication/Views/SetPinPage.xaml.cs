using Xamarin.Forms;

namespace PinAuthentication.Views
{
    /// <summary>
    /// The set-PIN screen (AuthPageEnum.SetPinScreen): a new PIN and its confirmation, after the
    /// OTP is verified.
    /// </summary>
    public partial class SetPinPage : ContentPage
    {
        public SetPinPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            BindingContext = new SetPinViewModel("Set PIN", Navigation);
        }
    }
}
