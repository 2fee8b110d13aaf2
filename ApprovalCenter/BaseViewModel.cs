/*
 * Base for view models tied to a Xamarin.Forms page. Derived classes receive the page in
 * InitialiseVM and move data between model and view through PopulateFromModel and SyncToModel.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace ApprovalCenter
{
    public abstract class BaseViewModel : ObservableObject
    {
        protected ContentPage CP;
        public abstract void InitialiseVM(ContentPage _cp);
        public abstract void PopulateFromModel();
        public abstract void SyncToModel();
        public BaseViewModel()
        {

        }

        /// <summary>
        /// Raises PropertyChanged only when the new value differs under the default comparer.
        /// </summary>
        protected void SetObservableProperty<T>(ref T field, T value, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            if (System.Collections.Generic.EqualityComparer<T>.Default.Equals(field, value))
            {
                return;
            }

            field = value;
            OnPropertyChanged(propertyName);
        }
    }
}
