/*
 * Derives from the Xamarin.Forms Entry without adding members, so it behaves exactly as a plain
 * Entry.
 */
using Xamarin.Forms;
namespace ApprovalCenter.Controls
{
    public class MyEntry : Entry
    {
        public MyEntry()
        {
        }
    }
}
