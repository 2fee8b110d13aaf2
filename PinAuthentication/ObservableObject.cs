using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace PinAuthentication
{
    /// <summary>
    /// Base for view models. Raises PropertyChanged only when a value actually changes.
    /// </summary>
    public class ObservableObject : INotifyPropertyChanged
    {
        #region Fields

        private bool isBusy;

        #endregion fields

        #region Properties
        /// <summary>
        /// Gets or sets the is busy.
        /// </summary>
        /// <value>The is busy.</value>
        public bool IsBusy
        {
            get { return this.isBusy; }
            set
            {
                this.SetProperty(ref this.isBusy, value);
            }
        }
        #endregion properties

        #region methods

        /// <summary>
        /// An equal value, by the default comparer, returns false and raises nothing. The field is
        /// set before onChanged and before the event, so both see the new value. CallerMemberName
        /// supplies the property name when this is called from a setter.
        /// </summary>
        protected bool SetProperty<T>(ref T propVal, T value, [CallerMemberName] string propertyName = "", Action onChanged = null)
        {
            if (EqualityComparer<T>.Default.Equals(propVal, value))
                return false;

            propVal = value;

            if (onChanged != null)
                onChanged();

            OnPropertyChanged(propertyName);
            return true;
        }

        #endregion methods

        #region INotifyPropertyChanged implementation

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Called when a property on the object has changed.
        /// </summary>
        /// <param name="propertyName">The name of the property that changed.</param>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // With no subscribers nothing is raised.
            if (PropertyChanged == null)
                return;

            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
