// A stand-in written for this project: the maker's product server (downloads.example and
// geocoder.example) can't be had, so this small HttpListener server on 127.0.0.1 plays its part.
// The program reaches it when TORNEREN_SERVER holds its base address (Program.Redirect).
//   GET /status/                        SoftwareStatus JSON; sign-in by the lanvedor-* headers
//   GET /data/?key=<version>&filter=ds!!sl;ds!!sl   product archive (manifest.json + those parts)
//   GET /data/?key=<summary level id>   boundary archive of the level
//   GET /data/?update                   update.zip holding update.cmd
//   GET /lookup/?address=...            geocoder reply
//   GET /help/                          help page
// Every reply carries Content-Length. Credentials, when sent, are checked on every request: an unknown
// user or a wrong password gets 401; no user header is an anonymous caller (no purchases).

using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace ProductServer;

public sealed class Server : IDisposable
{
    private const string HDR_USER_NAME = "lanvedor-user-name";
    private const string HDR_USER_PWD = "lanvedor-user-pwd";
    private const string HDR_PWD_HASH = "lanvedor-pwd-hash";

    private readonly HttpListener listener = new();
    private readonly object buildLock = new();
    private Catalog? catalog;
    private volatile ContentBuild? build;
    private int revision;
    private Thread? loop;

    /// <param name="port">The loopback port to listen on.</param>
    /// <param name="contentDir">The folder of the text sources; null = the Content folder beside this assembly.</param>
    public Server(int port, string? contentDir = null)
    {
        Port = port;
        ContentDirectory = contentDir ?? DefaultContentDirectory;
    }

    public static string DefaultContentDirectory
        => Path.Combine(Path.GetDirectoryName(typeof(Server).Assembly.Location) ?? ".", "Content");

    public int Port { get; }
    public string ContentDirectory { get; }

    /// <summary>The base address to put in TORNEREN_SERVER, e.g. http://127.0.0.1:8765/.</summary>
    public string BaseAddress => $"http://127.0.0.1:{Port}/";

    /// <summary>The program version the status reports as current; null = catalog.json's currentVersion.</summary>
    public string? CurrentVersion { get; set; }

    /// <summary>
    /// The data revision served (0 = the content as written). Each revision changes the data and the boundaries,
    /// so the archives' sizes change and installed products show as Obsolete. Setting it on a started server
    /// rebuilds the content before it returns.
    /// </summary>
    public int Revision
    {
        get => revision;
        set
        {
            if (value < 0)
                throw new ArgumentOutOfRangeException(nameof(value), "A revision is 0 or more.");
            lock (buildLock)
            {
                revision = value;
                if (catalog != null)
                    build = new ContentBuild(catalog, value);
            }
        }
    }

    /// <summary>Where each request is logged; null = nowhere.</summary>
    public TextWriter? Log { get; set; }

