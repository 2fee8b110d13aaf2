using System;
namespace PinAuthentication
{
	/// <summary>
	/// Holds endpoint information for RESTful web service methods. 
	/// </summary>
	public class EndpointAttribute : Attribute
	{
		/// <summary>
		/// The endpoint value applied to DTO.
		/// </summary>
		/// <value>The endpoint.</value>
		public string Endpoint { get; set; }
		/// <summary>
		/// Defaults to GET when the constructor argument is omitted.
		/// </summary>
		public HttpMethod HttpMethod { get; set; }

		/// <summary>
		/// Initializes a new instance of the 
		/// <see cref="EndpointAttribute"/> class.
		/// </summary>
		/// <param name="endpoint">Endpoint.</param>
		public EndpointAttribute(string endpoint, HttpMethod httpMethod = HttpMethod.GET)
		{
			Endpoint = endpoint;
			HttpMethod = httpMethod;
		}
	}
}
