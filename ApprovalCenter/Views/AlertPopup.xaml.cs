namespace ApprovalCenter.Views {
    
    
    public partial class AlertPopup : global::Rg.Plugins.Popup.Pages.PopupPage {
        
        public AlertPopup(string errorType, string errMsg)
        {
            try
            {
                this.InitializeComponent();
                // Only the exact type "Action" shows the centred message; any other value, null
                // included, shows the general message.
                if (errorType == "Action")
                {
                    this.centreMsgStack.IsVisible = true;
                    this.LblMsgAlert.Text = errMsg;
                    // Text is black under the light theme and white under any other.
                    this.LblMsgAlert.TextColor = Xamarin.Essentials.AppInfo.RequestedTheme == Xamarin.Essentials.AppTheme.Light ? System.Drawing.Color.Black : System.Drawing.Color.White;
                    this.generalMsg.IsVisible = false;
                }
                else
                {
                    this.centreMsgStack.IsVisible = false;
                    this.generalMsg.IsVisible = true;
                    this.LblMsg.Text = errMsg;
                    this.LblMsg.TextColor = Xamarin.Essentials.AppInfo.RequestedTheme == Xamarin.Essentials.AppTheme.Light ? System.Drawing.Color.Black : System.Drawing.Color.White;
                }
            }
            catch (global::System.Exception ex)
            {
                // A failure while building the popup is reported to App Center and not rethrown,
                // so the caller still gets the page.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }
        
        protected override bool OnBackgroundClicked()
        {
            // Returning false keeps the popup open when the background is tapped.
            return false;
        }
        
        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the back button, so only the close button dismisses the
            // popup.
            return true;
        }
        
        private void CentreMsgClose_Clicked(object sender, System.EventArgs e)
        {
            Rg.Plugins.Popup.Extensions.NavigationExtension.PopPopupAsync(this.Navigation);
        }
        
        private void Background_Tapped(object sender, System.EventArgs e)
        {
        }
    }
}
