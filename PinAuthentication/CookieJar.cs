namespace PinAuthentication
{
	/// <summary>
	/// Cookie container storing cookie info.
	/// </summary>
	public class CookieJar
	{
		/// <summary>
		/// The name of the cookie.
		/// </summary>
		/// <value>The name.</value>
		public string Name { get; set; }

		/// <summary>
		/// The value of the cookie.
		/// </summary>
		/// <value>The value.</value>
		public string Value { get; set; }

		/// <summary>
		/// The path relevant to this cookie.
		/// </summary>
		/// <value>The path.</value>
		public string Path { get; set; }

		/// <summary>
		/// The domain relevant to this cookie.
		/// </summary>
		/// <value>The domain.</value>
		public string Domain { get; set; }

		/// <summary>
		/// To the string.
		/// </summary>
		/// <returns>The string.</returns>
		public override string ToString()
		{
			// Includes the cookie value in plain text, so logging this output exposes it.
			return $"[CookieStorage: Name={Name}, Value={Value}, Path={Path}, Domain={Domain}]";
		}	
	
	}
}
