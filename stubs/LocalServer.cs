// Small working replacement for the servers the game reads from, which can't be had here: the online time source
// (TimeManager.timeURL) and the promo server (OwnAdController.serverURL). A web server on 127.0.0.1, on a free port,
// that serves what is put in it and answers 404 otherwise.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

/// <summary>Started by the example or a test, which put in it what the servers answer.</summary>
public sealed class LocalServer : IDisposable
{
    readonly HttpListener listener = new HttpListener();
    readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
    public readonly string Url;

    public LocalServer()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
        probe.Stop();
        listener.Prefixes.Add(Url);
        listener.Start();
        Task.Run(Serve);
    }

    public LocalServer Put(string path, string text) { return Put(path, Encoding.UTF8.GetBytes(text)); }
    public LocalServer Put(string path, byte[] data) { lock (files) files[path] = data; return this; }
    public bool Has(string path) { lock (files) return files.ContainsKey(path); }

    async Task Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext c;
            try { c = await listener.GetContextAsync(); } catch (Exception) { return; }
            byte[] body;
            lock (files) files.TryGetValue(c.Request.Url.AbsolutePath.TrimStart('/'), out body);
            c.Response.StatusCode = body == null ? 404 : 200;
            if (body != null && c.Request.HttpMethod != "HEAD") c.Response.OutputStream.Write(body, 0, body.Length);
            c.Response.Close();
        }
    }

    public void Dispose() { listener.Close(); }
}
