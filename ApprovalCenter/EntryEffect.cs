/*
 * Routing effect that resolves to the platform effect registered as CDEEffects.EntryEffect.
 */
using Xamarin.Forms;

namespace ApprovalCenter
{
    public class EntryEffect : RoutingEffect
    {
        public EntryEffect()
            : base("CDEEffects.EntryEffect")
        {
        }
    }
}