    /// <summary>A loopback port nobody listens on now.</summary>
    public static int FreePort()
    {
        var l = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    /// <summary>Reads the content, builds everything served and starts listening.</summary>
    public void Start()
    {
        lock (buildLock)
        {
            catalog = new Catalog(ContentDirectory);
            build = new ContentBuild(catalog, revision);
        }
        listener.Prefixes.Add(BaseAddress);
        listener.Start();
        loop = new Thread(Listen) { IsBackground = true, Name = "ProductServer" };
        loop.Start();
    }

    public void Dispose()
    {
        if (listener.IsListening)
            listener.Stop();
        listener.Close();
        loop?.Join(2000);
    }

    private void Listen()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = listener.GetContext();
            }
            catch (Exception) when (!listener.IsListening)
            {
                break;
            }
            catch (HttpListenerException)
            {
                continue;
            }
            ThreadPool.QueueUserWorkItem(_ => Handle(context));
        }
    }

    private void Handle(HttpListenerContext context)
    {
        var request = context.Request;
        Reply reply;
        try
        {
            reply = Route(request);
        }
        catch (Exception ex)
        {
            reply = Reply.Text(500, ex.Message);
        }
        try
        {
            var response = context.Response;
            response.StatusCode = reply.Status;
            response.ContentType = reply.ContentType;
            response.ContentLength64 = reply.Body.LongLength;
            response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
            response.Close();
        }
        catch (Exception ex)
        {
            Log?.WriteLine($"{request.HttpMethod} {request.Url?.PathAndQuery}: reply failed: {ex.Message}");
            return;
        }
        Log?.WriteLine($"{request.HttpMethod} {request.Url?.PathAndQuery} -> {reply.Status} ({reply.Body.Length} bytes)");
    }

    private Reply Route(HttpListenerRequest request)
    {
        var content = build ?? throw new InvalidOperationException("Not started.");
        if (request.HttpMethod != "GET")
            return Reply.Text(405, "Only GET is served.");
        if (!Authenticate(request, out var user))
            return Reply.Text(401, "The user name or password is not valid.");
        string path = (request.Url?.AbsolutePath ?? "/").TrimEnd('/').ToLowerInvariant();
        var query = ParseQuery(request.Url?.Query ?? string.Empty);
        return path switch
        {
            "/status" => Status(content, user),
            "/data" => Data(content, query),
            "/lookup" => Lookup(query),
            "/help" => new Reply(200, "text/html; charset=utf-8", Encoding.UTF8.GetBytes(catalog!.HelpPage)),
            _ => Reply.Text(404, "Not found.")
        };
    }

    private Reply Status(ContentBuild content, UserSource? user)
        => Reply.Json(new SoftwareStatus(CurrentVersion ?? catalog!.Source.currentVersion, content.News, content.Editions,
            content.SummaryLevels, user?.purchasedProducts ?? []));

    private static Reply Data(ContentBuild content, Dictionary<string, string> query)
    {
        if (query.ContainsKey("update"))
            return Reply.Zip(content.UpdateZip);
        if (!query.TryGetValue("key", out var key) || key.Length == 0)
            return Reply.Text(400, "No key.");
        if (query.TryGetValue("filter", out var filter))
        {
            if (filter.Trim().Length == 0)
                return Reply.Text(400, "The filter names no part.");
            var product = content.FindProduct(key, filter);
            return product is null ? Reply.Text(404, $"No product {key} with parts {filter}.") : Reply.Zip(product);
        }
        return content.Maps.TryGetValue(key, out var map) ? Reply.Zip(map) : Reply.Text(404, $"No map for {key}.");
    }

    /// <summary>
    /// The geocoder, read by RequestHost.FindAddress (GeocodingResult): {"error":null,"lat","lon","matchedAddress"}, or
    /// {"error":"..."} for an address it does not know. Looks the address up in addresses.csv by its address or matched address, ignoring case and runs of spaces.
    /// </summary>
    private Reply Lookup(Dictionary<string, string> query)
    {
        string address = Normalize(query.TryGetValue("address", out var a) ? a : string.Empty);
        if (address.Length == 0)
            return Reply.Json(new GeocodingError("No address was given."));
        var found = catalog!.Addresses.FirstOrDefault(r => string.Equals(Normalize(r.address), address, StringComparison.OrdinalIgnoreCase)
            || string.Equals(Normalize(r.matchedAddress), address, StringComparison.OrdinalIgnoreCase));
        return found is null
            ? Reply.Json(new GeocodingError($"The address \"{address}\" was not found."))
            : Reply.Json(new GeocodingResult(null, found.lat, found.lon, found.matchedAddress));
    }

    private static string Normalize(string s) => string.Join(" ", s.Split((char[])[' ', '\t'], StringSplitOptions.RemoveEmptyEntries));

    /// <summary>
    /// No user header: anonymous. Otherwise the user must be known and send either its password (at log-in) or the
    /// lowercase hex SHA-256 of UTF-8 "user:password" (later requests; the user as sent).
    /// </summary>
    private bool Authenticate(HttpListenerRequest request, out UserSource? user)
    {
        user = null;
        string? name = request.Headers[HDR_USER_NAME];
        if (string.IsNullOrEmpty(name))
            return true;
        name = Uri.UnescapeDataString(name);
        user = catalog!.Users.FirstOrDefault(u => string.Equals(u.name, name, StringComparison.OrdinalIgnoreCase));
        if (user is null)
            return false;
        if (request.Headers[HDR_USER_PWD] is string pwd)
            return Uri.UnescapeDataString(pwd) == user.password;
        if (request.Headers[HDR_PWD_HASH] is string hash)
            return string.Equals(hash, HashPassword(name, user.password), StringComparison.OrdinalIgnoreCase);
        return false;
    }

    public static string HashPassword(string user, string password)
    {
        using var sha = SHA256.Create();
        return string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(user + ":" + password)).Select(b => b.ToString("x2")));
    }

    /// <summary>
    /// name=value pairs split at '&amp;'; a name without '=' (as in ?update) gets an empty value. '+' reads as a space.
    /// </summary>
    private static Dictionary<string, string> ParseQuery(string query)
    {
        var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        foreach (var pair in query.TrimStart('?').Split(['&'], StringSplitOptions.RemoveEmptyEntries))
        {
            int eq = pair.IndexOf('=');
            string Decode(string s) => Uri.UnescapeDataString(s.Replace('+', ' '));
            result[Decode(eq < 0 ? pair : pair.Substring(0, eq))] = eq < 0 ? string.Empty : Decode(pair.Substring(eq + 1));
        }
        return result;
    }

    private sealed record Reply(int Status, string ContentType, byte[] Body)
    {
        public static Reply Text(int status, string text) => new(status, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes(text));
        public static Reply Json<T>(T value) => new(200, "application/json; charset=utf-8", JsonSerializer.SerializeToUtf8Bytes(value));
        public static Reply Zip(byte[] zip) => new(200, "application/zip", zip);
    }
}
