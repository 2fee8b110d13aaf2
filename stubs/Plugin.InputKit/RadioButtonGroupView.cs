// Stand-in for the Plugin.InputKit package (not served here): the RadioButtonGroupView that holds
// 001's radios (ApprovalDataListPage.xaml, DetailsPage). Written from those callers only.
using Xamarin.Forms;

namespace Plugin.InputKit.Shared.Controls
{
    /// <summary>
    /// A StackLayout in which at most one RadioButton child is checked: checking one unchecks the
    /// others, and a checked radio added later wins over the one checked before it.
    /// </summary>
    public class RadioButtonGroupView : StackLayout
    {
        protected override void OnChildAdded(Element child)
        {
            base.OnChildAdded(child);
            if (child is RadioButton radio && radio.IsChecked)
            {
                UncheckAllBut(radio);
            }
        }

        internal void UncheckAllBut(RadioButton checkedRadio)
        {
            foreach (var child in Children)
            {
                if (child is RadioButton radio && radio != checkedRadio)
                {
                    radio.IsChecked = false;
                }
            }
        }
    }
}
