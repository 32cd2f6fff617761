// The content server replacement: a small ASP.NET Core program that stands in for the app's content,
// account and search services, which can't be had here. It answers the calls the app's client code
// makes, in the shape it parses, from its own data folder, Data/: sign-in and users (users.json), the
// content lists, single assets and collections, file downloads with Range (files/), the search token,
// suggest and documents calls, and static images and the settings plist (static/). Tokens are
// HMAC-signed with the secret in server.json, so they outlive a restart.
// Start: dotnet run --project stubs/Server -- --urls http://127.0.0.1:5080 [--data DIR]
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Logging;

var builder = WebApplication.CreateBuilder(args);
if (string.IsNullOrEmpty(builder.Configuration["urls"]))
    builder.WebHost.UseUrls("http://127.0.0.1:5080");
builder.Logging.SetMinimumLevel(LogLevel.Warning).AddFilter("Microsoft.Hosting.Lifetime", LogLevel.Information);
var store = new Store(Path.GetFullPath(builder.Configuration["data"]
    ?? typeof(Store).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "DataDir").Value));
var app = builder.Build();

// Refit joins a base path that ends in '/' to a route that starts with '/', so "//" is folded to "/".
app.Use(async (ctx, next) =>
{
    ctx.Request.Path = new PathString(Regex.Replace(ctx.Request.Path.Value ?? "/", "/{2,}", "/"));
    await next();
    Console.WriteLine($"{ctx.Request.Method} {ctx.Request.Path}{ctx.Request.QueryString} -> {ctx.Response.StatusCode}");
});
var types = new FileExtensionContentTypeProvider();
types.Mappings[".plist"] = "application/x-plist";
app.UseStaticFiles(new StaticFileOptions { FileProvider = new PhysicalFileProvider(Path.Combine(store.Dir, "static")), ContentTypeProvider = types });
app.UseRouting();

// Sign-in (AuthenticationPath "auth/token/oauth2" under ApiDomain): Basic client credentials, then the
// user name (or e-mail) and password from the query.
app.MapGet("/api/auth/token/oauth2", (HttpRequest r) =>
{
    var client = store.Client(r);
    if (client == null) return Reply.ClientError();
    var q = r.Query;
    if (q["grant_type"] != "password" || string.IsNullOrEmpty(q["username"]) || string.IsNullOrEmpty(q["password"]))
        return Reply.Error(400, "invalid_request", "grant_type=password, username and password are required.");
    var user = store.FindUser(q["username"]);
    if (user == null || (string)user["password"] != q["password"])
        return Reply.Error(400, "invalid_grant", "The user name or password is incorrect.");
    if ((int?)user["active"] == 0)
        return Reply.Error(400, "invalid_user_state", "This account is not active.");
    var token = store.IssueToken((string)user["id"]);
    var body = store.UserJson(user, r);
    body["clientuser"] = new JsonObject { ["clientid"] = client, ["oauth2token"] = token, ["userid"] = (string)user["id"], ["creationdate"] = Reply.Date(DateTime.UtcNow) };
    return Reply.Json(new JsonObject { ["clientid"] = client, ["oauth2token"] = token, ["user"] = body });
});

// The check-user job: the signed-in user only; a user the data marks refused gets 403.
app.MapGet("/api/users/{id}", (HttpRequest r, string id) =>
{
    var me = store.Bearer(r, false);
    if (me == null) return Reply.TokenError();
    if ((string)me["id"] != id || (bool?)me["refused"] == true)
        return Reply.Error(403, "access_denied", "Access to this account is refused.");
    return Reply.Json(store.UserJson(me, r));
});

// Forgot password (at the host root): Basic client credentials; the reset mail is only logged.
app.MapPost("/forgot-password", (HttpRequest r) =>
{
    if (store.Client(r) == null) return Reply.ClientError();
    string name = r.Query["username"];
    if (string.IsNullOrWhiteSpace(name)) return Reply.Error(400, "invalid_request", "A user name or e-mail address is required.");
    var user = store.FindUser(name);
    if (user == null) return Reply.Error(404, "invalid_request", "No account has this user name or e-mail address.");
    Console.WriteLine($"forgot-password: reset mail for {user["username"]} to {user["email"]}, language {r.Query["currentLanguage"]}");
    return Results.NoContent();
});

