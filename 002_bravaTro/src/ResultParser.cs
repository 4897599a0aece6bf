/*
 * Turns WWW replies and push payloads into typed results. TryGetValidResponseString checks the raw
 * text first and throws a private exception for unparsable text or an error key. The Parse methods
 * catch it and map its kind to status 500 or 400, using the message as the description.
 * ParseResponse binds JSON keys to same-named properties by reflection and recurses into nested
 * records and arrays. The timeout helpers build 408 results without making any request.
 */
namespace bravaTro
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using MiniJSON;
    using System.Net;
    using System.Collections;
    using System.Linq;

    public static class ResultParser
    {
		/// <summary>
		/// Builds a ready-made failure for list calls, with a null response and a 408 status and
		/// retry message, so callers can treat a timeout like any other failed status.
		/// </summary>
		public static T TimeoutResultForList<T, U>()
            where T : GenericListResult<U>, new()
            where U : IResponse, new()
        {
            T result = new T();
            result.response = null;
            result.httpStatus = new HttpStatus();
			result.httpStatus.statusCode = HttpStatusCode.RequestTimeout;
			result.httpStatus.statusDescription = "Request timed out. Please try again.";

            return result;
        }
        /// <summary>
        /// Single-value version of the timeout result; the response is default(U), which is null
        /// for these reference types.
        /// </summary>
        public static T TimeoutResult<T, U>()
            where T : GenericResult<U>, new()
            where U : IResponse, new()
        {
            T result = new T();
            result.response = default(U);
            result.httpStatus = new HttpStatus();
			result.httpStatus.statusCode = HttpStatusCode.RequestTimeout;
			result.httpStatus.statusDescription = "Request timed out. Please try again.";

            return result;
        }


        // deserialize List<object> response values
        public static T ParseListResult<T, U>(WWW result)
            where T : GenericListResult<U>, new()
            where U : IResponse, new()
        {
            T genResult = new T();
            try
            {
                // The text must be a JSON array of objects; any other shape fails a cast and ends
                // in the catch.
                string validRespStr = TryGetValidResponseString(result);
                List<object> jsonResponse = (List<object>)Json.Deserialize(validRespStr);
                genResult.response = new List<U>();
                foreach (Dictionary<string, object> respDict in jsonResponse)
                {
                    genResult.response.Add(ParseResponse<U>(respDict));
                }
                // List success is signalled by a null status, not by 200 as in the WWW overload of
                // ParseResult.
                genResult.httpStatus = null;
            }
            catch (Exception e)
            {
                genResult.response = null;
                genResult.httpStatus = new HttpStatus();
                genResult.httpStatus.statusDescription = e.Message;
                // Only the two private exception kinds set a code; any other failure, such as a
                // bad cast, keeps the enum default of 0, with the exception message as the
                // description.
                if (e is HttpInternalServerErrorException)
                {
                    genResult.httpStatus.statusCode = HttpStatusCode.InternalServerError;
                }
                else if (e is HttpBadRequestException)
                {
                    genResult.httpStatus.statusCode = HttpStatusCode.BadRequest;
                }
            }

            return genResult;
        }

		// deserialize Dictionary<string, object> response values
		public static T ParseResult <T, U>(Dictionary<string, object> gcm)
            where T : GenericResult<U>, new()
            where U : IResponse, new()
        {
            T genResult = new T();
			try
			{
				// ONLY FOR GCM DATA RESPONSE!
				// Remove Unnecessary Google GCM Data
				gcm.Remove("google.sent_time");
				gcm.Remove("google.message_id");
				gcm.Remove("from");
				gcm.Remove("collapse_key");

				// Add custom title and message
				string statusCode = "status";

				// A missing status key throws KeyNotFoundException, which the catch turns into a
				// result with no response and no status code set.
				string sC = gcm[statusCode].ToString();

				Debug.Log ("GCM Status is " + sC);

				// The status is compared as text, so both 0 and 200 count as success; 466 picks
				// the low-balance text, and any other value, such as 500, gets the generic error.
				switch (sC) 
				{
				case "0":
				case "200":
					// Add throws if the payload already has a title or message key, so such a
					// payload ends in the catch.
					gcm.Add ("title", "VALROLIX!");
					gcm.Add ("message", "Payment Successful!");
					break;
				case "466":
					gcm.Add ("title", "Insufficient Balance");
					gcm.Add ("message", "Sorry, you do not have enough load to make this purchase.");
					break;
				default:
					gcm.Add ("title", "We're sorry");
					gcm.Add ("message", "An error occured. Please try again");
					break;
				}

				foreach (var val in gcm)
				{
					Debug.Log ("\"" + val.Key + "\": \"" + val.Value + "\"");
				}

				// Values are converted to their property types, so a status of "200" becomes int
				// 200; unlike the WWW overload, success leaves httpStatus null.
				genResult.response = ParseResponse<U> (gcm);
			}
			catch (Exception e) {
				Debug.Log ("ResultParser.cs ParseResult GCM Exception: " + e.Message);
				Debug.Log ("ResultParser.cs ParseResult GCM Exception Stack Trace: " + e.StackTrace);	
				genResult.response = default(U);
				genResult.httpStatus = new HttpStatus();
				genResult.httpStatus.statusDescription = e.Message;
				if (e is HttpInternalServerErrorException) {
					genResult.httpStatus.statusCode = (HttpStatusCode)500;
				}
				else if (e is HttpBadRequestException){
					genResult.httpStatus.statusCode = (HttpStatusCode)400;
				}
			}
			return genResult;
		}

        // deserialize Dictionary<string, object> response values
		public static T ParseResult <T, U>(WWW result)
            where T : GenericResult<U>, new()
            where U : IResponse, new()
        {
            T genResult = new T();
            try
            {
                string validRespStr = TryGetValidResponseString(result);
                // A reply with no brace, such as a bare value, is not parsed and gives default(U)
                // while still reporting 200 OK.
                if(validRespStr.Contains("{"))
                {
                    Dictionary<string,object> jsonResponse = (Dictionary<string, object>)Json.Deserialize(validRespStr);
                    genResult.response = ParseResponse<U>(jsonResponse);
                } else
                    genResult.response = default(U);

                genResult.httpStatus = new HttpStatus();
                genResult.httpStatus.statusDescription = "OK";
                genResult.httpStatus.statusCode = HttpStatusCode.OK;
            }
            catch (Exception e)
            {
                genResult.response = default(U);
                genResult.httpStatus = new HttpStatus();
                genResult.httpStatus.statusDescription = e.Message;
                if (e is HttpInternalServerErrorException)
                {
                    genResult.httpStatus.statusCode = HttpStatusCode.InternalServerError;
                } else if (e is HttpBadRequestException)
                {
                    genResult.httpStatus.statusCode = HttpStatusCode.BadRequest;
                }
            }
            return genResult;
        }

		public static string TryGetValidResponseString(WWW result)
		{
			try {
				Debug.Log ("ResultParser.cs TryGetValidResponseString");
				Debug.Log (result.text);
				Debug.Log ("ResultParser.cs TryGetValidResponseString result.error");
				Debug.Log (result.error);
			}
			catch (Exception) {
			}

			// Empty or unparsable text deserialises to null and is treated as a transport failure;
			// an UnknownHostException error text selects the connection message, and any other
			// error text, or none, selects the generic one.
			object deserializeValue = Json.Deserialize(result.text);
            if (deserializeValue == null)
            {
                if (result.error != null && (result.error.Contains("UnknownHostException") || result.error.Contains("Unable to resolve host")))
                {
                    throw new HttpInternalServerErrorException("Unable to connect to the server. Please try again.");
                } else
                    throw new HttpInternalServerErrorException("An error has occurred please try again.");
            }
            // Only object replies are checked for the error key; arrays and bare values pass
            // through unchanged.
            if (deserializeValue.isDictionary())
            {
				Dictionary<string, object> response = (Dictionary<string, object>)deserializeValue;
				// If the message key is absent, indexing throws KeyNotFoundException instead of
				// the bad-request exception, so callers record no 400 code.
				if (response.ContainsKey(Config.ERROR_KEY))
                {
                    throw new HttpBadRequestException(response[Config.ERROR_MESSAGE_KEY].ToString());
                }
            }
            // Returns the raw text rather than the parsed object, so callers deserialise it a
            // second time.
            return result.text;
        }

        /// <summary>
        /// Creates a T and, for each JSON key, sets the public property with exactly that name,
        /// matching case. Keys without a matching property are ignored, and properties without a
        /// key keep their defaults.
        /// </summary>
        public static T ParseResponse<T>(Dictionary<string, object> jsonResponse) where T : IResponse, new()
        {
            // a little interesting C# Reflection here
            // bind values to properties of dynamically created property T
            T resp = new T();
            foreach (KeyValuePair<string, object> kvpTuple in jsonResponse)
            {
                System.Reflection.PropertyInfo respProperty = resp.GetType().GetProperty(kvpTuple.Key);
                if (respProperty == null) continue; // skip if response kv does not belong in this model
                // A nested object is parsed by calling this same generic method through reflection
                // for the property's type. Its value must be a Dictionary<string, object>, or
                // Invoke throws.
                if (typeof(IResponse).IsAssignableFrom(respProperty.PropertyType))
                {
                    // Looking the method up by name works only while ParseResponse has a single
                    // overload; adding a second one would make the lookup ambiguous.
                    System.Reflection.MethodInfo mi = typeof(ResultParser).GetMethod("ParseResponse", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.FlattenHierarchy);
                    mi = mi.MakeGenericMethod(respProperty.PropertyType);
                    var value = mi.Invoke(null, new object[] { kvpTuple.Value });
                    respProperty.SetValue(resp, value, null);
                }
                else if (respProperty.PropertyType.IsArray)
                {
                    Type itemDestinationType = respProperty.PropertyType.GetElementType();
                    // The JSON value must be a list, and its count sizes the array; for example,
                    // two roles give a two-slot TeamMemberRoles array.
                    List<object> itemList = (List<object>)kvpTuple.Value;
                    Array itemsArray = Array.CreateInstance(respProperty.PropertyType.GetElementType(), itemList.Count);
                    for(int i = 0; i < itemList.Count; i++)
                    {
                        if (typeof(IResponse).IsAssignableFrom(itemDestinationType))
                        {
                            System.Reflection.MethodInfo mi = typeof(ResultParser).GetMethod("ParseResponse", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.FlattenHierarchy);
                            mi = mi.MakeGenericMethod(itemDestinationType);
                            var item = mi.Invoke(null, new object[] { itemList[i] });
                            itemsArray.SetValue(item, i);
                        }
                        else
                        {
                            // Each primitive item is converted to the element type on its own, so
                            // a parsed 5 becomes int 5.
                            itemsArray.SetValue(Convert.ChangeType(itemList[i], itemDestinationType), i);
                        }
                    }
                    respProperty.SetValue(resp, itemsArray, null);
                }
                else
                {
                    // Convert.ChangeType fails the whole parse on incompatible values: a JSON null
                    // for an int property throws, while a null for a string property stays null.
                    respProperty.SetValue(resp, Convert.ChangeType(kvpTuple.Value, respProperty.PropertyType), null);
                }
            }
            return resp;
        }

        /// <summary>
        /// Private markers that the Parse methods map to 400 and 500; callers never see them, only
        /// the code and the message.
        /// </summary>
        private class HttpBadRequestException : Exception
        {
            public HttpBadRequestException(string message) : base(message)
            {
            }
        }
        private class HttpInternalServerErrorException : Exception
        {
            public HttpInternalServerErrorException(string message) : base(message)
            {
            }
        }
    }
}
