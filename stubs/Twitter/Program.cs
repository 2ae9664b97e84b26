// Stand-in for the Twitter API v1 user timeline (GET /1/statuses/user_timeline.xml), which can't be reached from here.
// Serves the statuses of the data file statuses.xml on 127.0.0.1, at the port given on the command line:
// a user's statuses only, newest first, paged by page and count; an unknown user answers 404.
using System.Globalization;
using System.Net;
using System.Text;
using System.Xml.Linq;

if (args.Length < 1 || !int.TryParse(args[0], out int port))
{
    Console.Error.WriteLine("usage: TwitterStub PORT [statuses.xml]");
    return 2;
}

string dataFile = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "statuses.xml");
XElement[] statuses = XDocument.Load(dataFile).Root!.Elements("status").ToArray();

var listener = new HttpListener();
listener.Prefixes.Add($"http://127.0.0.1:{port}/");
listener.Start();
Console.WriteLine($"Twitter stand-in listening on http://127.0.0.1:{port}/");

while (true)
{
    HttpListenerContext context = listener.GetContext();
    try
    {
        Answer(context.Request, context.Response);
    }
    catch (Exception e)
    {
        Console.Error.WriteLine(e);
        context.Response.StatusCode = 500;
    }
    finally
    {
        context.Response.Close();
    }
}

void Answer(HttpListenerRequest request, HttpListenerResponse response)
{
    if (request.HttpMethod != "GET" || request.Url!.AbsolutePath != "/1/statuses/user_timeline.xml")
    {
        response.StatusCode = 404;
        return;
    }

    // Only screen_name picks the user; user_id, since_id and max_id, which the Twitter API also
    // accepted, are ignored.
    string screenName = request.QueryString["screen_name"] ?? "";
    int page = Math.Max(1, ParseOr(request.QueryString["page"], 1));
    // The count has no upper bound here, while the Twitter API limited it to 200.
    int count = Math.Max(1, ParseOr(request.QueryString["count"], 20));

    List<XElement> ofUser = statuses
        .Where(s => string.Equals((string?)s.Element("user")?.Element("screen_name"), screenName, StringComparison.OrdinalIgnoreCase))
        .ToList();
    if (ofUser.Count == 0)
    {
        response.StatusCode = 404;
        Write(response, new XElement("errors", new XElement("error", "Sorry, that page does not exist")));
        return;
    }

    IEnumerable<XElement> pageOfStatuses = ofUser
        .OrderByDescending(s => DateTimeOffset.ParseExact((string)s.Element("created_at")!, "ddd MMM dd HH:mm:ss zzz yyyy", CultureInfo.InvariantCulture))
        .Skip((page - 1) * count)
        .Take(count);
    Write(response, new XElement("statuses", new XAttribute("type", "array"), pageOfStatuses));
}

static int ParseOr(string? value, int fallback) => int.TryParse(value, out int parsed) ? parsed : fallback;

static void Write(HttpListenerResponse response, XElement body)
{
    byte[] bytes = Encoding.UTF8.GetBytes(new XDocument(new XDeclaration("1.0", "UTF-8", null), body).Declaration + "\n" + body);
    response.ContentType = "application/xml; charset=utf-8";
    response.ContentLength64 = bytes.Length;
    response.OutputStream.Write(bytes, 0, bytes.Length);
}
