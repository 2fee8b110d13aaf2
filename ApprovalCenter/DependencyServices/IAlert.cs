/*
 * Contract for showing an alert built from a title, a message and one button label, with an Action
 * event for subscribers.
 */
using System;
namespace ApprovalCenter.DependencyServices
{
    public interface IAlert
    {
        void ShowAlert(string title, string message, string OKTest);

        event EventHandler Action;
    }
}
