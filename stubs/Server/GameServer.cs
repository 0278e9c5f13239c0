// Stands in for the game's web service: an HttpListener on loopback that answers the form posts of
// Web.cs (receiver.php for API methods, version.php for the updater), serves map thumbnails and the
// installer download. Also usable in-process by tests (Start/Stop/Port, Call, the test-only hooks).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web;

namespace WebService;

public partial class GameServer : IDisposable
{
    public const string ReceiverPath = "/buildercraft/server/receiver.php";
    public const string VersionPath = "/buildercraft/server/version.php";
    public const string ThumbnailsPath = "/buildercraft/thumbnails/";
    public const string DownloadsPath = "/buildercraft/downloads/";

    readonly object gate = new();
    HttpListener listener;

    /// <summary>The catalogue and configuration (from catalogue.json); a test may change it.</summary>
    public Catalogue Catalogue { get; }
    /// <summary>The service's clock (local time); a test may replace it, e.g. to reach the next day.</summary>
    public Func<DateTimeOffset> Clock { get; set; } = () => DateTimeOffset.Now;
    /// <summary>Receives one line per request when set (the console program prints them).</summary>
    public Action<string> Log { get; set; }
    /// <summary>The port listened on (after Start).</summary>
    public int Port { get; private set; }
    public string Url => "http://localhost:" + Port;
    public bool IsRunning => listener?.IsListening ?? false;

    public GameServer(string cataloguePath = null)
    {
        Catalogue = Catalogue.Load(cataloguePath ?? Path.Combine(AppContext.BaseDirectory, "catalogue.json"));
        InitMethods();
    }