// The content lists, the curated collections and single items (Bearer).
app.MapGet("/api/{list}", (HttpRequest r, HttpResponse resp, string list) =>
{
    if (store.Bearer(r, false) == null) return Reply.TokenError();
    var rows = store.List(list, r);
    return rows == null ? Reply.Error(404, "not_found", $"No list named {list}.") : Reply.Page(rows, r, resp);
});
app.MapGet("/api/collections/curated", (HttpRequest r, HttpResponse resp) =>
{
    if (store.Bearer(r, false) == null) return Reply.TokenError();
    var rows = store.Collections.Where(c => (bool?)c["curated"] == true)
        .OrderByDescending(c => (double?)c["weight"] ?? 0).Select(c => (JsonNode)store.CollectionJson(c.AsObject(), r));
    return Reply.Page(rows, r, resp);
});
app.MapGet("/api/collections/{id}", (HttpRequest r, string id) =>
{
    if (store.Bearer(r, false) == null) return Reply.TokenError();
    var c = store.Collections.FirstOrDefault(x => (string)x["id"] == id)?.AsObject();
    return c == null ? Reply.Error(404, "not_found", $"No collection {id}.") : Reply.Json(Reply.Select(store.CollectionJson(c, r), r.Query["select"]));
});
app.MapGet("/api/assets/{id}", (HttpRequest r, string id) =>
{
    if (store.Bearer(r, false) == null) return Reply.TokenError();
    var a = store.Asset(id);
    return a == null ? Reply.Error(404, "not_found", $"No asset {id}.") : Reply.Json(Reply.Select(store.AssetJson(a, r), r.Query["select"]));
});

// The asset file: Bearer header or access_token query (the video player sends no header); Range gives 206.
app.MapMethods("/api/assets/{id}/download", new[] { "GET", "HEAD" }, (HttpRequest r, string id) =>
{
    if (store.Bearer(r, true) == null) return Reply.TokenError();
    var a = store.Asset(id);
    var path = a == null ? null : store.FilePath(a);
    if (path == null || !File.Exists(path)) return Reply.Error(404, "not_found", $"No file for asset {id}.");
    return Results.File(path, Reply.FileTypes.GetValueOrDefault((string)a["assetfiletypeid"], "application/octet-stream"), enableRangeProcessing: true);
});

// Search token (LorlatroSearchAuthPath ".../search/auth"): both forms the app's two token clients send.
app.MapPost("/search/auth/v1/authenticate", (HttpRequest r) =>
    store.SearchToken(r.Query["v1_oauth2_token"], r.Query["consumer_custom_id"], r.Query["grant_type"]));
app.MapPost("/search/auth/authtoken", async (HttpRequest r) =>
{
    var body = (await new StreamReader(r.Body).ReadToEndAsync()).Trim();
    var token = body.StartsWith('"') ? JsonSerializer.Deserialize<string>(body) : body;
    return store.SearchToken(token, r.Query["consumerCustomId"], r.Query["grantType"]);
});

// Search (LorlatroSearchPath ".../search"): suggest gives matching titles, documents the matching
// assets, both paged with X-Total-Count.
app.MapGet("/search/domains/{domain}/{kind}", (HttpRequest r, HttpResponse resp, string domain, string kind) =>
{
    if (!store.CheckJwt(r)) return Reply.Error(401, "invalid_token", "The search token is missing, invalid or expired.");
    if (!store.Server["searchDomains"].AsArray().Any(d => (string)d == domain) || (kind != "suggest" && kind != "documents"))
        return Reply.Error(404, "not_found", $"No search at {domain}/{kind}.");
    var hits = store.Search(r, kind == "documents");
    var rows = kind == "suggest"
        ? hits.Select(h => (string)h.Asset["title"]).Distinct().Select(t => (JsonNode)JsonValue.Create(t))
        : hits.Select(h => (JsonNode)store.SearchJson(h.Asset, h.Score));
    return Reply.Page(rows, r, resp, 20);
});

