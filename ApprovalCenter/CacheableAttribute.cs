/*
 * Marks a class with caching settings: a lifetime, flags for refreshing on a new session or user,
 * an optional list of dependency types and an optional invalidation function. Setting
 * LifetimeString also sets LifeTime. Setting LifeTime directly leaves LifetimeString as it was.
 * Both constructors start from a one-day lifetime with PersistAcrossSessions and
 * RefreshOnNewSession set to true.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ApprovalCenter
{
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited=true)]
	public class CacheableAttribute : Attribute
	{
		string _lifetimeString;

		public List<Type> DependencyRefreshList { get; set; }

		public TimeSpan LifeTime { get; set; }
		public Boolean PersistAcrossSessions { get; set; }
		public Boolean RefreshOnNewSession { get; set; }
		public Boolean RefreshOnNewUser { get; set; }

		public string LifetimeString
		{
			get
			{
				return _lifetimeString;
			}
			set
			{
				// Five exact codes map straight to days. Any other non-null value is trimmed,
				// upper-cased and read as digits plus a trailing unit, where M counts 30 days, W 7
				// days, D days, H hours, and an unknown ending falls back to days.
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
						if (value != null)
						{
							value = value.Trim().ToUpper();

							// Digits anywhere in the string are joined, so " 12h" becomes 12
							// hours. With no digits, TryParse leaves 0 and the lifetime is zero.
							string digits = new string(value.ToCharArray().Where(char.IsDigit).ToArray());

							int digitVal = 0;
							int.TryParse(digits, out digitVal);

							if (value.EndsWith("M"))
							{
								LifeTime = TimeSpan.FromDays(digitVal * 30);
							}
							else if (value.EndsWith("W"))
							{
								LifeTime = TimeSpan.FromDays(digitVal * 7);
							}
							else if (value.EndsWith("D"))
							{
								LifeTime = TimeSpan.FromDays(digitVal);
							}
							else if (value.EndsWith("H"))
							{
								LifeTime = TimeSpan.FromHours(digitVal);
							}
							else
							{
								LifeTime = TimeSpan.FromDays(digitVal);
							}
						}
						break;
				}
				// For input that is not one of the exact codes, the trimmed, upper-cased form is
				// stored. A null value is stored but leaves LifeTime unchanged.
				_lifetimeString = value;
			}
		}

		public Func<Object, bool> CustomInvalidationFunction { get; set; }

		public CacheableAttribute()
		{
			LifetimeString = "1D";
			PersistAcrossSessions = true;
			RefreshOnNewSession = true;
		}

		public CacheableAttribute(params Type[] dependencyRefreshList)
		{
			LifetimeString = "1D";
			PersistAcrossSessions = true;
			RefreshOnNewSession = true;

			// Called with no types, this gives an empty list, while the parameterless constructor
			// leaves DependencyRefreshList null.
			DependencyRefreshList = dependencyRefreshList.ToList();
		}

	}
}
