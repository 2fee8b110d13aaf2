/*
 * RequestInfo carries what one HTTP request needs: endpoint, method, body, extra headers and an
 * optional file to upload. Every public field and property is marked IgnoreDataMember, so
 * serializers that honour that attribute skip them. EndpointAttribute lets a class declare its
 * endpoint and HTTP method, which is GET unless one is given. Subclasses may override
 * GetFullEndpoint to build a full address and can call ValidatePropertyFilled to reject missing
 * required values.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ApprovalCenter
{
	public class RequestInfo
    {
        [IgnoreDataMember]
        public bool DontLogResponse;

        string _endpoint;
        HttpMethod _httpMethod;
        #region AdditionalRequestHeaders
        [IgnoreDataMember]
        public IDictionary<String, String> AdditionalRequestHeaders;
        #endregion

        [IgnoreDataMember]
        public string Endpoint { get => _endpoint; set => _endpoint = value; }
        [IgnoreDataMember]
        public HttpMethod HttpMethod { get => _httpMethod; set => _httpMethod = value; }
        [IgnoreDataMember]
        public string RequestBody { get; set; }
        [IgnoreDataMember]
        public bool IsHtmlResponse { get; set; }
        #region FileUploadFields

        [IgnoreDataMember]
        public string FileFullPath { get; set; }
        [IgnoreDataMember]
        public string FileName { get; set; }
        #endregion

        /// <summary>
        /// The base version returns the given URI unchanged.
        /// </summary>
        protected virtual string GetFullEndpoint(string endpointUri) { return endpointUri; }

        #region Endpoint Stuff

        /// <summary>
        /// Only null fails, so an empty string passes. The plain Exception message names the
        /// runtime type and the property.
        /// </summary>
        protected void ValidatePropertyFilled(object value, string propertyName)
        {
            if (value == null)
            {
                throw new Exception(GetType().Name + " - Value required for property: " + propertyName);
            }
        }

        #endregion
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class EndpointAttribute : Attribute
    {
        public string Endpoint { get; set; }
        public HttpMethod HttpMethod { get; set; }

        public EndpointAttribute(string endpoint, HttpMethod httpMethod = HttpMethod.GET)
        {
            Endpoint = endpoint;
            HttpMethod = httpMethod;
        }
    }
}
