/*
 * Backend addresses and reply keys. API_BASE is the backend's base URL for the chosen environment,
 * read from the setting VALROLIX_API_BASE; the endpoint templates are appended to it and filled
 * with string.Format. A reply object holding ERROR_KEY is an error whose text is under
 * ERROR_MESSAGE_KEY.
 */
namespace bravaTro
{
    public enum Environment
    {
        PROD
    }

    public enum FulfillmentStatus
    {
        FULFILLED,
        SUCCESSFUL,
        FAILED
    }

    public static class Config
    {
        public static string API_BASE = BaseUrl(Environment.PROD);

        // {0} publisher ID, {1} product ID
        public const string API_ENDPOINT_PRODUCT_DATA = "publishers/{0}/products/{1}/skus";
        // {0} publisher ID
        public const string API_ENDPOINT_PURCHASE = "publishers/{0}/purchases";
        // {0} publisher ID, {1} product ID, {2} user ID
        public const string API_ENDPOINT_PURCHASES = "publishers/{0}/products/{1}/users/{2}/purchases";
        // {0} publisher ID, {1} account ID
        public const string API_ENDPOINT_GET_USER_DATA = "publishers/{0}/users/{1}";
        // {0} order ID
        public const string API_ENDPOINT_NOTIFY_FULFILLMENT = "orders/{0}/fulfillment";
        public const string API_ENDPOINT_LOGIN_GCM = "gcm/login";

        public const string ERROR_KEY = "error";
        public const string ERROR_MESSAGE_KEY = "message";

        public static void ChangeEnvironment(Environment environment)
        {
            API_BASE = BaseUrl(environment);
        }

        private static string BaseUrl(Environment environment)
        {
            string url = System.Environment.GetEnvironmentVariable("VALROLIX_API_BASE") ?? string.Empty;
            if (url.Length > 0 && !url.EndsWith("/"))
                url += "/";
            return url;
        }
    }
}
