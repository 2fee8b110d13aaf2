/*
 * Shows the shift table list held by the static DetailsPage view model in a list view sized to the
 * row count, with a footer that states the total shift amount. The footer labels copy the view
 * model's Total when they are built rather than binding to it, so Total_TextChanged asks the
 * DetailsPage binding context to recompute the total and then installs a fresh footer template.
 */
using ApprovalCenter.Controls;
using ApprovalCenter.Views;
using static ApprovalCenter.Views.DetailsPage;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ApprovalCenter
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InformationTable : ContentView
    {
        public InformationTable(int count)
        {
            InitializeComponent();
            // The height is a fixed 82 plus 50 per row, so a count of 3 gives 82 + 150 = 232.
            MainListView.HeightRequest = 82 + (count * 50);
            MainListView.ItemsSource = ObjdetailsPageViewModel.ShiftTableList;
            BindListViewFooter();
        }
        void BindListViewFooter()
        {
            DataTemplate footerTemplate = new DataTemplate();

            // Total is read into the label text when the template creates its layout, so replacing
            // the template is how a new total reaches the footer.
            footerTemplate = new DataTemplate(() =>
            {
                StackLayout layout = new StackLayout();
                layout.BackgroundColor = Color.Transparent;
                layout.Orientation = StackOrientation.Horizontal;
                layout.Margin = new Thickness(5, 20, 0, 20);

                Label lbl1 = new Label
                {
                    Text = "Total Shift Amount(INR)",
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    TextColor = AppInfo.RequestedTheme == AppTheme.Light ? Color.Black : Color.White,
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 12,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center
                };

                Label lbl2 = new Label
                {
                    Text = ObjdetailsPageViewModel.Total.ToString(),
                    HorizontalOptions = LayoutOptions.End,
                    TextColor = AppInfo.RequestedTheme == AppTheme.Light ? Color.Black : Color.White,
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 12,
                    Margin = new Thickness(0, 0, 20, 0),
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center
                };

                layout.Children.Add(lbl1);
                layout.Children.Add(lbl2);

                return layout;
            });

            MainListView.FooterTemplate = footerTemplate;
        }
        public void Total_TextChanged(object sender, TextChangedEventArgs e)
        {
            (BindingContext as DetailsPage).GetTotal();
            BindListViewFooter();
        }

        /// <summary>
        /// Setting SelectedItem to null after each tap leaves no row marked as selected.
        /// </summary>
        private void ListView_Tapped(object sender, ItemTappedEventArgs e)
        {
            ((ListView)sender).SelectedItem = null;
        }
    }
}
