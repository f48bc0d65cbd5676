// Stand-in for the app's web service: serves /api/WebServices/<Method> (shared/notes/api.md) on 127.0.0.1.
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace JaldaVex.Backend;

public static class Program
{
    public static readonly JsonSerializerOptions Json = new()
    {
        IncludeFields = true,
        PropertyNameCaseInsensitive = true,
        NumberHandling = JsonNumberHandling.AllowReadingFromString | JsonNumberHandling.AllowNamedFloatingPointLiterals,
        Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
    };

    public static void Main(string[] args)
    {
        var app = Build(args);
        app.Start();
        Console.WriteLine("JaldaVex backend: " + string.Join(", ", app.Urls));
        app.WaitForShutdown();
    }

    /// <summary>
    /// Builds the app from command-line style arguments ("--urls", "http://127.0.0.1:5080"). The setting
    /// JALDAVEX_BACKEND_DATA (environment variable or "--JALDAVEX_BACKEND_DATA", "FILE") names the JSON file
    /// that keeps the state; without it the state lives in memory.
    /// </summary>
    public static WebApplication Build(string[] args)
    {
        var home = Path.GetDirectoryName(typeof(Program).Assembly.Location);
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = home });
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        var store = new Store(Path.Combine(home, "Data"), builder.Configuration["JALDAVEX_BACKEND_DATA"]);
        builder.Services.AddSingleton(store);
        var app = builder.Build();

        app.Map("/api/WebServices/{method}", (HttpContext context, string method) => Handle(store, context, method));
        app.MapGet("/Images/{name}", (string name) => store.Image(name) is { } bytes
            ? Results.File(bytes, name.EndsWith(".png") ? "image/png" : "image/jpeg")
            : Results.NotFound());
        return app;
    }

    /// <summary>Builds and starts the app on url (port 0 picks a free one; app.Urls then tells it); dispose or StopAsync it to stop.</summary>
    public static WebApplication Start(string url, string dataFile = null)
    {
        var args = new List<string> { "--urls", url };
        if (dataFile != null)
            args.AddRange(new[] { "--JALDAVEX_BACKEND_DATA", dataFile });
        var app = Build(args.ToArray());
        app.StartAsync().GetAwaiter().GetResult();
        return app;
    }

    /// <summary>Every answer is HTTP 200 with a WSResult; a refusal is Status=false with MessageForUser.</summary>
    static async Task Handle(Store store, HttpContext context, string method)
    {
        object result;
        try
        {
            var (input, file) = await Read(context.Request);
            lock (store)
            {
                result = new Api(store, context, input, file).Run(method);
                if (HttpMethods.IsPost(context.Request.Method) && method != "Log" && method != "LogApp")
                    store.Save();
            }
            result = new { Status = true, Object = result, HttpStatusCode = 200, MessageFromServer = "OK", MessageForUser = (string)null };
        }
        catch (Exception e)
        {
            result = new { Status = false, Object = (object)null, HttpStatusCode = 200, MessageFromServer = method + ": " + e.Message, MessageForUser = e is ApiError ? e.Message : "Richiesta non valida" };
        }
        await context.Response.WriteAsJsonAsync(result, Json);
    }

    /// <summary>The JSON a call carries (GET: sParamsIn; POST: the body) and the "file" part of an upload.</summary>
    static async Task<(JsonElement, byte[])> Read(HttpRequest request)
    {
        string text;
        if (request.HasFormContentType)
        {
            var form = await request.ReadFormAsync();
            if (form.Files["file"] is not { } part)
                return (default, null);
            using var bytes = new MemoryStream();
            await part.CopyToAsync(bytes);
            return (default, bytes.ToArray());
        }
        if (HttpMethods.IsGet(request.Method))
        {
            // The client appends its JSON escaped, as the only value: take everything after
            // "sParamsIn=" and decode %xx only, so a '+' stays a '+'.
            var query = request.QueryString.Value ?? string.Empty;
            int at = query.IndexOf("sParamsIn=", StringComparison.Ordinal);
            text = at < 0 ? null : Uri.UnescapeDataString(query.Substring(at + "sParamsIn=".Length));
        }
        else
        {
            using var reader = new StreamReader(request.Body);
            text = await reader.ReadToEndAsync();
        }
        return (string.IsNullOrWhiteSpace(text) ? default : JsonDocument.Parse(text).RootElement, null);
    }
}

/// <summary>A refusal shown to the user (MessageForUser).</summary>
public class ApiError(string message) : Exception(message);
