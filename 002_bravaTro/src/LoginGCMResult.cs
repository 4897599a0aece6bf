/*
 * Builds the push sign-up request by posting the payload's JSON string as a raw body with a bearer
 * token; LoginGCMResult is typed over GCMInfo.
 */
namespace bravaTro
{
    using UnityEngine;
    using MiniJSON;

    public class LoginGCMResult : GenericResult<GCMInfo>
    {
    }

    public static class LoginGCMOperation
    {
		public static WWW WWWBuilder(PostLoginGCM loginGCM, string accessToken)
        {
            string url = Config.API_BASE + Config.API_ENDPOINT_LOGIN_GCM;

			return WebRequestBuilder.BuildPostRawJson(url, loginGCM.ToJsonString(), accessToken);
        }
    }
}
