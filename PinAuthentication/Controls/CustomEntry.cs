using System;
using Xamarin.Forms;

namespace PinAuthentication.Controls
{
    /// <summary>
    /// An Entry that tells its owner when backspace is pressed in it: the platform renderer calls
    /// OnBackspacePressed, and PinEntry / OTPEntry move focus back a box.
    /// </summary>
    public class CustomEntry : Entry
    {
        public event EventHandler OnBackspace;

        public void OnBackspacePressed()
        {
            OnBackspace?.Invoke(this, EventArgs.Empty);
        }
    }
}
