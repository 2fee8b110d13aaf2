/*
 * Holds the slider menu's bindable state: whether the panel is slid, the user name and the
 * registered company. Each setter stores the value and then raises a property-changed notification
 * so bound views refresh. The three lifecycle overrides from BaseViewModel are empty, so this view
 * model neither loads nor saves anything itself, and callers must set the properties directly.
 */
using System.Net.Http;
using Plugin.Connectivity;
using Plugin.InputKit.Shared.Controls;
using Rg.Plugins.Popup.Extensions;
using PinAuthentication;
using PinAuthentication.Models;
using ApprovalCenter.DependencyServices;
using ApprovalCenter.Views;
using Xamarin.Forms;
using ApprovalCenter.Model;

namespace ApprovalCenter.ViewModel
{
    public class SliderMenuViewModel:BaseViewModel
    {      

        #region::::: private variables   :::::

        private bool isSlide;

        private string userName;

        private string registeredCompany;

        #endregion


        #region::::: Public properties   :::::
       

        public bool IsSlide 
        {
            get => isSlide;
            
            set {
                // No equality check is made, so every assignment raises the notification, even
                // when the value is unchanged.
                isSlide = value;
                OnPropertyChanged(nameof(IsSlide));
            }
        }
               
        public string Username 
        {
            get => userName;
            
            set
            {
                userName = value;
                OnPropertyChanged("Username");
            }
        }

        public string RegisteredCompany 
        {
            get => registeredCompany;
            
            set 
            {
                registeredCompany = value;
                OnPropertyChanged("RegisteredCompany");
            }
        } 
        #endregion

        /// <summary>
        /// Empty override: no page setup, model population or syncing happens for this view model.
        /// </summary>
        public override void InitialiseVM(ContentPage _cp)
        {
        }

        public override void PopulateFromModel()
        {
        }

        public override void SyncToModel()
        {
        }
    }
}
