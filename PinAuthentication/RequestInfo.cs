/*
 * Carries per-request routing and handling details: endpoint, HTTP method, extra headers, body,
 * file location, and logging or HTML flags. Every member is marked IgnoreDataMember, so
 * serialisers honouring that attribute omit them from the serialised form.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace PinAuthentication
{
	public class RequestInfo
	{
		[IgnoreDataMember]
		public bool DontLogResponse;

		private string _endpoint;
		private HttpMethod _httpMethod;

		[IgnoreDataMember]
		public string Endpoint
		{
			get { return _endpoint; }
			set { _endpoint = value; }
		}

		[IgnoreDataMember]
		public HttpMethod HttpMethod
		{
			get { return _httpMethod; }
			set { _httpMethod = value; }
		}

		[IgnoreDataMember]
		public IDictionary<string, string> AdditionalRequestHeaders;

		[IgnoreDataMember]
		public string RequestBody { get; set; }

		[IgnoreDataMember]
		public bool IsHtmlResponse { get; set; }

		[IgnoreDataMember]
		public string FileFullPath { get; set; }

		[IgnoreDataMember]
		public string FileName { get; set; }

		/// <summary>
		/// Returns the given URI unchanged unless a subclass overrides it.
		/// </summary>
		protected virtual string GetFullEndpoint(string endpointUri)
		{
			return endpointUri;
		}

		/// <summary>
		/// Only null fails here; empty strings and default values pass the check.
		/// </summary>
		protected void ValidatePropertyFilled(object value, string propertyName)
		{
			if (value == null)
			{
				var message = GetType().Name + " - Value required for property: " + propertyName;
				throw new Exception(message);
			}
		}
	}
}
