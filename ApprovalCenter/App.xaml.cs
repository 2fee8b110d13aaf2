/*
 * Application entry point that picks the first page, prepares the local SQLite tables and then
 * asks a web service whether this app build must or may be updated. The constructor sets MainPage
 * first, which CheckAppVersion depends on because it pushes its update popup through
 * App.Current.MainPage.Navigation. The connection and the loaded session and approval models are
 * kept in static fields so any page can reach them. OnStart registers analytics and crash
 * reporting, and both the constructor and the version check report exceptions through
 * Crashes.TrackError.
 */
using ApprovalCenter.Data;
using ApprovalCenter.DependencyServices;
using ApprovalCenter.Model;
using ApprovalCenter.Model.ServiceModel;
using DLToolkit.Forms.Controls;
using PinAuthentication.Models;
using PinAuthentication.Views;
using Rg.Plugins.Popup.Extensions;
using SQLite;
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using ApprovalCenter.Business.EnumRepository;
using static ApprovalCenter.Model.ServiceModel.ApplicationDetailsResponse;

namespace ApprovalCenter
{
    public partial class App : Application
    {
        public bool _isPermissionGranted = false;
        public bool _IsLoginRequired = false;
        static public List<AppUpdateStatus> appUpdateStatus = new List<AppUpdateStatus>();
        /// <summary>
        /// Update code taken from the first row of the service reply; it stays 0 until a reply sets
        /// it, so no popup is shown by default.
        /// </summary>
        private int ForceUpdate;
        private string Browse_URL;
        public static ApplicationDetailsResponse CountDetails = new ApplicationDetailsResponse();
        public static SQLiteAsyncConnection conn;
        public static SessionModelDB sessionmodel;
        public static Approvals TupleModel;
        public static Model.ServiceModel.Tuple UIConfigModel;
        public static int ScreenWidth { get; set; }
        public static int ScreenHeight { get; set; }
        public static string AppVersionName { get; set; }
        public static AppEnvironment AppEnvironment { get; set; }
        public static string SelectedApprovalCenterName { get; set; }

        public App()
        {
            try
            {
                InitializeComponent();

                // Enables the experimental RadioButton control.
                Device.SetFlags(new string[] { "RadioButton_Experimental" });

                AppEnvironment = AppEnvironment.Production;

                FlowListView.Init();

                // Copies whatever ScreenWidth and ScreenHeight hold when this constructor runs, so
                // they must already be set for the PIN views to see real sizes.
                PinDataModel.ScreenWidth = ScreenWidth;
                PinDataModel.ScreenHeight = ScreenHeight;

                // No stored token sends the user to the PIN page, and any stored token opens
                // HomePage directly.
                if (string.IsNullOrEmpty(DataModel.Token))
                {
                    MainPage = new NavigationPage(new MainPinPage(false));
                }
                else
                {
                    MainPage = new NavigationPage(new Views.HomePage());
                }

                // The tables are created after MainPage is set, so a page built above cannot
                // assume they exist yet.
                conn = DependencyService.Get<ISQLite>().GetConnection();
                conn.CreateTableAsync<SessionModelDB>();
                conn.CreateTableAsync<ApprovalListConfiguration>();
                conn.CreateTableAsync<Approvals>();
                conn.CreateTableAsync<Model.ServiceModel.Tuple>();

                // Not awaited, so the constructor returns while the version check is still
                // running.
                CheckAppVersion();
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }

        protected override void OnStart()
        {
            Microsoft.AppCenter.AppCenter.Start("android={android-app-secret};" +
                                  "ios={ios-app-secret};",
                                  typeof(Microsoft.AppCenter.Analytics.Analytics),
                                  typeof(Microsoft.AppCenter.Crashes.Crashes));
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }

        public async System.Threading.Tasks.Task CheckAppVersion()
        {
            try
            {
                var model = new AppDetailsReqModel();

                // iOS reports its build number and Android its version name, so the server
                // compares a different kind of value on each platform.
                model.CurrentVersion = Device.RuntimePlatform == Device.iOS ? VersionTracking.CurrentBuild : VersionTracking.CurrentVersion;
                model.Device_OS = Device.RuntimePlatform == Device.iOS ? "iOS" : "Android";
                model.AppName = "ApprovalCenter";

                await Miscellaneous.CommonAlerts.ShowLoadingPopup("Please Wait...");

                var response = await WebServiceMethods.CheckAppVersionAsync(model);

                await Miscellaneous.CommonAlerts.HideLodingPopup();

                // The literal "error" is the service's failure signal; setting 3 and returning
                // skips both update popups.
                if (response.ForceUpdateByAppNameResult == "error")
                {
                    ForceUpdate = 3;
                    await Miscellaneous.CommonAlerts.ShowAlert("Something went wrong.Please contact administrator.", 2000);
                    return;
                }

                // An empty result leaves ForceUpdate and Browse_URL unchanged, which means no
                // popup on a first call.
                if (!string.IsNullOrEmpty(response.ForceUpdateByAppNameResult))
                {
                    var appResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<ForceUpdateByAppNameResult>(response.ForceUpdateByAppNameResult);
                    // Only the first table row is read; an empty Table throws, and the catch below
                    // reports it and shows the generic alert.
                    ForceUpdate = appResponse.Table[0].ForceUpdate;
                    Browse_URL = appResponse.Table[0].AppURL;
                }

                //0 Sucess=>
                //1 Force Update
                //2 Normal Update
                //3 Error

                if (ForceUpdate == 1)
                {
                    // The popup receives the same code, 1 for forced or 2 for optional, so it can
                    // decide whether the user may dismiss it.
                    await App.Current.MainPage.Navigation.PushPopupAsync(new Views.UpdateAppPopupPage(model.AppName, Browse_URL, 1));
                }
                if (ForceUpdate == 2)
                {
                    await App.Current.MainPage.Navigation.PushPopupAsync(new Views.UpdateAppPopupPage(model.AppName, Browse_URL, 2));
                }
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                await Miscellaneous.CommonAlerts.ShowAlert("Something went wrong.Please contact administrator.", 2000);
            }
        }
    }
}