app.Run();

/// <summary>The data folder, loaded once, and what is computed from it.</summary>
class Store
{
    public readonly string Dir;
    public readonly JsonObject Server;
    public readonly JsonArray Users, Assets, Collections, Features, Taxa;
    readonly Dictionary<string, JsonArray> plain = new();
    /// <summary>Taxon id to its ancestors (itself included) with their shortest distance.</summary>
    readonly Dictionary<string, Dictionary<string, int>> ancestors = new();
    readonly byte[] key;

    public Store(string dir)
    {
        Dir = dir;
        JsonNode Load(string name) => JsonNode.Parse(File.ReadAllText(Path.Combine(dir, name + ".json")));
        Server = Load("server").AsObject();
        Users = Load("users").AsArray();
        Assets = Load("assets").AsArray();
        Collections = Load("collections").AsArray();
        Features = Load("features").AsArray();
        Taxa = Load("taxa").AsArray();
        foreach (var name in new[] { "assettypes", "presenters", "taxongroups", "locales", "countries" })
            plain[name] = Load(name).AsArray();
        key = Encoding.UTF8.GetBytes((string)Server["tokenSecret"]);
        var parents = Taxa.ToDictionary(t => (string)t["id"], t => t["parents"]?.AsArray().Select(p => (string)p).ToList() ?? new List<string>());
        foreach (var id in parents.Keys)
        {
            var found = new Dictionary<string, int> { [id] = 0 };
            var queue = new Queue<string>(new[] { id });
            while (queue.Count > 0)
            {
                var t = queue.Dequeue();
                foreach (var p in parents.GetValueOrDefault(t) ?? new List<string>())
                    if (found.TryAdd(p, found[t] + 1)) queue.Enqueue(p);
            }
            ancestors[id] = found;
        }
    }

    static IEnumerable<string> Strings(JsonNode n) => n?.AsArray().Select(x => x?.ToString()) ?? Enumerable.Empty<string>();
    static HashSet<string> Csv(string s) => new((s ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries), StringComparer.OrdinalIgnoreCase);
    static string Base(HttpRequest r) => $"{r.Scheme}://{r.Host}/";

    // ---- users and tokens ----

    public JsonObject FindUser(string name) => Users.Select(u => u.AsObject()).FirstOrDefault(u =>
        string.Equals((string)u["username"], name, StringComparison.OrdinalIgnoreCase) || string.Equals((string)u["email"], name, StringComparison.OrdinalIgnoreCase));

    /// <summary>The user as the app reads it: every field but the password and the refused mark; a login gate (the consent page) as a full URL.</summary>
    public JsonObject UserJson(JsonObject u, HttpRequest r)
    {
        var o = new JsonObject();
        foreach (var p in u.Where(p => p.Key != "password" && p.Key != "refused")) o[p.Key] = p.Value?.DeepClone();
        if (!string.IsNullOrEmpty((string)o["logingate"])) o["logingate"] = Base(r) + (string)o["logingate"];
        return o;
    }

