/*
 * Stand-in for the carrier-billing backend that the purchase library (bravaTro.valrolix) talks to.
 * Billing is not rebuilt: this is a plain HTTP server on 127.0.0.1 that answers each endpoint from
 * the request it gets. Every call needs a bearer token. The catalogue lists the SKUs asked for, at
 * the prices it was given; a purchase makes an order and is then refused as unpaid through a push
 * message with status 466 (insufficient balance), so nobody has any purchases (only a test's subclass
 * may settle an order otherwise, through Settle); a user's purchases are their orders settled as paid
 * (status 200); a fulfilment notice for a known order gets an invoice; user data comes from the users
 * it was given.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using MiniJSON;

namespace ValrolixBackend
{
    /// <summary>
    /// Serves on a free loopback port, found by briefly binding a TcpListener to port 0 and
    /// releasing it. One background thread then answers requests one at a time until Dispose stops
    /// the listener and GetContext throws. Orders, registrations and the request log are shared
    /// under m_Lock. A purchase first replies with the new order ID, and only then does GCM.Send
    /// carry the status that Settle chose.
    /// </summary>
    public class BillingBackend : IDisposable
    {
        public const int StatusInsufficientBalance = 466;

        readonly HttpListener m_Listener = new HttpListener();
        readonly Dictionary<string, string> m_Registrations = new Dictionary<string, string>();
        readonly Dictionary<int, Order> m_Orders = new Dictionary<int, Order>();
        readonly object m_Lock = new object();
        int m_NextOrder = 1000;
        int m_NextInvoice = 5000;

        /// <summary>Price of each SKU in the catalogue; a SKU not listed costs 0.</summary>
        public readonly Dictionary<string, double> Prices = new Dictionary<string, double>();

        /// <summary>Known users by ID: e-mail and country.</summary>
        public readonly Dictionary<int, KeyValuePair<string, string>> Users = new Dictionary<int, KeyValuePair<string, string>>();

        /// <summary>Each request as "METHOD path", with the Authorization header it had, in order.</summary>
        public readonly List<KeyValuePair<string, string>> Requests = new List<KeyValuePair<string, string>>();

        public string BaseUrl { get; private set; }

        /// <summary>An order: what was bought, by whom, when, and whether it was settled as paid.</summary>
        class Order
        {
            public string Sku;
            public long UserId;
            public DateTime Date;
            public bool Paid;
        }

        /// <summary>The push-message status that settles an order: every order is unpaid.</summary>
        protected virtual int Settle(string sku) { return StatusInsufficientBalance; }

        public BillingBackend()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            BaseUrl = "http://127.0.0.1:" + port + "/";
            m_Listener.Prefixes.Add(BaseUrl);
            m_Listener.Start();
            new Thread(Serve) { IsBackground = true, Name = "BillingBackend" }.Start();
        }

        public void Dispose()
        {
            try { m_Listener.Stop(); } catch (ObjectDisposedException) { }
        }

        void Serve()
        {
            while (m_Listener.IsListening)
            {
                HttpListenerContext context;
                try { context = m_Listener.GetContext(); }
                catch (Exception) { return; }
                try { Answer(context); }
                catch (Exception e) { Reply(context, 500, Error("server_error", e.Message)); }
            }
        }

        static Dictionary<string, object> Error(string error, string message)
        {
            return new Dictionary<string, object> { { "error", error }, { "message", message } };
        }

        static void Reply(HttpListenerContext context, int status, object body)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(Json.Serialize(body));
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        void Answer(HttpListenerContext context)
        {
            var request = context.Request;
            string path = request.Url.AbsolutePath.Trim('/');
            string auth = request.Headers["Authorization"] ?? "";
            lock (m_Lock) Requests.Add(new KeyValuePair<string, string>(request.HttpMethod + " " + path, auth));
            string token = auth.StartsWith("Bearer ") ? auth.Substring(7).Trim() : "";
            if (token.Length == 0)
            {
                Reply(context, 401, Error("unauthorized", "You must be logged in to use this service."));
                return;
            }
            var body = new Dictionary<string, object>();
            if (request.HasEntityBody)
            {
                string text = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
                body = Json.Deserialize(text) as Dictionary<string, object>;
                if (body == null)
                {
                    Reply(context, 400, Error("bad_request", "The request body is not a JSON object."));
                    return;
                }
            }
            Match m;
            if (request.HttpMethod == "POST" && path == "gcm/login")
            {
                lock (m_Lock) m_Registrations[token] = body.ContainsKey("registration_id") ? (string)body["registration_id"] : null;
                Reply(context, 200, new Dictionary<string, object> { { "device", body.ContainsKey("device") ? body["device"] : null } });
            }
            else if (request.HttpMethod == "POST" && (m = Regex.Match(path, @"^publishers/\d+/products/\d+/skus$")).Success)
            {
                var products = new List<object>();
                var skus = body.ContainsKey("skus") ? body["skus"] as List<object> : null;
                for (int i = 0; skus != null && i < skus.Count; i++)
                {
                    string sku = (string)skus[i];
                    double price;
                    Prices.TryGetValue(sku, out price);
                    products.Add(new Dictionary<string, object> {
                        { "id", i + 1 }, { "name", sku }, { "type", 1 }, { "description", sku }, { "sku", sku }, { "amount", price } });
                }
                Reply(context, 200, products);
            }
            else if (request.HttpMethod == "POST" && Regex.IsMatch(path, @"^publishers/\d+/purchases$"))
            {
                string sku = body.ContainsKey("sku") ? body["sku"] as string : null;
                if (string.IsNullOrEmpty(sku))
                {
                    Reply(context, 400, Error("bad_request", "A SKU is required."));
                    return;
                }
                int orderId;
                int status = Settle(sku);
                string registration;
                lock (m_Lock)
                {
                    orderId = m_NextOrder++;
                    m_Orders[orderId] = new Order { Sku = sku, UserId = body.ContainsKey("user_id") ? Convert.ToInt64(body["user_id"]) : 0, Date = DateTime.UtcNow, Paid = status == 200 };
                    m_Registrations.TryGetValue(token, out registration);
                }
                Reply(context, 200, new Dictionary<string, object> { { "id", orderId } });
                GCM.Send(registration, new Dictionary<string, object> {
                    { "orderid", orderId.ToString() }, { "status", status.ToString() }, { "sku", sku } });
            }
            else if (request.HttpMethod == "GET" && (m = Regex.Match(path, @"^publishers/\d+/products/(\d+)/users/(\d+)/purchases$")).Success)
            {
                int productId = int.Parse(m.Groups[1].Value);
                long userId = long.Parse(m.Groups[2].Value);
                var purchases = new List<object>();
                lock (m_Lock)
                {
                    foreach (var order in m_Orders)
                    {
                        if (!order.Value.Paid || order.Value.UserId != userId) continue;
                        double price;
                        Prices.TryGetValue(order.Value.Sku, out price);
                        purchases.Add(new Dictionary<string, object> {
                            { "order_id", order.Key }, { "order_date", order.Value.Date.ToString("o") }, { "product_id", productId }, { "amount", price } });
                    }
                }
                Reply(context, 200, purchases);
            }
            else if (request.HttpMethod == "GET" && (m = Regex.Match(path, @"^publishers/\d+/users/(\d+)$")).Success)
            {
                int userId = int.Parse(m.Groups[1].Value);
                KeyValuePair<string, string> user;
                if (!Users.TryGetValue(userId, out user))
                {
                    Reply(context, 404, Error("not_found", "User not found."));
                    return;
                }
                Reply(context, 200, new Dictionary<string, object> { { "id", userId }, { "email", user.Key }, { "country", user.Value } });
            }
            else if (request.HttpMethod == "POST" && (m = Regex.Match(path, @"^orders/(\d+)/fulfillment$")).Success)
            {
                int orderId = int.Parse(m.Groups[1].Value);
                int invoiceId;
                lock (m_Lock)
                {
                    if (!m_Orders.ContainsKey(orderId)) invoiceId = -1;
                    else invoiceId = m_NextInvoice++;
                }
                if (invoiceId < 0) Reply(context, 404, Error("not_found", "Order not found."));
                else Reply(context, 200, new Dictionary<string, object> { { "id", invoiceId } });
            }
            else
            {
                Reply(context, 404, Error("not_found", "No such endpoint."));
            }
        }
    }
}
