/*
 * Base of the request payloads. ToJsonString writes each public property under its own name, so
 * the property names are the JSON keys the backend reads.
 */
namespace bravaTro
{
    using System.Collections.Generic;
    using System.Reflection;
    using MiniJSON;

    /// <summary>
    /// ToJsonString collects every public instance property, inherited ones included, into a
    /// dictionary keyed by property name and hands it to MiniJSON. For PostPurchase(7, "a", "c",
    /// "m") the keys are user_id, sku, confirmation and mobile_number, so renaming a property
    /// changes the wire format.
    /// </summary>
    public abstract class AbstractDataModel
    {
        public string ToJsonString()
        {
            Dictionary<string, object> dict = new Dictionary<string, object>();
            foreach (PropertyInfo property in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                // The indexer overwrites on a repeated name instead of throwing, and values go to
                // the serializer unchanged, nulls included.
                dict[property.Name] = property.GetValue(this, null);
            }
            return Json.Serialize(dict);
        }
    }

    public class PostLoginGCM : AbstractDataModel
    {
        public string registration_id { get; set; }
        public string device { get; set; }

        /// <summary>
        /// The androidId argument is sent under the key device.
        /// </summary>
        public PostLoginGCM(string registrationId, string androidId)
        {
            registration_id = registrationId;
            device = androidId;
        }
    }

    public class PostProductData : AbstractDataModel
    {
        public List<string> skus { get; set; }

        public PostProductData(List<string> skus)
        {
            this.skus = skus;
        }
    }

    public class PostPurchase : AbstractDataModel
    {
        public int user_id { get; set; }
        public string sku { get; set; }
        public string confirmation { get; set; }
        public string mobile_number { get; set; }

        public PostPurchase(int userId, string sku, string confirmation, string mobileNumber)
        {
            user_id = userId;
            this.sku = sku;
            this.confirmation = confirmation;
            mobile_number = mobileNumber;
        }
    }

    public class PostNotifyFulfillment : AbstractDataModel
    {
        public string status { get; set; }

        /// <summary>
        /// Private, so status can only be one of the two strings the factories below pass.
        /// </summary>
        private PostNotifyFulfillment(string status)
        {
            this.status = status;
        }

        public static PostNotifyFulfillment Fulfilled()
        {
            return new PostNotifyFulfillment("FULFILLED");
        }

        public static PostNotifyFulfillment Unavailable()
        {
            return new PostNotifyFulfillment("UNAVAILABLE");
        }
    }
}
