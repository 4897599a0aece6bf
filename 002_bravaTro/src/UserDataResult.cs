/*
 * Pairs a user-data result type with a builder that fills the user-data endpoint template with the
 * publisher and account IDs and sends it as an authorised GET.
 */
namespace bravaTro
{
    using UnityEngine;
    using MiniJSON;

    public class UserDataResult : GenericResult<UserData>
    {
    }

    public static class UserDataOperation
    {
		public static WWW WWWBuilder(int publisherId, int accountId, string accessToken)
		{
			string url = Config.API_BASE + Config.API_ENDPOINT_GET_USER_DATA;
			string valrolixAuthUri = string.Format (
                url,
				publisherId, accountId);

			return WebRequestBuilder.BuildGet (valrolixAuthUri, accessToken);
		}
    }
}
