/*
 * Downloads a file over HTTP into a folder under Android external storage and, once the download
 * finishes, starts the system package installer on it. Each of the three public download methods
 * puts a new WebClient in the shared static field, reads the file size with a preliminary request,
 * then streams the file to disk. Each method attaches its own completion handler and keeps its own
 * destination path field, while all three share ID and TotalBytes. Progress callbacks turn bytes
 * into a whole percentage and write "Updating N%" into entries of App.appUpdateStatus, raising
 * OnFileDownloadProgress at five-point steps. Callers learn outcomes through OnFileDownloaded:
 * false for no connection, an exception or a failed transfer, and true just before the installer
 * starts.
 */
using Android.App;
using ApprovalCenter.DependencyImpl;
using ApprovalCenter.DependencyServices;
using Plugin.Connectivity;
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using AndroidIntent = Android.Content.Intent;
using AndroidOs = Android.OS;

[assembly: Xamarin.Forms.Dependency(typeof(ApprovalCenter.Droid.DependencyImpl.AndroidDownloader))]
namespace ApprovalCenter.Droid.DependencyImpl
{
    /// <summary>
    /// This class implemets all the function methods needed for file downloader to work in android. 
    /// This class is used for auto installing app
    /// </summary>
    public class AndroidDownloader : IDownloader
    {
        /// <summary>
        /// Destination of DownloadFile, which Completed reads when it builds the installer URI.
        /// Each download method has its own path field, so each handler opens the file its own
        /// method wrote.
        /// </summary>
        private string pathToNewFile = "";
        /// <summary>
        /// Destination of DownloadFile_new, which Completed_new reads.
        /// </summary>
        private string pathToNewFile_new = "";
        /// <summary>
        /// Destination of DownloadIndivisualFile, which CompletedIndivisualApp reads.
        /// </summary>
        private string pathToNewFile_indivisual = "";
        /// <summary>
        /// Size in bytes from the Content-Length header of the preliminary request; the progress
        /// handler divides by it. If the header is absent, Convert.ToInt64 of null yields 0.
        /// </summary>
        private long TotalBytes = 0;
        /// <summary>
        /// Static, so every instance shares it. Each download method replaces it, and the
        /// completion handlers, the progress handler and CancelDownload all act on whichever client
        /// it holds at that moment.
        /// </summary>
        public static WebClient webClient;
        /// <summary>
        /// Identifier passed to DownloadFile or DownloadFile_new and carried by the
        /// DownloadEventArgs the handlers raise, so it reflects the latest of those calls.
        /// </summary>
        private int ID;
        /// <summary>
        /// Percentage last computed by the progress handler; the success paths reset it to 0.
        /// </summary>
        private int iProgress;
        /// <summary>
        /// Status text of an appUpdateStatus entry before it is overwritten, so a progress event is
        /// raised only when that text actually changes.
        /// </summary>
        string strCurrentProgress = "";

        /// <summary>
        /// This event is is invoked after the file has been downloaded
        /// </summary>
        public event EventHandler<DownloadEventArgs> OnFileDownloaded;
        /// <summary>
        /// This event is invoked to send the progress of the downloaded header
        /// </summary>
        public event EventHandler<DownloadProgressEventArgs> OnFileDownloadProgress;

