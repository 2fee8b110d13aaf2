/*
 * One shift line holding a count, a rate, and their product as Value.
 */
using Xamarin.Forms;

namespace ApprovalCenter.Model.ServiceModel
{
    public class ShiftItems : BaseViewModel
    {
        private int _rate;
        private int _value;
        public int Count { get; set; }

        public string ShiftName { get; set; }

        public int Rate
        {
            get
            {
                return _rate;
            }

            set
            {
                SetProperty(ref _rate, value);
                // Value is recomputed only here, so Count must be set before Rate. With Count 3
                // and Rate 50, Value becomes 150; changing Count afterwards leaves Value at 150.
                Value = Count * Rate;
            }
        }

        public int Value
        {
            get
            {
                return _value;
            }

            set
            {
                SetProperty(ref _value, value);
            }
        }

        public override void InitialiseVM(ContentPage _cp)
        {
        }

        public override void PopulateFromModel()
        {
        }

        public override void SyncToModel()
        {
        }
    }

}
