// Stand-in for the game's time server: GET /time answers {"d": UTC now, "s": sha1-hex(d + key)}, as TimeClient checks it.
// Usage: dotnet run --project stubs/TimeServer -- <port> <key>   (bound to 127.0.0.1 only)
using System.Net;
using System.Security.Cryptography;
using System.Text;

if (args.Length < 2) { Console.Error.WriteLine("usage: TimeServer <port> <key>"); return 1; }
var listener = new HttpListener();
listener.Prefixes.Add($"http://127.0.0.1:{args[0]}/");
listener.Start();
Console.WriteLine($"listening on http://127.0.0.1:{args[0]}/time");
while (true)
{
    var ctx = listener.GetContext();
    var d = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss");
    var s = Convert.ToHexStringLower(SHA1.HashData(Encoding.UTF8.GetBytes(d + args[1])));
    var found = ctx.Request.HttpMethod == "GET" && ctx.Request.Url.AbsolutePath == "/time";
    var body = Encoding.UTF8.GetBytes(found ? $"{{\"d\":\"{d}\",\"s\":\"{s}\"}}" : "not found");
    ctx.Response.StatusCode = found ? 200 : 404;
    ctx.Response.ContentType = "application/json";
    ctx.Response.OutputStream.Write(body);
    ctx.Response.Close();
}