    /// <summary>The client id when the Basic header names a client of server.json with its secret.</summary>
    public string Client(HttpRequest r)
    {
        var h = r.Headers.Authorization.ToString();
        if (!h.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase)) return null;
        string pair;
        try { pair = Encoding.UTF8.GetString(Convert.FromBase64String(h.Substring(6).Trim())); } catch (FormatException) { return null; }
        var i = pair.IndexOf(':');
        if (i < 0) return null;
        var (id, secret) = (pair.Substring(0, i), pair.Substring(i + 1));
        return Server["clients"].AsArray().Any(c => (string)c["clientid"] == id && (string)c["secret"] == secret) ? id : null;
    }

    string Sign(string data) => B64(HMACSHA256.HashData(key, Encoding.UTF8.GetBytes(data)));
    public static string B64(byte[] b) => Convert.ToBase64String(b).TrimEnd('=').Replace('+', '-').Replace('/', '_');
    static byte[] UnB64(string s) => Convert.FromBase64String(s.Replace('-', '+').Replace('_', '/').PadRight(s.Length + (4 - s.Length % 4) % 4, '='));

    /// <summary>An OAuth token: base64url("userid|issued unix time") "." signature.</summary>
    public string IssueToken(string userId)
    {
        var data = B64(Encoding.UTF8.GetBytes($"{userId}|{DateTimeOffset.UtcNow.ToUnixTimeSeconds()}"));
        return data + "." + Sign(data);
    }

    public JsonObject UserForToken(string token)
    {
        var parts = (token ?? "").Split('.');
        if (parts.Length != 2 || Sign(parts[0]) != parts[1]) return null;
        var fields = Encoding.UTF8.GetString(UnB64(parts[0])).Split('|');
        var issued = DateTimeOffset.FromUnixTimeSeconds(long.Parse(fields[1]));
        if (issued.AddDays((int)Server["tokenDays"]) < DateTimeOffset.UtcNow) return null;
        return Users.Select(u => u.AsObject()).FirstOrDefault(u => (string)u["id"] == fields[0]);
    }

    /// <summary>The user of the Bearer token; with allowQuery, an access_token query value counts too.</summary>
    public JsonObject Bearer(HttpRequest r, bool allowQuery)
    {
        var h = r.Headers.Authorization.ToString();
        var token = h.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? h.Substring(7).Trim() : null;
        if (string.IsNullOrEmpty(token) && allowQuery) token = r.Query["access_token"];
        return UserForToken(token);
    }

    /// <summary>The search JWT (HS256), for a valid OAuth token and a known consumer.</summary>
    public IResult SearchToken(string oauthToken, string consumer, string grantType)
    {
        if (grantType != "token") return Reply.Error(400, "unsupported_grant_type", "grant_type must be token.");
        if (!Server["searchConsumers"].AsArray().Any(c => (string)c == consumer)) return Reply.Error(401, "invalid_client", "Unknown consumer.");
        var user = UserForToken(oauthToken);
        if (user == null) return Reply.Error(401, "invalid_grant", "The OAuth token is missing, invalid or expired.");
        var life = (int)Server["searchTokenSeconds"];
        var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        var head = B64(Encoding.UTF8.GetBytes("{\"alg\":\"HS256\",\"typ\":\"JWT\"}"));
        var claims = B64(Encoding.UTF8.GetBytes(new JsonObject { ["sub"] = (string)user["id"], ["cid"] = consumer, ["iat"] = now, ["exp"] = now + life }.ToJsonString()));
        var jwt = $"{head}.{claims}.{Sign(head + "." + claims)}";
        return Reply.Json(new JsonObject { ["token_type"] = "Bearer", ["access_token"] = jwt, ["expires_in"] = life });
    }

    public bool CheckJwt(HttpRequest r)
    {
        var h = r.Headers.Authorization.ToString();
        var parts = h.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? h.Substring(7).Trim().Split('.') : Array.Empty<string>();
        if (parts.Length != 3 || Sign(parts[0] + "." + parts[1]) != parts[2]) return false;
        var claims = JsonNode.Parse(UnB64(parts[1]));
        return (long)claims["exp"] > DateTimeOffset.UtcNow.ToUnixTimeSeconds() && Users.Any(u => (string)u["id"] == (string)claims["sub"]);
    }

    // ---- content ----

    public JsonObject Asset(string id) => Assets.Select(a => a.AsObject()).FirstOrDefault(a => (string)a["id"] == id);
    public string FilePath(JsonObject a) => a["file"] == null ? null : Path.Combine(Dir, (string)a["file"]);

    /// <summary>The rows of one content list, before select and paging; null for an unknown name.</summary>
    public IEnumerable<JsonNode> List(string name, HttpRequest r)
    {
        var assets = Assets.Select(a => a.AsObject());
        IEnumerable<JsonNode> Links(string field, string keyName, string valueName) => assets.SelectMany(a =>
            a[field]?.AsArray().Select(v => (JsonNode)new JsonObject { [keyName] = v.DeepClone(), [valueName] = (string)a["id"] }) ?? Enumerable.Empty<JsonNode>());
        switch (name)
        {
            case "assets":
                var fileTypes = Csv(r.Query["filetypes"]);
                return assets.Where(a => fileTypes.Count == 0 || fileTypes.Contains((string)a["assetfiletypeid"])).Select(a => AssetJson(a, r));
            case "taxa":
                return Taxa.Select(t => { var o = t.DeepClone().AsObject(); o.Remove("parents"); return (JsonNode)o; });
            case "assetpresenters": return Links("presenters", "presenterid", "assetid");
            case "assetclassifications": return Links("taxa", "taxonid", "assetid");
            case "assettypeassets": return Links("assettypes", "assettypeid", "assetid");
            case "closures":
                return ancestors.SelectMany(d => d.Value.Select(a => (JsonNode)new JsonObject { ["ancestor"] = a.Key, ["descendant"] = d.Key, ["distance"] = a.Value }));
            case "features":
                return FeatureRows(r);
            default:
                return plain.TryGetValue(name, out var rows) ? rows.Select(x => x.DeepClone()) : null;
        }
    }

    /// <summary>
    /// Features newest first, filtered by featuretypeid (a comma list) and by the frommonth and
    /// tomonth window (MM-yyyy, both months included). Each feature's date is its agedays before today.
    /// </summary>
    IEnumerable<JsonNode> FeatureRows(HttpRequest r)
    {
        var typeIds = Csv(r.Query["featuretypeid"]);
        DateTime? Month(string v) => DateTime.TryParseExact(v, "MM-yyyy", CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var d) ? d : null;
        var from = Month(r.Query["frommonth"]);
        var to = Month(r.Query["tomonth"])?.AddMonths(1);
        var descriptions = r.Query["returndescriptions"] != "false";
        return Features.Select(f => f.AsObject())
            .Select(f => (f, date: DateTime.UtcNow.Date.AddHours(9).AddDays(-(int)f["agedays"])))
            .Where(x => typeIds.Count == 0 || typeIds.Contains(x.f["featuretypeid"].ToString()))
            .Where(x => (from == null || x.date >= from) && (to == null || x.date < to))
            .OrderByDescending(x => x.date).ThenBy(x => (int?)x.f["sortorder"] ?? 0)
            .Select(x =>
            {
                var o = new JsonObject();
                foreach (var k in new[] { "id", "featuretypeid", "type", "title", "displaytitle", "assetid", "collectionid", "taxonid", "assettypeid", "sortorder" })
                    o[k] = x.f[k]?.DeepClone();
                o["date"] = Reply.Date(x.date);
                if (descriptions) o["description"] = x.f["description"]?.DeepClone();
                o["images"] = Images(x.f["image"], r);
                return (JsonNode)o;
            });
    }

    /// <summary>{"large","xlarge"} image URLs, or an empty array when there is no image.</summary>
    static JsonNode Images(JsonNode image, HttpRequest r) => image == null ? new JsonArray()
        : new JsonObject { ["large"] = Base(r) + (string)image, ["xlarge"] = Base(r) + (string)image };

    /// <summary>
    /// An asset with the keys the app's Asset parser reads: size and MD5 hash come from its file,
    /// basesixtyfourid from its id, URLs from the request's host. A video carries the rendition the
    /// request asks for.
    /// </summary>
    public JsonObject AssetJson(JsonObject a, HttpRequest r)
    {
        var id = (string)a["id"];
        var path = FilePath(a);
        var bytes = path != null && File.Exists(path) ? File.ReadAllBytes(path) : null;
        string rendition = r.Query["renditionid"];
        var o = new JsonObject
        {
            ["id"] = id,
            ["title"] = a["title"]?.DeepClone(),
            ["fixedtitle"] = a["fixedtitle"]?.DeepClone(),
            ["content"] = a["content"]?.DeepClone(),
            ["assetfiletypeid"] = a["assetfiletypeid"]?.DeepClone(),
            ["basesixtyfourid"] = B64(Encoding.UTF8.GetBytes(id)),
            ["duration"] = a["duration"]?.DeepClone(),
            ["literaturenumber"] = a["literaturenumber"]?.DeepClone(),
            ["localeid"] = a["localeid"]?.DeepClone(),
            ["renditionid"] = (string)a["assetfiletypeid"] == "vid" && !string.IsNullOrEmpty(rendition) ? rendition : a["renditionid"]?.DeepClone(),
            ["revisiondate"] = a["revisiondate"]?.DeepClone(),
            ["url"] = $"{Base(r)}web/assets/{id}",
            ["weight"] = a["weight"]?.DeepClone(),
            // In megabytes (Converter.ToReadableFileSize), always with a decimal point: the app reads filesize only from a float token.
            ["filesize"] = bytes == null ? null : JsonValue.Create(decimal.Round(bytes.Length / 1048576m, 6) + 0.0m),
            ["hash"] = bytes == null ? null : Convert.ToHexStringLower(MD5.HashData(bytes)),
        };
        if (a["image"] != null)
        {
            var url = Base(r) + (string)a["image"];
            o["thumbnails"] = new JsonObject { ["256"] = url, ["512"] = url, ["1024"] = url };
        }
        return o;
    }

    /// <summary>A collection with its asset and taxon ids when includeassets / includetaxa are true.</summary>
    public JsonObject CollectionJson(JsonObject c, HttpRequest r)
    {
        var o = new JsonObject();
        foreach (var k in new[] { "id", "collectiontitle", "collectiondescription", "creationdate", "editdate", "weight", "shared" })
            o[k] = c[k]?.DeepClone();
        o["url"] = $"{Base(r)}web/collections/{c["id"]}";
        if (c["image"] != null) o["image"] = Images(c["image"], r);
        if (r.Query["includeassets"] == "true") o["collectionassets"] = c["collectionassets"]?.DeepClone() ?? new JsonArray();
        if (r.Query["includetaxa"] == "true") o["collectiontaxa"] = c["collectiontaxa"]?.DeepClone() ?? new JsonArray();
        return o;
    }

    /// <summary>
    /// Assets whose title, fixed title or content hold every word of q, best first (a word in the
    /// title counts 2, in the content 1), narrowed by file_type, asset_types, taxonomy_ids (a taxon
    /// or any of its descendants) and the Accept-Language locales. Suggestions ignore the filters.
    /// </summary>
    public List<(JsonObject Asset, double Score)> Search(HttpRequest r, bool filtered)
    {
        var words = Regex.Split(((string)r.Query["q"] ?? "").ToLowerInvariant(), @"[^\p{L}\p{Nd}]+").Where(w => w.Length > 0).ToList();
        var types = Csv(r.Query["types"]);
        if (words.Count == 0 || (types.Count > 0 && !types.Contains("asset"))) return new();
        var fileTypes = filtered ? Csv(r.Query["file_type"]) : new();
        var assetTypes = filtered ? Csv(r.Query["asset_types"]) : new();
        var taxa = filtered ? Csv(r.Query["taxonomy_ids"]) : new();
        var locales = filtered ? Csv(string.Join(",", r.Headers.AcceptLanguage.Select(v => v))).Select(l => l.Split(';')[0].Trim()).ToList() : new();
        var hits = new List<(JsonObject, double, string)>();
        foreach (var a in Assets.Select(x => x.AsObject()))
        {
            var title = ((string)a["title"] + " " + (string)a["fixedtitle"]).ToLowerInvariant();
            var content = ((string)a["content"] ?? "").ToLowerInvariant();
            if (!words.All(w => title.Contains(w) || content.Contains(w))) continue;
            if (fileTypes.Count > 0 && !fileTypes.Contains((string)a["assetfiletypeid"])) continue;
            if (assetTypes.Count > 0 && !Strings(a["assettypes"]).Any(assetTypes.Contains)) continue;
            if (taxa.Count > 0 && !Strings(a["taxa"]).Any(t => ancestors.GetValueOrDefault(t)?.Keys.Any(taxa.Contains) == true)) continue;
            var locale = (string)a["localeid"] ?? "";
            if (locales.Count > 0 && !locales.Any(l => l.Equals(locale, StringComparison.OrdinalIgnoreCase) || l.Split('-')[0].Equals(locale, StringComparison.OrdinalIgnoreCase))) continue;
            var score = words.Sum(w => (title.Contains(w) ? 2.0 : 0) + (content.Contains(w) ? 1.0 : 0)) / (3.0 * words.Count);
            hits.Add((a, Math.Round(score, 3), (string)a["revisiondate"] ?? ""));
        }
        return hits.OrderByDescending(h => h.Item2).ThenByDescending(h => h.Item3, StringComparer.Ordinal).Select(h => (h.Item1, h.Item2)).ToList();
    }

    public JsonObject SearchJson(JsonObject a, double score) => new()
    {
        ["id"] = "asset-" + B64(Encoding.UTF8.GetBytes((string)a["id"])),
        ["asset_types"] = a["assettypes"]?.DeepClone() ?? new JsonArray(),
        ["audiences"] = a["audiences"]?.DeepClone() ?? new JsonArray(),
        ["content_type"] = "asset",
        ["created_at"] = a["revisiondate"]?.DeepClone(),
        ["score"] = score,
    };
}

