// Stand-in for the two outside servers that LMSJoiner drives and that can't be had here: the
// university LMS (lms.university.example: two-step login and course pages) and the virtual
// classroom (campus.perculus8.example), plus another video meeting's page (meet.university.example).
// It serves them all over HTTPS on 127.0.0.1 and tells them apart by the Host header.
// Arguments: <student ID> <password> <lesson start HH:mm, today> [classroom|meeting] [port]
using System.Globalization;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

string studentId = args[0];
string password = args[1];
DateTime lessonStart = DateTime.ParseExact(args[2], "HH:mm", CultureInfo.InvariantCulture);
bool classroom = args.Length < 4 || args[3] != "meeting";
int port = args.Length < 5 ? 8443 : int.Parse(args[4]);
string session = Guid.NewGuid().ToString("N");

using RSA key = RSA.Create(2048);
CertificateRequest request = new CertificateRequest("CN=lms.university.example", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
X509Certificate2 certificate = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(30));

WebApplicationBuilder builder = WebApplication.CreateBuilder();
builder.Logging.ClearProviders();
builder.WebHost.ConfigureKestrel(kestrel => kestrel.Listen(IPAddress.Loopback, port, listen => listen.UseHttps(certificate)));
WebApplication app = builder.Build();

IResult Page(string body) => Results.Content("<!DOCTYPE html><html><body>" + body + "</body></html>", "text/html; charset=utf-8");

string loginForm = "<form method='post' action='/Account/LoginBefore'><input id='UserName' name='UserName'><button id='btnLoginName'>Next</button></form>";

const string lms = "lms.university.example";
app.MapGet("/Account/LoginBefore", () => Page(loginForm)).RequireHost(lms);
app.MapPost("/Account/LoginBefore", (HttpRequest http) => Page("<form method='post' action='/Account/Login'><input type='hidden' name='UserName' value='"
    + WebUtility.HtmlEncode(http.Form["UserName"]) + "'><input id='Password' name='Password' type='password'><button id='btnLoginPass'>Log in</button></form>")).RequireHost(lms);
app.MapPost("/Account/Login", (HttpContext http) =>
{
    string id = http.Request.Form["UserName"].ToString();
    if (id != studentId || http.Request.Form["Password"] != password)
    {
        Console.WriteLine("login refused " + id);
        return Page(loginForm);
    }
    Console.WriteLine("login accepted " + id);
    http.Response.Cookies.Append("session", session);
    return Results.Redirect("/Home");
}).RequireHost(lms);
app.MapGet("/Home", () => Page("<h1>Welcome</h1>")).RequireHost(lms);
app.MapGet("/Activity/Index/{id}", (HttpRequest http, string id) =>
{
    if (http.Cookies["session"] != session)
    {
        return Results.Redirect("/Account/LoginBefore");
    }
    string status = DateTime.Now >= lessonStart ? "Başladı" : "Başlamadı";
    Console.WriteLine("viewed " + id + " " + status);
    string link = classroom ? "https://campus.perculus8.example/room/" + id : "https://meet.university.example/join/" + id;
    return Page("<div><a href='" + link + "' target='_blank'><h2>" + status + " " + args[2] + "</h2>Lesson</a></div>");
}).RequireHost(lms);

// The classroom shows its join button only after it has loaded, as a real one does.
app.MapGet("/room/{id}", (string id) => Page("<a class='join-button' href='/join/" + id + "' hidden><span>Join</span></a>"
    + "<script>setTimeout(() => document.querySelector('.join-button').hidden = false, 3000)</script>")).RequireHost("campus.perculus8.example");
app.MapGet("/join/{id}", (string id) =>
{
    Console.WriteLine("joined " + id);
    return Page("<h1>In the lesson</h1>");
}).RequireHost("campus.perculus8.example");

// The other meeting asks the browser to open its app through a custom link.
app.MapGet("/join/{id}", (string id) =>
{
    Console.WriteLine("meeting opened " + id);
    return Page("<script>location.href = 'meeting-app://join/" + id + "'</script>");
}).RequireHost("meet.university.example");

app.Start();
Console.WriteLine("listening on " + port);
app.WaitForShutdown();