        /// <summary>
        /// This method is used to Download the given file
        /// </summary>
        /// <param name="url">Url of the file to be downloaded</param>
        /// <returns></returns>
        public async Task DownloadFile(string url, string folder, int _ID)
        {
            // The target folder sits under the external storage root and is created first;
            // CreateDirectory does nothing if it already exists. Example: folder "Apps" and a url
            // ending in "/setup.apk" give "<external root>/Apps/setup.apk".
            string fileLocation = Path.Combine(AndroidOs.Environment.ExternalStorageDirectory.AbsolutePath, folder);
            Directory.CreateDirectory(fileLocation);
            try
            {
                webClient = new WebClient();
                Uri downloadUrl = new Uri(url);
                // The connection limit is raised to 400 on the ServicePoint for the URL's host.
                ServicePoint sp = ServicePointManager.FindServicePoint(downloadUrl);
                sp.ConnectionLimit = 400;
                // Both handlers are attached before any request, so no progress or completion
                // event is missed.
                webClient.DownloadProgressChanged += WebClient_DownloadProgressChanged;
                webClient.DownloadFileCompleted += Completed;
                pathToNewFile = Path.Combine(fileLocation, Path.GetFileName(url));
                // Without a connection no request is made, and failure is reported at once with
                // the caller's identifier.
                if (CrossConnectivity.Current.IsConnected)
                {
                    // Opening and closing a read stream sends one request only to fill
                    // ResponseHeaders, so Content-Length is known before the real transfer. The
                    // file itself is then fetched by a second request.
                    webClient.OpenRead(url).Close();
                    TotalBytes = Convert.ToInt64(webClient.ResponseHeaders["Content-Length"]);
                    // ID is set just before the transfer, so the handlers report this call's
                    // identifier.
                    ID = _ID;
                    // Completed runs from DownloadFileCompleted when the transfer ends. A transfer
                    // error shows up both as e.Error there and as an exception thrown from this
                    // await into the catch below.
                    await webClient.DownloadFileTaskAsync(new Uri(url), pathToNewFile);
                }
                else
                {
                    OnFileDownloaded?.Invoke(this, new DownloadEventArgs(false, _ID));
                }
            }
            catch (Exception ex)
            {
                // A failure in setup, in the header request or in the transfer is logged to App
                // Center Crashes and reported as a failed download with the caller's identifier.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                OnFileDownloaded?.Invoke(this, new DownloadEventArgs(false, _ID));
            }
        }

        /// <summary>
        /// This method is used to Download the given file Individual
        /// </summary>
        /// <param name="url">Url of the file to be downloaded</param>
        /// <returns></returns>
        public async Task DownloadIndivisualFile(string url, string folder)
        {
            // Same flow as DownloadFile, but it subscribes to no progress events and does not set
            // ID, so the events raised here and in CompletedIndivisualApp carry whatever ID holds
            // from an earlier call.
            string fileLocation = Path.Combine(AndroidOs.Environment.ExternalStorageDirectory.AbsolutePath, folder);
            Directory.CreateDirectory(fileLocation);
            try
            {
                webClient = new WebClient();
                Uri downloadUrl = new Uri(url);
                ServicePoint sp = ServicePointManager.FindServicePoint(downloadUrl);
                sp.ConnectionLimit = 400;
                // Only the completion handler is attached for this download.
                webClient.DownloadFileCompleted += CompletedIndivisualApp;
                pathToNewFile_indivisual = Path.Combine(fileLocation, Path.GetFileName(url));
                if (CrossConnectivity.Current.IsConnected)
                {
                    // The same preliminary request fills TotalBytes before the transfer.
                    webClient.OpenRead(url).Close();
                    TotalBytes = Convert.ToInt64(webClient.ResponseHeaders["Content-Length"]);
                    await webClient.DownloadFileTaskAsync(new Uri(url), pathToNewFile_indivisual);
                }
                else
                {
                    // Failure is reported with the stored ID, since this method takes no
                    // identifier.
                    OnFileDownloaded?.Invoke(this, new DownloadEventArgs(false, ID));
                }
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                OnFileDownloaded?.Invoke(this, new DownloadEventArgs(false, ID));
            }
        }

