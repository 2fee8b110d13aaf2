/*
 * Holds a numeric status and a token string as settable properties.
 */
namespace PinAuthentication
{
	public class LoginDetails
	{
		public int Status { get; set; }
		public string Token { get; set; }

		public LoginDetails()
		{
		}
	}
}
