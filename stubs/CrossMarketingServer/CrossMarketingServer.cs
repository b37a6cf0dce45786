// Stand-in for the cross-marketing server the game asks on start: an HTTP server on 127.0.0.1
// (a free port chosen at Start) that answers the form POST of game_id at /get_url with JSON
// naming an image on this server (game_img) and a market URL (game_android_url), and serves that
// image, a 1x1 white PNG. ReceivedGameIds records the game_id of each request.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

public class CrossMarketingServer : IDisposable
{
    public const string MarketUrl = "market://details?id=com.example.crossgame";

    private static readonly byte[] Png =
    {
        0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0x00, 0x00, 0x00, 0x0D, 0x49, 0x48, 0x44, 0x52,
        0x00, 0x00, 0x00, 0x01, 0x00, 0x00, 0x00, 0x01, 0x08, 0x02, 0x00, 0x00, 0x00, 0x90, 0x77, 0x53,
        0xDE, 0x00, 0x00, 0x00, 0x0C, 0x49, 0x44, 0x41, 0x54, 0x78, 0x9C, 0x63, 0xF8, 0xFF, 0xFF, 0x3F,
        0x00, 0x05, 0xFE, 0x02, 0xFE, 0x0D, 0xEF, 0x46, 0xB8, 0x00, 0x00, 0x00, 0x00, 0x49, 0x45, 0x4E,
        0x44, 0xAE, 0x42, 0x60, 0x82
    };

    private readonly List<string> receivedGameIds = new List<string>();
    private HttpListener listener;

    // "http://127.0.0.1:PORT/" once started.
    public string BaseUrl { get; private set; }

    public string GetUrl
    {
        get { return BaseUrl + "get_url"; }
    }

    public string ImageUrl
    {
        get { return BaseUrl + "image.png"; }
    }

    public string[] ReceivedGameIds
    {
        get { lock (receivedGameIds) { return receivedGameIds.ToArray(); } }
    }

    public string Start()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();

        BaseUrl = "http://127.0.0.1:" + port + "/";
        listener = new HttpListener();
        listener.Prefixes.Add(BaseUrl);
        listener.Start();
        Task.Run(Serve);
        return BaseUrl;
    }

    public void Stop()
    {
        if (listener != null)
        {
            listener.Close();
            listener = null;
        }
    }

    public void Dispose()
    {
        Stop();
    }

    private async Task Serve()
    {
        HttpListener current = listener;
        while (true)
        {
            HttpListenerContext context;
            try
            {
                context = await current.GetContextAsync();
            }
            catch (Exception)
            {
                return; // the listener was closed
            }
            Answer(context);
        }
    }

    private void Answer(HttpListenerContext context)
    {
        HttpListenerRequest request = context.Request;
        HttpListenerResponse response = context.Response;
        string path = request.Url.AbsolutePath;

        if (request.HttpMethod == "POST" && path == "/get_url")
        {
            string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
            string gameId = System.Web.HttpUtility.ParseQueryString(body)["game_id"];
            if (gameId == null)
            {
                Send(response, 400, "text/plain", Encoding.UTF8.GetBytes("game_id missing"));
                return;
            }
            lock (receivedGameIds)
            {
                receivedGameIds.Add(gameId);
            }
            string json = JsonSerializer.Serialize(new Dictionary<string, string>
            {
                { "game_img", ImageUrl },
                { "game_android_url", MarketUrl }
            });
            Send(response, 200, "application/json", Encoding.UTF8.GetBytes(json));
        }
        else if (request.HttpMethod == "GET" && path == "/image.png")
        {
            Send(response, 200, "image/png", Png);
        }
        else
        {
            Send(response, 404, "text/plain", Encoding.UTF8.GetBytes("not found"));
        }
    }

    private static void Send(HttpListenerResponse response, int status, string contentType, byte[] body)
    {
        response.StatusCode = status;
        response.ContentType = contentType;
        response.ContentLength64 = body.Length;
        response.OutputStream.Write(body, 0, body.Length);
        response.Close();
    }
}