/// <summary>Response helpers: JSON bodies, the ApiError shape, select and paging.</summary>
static class Reply
{
    static readonly JsonSerializerOptions Options = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    public static readonly Dictionary<string, string> FileTypes = new()
    {
        ["vid"] = "video/mp4", ["aud"] = "audio/mpeg", ["pdf"] = "application/pdf", ["doc"] = "application/msword",
        ["ppt"] = "application/vnd.ms-powerpoint", ["xls"] = "application/vnd.ms-excel",
    };

    public static string Date(DateTime d) => d.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture);

    public static IResult Json(JsonNode body, int status = 200) => Results.Text(body.ToJsonString(Options), "application/json", Encoding.UTF8, status);

    /// <summary>The error body the app parses: {"Error": code, "Error_Description": text}.</summary>
    public static IResult Error(int status, string code, string text) => Json(new JsonObject { ["Error"] = code, ["Error_Description"] = text }, status);
    public static IResult ClientError() => Error(401, "invalid_client", "Client authentication failed.");
    public static IResult TokenError() => Error(401, "invalid_token", "The access token is missing, invalid or expired.");

    /// <summary>Keeps only the keys named in select (a comma list), in that order; no select keeps all.</summary>
    public static JsonNode Select(JsonNode row, string select)
    {
        if (string.IsNullOrWhiteSpace(select) || row is not JsonObject o) return row;
        var kept = new JsonObject();
        foreach (var k in select.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            if (o.TryGetPropertyValue(k, out var v)) kept[k] = v?.DeepClone();
        return kept;
    }

    /// <summary>A JSON array of one page (page from 1; perpage or per_page, all rows when absent) with X-Total-Count.</summary>
    public static IResult Page(IEnumerable<JsonNode> rows, HttpRequest r, HttpResponse resp, int perPageDefault = 0)
    {
        var all = rows.Select(x => Select(x, r.Query["select"])).ToList();
        int Int(string v, int d) => int.TryParse(v, out var n) && n > 0 ? n : d;
        var perPage = Int(r.Query["perpage"].FirstOrDefault() ?? r.Query["per_page"].FirstOrDefault(), perPageDefault > 0 ? perPageDefault : Math.Max(all.Count, 1));
        var page = Int(r.Query["page"], 1);
        resp.Headers["X-Total-Count"] = all.Count.ToString(CultureInfo.InvariantCulture);
        return Json(new JsonArray(all.Skip((page - 1) * perPage).Take(perPage).ToArray()));
    }
}
