// Stand-in for the game's remote servers, a minimal-API web app on 127.0.0.1 (default port 5080,
// change it with --urls or ASPNETCORE_URLS). It answers only what the game calls:
//   GET  /api.php?method=getClientVars  the client settings (ServerDataController), read from
//        clientvars.json beside the app or the file named by the setting ClientVarsFile;
//   POST /api.php with method=install   the install report (Storm8CrossPromoController): success
//        when `sig` matches the posted fields, the install is then printed to the console and,
//        if the setting InstallsFile is given, appended to that file;
//   GET  a file of the folder files/, copied beside the app as clientvars.json is (the images the
//        client vars name, motdImage and xpImageURL; files/blank.png is a blank placeholder);
//   any other GET (any path, also proxy-style absolute-URI requests): 200 "OK", the reachability
//        probe of AdController (sent here through http_proxy).
using System.Security.Cryptography;
using System.Text;
using Microsoft.Extensions.FileProviders;

var builder = WebApplication.CreateBuilder(args);
if (string.IsNullOrEmpty(builder.Configuration["urls"]))
    builder.WebHost.UseUrls("http://127.0.0.1:5080");
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
var app = builder.Build();

string clientVarsFile = Path.GetFullPath(app.Configuration["ClientVarsFile"]
    ?? Path.Combine(AppContext.BaseDirectory, "clientvars.json"));
string installsFile = app.Configuration["InstallsFile"];
object installsLock = new object();
// The files are served before routing, so the catch-all "OK" below answers only the rest.
app.UseStaticFiles(new StaticFileOptions { FileProvider = new PhysicalFileProvider(Path.Combine(AppContext.BaseDirectory, "files")) });
app.UseRouting();

app.MapGet("/api.php", (HttpRequest request) =>
{
    if (request.Query["method"] != "getClientVars")
        return Results.Json(new { status = "error", message = "unknown method" });
    // Read on every request so the operators' file may change while the server runs.
    if (!File.Exists(clientVarsFile))
        return Results.Problem("client vars file not found: " + clientVarsFile);
    return Results.Text(File.ReadAllText(clientVarsFile), "application/json");
});

app.MapPost("/api.php", async (HttpRequest request) =>
{
    if (!request.HasFormContentType)
        return Results.Json(new { status = "error", message = "form expected" });
    var form = await request.ReadFormAsync();
    string Field(string name) => form[name].ToString();
    if (Field("method") != "install")
        return Results.Json(new { status = "error", message = "unknown method" });

    // Same string the game signs: escaped, upper-cased values, then the secret placeholder.
    string signed = string.Format("method={0}&mac={1}&asid={2}&adid={3}&advertisingId={4}",
        "install", EscapeURL(Field("mac")).ToUpper(), EscapeURL(Field("asid")).ToUpper(),
        EscapeURL(Field("adid")).ToUpper(), EscapeURL(Field("advertisingId")).ToUpper())
        + "SIGNING_SECRET_PLACEHOLDER";
    string expected = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(signed))).ToLowerInvariant();
    if (Field("sig") != expected)
        return Results.Json(new { status = "error", message = "invalid sig" });

    string line = string.Format("install {0:o} mac={1} asid={2} adid={3} advertisingId={4} points={5}",
        DateTime.UtcNow, Field("mac"), Field("asid"), Field("adid"), Field("advertisingId"), Field("points"));
    Console.WriteLine(line);
    if (!string.IsNullOrEmpty(installsFile))
        lock (installsLock)
            File.AppendAllText(installsFile, line + Environment.NewLine);
    return Results.Json(new { status = "success", message = "install recorded" });
});

app.MapGet("/{**path}", () => Results.Text("OK"));

app.Run();

// Unity's WWW.EscapeURL: UTF-8 bytes, space as '+', bytes outside printable ASCII and the
// characters below as %xx.
static string EscapeURL(string s)
{
    const string forbidden = "@&;:<>=?\"'/\\!#%+$,{}|^[]`";
    var sb = new StringBuilder();
    foreach (byte b in Encoding.UTF8.GetBytes(s))
    {
        if (b == ' ')
            sb.Append('+');
        else if (b < 32 || b > 126 || forbidden.IndexOf((char)b) >= 0)
            sb.Append('%').Append(b.ToString("x2"));
        else
            sb.Append((char)b);
    }
    return sb.ToString();
}
