/*
 * Main page code-behind that builds its XAML UI and binds it to a HomeViewModel given the page's
 * Navigation.
 */
using System.Collections.Generic;
using Xamarin.Essentials;
using ApprovalCenter.ViewModel;
using Xamarin.Forms;
using ApprovalCenter.Model.ServiceModel;

namespace ApprovalCenter
{
	public partial class MainPage : ContentPage
	{
       public  List<Approvals> ApprovalList { get; set; }

		public MainPage()
		{
			InitializeComponent();
			BindingContext = new HomeViewModel(Navigation);
		}
	}
}
