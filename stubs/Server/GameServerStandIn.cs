// Stand-in for the game's server (what the SDK's RequestHandler calls): listens on 127.0.0.1 at a free
// port and answers each request path (without the leading '/' and the query, e.g. "liveops/get")
// with the JSON the run gives for it (SetRoute / LoadRoutes); an unknown path gets 404 and
// {"error":"not found"}. Each request is recorded in Posted as (path, body). Requests are answered
// on a background thread, so a caller waiting synchronously on the main thread gets its answer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;

public class GameServerStandIn : IDisposable
{
    private readonly Dictionary<string, string> routes = new Dictionary<string, string>();
    private HttpListener listener;
    private Thread thread;

    /// <summary>Every request received, in order (lock the list to read it while requests run).</summary>
    public List<(string path, string body)> Posted { get; } = new List<(string path, string body)>();

    public string BaseUrl { get; private set; }

    /// <summary>Starts listening and returns the base URL, http://127.0.0.1:PORT/.</summary>
    public string Start()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();

        BaseUrl = "http://127.0.0.1:" + port + "/";
        listener = new HttpListener();
        listener.Prefixes.Add(BaseUrl);
        listener.Start();
        thread = new Thread(Serve) { IsBackground = true, Name = "GameServerStandIn" };
        thread.Start();
        return BaseUrl;
    }

    /// <summary>The JSON answered for the path ("liveops/get" or "/liveops/get").</summary>
    public void SetRoute(string path, string json)
    {
        lock (routes)
        {
            routes[Normalize(path)] = json;
        }
    }

    /// <summary>Routes from a JSON object (its text or a file holding it): path -> answer.</summary>
    public void LoadRoutes(string jsonFileOrText)
    {
        string text = File.Exists(jsonFileOrText) ? File.ReadAllText(jsonFileOrText) : jsonFileOrText;
        using (JsonDocument document = JsonDocument.Parse(text))
        {
            foreach (JsonProperty route in document.RootElement.EnumerateObject())
            {
                SetRoute(route.Name, route.Value.GetRawText());
            }
        }
    }

    public void Stop()
    {
        if (listener == null)
        {
            return;
        }
        listener.Close();
        listener = null;
        thread.Join(1000);
    }

    public void Dispose()
    {
        Stop();
    }

    private static string Normalize(string path)
    {
        return path.Trim('/');
    }

    private void Serve()
    {
        HttpListener current = listener;
        while (current.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = current.GetContext();
            }
            catch (Exception ex) when (ex is HttpListenerException || ex is ObjectDisposedException || ex is InvalidOperationException)
            {
                return;
            }
            try
            {
                Answer(context);
            }
            catch (Exception ex) when (ex is HttpListenerException || ex is IOException || ex is ObjectDisposedException)
            {
                // The client went away, or Stop closed the listener meanwhile; nothing to answer.
            }
        }
    }

    private void Answer(HttpListenerContext context)
    {
        string path = Normalize(Uri.UnescapeDataString(context.Request.Url.AbsolutePath));
        string body;
        using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
        {
            body = reader.ReadToEnd();
        }
        lock (Posted)
        {
            Posted.Add((path, body));
        }

        string answer;
        bool found;
        lock (routes)
        {
            found = routes.TryGetValue(path, out answer);
        }
        if (!found)
        {
            answer = "{\"error\":\"not found\"}";
        }
        byte[] bytes = Encoding.UTF8.GetBytes(answer);
        context.Response.StatusCode = found ? 200 : 404;
        context.Response.ContentType = "application/json; charset=utf-8";
        context.Response.ContentLength64 = bytes.Length;
        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        context.Response.OutputStream.Close();
    }
}
