using System;
using System.Collections.Generic;
using System.Linq;

namespace PinAuthentication
{
	/// <summary>
	/// Cacheable tag.
	/// Attribute to decorate web requests to indicate they should be cached
	//  Cached requests are serialised to local storage, and re-loaded between app runs.
	/// </summary>
	public class CacheableAttribute : Attribute
	{
		/// <summary>
		/// Keeps the normalised text after a custom value is parsed, e.g. " 12h " is stored as
		/// "12H".
		/// </summary>
		private string _lifetimeString;

		/// <summary>
		/// A list of data transfer objects that when changed should trigger a refresh of this one.
		/// </summary>
		/// <value>The dependency refresh list.</value>
		public List<Type> DependencyRefreshList { get; set; }

		/// <summary>
		/// Time to live for cached object. After this period of time a web request will be made to update.
		/// Warning : limited by native timespan. Thus, 1 day, 23:59:59 to 3 days, 00:00:00 is coded as 2 days.
		/// </summary>
		/// <value>The life time.</value>

		public TimeSpan LifeTime { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether indication that cached objects should be saved between sessions.
		/// </summary>
		/// <value><c>true</c> if persist across sessions; otherwise, <c>false</c>.</value>
		public bool PersistAcrossSessions { get; set; }

		/// <summary>
		/// Gets or sets the refresh all cached items when a new session gets initiated.
		/// </summary>
		/// <value><c>true</c> if refresh on new session; otherwise, <c>false</c>.</value>
		public bool RefreshOnNewSession { get; set; }

		/// <summary>
		/// Gets or sets the refresh all cached items when a new appUser successfully gets initiated
		/// through SetupCache call.
		/// </summary>
		/// <value><c>true</c> if refresh on new appUser; otherwise, <c>false</c>.</value>
		public bool RefreshOnNewUser { get; set; }

		/// <summary>
		/// The expiry date of the cache item provided as a string.
		/// this can be 1W = 1 Week, 1M = 1 Month, 1D = 1 Day
		/// or any other digit combined with H, W , M or D i.e. 12H, 36H, 1W/2M /3D etc 
		/// </summary>
		/// <value>The lifetime of the cache item.</value>
		public string LifetimeString
		{
			get { return _lifetimeString; }
			set
			{
				// Common codes are matched exactly and case-sensitively; anything else falls
				// through to the general parser.
				switch (value)
				{
					case "1W":
						LifeTime = TimeSpan.FromDays(7);
						break;
					case "1M":
						LifeTime = TimeSpan.FromDays(30);
						break;
					case "1D":
						LifeTime = TimeSpan.FromDays(1);
						break;
					case "2D":
						LifeTime = TimeSpan.FromDays(2);
						break;
					case "3D":
						LifeTime = TimeSpan.FromDays(3);
						break;
					default:

						// A null string leaves LifeTime unchanged.
						if (value != null)
						{
							value = value.Trim().ToUpper();
							// All digits are joined regardless of position, so "1X2D" gives 12
							// days.
							var numpart = new string(value.ToCharArray().Where(char.IsDigit).ToArray());
							var nr = 0;
							// With no digits, nr stays 0 and LifeTime becomes zero.
							int.TryParse(numpart, out nr);
							// Months are counted as 30 days, e.g. "2M" gives 60 days. The nr * 30
							// product can overflow int for very large values.
							if (value.EndsWith("M"))
							{
								LifeTime = TimeSpan.FromDays(nr * 30);
								break;
							}

							if (value.EndsWith("W"))
							{
								LifeTime = TimeSpan.FromDays(nr * 7);
							}
							else if (value.EndsWith("D"))
							{
								LifeTime = TimeSpan.FromDays(nr);
							}
							else if (value.EndsWith("H"))
							{
								LifeTime = TimeSpan.FromHours(nr);
							}
							else
							{
								// With no recognised unit letter the number is read as days, e.g.
								// "5" gives 5 days.
								LifeTime = TimeSpan.FromDays(nr);
							}
						}
						break;
				}

				_lifetimeString = value;
			}
		}

		/// <summary>
		/// Gets or sets the custom invalidation function.
		/// </summary>
		/// <value>The custom invalidation function.</value>
		public Func<object, bool> CustomInvalidationFunction { get; set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="CacheableAttribute"/> class.
		/// </summary>
		public CacheableAttribute()
		{
			// Default lifetime is one day, persisted and refreshed on each new session.
			LifetimeString = "1D";
			PersistAcrossSessions = true;
			RefreshOnNewSession = true;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="CacheableAttribute"/> class.
		/// </summary>
		/// <param name="dependencyRefreshList">Dependency refresh list.</param>
		public CacheableAttribute(params Type[] dependencyRefreshList)
		{
			LifetimeString = "1D";
			PersistAcrossSessions = true;
			RefreshOnNewSession = true;
			// Throws if a null array is passed explicitly; with no arguments it gives an empty
			// list.
			DependencyRefreshList = dependencyRefreshList.ToList();
		}
	}
}
