/*
 * Builds Unity WWW requests for raw JSON posts, form posts and GETs with an optional query string.
 * A bearer Authorization header is added only when the token is non-empty. The shorter overloads
 * pass through to the full ones with a null or empty value.
 */
namespace bravaTro
{
    using System.Collections.Generic;
    using System.Net;
    using System.Text;
    using System;
    using UnityEngine;
    using System.Collections.Specialized;
    using System.Linq;

    internal static class WebRequestBuilder
    {
		private static readonly string HEADER_KEY_CONTENT_TYPE = "Content-Type";
		private static readonly string HEADER_KEY_AUTHORIZATION = "Authorization";
		private static readonly string HEADER_VALUE_CONTENT_TYPE_JSON = "application/json";
		private static readonly string HEADER_VALUE_AUTHORIZATION_FORMAT = "Bearer {0}";

        private static string EscapeUrlFix(string str)
        {
            string result = WWW.EscapeURL(str);
            result = result.Replace("+", "%20");
            return result;
        }


		internal static WWW BuildPostRawJson (string requestUrl, string jsonString)
		{
			return WebRequestBuilder.BuildPostRawJson(
				requestUrl,
				jsonString,
				string.Empty);
		}

		internal static WWW BuildPostRawJson(string requestUrl, string jsonString, string accessToken)
		{
			WWWForm form = new WWWForm();
            // ASCII encoding turns each non-ASCII character into '?', so the JSON text must be
            // ASCII to arrive unchanged.
            byte[] jByte = System.Text.Encoding.ASCII.GetBytes(jsonString);

			// The form only supplies a header dictionary; Content-Type is set to JSON because the
			// body is raw JSON, not form fields.
			Dictionary<string, string> headers = form.headers;
			headers[HEADER_KEY_CONTENT_TYPE] = HEADER_VALUE_CONTENT_TYPE_JSON;
            if(!string.IsNullOrEmpty (accessToken))
            {
				headers[HEADER_KEY_AUTHORIZATION] = string.Format(HEADER_VALUE_AUTHORIZATION_FORMAT, accessToken);
            }
            return new WWW(requestUrl, jByte, headers);
        }

        internal static WWW BuildPost(string requestUrl, NameValueCollection parameters)
        {
            var form = new WWWForm();
            // Each key becomes one form field, and WWW sends the form as a POST.
            parameters
                .AllKeys
                .Select(k => new { key = k, value = parameters[k] })
                .ToList()
                .ForEach(item => form.AddField(item.key, item.value));
            return new WWW(requestUrl, form);
        }

        internal static WWW BuildGet (string requestUrl)
		{
			return WebRequestBuilder.BuildGet (requestUrl, null, string.Empty);
		}

		internal static WWW BuildGet (string requestUrl, string accessToken)
		{
			return WebRequestBuilder.BuildGet (requestUrl, null, accessToken);
		}

		internal static WWW BuildGet (string requestUrl, NameValueCollection parameters)
		{
			return WebRequestBuilder.BuildGet(requestUrl, parameters, string.Empty);
		}

        internal static WWW BuildGet(string requestUrl, NameValueCollection parameters, string accessToken)
        {
            string requestParameters;
            // A null or empty collection adds no query; {a: "x y", b: "1"} gives "?a=x%20y&b=1",
            // with only the values escaped and the keys left as they are.
            if (parameters == null || parameters.Count == 0)
            {
                requestParameters = string.Empty;
            } else
            {
                requestParameters = "?";
                requestParameters += string.Join("&", parameters.AllKeys.Select(k => string.Format("{0}={1}", k, EscapeUrlFix(parameters[k]))).ToArray());
            }

            if(!string.IsNullOrEmpty(accessToken))
            {
                // The form only provides a header dictionary; with a null body, WWW sends a GET
                // carrying those headers.
                WWWForm form = new WWWForm();
                Dictionary<string, string> headers = form.headers;
                headers[HEADER_KEY_AUTHORIZATION] = string.Format(HEADER_VALUE_AUTHORIZATION_FORMAT, accessToken);
                return new WWW(requestUrl + requestParameters, null, headers);
            } else
                return new WWW(requestUrl + requestParameters);
        }
    }
}
