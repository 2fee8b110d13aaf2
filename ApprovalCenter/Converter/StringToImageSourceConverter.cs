/*
 * Binding converter that downloads an image from a URL string and returns an ImageSource, or null
 * when the download fails.
 */
using ApprovalCenter.Business;
using System.Globalization;
using System.IO;
using System.Net.Http;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using System;
using Xamarin.Forms;

namespace ApprovalCenter.Converter
{
	public class StringToImageSourceConverter : IValueConverter
	{
		public StringToImageSourceConverter()
		{
		}

		public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
		{
			try
			{
				string uri = System.Convert.ToString(value);

				using (var handler = new ModernHttpClient.NativeMessageHandler()) {
					handler.AutomaticDecompression = System.Net.DecompressionMethods.GZip;
					using (var httpClient = new System.Net.Http.HttpClient(handler))
					{
						var url = new Uri(uri);
						// Convert is synchronous, so the request is waited on with .Result; a
						// non-success status gives null.
						var response = httpClient.GetAsync(url).Result;
						if (response.IsSuccessStatusCode)
						{
							byte[] content = response.Content.ReadAsByteArrayAsync().Result;
							// The bytes are read before the client is disposed, and each time the
							// source is opened it gets a fresh MemoryStream over them.
							return ImageSource.FromStream(() => new MemoryStream(content));
						}
						else
						{
							return null;
						}
					}
				}
			}

			catch (System.Exception ex)
			{
				// A null value becomes an empty string, which new Uri rejects. That error, and any
				// network error, is reported to App Center and gives null.
				Crashes.TrackError(ex);
				return null;
			}

		}

		public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
		{
			throw new System.NotSupportedException();
		}
	}
}
