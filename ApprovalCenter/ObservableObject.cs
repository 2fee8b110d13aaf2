/*
 * Implements INotifyPropertyChanged for bindable classes. Setters call SetProperty, which stores a
 * value only when it differs, runs an optional callback, then raises PropertyChanged with the
 * caller's member name. IsBusy is one such property, inherited by every subclass.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ApprovalCenter
{
    public class ObservableObject : INotifyPropertyChanged
    {
        bool isBusy;

        public bool IsBusy
        {
            get { return isBusy; }
            set { SetProperty(ref isBusy, value); }
        }
        protected bool SetProperty<T>(ref T propVal, T value,
            [CallerMemberName] string propertyName = "",
            Action onChanged = null)
        {
            if (EqualityComparer<T>.Default.Equals(propVal, value))
                return false;

            propVal = value;
            onChanged?.Invoke();
            OnPropertyChanged(propertyName);
            return true;
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // Copying the handler list to a local before the null check stops a handler removed on
            // another thread between check and call from causing a null invocation.
            var changed = PropertyChanged;
            if (changed == null)
                return;

            changed.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
