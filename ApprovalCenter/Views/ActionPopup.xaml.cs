/*
 * Shows a modal popup with a caller-supplied header and message and reports yes and no taps
 * through one shared event.
 */
using Microsoft.AppCenter.Crashes;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Pages;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ApprovalCenter.Views
{
    public partial class ActionPopup : PopupPage
    {
        /// <summary>
        /// Both buttons raise this with the tapped element as sender, so handlers tell the choice
        /// apart by sender.
        /// </summary>
        public event EventHandler ActionEvent;
        public ActionPopup(string headerText, string contentText)
        {
            try
            {
                InitializeComponent();
                HeaderText.Text = headerText;
                ContentText.Text = contentText;

            }
            catch (Exception ex)
            {
                // Setup errors are logged rather than thrown, so the popup may appear without its
                // texts.
                Crashes.TrackError(ex);
            }
        }



        private void NoButton_Tapped(object sender, EventArgs e)
        {
            ActionEvent?.Invoke(sender, e);
        }

        private void YesButton_Tapped(object sender, EventArgs e)
        {
            ActionEvent?.Invoke(sender, e);
        }

        /// <summary>
        /// Returning false keeps background taps from closing the popup.
        /// </summary>
        protected override bool OnBackgroundClicked()
        {
            return false;
        }
    }
}
