// Test helper: the billing backend stand-in, which settles a purchase as paid when a test says so.
using ValrolixBackend;

public class PaidBackend : BillingBackend
{
    public bool Paid;

    protected override int Settle(string sku) { return Paid ? 200 : base.Settle(sku); }
}
