/*
 * Downloads a URL to a local file, fetches a URL as text, and uploads a local file by POST, after
 * which the upload overwrites that same file with the response body. Exceptions are reported to
 * App Center Crashes and become a false or null result instead of propagating. ReadFully loads a
 * whole response stream into memory for both file methods.
 */
using ApprovalCenter;
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;

namespace ApprovalCenter
{
    public class FileDownloader
    {
        public DownloadStatus FileDownloadStatus;
        /// <summary>
        /// Only DownloadFileAsString sends this as its User-Agent header.
        /// </summary>
        public static string SharedUserAgent = "CG ";
        public FileDownloader()
        {
        }

        public async  Task<bool> DownloadFile(string url, string filePath)
        {
            byte[] fileContent=null;
            try
            {
                Uri uri = new Uri( url);
                HttpClient httpClient = new HttpClient();
                var response = await httpClient.GetAsync(uri);
                // A non-success status throws here, so nothing is written and the method returns
                // false.
                response.EnsureSuccessStatusCode();
                fileContent = ReadFully(await response.Content.ReadAsStreamAsync());
                Providers.FileHelper.WriteAllBytes(filePath, fileContent);

            }
            catch(Exception Ex)
            {                
                Crashes.TrackError(Ex);
                return false;
            }
            return true;
        }
        public static byte[] ReadFully(Stream input)
        {
            // Copies at most 16 KB per read until Read returns 0. For example, a 40 KB stream may
            // take reads of 16, 16 and 8 KB.
            byte[] buffer = new byte[16 * 1024];
            using (MemoryStream ms = new MemoryStream())
            {
                int read;

                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, read);
                }
                return ms.ToArray();
            }
        }
        public static async Task<String> DownloadFileAsString(string url)
        {
            try
            {
                HttpClientHandler httpClientHandler = new HttpClientHandler();

                using (HttpClient client = new HttpClient(httpClientHandler))
                {
                    client.DefaultRequestHeaders.Add("User-Agent", SharedUserAgent);
                    // The status code is not checked, so an error response's body comes back as
                    // the result. Null is returned only when an exception is thrown.
                    var response = await client.GetAsync(url);
                    return await response.Content.ReadAsStringAsync();
                }
            }
            catch (Exception Ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(Ex);
            }
            return null;
        }

        public async Task<bool> UploadFile(string url, string filePath)
        {
            byte[] fileContent = null;
            try
            {
                Uri uri = new Uri(url);
                HttpClient httpClient = new HttpClient();
                // Sends the current RestApiClient access token in a Token header.
                httpClient.DefaultRequestHeaders.Add("Token", RestApiClient.AccessToken);
                ByteArrayContent byteContent = new ByteArrayContent(Providers.FileHelper.ReadAllBytes(filePath));
                var response = await httpClient.PostAsync(uri,byteContent);
                response.EnsureSuccessStatusCode();
                fileContent = ReadFully(await response.Content.ReadAsStreamAsync());
                // The response body replaces the uploaded file on disk.
                Providers.FileHelper.WriteAllBytes(filePath, fileContent);

            }
            catch (Exception Ex)
            {
                Crashes.TrackError(Ex);
                return false;
            }
            return true;
        }
    }
}