    /// <summary>Listens on http://localhost:port/ (and 127.0.0.1); port 0 picks a free loopback port.</summary>
    public void Start(int port = 0)
    {
        if (listener != null) throw new InvalidOperationException("The service is already started.");
        for (int attempt = 0; ; attempt++)
        {
            int p = port != 0 ? port : FreePort();
            var l = new HttpListener();
            l.Prefixes.Add($"http://localhost:{p}/");
            l.Prefixes.Add($"http://127.0.0.1:{p}/");
            try { l.Start(); listener = l; Port = p; break; }
            catch (HttpListenerException) when (port == 0 && attempt < 10) { l.Close(); }
        }
        var running = listener;
        Task.Run(async () =>
        {
            while (running.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = await running.GetContextAsync(); } catch { break; }
                _ = Task.Run(() => Serve(ctx));
            }
        });
    }

    public void Stop()
    {
        var l = listener;
        listener = null;
        if (l == null) return;
        try { l.Stop(); l.Close(); } catch (ObjectDisposedException) { }
    }

    public void Dispose() => Stop();

    static int FreePort()
    {
        var t = new TcpListener(IPAddress.Loopback, 0);
        t.Start();
        int port = ((IPEndPoint)t.LocalEndpoint).Port;
        t.Stop();
        return port;
    }

    // ---- in-process use by tests ----

    /// <summary>Answers one receiver.php form (fields ID, Token, method, ...) as the HTTP path does.</summary>
    public string Call(IDictionary<string, string> form)
    {
        lock (gate) return Dispatch(new Dictionary<string, string>(form));
    }

    /// <summary>Signs up an account as account.signUp does; null when the nickname is empty, invalid or taken.</summary>
    public Account CreateAccount(string nickname, string password)
    {
        lock (gate) return SignUpAccount(nickname, password, out _);
    }

    /// <summary>Runs <paramref name="edit"/> on the account with that ID or nickname, under the service's lock.</summary>
    public bool EditAccount(string idOrNickname, Action<Account> edit)
    {
        lock (gate)
        {
            var a = FindAccount(idOrNickname) ?? ByNickname(idOrNickname);
            if (a == null) return false;
            edit(a);
            return true;
        }
    }

    /// <summary>Test-only: the billing platform's notice that a bank pack was paid for. Credits the
    /// pack's coins and emeralds. The service never calls this itself: web payments stay unpaid.</summary>
    public bool PayBankItem(string accountId, string bankItemId)
    {
        lock (gate)
        {
            var offer = Catalogue.Bank.Find(b => b.ID == bankItemId);
            if (offer == null || !accounts.TryGetValue(accountId ?? "", out var a)) return false;
            a.Coins += offer.Coins;
            a.Emeralds += offer.Emeralds;
            return true;
        }
    }

    /// <summary>Test-only: the billing platform's notice that a subscription was paid for; it is
    /// active for its Period in days (added to any time left). The service never calls this itself.</summary>
    public bool PaySubscription(string accountId, string subscriptionId)
    {
        lock (gate)
        {
            var offer = Catalogue.SubscriptionItems.Find(s => s.ID == subscriptionId);
            if (offer == null || !accounts.TryGetValue(accountId ?? "", out var a)) return false;
            long now = Clock().ToUnixTimeSeconds();
            a.Subscriptions.TryGetValue(offer.ID, out var until);
            a.Subscriptions[offer.ID] = Math.Max(until, now) + offer.Period * 86400L;
            return true;
        }
    }

    /// <summary>The bug reports received so far (a copy).</summary>
    public List<BugRecord> BugReports { get { lock (gate) return bugs.ToList(); } }

    // ---- HTTP ----

    void Serve(HttpListenerContext ctx)
    {
        var req = ctx.Request;
        string path = req.Url.AbsolutePath, origin = req.Url.GetLeftPart(UriPartial.Authority);
        int status = 200;
        string type = "text/plain; charset=utf-8";
        byte[] body;
        try
        {
            if (path == ReceiverPath)
            {
                var form = ReadForm(req);
                string reply;
                lock (gate) reply = Dispatch(form);
                body = Encoding.UTF8.GetBytes(reply);
                if (reply.StartsWith("{") || reply.StartsWith("[")) type = "application/json; charset=utf-8";
                form.TryGetValue("method", out var method);
                Log?.Invoke($"{method} -> {(reply.Length > 100 ? reply.Substring(0, 100) + "..." : reply)}");
            }
            else if (path == VersionPath)
            {
                lock (gate) body = Encoding.UTF8.GetBytes(VersionInfo(origin));
                type = "application/json; charset=utf-8";
                Log?.Invoke("version -> " + Catalogue.Release.Version);
            }
            else if (path.StartsWith(ThumbnailsPath) && (body = Thumbnail(path.Substring(ThumbnailsPath.Length))) != null)
                type = "image/png";
            else if (path.StartsWith(DownloadsPath) && (body = Installer(path.Substring(DownloadsPath.Length))) != null)
                type = "application/octet-stream";
            else { status = 404; body = Encoding.UTF8.GetBytes("Not found"); }
        }
        catch (Exception e)
        {
            status = 500;
            body = Encoding.UTF8.GetBytes(e.GetType().Name + ": " + e.Message);
            Log?.Invoke(e.ToString());
        }
        try
        {
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = type;
            ctx.Response.ContentLength64 = body.Length;
            ctx.Response.OutputStream.Write(body, 0, body.Length);
            ctx.Response.Close();
        }
        catch (Exception) { /* the client went away */ }
    }

    byte[] Thumbnail(string file)
    {
        lock (gate)
            return file.EndsWith(".png") && int.TryParse(file[..^4], out var id) && maps.TryGetValue(id, out var m) ? m.Thumbnail : null;
    }

    /// <summary>The newest release's installer: a small file that names its version.</summary>
    byte[] Installer(string file)
    {
        lock (gate)
            return file != "" && file == Catalogue.Release.Installer
                ? Encoding.UTF8.GetBytes($"Installer stand-in for version {Catalogue.Release.Version}\n") : null;
    }

    /// <summary>Form fields of a POST (url-encoded or multipart) plus any query-string fields.</summary>
    static Dictionary<string, string> ReadForm(HttpListenerRequest req)
    {
        var d = new Dictionary<string, string>();
        foreach (string k in req.QueryString) if (k != null) d[k] = req.QueryString[k];
        if (!req.HasEntityBody) return d;
        byte[] body;
        using (var ms = new MemoryStream()) { req.InputStream.CopyTo(ms); body = ms.ToArray(); }
        string type = req.ContentType ?? "";
        int b = type.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
        if (type.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase) && b >= 0)
        {
            string boundary = type.Substring(b + 9).Split(';')[0].Trim('"', ' ');
            string text = Encoding.Latin1.GetString(body);
            foreach (var part in text.Split("--" + boundary))
            {
                int h = part.IndexOf("\r\n\r\n");
                if (h < 0) continue;
                var name = Regex.Match(part.Substring(0, h), "name=(?:\"([^\"]*)\"|([^;\\s]+))");
                if (!name.Success) continue;
                string value = part.Substring(h + 4);
                if (value.EndsWith("\r\n")) value = value[..^2];
                d[name.Groups[1].Success ? name.Groups[1].Value : name.Groups[2].Value] = Encoding.UTF8.GetString(Encoding.Latin1.GetBytes(value));
            }
        }
        else
        {
            var q = HttpUtility.ParseQueryString(Encoding.UTF8.GetString(body), Encoding.UTF8);
            foreach (string k in q) if (k != null) d[k] = q[k];
        }
        return d;
    }
}
