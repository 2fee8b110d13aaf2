/*
 * Shows a modal alert popup with a heading, an optional image, body text, optional sub-text and an
 * optional button. The page sets up the button in its constructor and then binds to
 * AuthAlertPopupViewModel. When the view model's image and sub-content setters get non-empty text,
 * they switch on the matching visibility flags. The hardware back button and background taps both
 * leave the popup open, so it stays until its button or other code removes it.
 */
using System;
using System.ComponentModel;
using Microsoft.AppCenter.Crashes;
using PinAuthentication.Service.NavigationService;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PinAuthentication.Views
{
    public partial class AuthAlertPopup : PopupPage
    {
        /// <summary>
        /// RegisterClick must run after InitializeComponent because it uses AlertButton and
        /// ButtonFrame, which the XAML creates. A caller that passes only the four strings gets the
        /// default isButtonVisible false, and so gets an alert with no button at all.
        /// </summary>
        public AuthAlertPopup(string heading, string imageName, string content, string subContent, string buttonText = "", int page = 0, bool isButtonVisible = false)
        {
            InitializeComponent();
            RegisterClick(buttonText, page, isButtonVisible);
            this.BindingContext = new AuthAlertPopupViewModel(heading, imageName, content, subContent);

        }

        /// <summary>
        /// Picks one of two click handlers. With page 0 the button only closes the popup. Any other
        /// value closes it and then calls NavigateAuthPage.NavigateTo with that value; for example,
        /// page 3 pops the popup and then navigates to 3. The constructor is the only caller, so
        /// each instance gets one handler.
        /// </summary>
        private void RegisterClick(string buttonText, int page, bool isButtonVisible)
        {
            try
            {
                if (isButtonVisible)
                {
                    AlertButton.Text = buttonText;
                    if (page == 0)
                    {
                        this.AlertButton.Clicked += async (s, e) =>
                        {
                            await PopupNavigation.Instance.PopAsync(true);
                        };
                    }
                    else
                    {
                        this.AlertButton.Clicked += async (s, e) =>
                        {
                            // The pop is awaited before navigating so that the popup is off the
                            // popup stack before the next page appears.
                            await PopupNavigation.Instance.PopAsync(true);
                            NavigateAuthPage.NavigateTo(page);
                        };
                    }
                }
                else
                {
                    // Hides the whole button frame, so buttonText and page are ignored in this
                    // case.
                    ButtonFrame.IsVisible = false;
                }
            }
            catch (Exception ex)
            {
                // Errors while wiring the button are reported to App Center and swallowed, so the
                // constructor still goes on to set the binding context.
                Crashes.TrackError(ex);
            }
        }
        /// <summary>
        /// Returning true marks the back press as handled, so the popup is not closed by it.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }
        /// <summary>
        /// Returning false tells the popup library not to close the popup when the area outside it
        /// is tapped.
        /// </summary>
        protected override bool OnBackgroundClicked()
        {
            return false;
        }

    }

    /// <summary>
    /// Backs the popup's bindings. Each setter raises PropertyChanged only when the new value
    /// differs from the stored one.
    /// </summary>
    public class AuthAlertPopupViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        string _headerText, _contentText, _subContentText, _alertImage;
        /// <summary>
        /// Both flags start false. The image and sub-content setters only ever set them to true, so
        /// once an image or sub-text has been shown, setting it to empty later does not hide it
        /// again.
        /// </summary>
        bool _isAlertImageVisible, _isSubContentVisible;
        public AuthAlertPopupViewModel(string heading, string imageName, string content, string subContent)
        {
            HeaderText = heading;
            AlertImage = imageName;
            ContentText = content;
            SubContentText = subContent;
        }
        /// <summary>
        /// The handler is copied to a local before it is invoked, so an unsubscribe between the
        /// check and the call cannot leave a null delegate. Exceptions thrown by handlers are
        /// tracked and swallowed.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            try
            {
                var changed = this.PropertyChanged;
                changed?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }

        }
        public string HeaderText
        {
            get { return _headerText; }
            set
            {
                if (_headerText != value)
                {
                    _headerText = value;
                    OnPropertyChanged("HeaderText");
                }
            }
        }
        public string ContentText
        {
            get { return _contentText; }
            set
            {
                if (_contentText != value)
                {
                    _contentText = value;
                    OnPropertyChanged("ContentText");
                }
            }
        }
        public string SubContentText
        {
            get { return _subContentText; }
            set
            {
                if (_subContentText != value)
                {
                    _subContentText = value;
                    OnPropertyChanged("SubContentText");
                    // Empty or null subContent leaves the sub-content hidden, because the flag
                    // starts false.
                    if(!string.IsNullOrEmpty(_subContentText)) {
                        this.IsSubContentVisible = true;
                    }
                }
            }
        }
        public bool IsSubContentVisible
        {
            get { return _isSubContentVisible; }
            set
            {
                if (_isSubContentVisible != value)
                {
                    _isSubContentVisible = value;
                    OnPropertyChanged("IsSubContentVisible");
                }
            }
        }

        public string AlertImage
        {
            get { return _alertImage; }
            set
            {
                if (_alertImage != value)
                {
                    _alertImage = value;
                    OnPropertyChanged("AlertImage");
                    // A null or empty image name leaves the image hidden, because
                    // IsAlertImageVisible starts false.
                    if (!string.IsNullOrEmpty(_alertImage))
                    {
                        this.IsAlertImageVisible = true;
                    }
                }
            }
        }

        public bool IsAlertImageVisible
        {
            get { return _isAlertImageVisible; }
            set
            {
                if (_isAlertImageVisible != value)
                {
                    _isAlertImageVisible = value;
                    OnPropertyChanged("IsAlertImageVisible");
                }
            }
        }
    }
}
