/*
 * Stand-in for the studio's file host, from which the news feed (NewsFeedDownloadRoutine) and the
 * house ad (CustomAd) download their manifests and images. A plain HTTP server on 127.0.0.1 with a
 * free port that answers GET with the bytes of the file at that path under its folder, and 404 for
 * a file that is not there or lies outside the folder. The setting UNITY_WWW_MAP of the WWW
 * stand-in points the addresses that the game names at BaseUrl.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace StudioFiles
{
    public class FileHost : IDisposable
    {
        readonly HttpListener m_Listener = new HttpListener();
        readonly string m_Folder;

        public string BaseUrl { get; private set; }

        public FileHost(string folder)
        {
            m_Folder = Path.GetFullPath(folder);
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            BaseUrl = "http://127.0.0.1:" + port + "/";
            m_Listener.Prefixes.Add(BaseUrl);
            m_Listener.Start();
            new Thread(Serve) { IsBackground = true, Name = "FileHost" }.Start();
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
                catch (Exception) { context.Response.StatusCode = 500; }
                context.Response.Close();
            }
        }

        void Answer(HttpListenerContext context)
        {
            string file = Path.GetFullPath(Path.Combine(m_Folder, Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/')));
            if (context.Request.HttpMethod != "GET" || !file.StartsWith(m_Folder + Path.DirectorySeparatorChar, StringComparison.Ordinal) || !File.Exists(file))
            {
                context.Response.StatusCode = 404;
                return;
            }
            byte[] bytes = File.ReadAllBytes(file);
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }
    }
}