        /// <summary>
        /// This method is used to Download the given file
        /// </summary>
        /// <param name="url">Url of the file to be downloaded</param>
        /// <returns></returns>
        public async Task DownloadFile_new(string url, string folder, int _ID)
        {
            // Same flow as DownloadFile, but it writes to pathToNewFile_new and completes through
            // Completed_new, so the installer opens this method's own file.
            string fileLocation = Path.Combine(AndroidOs.Environment.ExternalStorageDirectory.AbsolutePath, folder);
            Directory.CreateDirectory(fileLocation);
            try
            {
                webClient = new WebClient();
                Uri downloadUrl = new Uri(url);
                ServicePoint sp = ServicePointManager.FindServicePoint(downloadUrl);
                sp.ConnectionLimit = 400;
                webClient.DownloadProgressChanged += WebClient_DownloadProgressChanged;
                webClient.DownloadFileCompleted += Completed_new;
                pathToNewFile_new = Path.Combine(fileLocation, Path.GetFileName(url));
                if (CrossConnectivity.Current.IsConnected)
                {
                    webClient.OpenRead(url).Close();
                    TotalBytes = Convert.ToInt64(webClient.ResponseHeaders["Content-Length"]);
                    // As in DownloadFile, ID is set right before the transfer so Completed_new
                    // reports this call's identifier.
                    ID = _ID;
                    await webClient.DownloadFileTaskAsync(new Uri(url), pathToNewFile_new);
                }
                else
                {
                    OnFileDownloaded?.Invoke(this, new DownloadEventArgs(false, _ID));
                }
            }
            catch (Exception ex)
            {
                // Logged and reported as a failure with the caller's identifier, as in
                // DownloadFile.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                OnFileDownloaded?.Invoke(this, new DownloadEventArgs(false, _ID));
            }
        }

