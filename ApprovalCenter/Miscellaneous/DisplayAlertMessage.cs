/*
 * Describes an alert to show: a title, a message, button captions and a callback taking a bool.
 * Cancel defaults to "OK", and Accept starts as null.
 */
using ApprovalCenter.DependencyServices;
using System;
using Xamarin.Forms;

namespace ApprovalCenter.Miscellaneous
{
    public class DisplayAlertMessage
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string Cancel { get; set; }
        public string Accept { get; set; }
        public Action<bool> OnCompleted { get; set; }

        public DisplayAlertMessage()
        {
            Cancel = "OK";
        }

       
    }
}
