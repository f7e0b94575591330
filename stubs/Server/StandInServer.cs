// Stand-in for the game's web servers (not their code): the rescue board (QuestController), the ad configuration
// (AdController) and the promo server (Promo), served on 127.0.0.1 as an HTTP proxy would, so a run points at it
// with http_proxy=http://127.0.0.1:PORT and the game keeps its URLs. Plain GET over HTTP/1.1, one request a connection.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// Serves each accepted connection on its own thread-pool task until Stop makes the pending accept
/// throw and ends the loop. Serve reads the request line and the Host header, and rebuilds an
/// absolute URL when the target is a bare path. Handle then picks the reply from the lowercased
/// host plus path, giving 404 for anything else. The rescue board is shared across connections
/// under a lock, and the file is rewritten after each accepted post or put. A get lists only
/// unrescued entries and skips the hash check. Port is set only by Start, so read it afterwards:
/// with port 0 the system chooses it.
/// </summary>
public class StandInServer
{
    // What the game's QuestController adds to a request before hashing it.
    public const string SecretKey = "YOUR_SECRET_KEY";
    public const string AdConfig = "1,1,1,10";
    public const string PromoImageUrl = "http://www.talvoria.com/app/promo_rogue.png";
    public const string PromoReply = "1,market://details?id=com.talvoria.puzzlecastle," + PromoImageUrl;
    // An 8x4 checked PNG.
    public static readonly byte[] PromoImage = Convert.FromBase64String(
        "iVBORw0KGgoAAAANSUhEUgAAAAgAAAAECAIAAAA8r+mnAAAAHUlEQVR42mM4YaMBRB9O2AARMpsBpwSmEISNUwIA2isyAYP4DjkAAAAASUVORK5CYII=");

    public class Rescue
    {
        public int Id;
        public string Request, Floor, Name, Level, Device;
        public bool Rescued;
    }

    private readonly TcpListener listener;
    private readonly string file;
    private readonly List<Rescue> board = new List<Rescue>();
    private int nextId = 1;

    public StandInServer(int port, string file = null)
    {
        listener = new TcpListener(IPAddress.Loopback, port);
        this.file = file;
        if (file != null && File.Exists(file))
            LoadBoard();
    }

    public int Port { get; private set; }

    public List<Rescue> Board { get { lock (board) return new List<Rescue>(board); } }

    public void Start()
    {
        listener.Start();
        Port = ((IPEndPoint)listener.LocalEndpoint).Port;
        Task.Run(AcceptLoop);
    }

    public void Stop()
    {
        listener.Stop();
    }

    private async Task AcceptLoop()
    {
        while (true)
        {
            TcpClient client;
            try
            {
                client = await listener.AcceptTcpClientAsync();
            }
            catch (Exception)
            {
                return; // stopped
            }
            _ = Task.Run(() => Serve(client));
        }
    }

    private void Serve(TcpClient client)
    {
        using (client)
        {
            try
            {
                NetworkStream stream = client.GetStream();
                stream.ReadTimeout = 10000;
                string requestLine = ReadLine(stream);
                string host = null;
                string line;
                while (!string.IsNullOrEmpty(line = ReadLine(stream)))
                {
                    if (line.StartsWith("Host:", StringComparison.OrdinalIgnoreCase))
                        host = line.Substring(5).Trim();
                }
                string[] parts = (requestLine ?? string.Empty).Split(' ');
                int status = 400;
                string type = "text/plain";
                byte[] body = new byte[0];
                if (parts.Length == 3 && parts[0] != "GET")
                    status = 405;
                else if (parts.Length == 3)
                {
                    Uri uri;
                    string target = parts[1].StartsWith("http://", StringComparison.OrdinalIgnoreCase) ? parts[1] : "http://" + host + parts[1];
                    if (Uri.TryCreate(target, UriKind.Absolute, out uri))
                        body = Handle(uri, out status, ref type);
                }
                string head = "HTTP/1.1 " + status + " " + (status == 200 ? "OK" : status == 404 ? "Not Found" : status == 403 ? "Forbidden" : status == 405 ? "Method Not Allowed" : "Bad Request")
                    + "\r\nContent-Type: " + type + "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n";
                byte[] h = Encoding.ASCII.GetBytes(head);
                stream.Write(h, 0, h.Length);
                stream.Write(body, 0, body.Length);
            }
            catch (Exception)
            {
            }
        }
    }

    private static string ReadLine(Stream s)
    {
        StringBuilder sb = new StringBuilder();
        int b;
        while ((b = s.ReadByte()) >= 0 && b != '\n')
        {
            if (b != '\r')
                sb.Append((char)b);
            if (sb.Length > 16384)
                throw new IOException("line too long");
        }
        return b < 0 && sb.Length == 0 ? null : sb.ToString();
    }

