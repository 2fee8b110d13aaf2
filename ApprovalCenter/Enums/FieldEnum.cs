/*
 * Lists nine field kinds with explicit values 0 to 8, so default(FieldEnum) is Label.
 */
using Xamarin.Forms;

namespace ApprovalCenter.Enums
{
    public enum FieldEnum
    {
        Label = 0,
        Textbox = 1,
        Editor = 2,
        Button = 3,
        Radio = 4,
        ShiftDetails = 5,
        Hidden = 6,
        Editable = 7,
        HourWorked = 8
    }
}