        /// <summary>
        /// This method completes the download request and starts installing the file
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void Completed(object sender, AsyncCompletedEventArgs e)
        {
            try
            {
                // Order of checks: an error wins over cancellation, and only a clean finish
                // reaches the install step. On error, failure is reported and both handlers are
                // detached from the client currently in webClient.
                if (e.Error != null)
                {
                    OnFileDownloaded?.Invoke(this, new DownloadEventArgs(false, ID));
                    webClient.DownloadProgressChanged -= WebClient_DownloadProgressChanged;
                    webClient.DownloadFileCompleted -= Completed;
                }
                else if (e.Cancelled)
                {
                    // On cancellation nothing is raised through OnFileDownloaded; the handlers are
                    // only detached and the field is given a new client.
                    webClient.DownloadProgressChanged -= WebClient_DownloadProgressChanged;
                    webClient.DownloadFileCompleted -= Completed;
                    webClient = new WebClient();
                    webClient.Dispose();
                }
                else
                {
                    try
                    {
                        // Success is raised before the installer launches. After that the handlers
                        // are detached and the progress counter is reset.
                        OnFileDownloaded?.Invoke(this, new DownloadEventArgs(true, ID));
                        webClient.DownloadProgressChanged -= WebClient_DownloadProgressChanged;
                        webClient.DownloadFileCompleted -= Completed;
                        iProgress = 0;
                        // The installer starts three seconds after the success event.
                        await Task.Delay(3000);
                        Java.IO.File file = new Java.IO.File(pathToNewFile);
                        // From API 24 on, the file is shared through the FileProvider to avoid FileUriExposedException
                        if ((int) AndroidOs.Build.VERSION.SdkInt >= 24)
                        {
                            // The authority is the package name plus ".fileprovider". It must
                            // match a FileProvider declared for the app, or GetUriForFile throws,
                            // and the inner catch only logs that.
                            var uri = AndroidX.Core.Content.FileProvider.GetUriForFile(Xamarin.Forms.Forms.Context,
                                Xamarin.Forms.Forms.Context.ApplicationContext.PackageName + ".fileprovider", file);
                            // ActionInstallPackage receives the content URI, and the read grant
                            // lets the installer open the file through the provider.
                            AndroidIntent intent = new AndroidIntent(AndroidIntent.ActionInstallPackage);
                            intent.SetData(uri);
                            intent.SetFlags(Android.Content.ActivityFlags.GrantReadUriPermission);
                            Xamarin.Forms.Forms.Context.StartActivity(intent);
                        }
                        else
                        {
                            // Below API 24 a plain file URI with the APK MIME type is opened
                            // through ActionView.
                            AndroidIntent intent = new AndroidIntent(AndroidIntent.ActionView);
                            intent.SetDataAndType(
                                Android.Net.Uri.FromFile(new Java.IO.File(pathToNewFile)),
                                "application/vnd.android.package-archive");
                            Xamarin.Forms.Forms.Context.StartActivity(intent);
                        }
                    }
                    catch (Exception exc)
                    {
                        // An installer launch failure is only logged, because OnFileDownloaded has
                        // already reported success.
                        Microsoft.AppCenter.Crashes.Crashes.TrackError(exc);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure outside the install step reports a failed download and detaches both
                // handlers.
                OnFileDownloaded?.Invoke(this, new DownloadEventArgs(false, ID));
                webClient.DownloadProgressChanged -= WebClient_DownloadProgressChanged;
                webClient.DownloadFileCompleted -= Completed;
            }
        }

        /// <summary>
        /// This method completes the download request for Individual and starts installing the file
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void CompletedIndivisualApp(object sender, AsyncCompletedEventArgs e)
        {
            // Same outcome handling as Completed, but it reads pathToNewFile_indivisual and
            // detaches CompletedIndivisualApp.
            try
            {
                if (e.Error != null)
                {
                    OnFileDownloaded?.Invoke(this, new DownloadEventArgs(false, ID));
                    // Only the completion handler is detached here, matching the single
                    // subscription made in DownloadIndivisualFile.
                    webClient.DownloadFileCompleted -= CompletedIndivisualApp;
                }
                else if (e.Cancelled)
                {
                    // Removing a progress handler that was never attached is a no-op for a C#
                    // event.
                    webClient.DownloadProgressChanged -= WebClient_DownloadProgressChanged;
                    webClient.DownloadFileCompleted -= CompletedIndivisualApp;
                    webClient = new WebClient();
                    webClient.Dispose();
                }
                else
                {
                    try
                    {
                        // Success sequence as in Completed: raise the event, detach the handlers,
                        // reset progress, then wait three seconds.
                        OnFileDownloaded?.Invoke(this, new DownloadEventArgs(true, ID));
                        webClient.DownloadProgressChanged -= WebClient_DownloadProgressChanged;
                        webClient.DownloadFileCompleted -= CompletedIndivisualApp;
                        iProgress = 0;
                        await Task.Delay(3000);
                        Java.IO.File file = new Java.IO.File(pathToNewFile_indivisual);
                        // From API 24 on, the file is shared through the FileProvider to avoid FileUriExposedException
                        if ((int) AndroidOs.Build.VERSION.SdkInt >= 24)
                        {
                            // Same provider authority rule as in Completed.
                            var uri = AndroidX.Core.Content.FileProvider.GetUriForFile(Xamarin.Forms.Forms.Context,
                                Xamarin.Forms.Forms.Context.ApplicationContext.PackageName + ".fileprovider", file);
                            AndroidIntent intent = new AndroidIntent(AndroidIntent.ActionInstallPackage);
                            intent.SetData(uri);
                            intent.SetFlags(Android.Content.ActivityFlags.GrantReadUriPermission);
                            Xamarin.Forms.Forms.Context.StartActivity(intent);
                        }
                        else
                        {
                            AndroidIntent intent = new AndroidIntent(AndroidIntent.ActionView);
                            intent.SetDataAndType(
                                Android.Net.Uri.FromFile(new Java.IO.File(pathToNewFile_indivisual)),
                                "application/vnd.android.package-archive");
                            // On devices below API 24 this intent is started twice: once directly,
                            // and once through MainActivity.Current with StartActivityForResult,
                            // using MainActivity.PickImageId as the request code.
                            Xamarin.Forms.Forms.Context.StartActivity(intent);
                            MainActivity mActivity = MainActivity.Current;
                            mActivity.StartActivityForResult(intent, MainActivity.PickImageId);
                        }
                    }
                    catch (Exception exc)
                    {
                        // As in Completed, an installer failure is only logged.
                        Microsoft.AppCenter.Crashes.Crashes.TrackError(exc);
                    }
                }
            }
            catch (Exception ex)
            {
                // Failure outside the install step is reported with the stored ID.
                OnFileDownloaded?.Invoke(this, new DownloadEventArgs(false, ID));
                webClient.DownloadProgressChanged -= WebClient_DownloadProgressChanged;
                webClient.DownloadFileCompleted -= CompletedIndivisualApp;
            }
        }


        /// <summary>
        /// This method completes the download request and starts installing the file
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void Completed_new(object sender, AsyncCompletedEventArgs e)
        {
            // Mirrors Completed; the only differences are that it reads pathToNewFile_new and
            // detaches Completed_new.
            try
            {
                if (e.Error != null)
                {
                    OnFileDownloaded?.Invoke(this, new DownloadEventArgs(false, ID));
                    webClient.DownloadProgressChanged -= WebClient_DownloadProgressChanged;
                    webClient.DownloadFileCompleted -= Completed_new;
                }
                else if (e.Cancelled)
                {
                    webClient.DownloadProgressChanged -= WebClient_DownloadProgressChanged;
                    webClient.DownloadFileCompleted -= Completed_new;
                    webClient = new WebClient();
                    webClient.Dispose();
                }
                else
                {
                    try
                    {
                        OnFileDownloaded?.Invoke(this, new DownloadEventArgs(true, ID));
                        webClient.DownloadProgressChanged -= WebClient_DownloadProgressChanged;
                        webClient.DownloadFileCompleted -= Completed_new;
                        iProgress = 0;
                        await Task.Delay(3000);
                        // The installer target is the file that DownloadFile_new wrote.
                        Java.IO.File file = new Java.IO.File(pathToNewFile_new);
                        // From API 24 on, the file is shared through the FileProvider to avoid FileUriExposedException
                        if ((int) AndroidOs.Build.VERSION.SdkInt >= 24)
                        {
                            var uri = AndroidX.Core.Content.FileProvider.GetUriForFile(Xamarin.Forms.Forms.Context,
                                Xamarin.Forms.Forms.Context.ApplicationContext.PackageName + ".fileprovider", file);
                            AndroidIntent intent = new AndroidIntent(AndroidIntent.ActionInstallPackage);
                            intent.SetData(uri);
                            intent.SetFlags(Android.Content.ActivityFlags.GrantReadUriPermission);
                            Xamarin.Forms.Forms.Context.StartActivity(intent);
                        }
                        else
                        {
                            AndroidIntent intent = new AndroidIntent(AndroidIntent.ActionView);
                            intent.SetDataAndType(
                                Android.Net.Uri.FromFile(new Java.IO.File(pathToNewFile_new)),
                                "application/vnd.android.package-archive");
                            Xamarin.Forms.Forms.Context.StartActivity(intent);
                        }
                    }
                    catch (Exception exc)
                    {
                        // Only logged; success has already been reported.
                        Microsoft.AppCenter.Crashes.Crashes.TrackError(exc);
                    }
                }
            }
            catch (Exception ex)
            {
                // A failed download is reported and the handlers are removed.
                OnFileDownloaded?.Invoke(this, new DownloadEventArgs(false, ID));
                webClient.DownloadProgressChanged -= WebClient_DownloadProgressChanged;
                webClient.DownloadFileCompleted -= Completed_new;
            }
        }


        /// <summary>
        /// This method cancels the running download
        /// </summary>
        public void CancelDownload()
        {
            // Cancels the transfer on the current client, detaches the progress handler and
            // Completed, disposes the client and stores a new one. Any exception is swallowed,
            // including the one thrown when webClient is still null before the first download.
            try
            {
                webClient.CancelAsync();
                webClient.DownloadProgressChanged -= WebClient_DownloadProgressChanged;
                webClient.DownloadFileCompleted -= Completed;
                webClient.Dispose();
                webClient = new WebClient();
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// This method is triggered when download progress on a header is changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WebClient_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            try
            {
                // If connectivity drops mid-transfer, failure is reported and the handlers are
                // detached; the transfer itself is not cancelled here.
                if (CrossConnectivity.Current.IsConnected)
                {
                    if (e.ProgressPercentage <= 100)
                    {
                        Console.WriteLine("########################################### Progress AppID  " + ID.ToString() + "   ##################################");
                        // The percentage comes from bytes received over the Content-Length total,
                        // not from e.ProgressPercentage. Example: 512000 of 1024000 bytes gives
                        // round(100.0 * 512000 / 1024000) = 50.
                        iProgress = (int)Math.Round(((100.0 * e.BytesReceived) / TotalBytes));
                        // Only multiples of five from 0 to 100 pass, and only when appUpdateStatus
                        // is non-null and non-empty, so most callbacks update nothing.
                        if ((iProgress == 0 || iProgress == 5 || iProgress == 10 || iProgress == 15 || iProgress == 20 ||
                        iProgress == 25 || iProgress == 30 || iProgress == 35 || iProgress == 40 || iProgress == 45 ||
                        iProgress == 50 || iProgress == 55 || iProgress == 60 || iProgress == 65 || iProgress == 70 ||
                        iProgress == 75 || iProgress == 80 || iProgress == 85 || iProgress == 90 || iProgress == 95 ||
                        iProgress == 100) && (App.appUpdateStatus != null && App.appUpdateStatus.Count > 0))
                        {
                            // Every entry gets the same percentage, since no entry is matched
                            // against ID; each event carries that entry's own ID.
                            for (int i = 0; i < App.appUpdateStatus.Count; i++)
                            {
                                strCurrentProgress = App.appUpdateStatus[i].InstallStstus;
                                // Either branch writes the same text. The event fires only when
                                // the text differs from before, so repeated callbacks at 50% raise
                                // it once per entry.
                                if (App.appUpdateStatus[i].UpdatedPushNotification == false)
                                {
                                    App.appUpdateStatus[i].InstallStstus = "Updating " + iProgress.ToString() + "%";
                                    if (strCurrentProgress != App.appUpdateStatus[i].InstallStstus)
                                    {
                                        OnFileDownloadProgress?.Invoke(this, new DownloadProgressEventArgs(iProgress, App.appUpdateStatus[i].ID));
                                    }
                                }
                                else
                                {
                                    App.appUpdateStatus[i].InstallStstus = "Updating " + iProgress.ToString() + "%";
                                    if (strCurrentProgress != App.appUpdateStatus[i].InstallStstus)
                                    {
                                        OnFileDownloadProgress?.Invoke(this, new DownloadProgressEventArgs(iProgress, App.appUpdateStatus[i].ID));
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    OnFileDownloaded?.Invoke(this, new DownloadEventArgs(false, ID));
                    webClient.DownloadProgressChanged -= WebClient_DownloadProgressChanged;
                    webClient.DownloadFileCompleted -= Completed;
                }
            }
            catch (Exception ex)
            {
                // Any exception in this handler is treated as a failed download, and the handlers
                // are detached.
                OnFileDownloaded?.Invoke(this, new DownloadEventArgs(false, ID));
                webClient.DownloadProgressChanged -= WebClient_DownloadProgressChanged;
                webClient.DownloadFileCompleted -= Completed;
            }
        }

        public Task DownloadFile(string url)
        {
            return new Task(null);
        }
    }
}
