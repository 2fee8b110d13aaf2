/*
 * Wraps a single token string in one settable property.
 */
namespace PinAuthentication
{
	public class ReservationToken
	{
		public string Token { get; set; }

		public ReservationToken()
		{
		}
	}
}
