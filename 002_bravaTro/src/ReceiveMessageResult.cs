/*
 * Result type for a push message that settles a purchase, parsed into a GCMResponse.
 */
namespace bravaTro
{
    public class ReceiveMessageResult : GenericResult<GCMResponse>
    {
    }
}
