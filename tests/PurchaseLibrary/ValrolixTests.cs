// The purchase library's jobs, through its public API as ValrolixDelegate and IAPW00t call it,
// against the billing backend stand-in; then the rules they rest on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Reflection;
using bravaTro;
using RegularSDK;
using UnityEngine;
using ValrolixBackend;
using Xunit;

public class ValrolixTests : IDisposable
{
    class Buyer : MonoBehaviour
    {
    }

    readonly PaidBackend backend = new PaidBackend();
    readonly Listener listener = new Listener();

    /// <summary>
    /// xUnit builds a new instance for each test, so this runs before every test and gives each one
    /// a fresh backend and listener.
    /// </summary>
    public ValrolixTests()
    {
        backend.Prices["package_3000_coins"] = 49;
        backend.Prices["package_12000_coins"] = 99;
        backend.Users[42] = new KeyValuePair<string, string>("player@mail.test", "PH");
        // The credential's first two fields matter below: "token-42" comes back as the login's
        // bearer token, and 42 is the user whose data backend.Users holds.
        System.Environment.SetEnvironmentVariable("REGULARSDK_CREDENTIAL", "token-42;42;09170000000");
        UseBackend(backend.BaseUrl);
        Engine.Reset();
        // Clearing valrolix's private static instance and catalogue undoes an earlier test's
        // Initialize; CallsBeforeInitializeAreRefused depends on this.
        typeof(valrolix).GetField("s_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        typeof(valrolix).GetField("_productData", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        RegularSDKHelper.Shown.Clear();
    }

    /// <summary>
    /// Runs after each test, so every test's backend is shut down.
    /// </summary>
    public void Dispose() { backend.Dispose(); }

    /// <summary>
    /// Tests call this again partway through to send later requests to a RawServer instead of the
    /// backend.
    /// </summary>
    static void UseBackend(string url)
    {
        System.Environment.SetEnvironmentVariable("VALROLIX_API_BASE", url);
        Config.ChangeEnvironment(bravaTro.Environment.PROD);
    }

    void Initialize()
    {
        var builder = new valrolixConfigBuilder(1, 5);
        builder.AddSku("package_3000_coins");
        builder.AddSku("package_12000_coins");
        valrolix.Initialize(listener, builder);
        // Waits for the catalogue callback so that purchases and lookups that follow have product
        // data.
        Frames.RunUntil(() => listener.ProductData != null);
    }

    GCMResponse Buy(string sku, float deltaTime = 1f / 60f)
    {
        // Without this reset, the wait below would end at once on the previous purchase's result.
        listener.Purchase = null;
        var buyer = new GameObject("buyer").AddComponent<Buyer>();
        buyer.StartCoroutine(valrolix.PrePurchaseCoroutine(sku));
        // deltaTime is passed through so timeout tests can run each frame as a longer step, here
        // 0.05 seconds.
        Frames.RunUntil(() => listener.Purchase != null, 20000, deltaTime);
        return listener.PurchaseMessage;
    }

    [Fact]
    public void InitializeRegistersLogsInAndGetsTheCatalogue()
    {
        Initialize();

        // The login is waited for separately, since the catalogue callback alone does not ensure
        // the login request has been recorded.
        Frames.RunUntil(() => backend.Requests.Exists(r => r.Key == "POST gcm/login"));
        Assert.Equal("Bearer token-42", backend.Requests.Find(r => r.Key == "POST gcm/login").Value);
        // A null httpStatus is how success shows here; compare the 408 set on timeout in
        // ARequestWithNoAnswerTimesOut.
        Assert.Null(listener.ProductData.httpStatus);
        Assert.Equal(2, listener.ProductData.response.Count);
        Assert.True(valrolix.HasProducts());
        Assert.Equal(99.0, valrolix.FindProductBySku("package_12000_coins").amount);
        Assert.Null(valrolix.FindProductBySku("package_story_full"));
    }

    /// <summary>
    /// backend.Paid is false, so PaidBackend hands settlement to the base backend.
    /// </summary>
    [Fact]
    public void BuyingIsRefusedAsUnpaid()
    {
        Initialize();

        GCMResponse message = Buy("package_3000_coins");

        // The request itself succeeds with 200; the refusal arrives only as status 466 in the push
        // message.
        Assert.Equal(200, (int)listener.PurchaseStatus.statusCode);
        Assert.Equal(466, message.status);
        Assert.Equal("package_3000_coins", message.sku);
        Assert.Equal("Insufficient Balance", message.title);
        Assert.Contains(RegularSDKHelper.Shown, s => s.StartsWith("Modal: Insufficient Balance"));
        Assert.False(RegularSDKHelper.LoadingDialogOpen);
    }

    [Fact]
    public void APurchaseWithNoAnswerOrNoPushMessageTimesOutAndALateMessageIsNotTheNextOnes()
    {
        Initialize();
        // The first server never answers; the second answers order 7 but no push message follows.
        // Both rounds must end in a 408 timeout.
        foreach (var server in new[] { new RawServer(0, null), new RawServer(200, "{\"id\": 7}") })
            using (server)
            {
                UseBackend(server.BaseUrl);
                // Cleared each round so the Contains check below sees only this round's modal.
                RegularSDKHelper.Shown.Clear();

                Buy("package_3000_coins", 0.05f);

                Assert.Equal(408, (int)listener.PurchaseStatus.statusCode);
                Assert.Contains("Modal: Purchase - Request timed out. Please try again.", RegularSDKHelper.Shown);
                Assert.False(RegularSDKHelper.LoadingDialogOpen);
            }

        // The registration id is read through reflection so the late message for order 7 reaches
        // this device.
        string registrationId = (string)typeof(GCM).GetField("s_RegistrationId", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        GCM.Send(registrationId, new Dictionary<string, object> { { "orderid", "7" }, { "status", "200" }, { "sku", "package_3000_coins" } });
        // One step lets the late message be delivered before the next purchase starts.
        Engine.Step(1f);
        using (var noMessage = new RawServer(200, "{\"id\": 8}"))
        {
            UseBackend(noMessage.BaseUrl);
            // This server answers order 8 and sends no message, so a null result and 408 show that
            // order 7's late message was not taken as order 8's answer.
            Assert.Null(Buy("package_3000_coins", 0.05f));
            Assert.Equal(408, (int)listener.PurchaseStatus.statusCode);
        }
    }

    [Fact]
    public void ListingPurchasesGivesTheAskingUsersPaidOrdersOnly()
    {
        Initialize();
        // Unpaid and refused, so this order must not show up in the listing.
        Buy("package_3000_coins");
        backend.Paid = true;
        int paid = Buy("package_12000_coins").orderid;

        valrolix.GetPurchases();
        Frames.RunUntil(() => listener.Purchases != null);
        Assert.Null(listener.Purchases.httpStatus);
        PurchaseInfo purchase = Assert.Single(listener.Purchases.response);
        Assert.Equal(paid, purchase.order_id);
        Assert.Equal(5, purchase.product_id);
        Assert.Equal(99.0, purchase.amount);

        // Switching to user 43 must give an empty list, which shows that orders are filtered by
        // the asking user.
        System.Environment.SetEnvironmentVariable("REGULARSDK_CREDENTIAL", "token-43;43;09170000001");
        // Reset so the wait below sees the second call's result and not the first.
        listener.Purchases = null;
        valrolix.GetPurchases();
        Frames.RunUntil(() => listener.Purchases != null);
        Assert.Empty(listener.Purchases.response);
    }

    [Fact]
    public void NotifyingFulfilmentOfAnOrderGetsAnInvoice()
    {
        Initialize();
        // Paid is false here, so even a refused order gets an invoice id.
        int orderId = Buy("package_12000_coins").orderid;

        valrolix.NotifyFulfillment(FulfillmentStatus.FAILED, orderId);
        Frames.RunUntil(() => listener.Fulfillment != null);

        Assert.Equal(200, (int)listener.Fulfillment.httpStatus.statusCode);
        Assert.True(listener.Fulfillment.response.id > 0);
    }

    [Fact]
    public void GettingUserDataGivesTheSignedInUser()
    {
        Initialize();

        valrolix.GetUserData();
        Frames.RunUntil(() => listener.UserData != null);

        Assert.Equal(42, listener.UserData.response.id);
        Assert.Equal("player@mail.test", listener.UserData.response.email);
    }

    [Fact]
    public void ResultParserMapsGoodErrorAndBrokenBodies()
    {
        Initialize();

        // Order 1 was never placed, so the backend answers 400 with its message, and the parser
        // leaves response null.
        valrolix.NotifyFulfillment(FulfillmentStatus.FULFILLED, 1);
        Frames.RunUntil(() => listener.Fulfillment != null);
        Assert.Equal(400, (int)listener.Fulfillment.httpStatus.statusCode);
        Assert.Equal("Order not found.", listener.Fulfillment.httpStatus.statusDescription);
        Assert.Null(listener.Fulfillment.response);

        // The body is cut off mid-object; the parser reports the generic 500 rather than the
        // server's 502.
        using (var broken = new RawServer(502, "{\"id\": 5,"))
        {
            var www = new WWW(broken.BaseUrl);
            Frames.RunUntil(() => www.isDone);
            var result = ResultParser.ParseResult<UserDataResult, UserData>(www);
            Assert.Equal(500, (int)result.httpStatus.statusCode);
            Assert.Equal("An error has occurred please try again.", result.httpStatus.statusDescription);
            Assert.Null(result.response);
        }

        // Called directly with a bearer header, so a good body parses into UserData for user 42.
        var good = new WWW(backend.BaseUrl + "publishers/1/users/42", null, new Dictionary<string, string> { { "Authorization", "Bearer t" } });
        Frames.RunUntil(() => good.isDone);
        var parsed = ResultParser.ParseResult<UserDataResult, UserData>(good);
        Assert.Equal(200, (int)parsed.httpStatus.statusCode);
        Assert.Equal("PH", parsed.response.country);
    }

    [Fact]
    public void ARequestWithNoAnswerTimesOut()
    {
        // Initialize() is not called because it would wait forever; this test waits up to 100
        // frames of 30 seconds each.
        using (var silent = new RawServer(0, null))
        {
            UseBackend(silent.BaseUrl);
            var builder = new valrolixConfigBuilder(1, 5);
            builder.AddSku("package_3000_coins");
            valrolix.Initialize(listener, builder);

            Frames.RunUntil(() => listener.ProductData != null, 100, 30f);

            Assert.Equal(408, (int)listener.ProductData.httpStatus.statusCode);
            Assert.False(valrolix.HasProducts());
        }
    }

    [Fact]
    public void CallsBeforeInitializeAreRefused()
    {
        // The exception is matched by type name only.
        var e = Assert.ThrowsAny<Exception>(() => valrolix.GetProductData());
        Assert.Equal("NotInitializedException", e.GetType().Name);
        Assert.False(valrolix.IsInitialized());
    }

    [Fact]
    public void WebRequestBuilderEscapesQueryValuesAndSendsTheBearerToken()
    {
        var query = new NameValueCollection { { "a", "x y&z" }, { "b", "1" } };
        var www = WebRequestBuilder.BuildGet(backend.BaseUrl + "publishers/1/users/42", query, "tok");
        Frames.RunUntil(() => www.isDone);
        // The space becomes %20 and the & becomes %26, so "x y&z" stays a single value.
        Assert.EndsWith("?a=x%20y%26z&b=1", www.url);
        // Requests[0] is this request, since this test makes no earlier call to the backend.
        Assert.Equal("Bearer tok", backend.Requests[0].Value);

        var anonymous = WebRequestBuilder.BuildGet(backend.BaseUrl + "publishers/1/users/42");
        Frames.RunUntil(() => anonymous.isDone);
        // Without a token, an empty Authorization value is recorded and the backend answers 401.
        Assert.Equal("", backend.Requests[1].Value);
        Assert.StartsWith("401", anonymous.error);
    }
}
