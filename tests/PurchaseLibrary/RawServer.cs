// Test helper: a loopback HTTP server that answers every request with one fixed reply, or never.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public sealed class RawServer : IDisposable
{
    readonly TcpListener m_Listener = new TcpListener(IPAddress.Loopback, 0);
    // Held, so that a waiting connection is not closed when the collector finalizes it.
    readonly List<TcpClient> m_Waiting = new List<TcpClient>();

    public string BaseUrl { get; private set; }

    /// <param name="status">HTTP status of the reply, or 0 to keep every request waiting.</param>
    public RawServer(int status, string body)
    {
        m_Listener.Start();
        BaseUrl = "http://127.0.0.1:" + ((IPEndPoint)m_Listener.LocalEndpoint).Port + "/";
        new Thread(() =>
        {
            while (true)
            {
                TcpClient client;
                try { client = m_Listener.AcceptTcpClient(); }
                catch (Exception) { return; }
                if (status == 0) { lock (m_Waiting) m_Waiting.Add(client); continue; }
                var stream = client.GetStream();
                var buffer = new byte[65536];
                stream.ReadAtLeast(buffer, 1, false);
                byte[] payload = Encoding.UTF8.GetBytes(body);
                byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + " Status\r\nContent-Type: application/json\r\nContent-Length: " + payload.Length + "\r\nConnection: close\r\n\r\n");
                stream.Write(head, 0, head.Length);
                stream.Write(payload, 0, payload.Length);
                client.Close();
            }
        }) { IsBackground = true }.Start();
    }

    public void Dispose() { m_Listener.Stop(); lock (m_Waiting) m_Waiting.ForEach(c => c.Close()); }
}