    private byte[] Handle(Uri uri, out int status, ref string type)
    {
        status = 200;
        string where = uri.Host.ToLowerInvariant() + uri.AbsolutePath;
        Dictionary<string, string> q = Query(uri.Query);
        switch (where)
        {
            case "www.rescue-server.example/roguerequest.php":
                string reply = RescueBoard(q);
                if (reply == null)
                {
                    status = 403;
                    reply = string.Empty;
                }
                return Encoding.UTF8.GetBytes(reply);
            case "www.adserver.example/app/adctrl.php":
                return Encoding.UTF8.GetBytes(AdConfig);
            case "www.talvoria.com/app/promo.php":
                return Encoding.UTF8.GetBytes(PromoReply);
            case "www.talvoria.com/app/promo_rogue.png":
                type = "image/png";
                return PromoImage;
        }
        status = 404;
        return new byte[0];
    }

    // method=post|get|put|check, as QuestController sends them; null means a refused request (bad hash or id).
    private string RescueBoard(Dictionary<string, string> q)
    {
        string method = Get(q, "method");
        string request = Get(q, "request");
        bool hashOk = Get(q, "hash") == Md5Sum(request + SecretKey);
        lock (board)
        {
            if (method == "get")
            {
                StringBuilder sb = new StringBuilder();
                foreach (Rescue r in board)
                {
                    if (!r.Rescued)
                        sb.Append(r.Id).Append('\t').Append(r.Request).Append('\t').Append(r.Floor).Append('\t')
                          .Append(r.Name).Append('\t').Append(r.Level).Append('\t').Append(r.Device).Append('\n');
                }
                return sb.ToString();
            }
            if (!hashOk || request == string.Empty)
                return null;
            if (method == "post")
            {
                int floor, level;
                if (!int.TryParse(Get(q, "l"), out floor) || !int.TryParse(Get(q, "hl"), out level))
                    return null;
                Rescue r = new Rescue {
                    Id = nextId++, Request = Clean(request), Floor = floor.ToString(), Name = Clean(Get(q, "hn")),
                    Level = level.ToString(), Device = Clean(Get(q, "did"))
                };
                board.Add(r);
                SaveBoard();
                return r.Id.ToString();
            }
            Rescue found = Find(method == "put" ? Get(q, "qid") : Get(q, "id"), request);
            if (method == "put")
            {
                if (found == null)
                    return null;
                found.Rescued = true;
                SaveBoard();
                return "1";
            }
            if (method == "check")
                return found != null && found.Rescued ? "1" : "0";
        }
        return null;
    }

    private Rescue Find(string id, string request)
    {
        return board.Find(r => r.Id.ToString() == id && r.Request == request);
    }

    private static string Get(Dictionary<string, string> q, string key)
    {
        string v;
        return q.TryGetValue(key, out v) ? v : string.Empty;
    }

    private static string Clean(string s)
    {
        return s.Replace('\t', ' ').Replace('\n', ' ').Replace('\r', ' ');
    }

    private static Dictionary<string, string> Query(string query)
    {
        Dictionary<string, string> q = new Dictionary<string, string>();
        foreach (string pair in query.TrimStart('?').Split('&'))
        {
            int eq = pair.IndexOf('=');
            if (eq > 0)
                q[WebUtility.UrlDecode(pair.Substring(0, eq))] = WebUtility.UrlDecode(pair.Substring(eq + 1));
        }
        return q;
    }

    // As QuestController.Md5Sum: lowercase hex MD5 of the UTF-8 bytes.
    public static string Md5Sum(string s)
    {
        return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(s))).ToLowerInvariant();
    }

    // File: one request a line, id TAB request TAB floor TAB name TAB level TAB device TAB rescued(0/1).
    private void SaveBoard()
    {
        if (file == null)
            return;
        StringBuilder sb = new StringBuilder();
        foreach (Rescue r in board)
            sb.Append(string.Join("\t", r.Id, r.Request, r.Floor, r.Name, r.Level, r.Device, r.Rescued ? "1" : "0")).Append('\n');
        File.WriteAllText(file, sb.ToString());
    }

    private void LoadBoard()
    {
        foreach (string line in File.ReadAllLines(file))
        {
            string[] f = line.Split('\t');
            int id;
            if (f.Length < 7 || !int.TryParse(f[0], out id))
                continue;
            board.Add(new Rescue { Id = id, Request = f[1], Floor = f[2], Name = f[3], Level = f[4], Device = f[5], Rescued = f[6] == "1" });
            nextId = Math.Max(nextId, id + 1);
        }
    }

    // StandInServer [port (0 = a free one)] [board file]: prints the port, then serves until stopped.
    public static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 0;
        StandInServer server = new StandInServer(port, args.Length > 1 ? args[1] : null);
        server.Start();
        Console.WriteLine(server.Port);
        Console.Out.Flush();
        ManualResetEvent stop = new ManualResetEvent(false);
        Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
        AppDomain.CurrentDomain.ProcessExit += (s, e) => stop.Set();
        stop.WaitOne();
        server.Stop();
    }
}
