// Replacement: the club portal API server that SynoNo.Api (SynoNo.Api) talks to. Serves the routes its
// endpoints call; users, tokens and uploads are kept in memory, organisations, teams and tags come from
// seed.json. Stand-in parts: Facebook/Google sign-in (no external token is ever linked to an account) and
// the reset mail (the pin is written to the log).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Bson;

ClubPortalServer.ClubPortal.Build(args).Run();

namespace ClubPortalServer
{
    /// <summary>
    /// Builds the server; a test calls Build(new[] { "--urls", "http://127.0.0.1:0" }), StartAsync and reads app.Urls.
    /// </summary>
    public static class ClubPortal
    {
        private const string UnauthorizedText = "Attempted to perform an unauthorized operation.";
        private const int TokenSeconds = 3600;

        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            // A clip upload carries the whole video in one BSON body.
            builder.WebHost.ConfigureKestrel(k => k.Limits.MaxRequestBodySize = 512L * 1024 * 1024);
            builder.Logging.AddFilter("Microsoft", LogLevel.Warning);
            builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
            var app = builder.Build();
            var log = app.Logger;
            var seed = JsonSerializer.Deserialize<Seed>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")),
                new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
            // Accounts, access and refresh tokens, and uploaded clips exist only in these
            // in-memory collections, so they are lost when the process stops; the endpoints take
            // gate around their reads and writes.
            var users = new List<User>();
            var access = new Dictionary<string, (string UserId, DateTime ExpiresAtUtc)>();
            var refresh = new Dictionary<string, string>();
            var clips = new List<Clip>();
            var gate = new object();

            User FindUser(string email) => users.FirstOrDefault(u => string.Equals(u.Email, email?.Trim(), StringComparison.OrdinalIgnoreCase));
            User SignedIn(HttpRequest req)
            {
                var header = req.Headers.Authorization.ToString();
                if (!header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase)) return null;
                lock (gate)
                {
                    return access.TryGetValue(header.Substring(7).Trim(), out var s) && s.ExpiresAtUtc > DateTime.UtcNow
                        ? users.FirstOrDefault(u => u.Id == s.UserId) : null;
                }
            }
            IResult Issue(User user)
            {
                var accessToken = NewToken();
                var refreshToken = NewToken();
                access[accessToken] = (user.Id, DateTime.UtcNow.AddSeconds(TokenSeconds));
                refresh[refreshToken] = user.Id;
                return Results.Json(new { access_token = accessToken, token_type = "bearer", expires_in = TokenSeconds, refresh_token = refreshToken });
            }
            IResult SendPin(User user)
            {
                if (user == null) return Bad("No account uses that email address.");
                user.ResetPin = RandomNumberGenerator.GetInt32(0, 1000000).ToString("D6");
                // The pin is only written to the server log; no mail goes out, although the reply
                // text below says it was sent.
                log.LogInformation("Password reset pin for {Email}: {Pin}", user.Email, user.ResetPin);
                return Results.Json($"A reset pin has been sent to {user.Email}.");
            }
            string DeviceId(HttpRequest req) => req.Headers["DeviceId"].ToString().Trim();
            Org FindOrg(int id) => seed.Organisations.FirstOrDefault(o => o.Id == id);

            app.MapPost("/api/token", async (HttpRequest req) =>
            {
                var f = await Form(req);
                string grant = f["grant_type"], provider = f["provider"];
                lock (gate)
                {
                    if (grant == "refresh_token")
                    {
                        // The refresh token is swapped: the old one is spent.
                        if (!refresh.Remove(f["refresh_token"].ToString(), out var userId))
                            return OAuthError("invalid_grant", "The refresh token is invalid or has been used.");
                        return Issue(users.First(u => u.Id == userId));
                    }
                    if (grant != "password")
                        return OAuthError("unsupported_grant_type", "The grant type is not supported.");
                    // Any Facebook or Google password grant is refused with account_notlinked,
                    // because nothing in this server ever links an external sign-in to an account,
                    // so such a client can never get a token here.
                    if (provider == "facebook" || provider == "google")
                        return OAuthError("account_notlinked", $"No SynoNo account is linked to this {provider} sign-in.");
                    var user = FindUser(f["Username"]);
                    if (user == null || !user.Checks(f["Password"]))
                        return OAuthError("invalid_grant", "The user name or password is incorrect.");
                    return Issue(user);
                }
            });

            app.MapPost("/api/v1/highlightuser/register", async (HttpRequest req) =>
            {
                var f = await Form(req);
                string email = f["Email"].ToString().Trim(), password = f["Password"];
                if (!email.Contains('@')) return Bad("A valid email address is required.");
                if (string.IsNullOrEmpty(password)) return Bad("A password is required.");
                if (password != f["ConfirmPassword"]) return Bad("The password and confirmation password do not match.");
                lock (gate)
                {
                    if (FindUser(email) != null) return Bad("An account already uses that email address.");
                    var user = new User { Id = Guid.NewGuid().ToString("N"), Email = email, FirstName = f["FirstName"], LastName = f["LastName"] };
                    user.SetPassword(password);
                    users.Add(user);
                    return Results.Json(true);
                }
            });

            app.MapGet("/api/v1/highlightuser/details", (HttpRequest req) =>
            {
                var user = SignedIn(req);
                return user == null ? Unauthorized() : Results.Json(new { user.FirstName, user.LastName, user.Email, user.Id });
            });

            app.MapGet("/api/v1/highlightuser/forgotpassword", (string email) => { lock (gate) return SendPin(FindUser(email)); });
            app.MapGet("/api/v1/user/forgotpassword", (string username) => { lock (gate) return SendPin(FindUser(username)); });

            app.MapPost("/api/v1/highlightuser/updateforgottenpassword", async (HttpRequest req) =>
            {
                var f = await Form(req);
                lock (gate)
                {
                    var user = FindUser(f["Email"]);
                    string pin = f["ResetToken"].ToString().Trim(), password = f["Password"];
                    if (user?.ResetPin == null || user.ResetPin != pin) return Bad("The reset pin is not valid.");
                    if (string.IsNullOrEmpty(password)) return Bad("A password is required.");
                    user.SetPassword(password);
                    user.ResetPin = null;
                    return Results.Json(true);
                }
            });

            app.MapPost("/Validation/IsUsernameUnique", async (HttpRequest req) =>
            {
                string name = (await Form(req))["ProfileData.UserName"];
                lock (gate) return Results.Json(!string.IsNullOrWhiteSpace(name) && FindUser(name) == null);
            });

            app.MapPost("/api/v1/highlightuser/changeemail", async (HttpRequest req) =>
            {
                var user = SignedIn(req);
                if (user == null) return Unauthorized();
                var email = (await Form(req))["Email"].ToString().Trim();
                if (!email.Contains('@')) return Bad("A valid email address is required.");
                lock (gate)
                {
                    var other = FindUser(email);
                    if (other != null && other != user) return Bad("An account already uses that email address.");
                    user.Email = email;
                    return Results.Json(true);
                }
            });

            app.MapPost("/api/v1/highlightuser/changepassword", async (HttpRequest req) =>
            {
                var user = SignedIn(req);
                if (user == null) return Unauthorized();
                var f = await Form(req);
                lock (gate)
                {
                    if (!user.Checks(f["OldPassword"])) return Bad("The old password is incorrect.");
                    if (string.IsNullOrEmpty(f["NewPassword"])) return Bad("A new password is required.");
                    user.SetPassword(f["NewPassword"]);
                    return Results.Json(true);
                }
            });

            app.MapGet("/api/v1/mobile/organisation/findname/{name}", (string name, int? maxitems) =>
                Results.Json(seed.Organisations.Where(o => o.Name.Contains(name.Trim(), StringComparison.OrdinalIgnoreCase))
                    .Take(maxitems ?? 10).Select(o => new { o.Id, o.Name, o.LogoUrl })));

            app.MapGet("/api/v1/synono/teams/{organisationId:int}", (int organisationId) =>
            {
                var org = FindOrg(organisationId);
                return org == null ? NotFound("Organisation not found.") : Results.Json(new { Teams = org.Teams ?? new List<Team>() });
            });

            app.MapGet("/api/v1/synono/teams/{organisationId:int}/any", (int organisationId) =>
                Results.Json(new { HasTeams = FindOrg(organisationId)?.Teams?.Count > 0 }));

            app.MapGet("/api/v1/synono/tags/find/{tag}", (string tag, int? maxitems) =>
                Results.Json(seed.Tags.Where(t => t.Name.Contains(tag.Trim(), StringComparison.OrdinalIgnoreCase)).Take(maxitems ?? 10)));

            app.MapGet("/api/v1/synono/tags", () => Results.Json(seed.Tags));

            app.MapPost("/api/v2/synono/highlight", async (HttpRequest req) =>
            {
                var device = DeviceId(req);
                if (device.Length == 0) return Bad("The DeviceId header is required.");
                var body = new MemoryStream();
                await req.Body.CopyToAsync(body);
                body.Position = 0;
                Upload upload;
                try
                {
                    upload = new Newtonsoft.Json.JsonSerializer().Deserialize<Upload>(new BsonDataReader(body));
                }
                catch (Newtonsoft.Json.JsonException)
                {
                    upload = null;
                }
                if (upload == null) return Bad("The body is not a BSON highlight.");
                if (upload.VideoData == null || upload.VideoData.Length == 0) return Bad("VideoData is required.");
                if (FindOrg(upload.OrganisationId) == null) return Bad("Organisation not found.");
                lock (gate)
                {
                    var clip = new Clip
                    {
                        Id = clips.Count == 0 ? 1 : clips.Max(c => c.Id) + 1, DeviceId = device, Name = upload.Name,
                        OrganisationId = upload.OrganisationId, TeamId = upload.TeamId, ExternalTeamId = upload.ExternalTeamId,
                        TagIds = upload.TagIds ?? new int[0], UserCreatedOnUtc = upload.UserCreatedOnUtc, UploadedOnUtc = DateTime.UtcNow,
                        Video = upload.VideoData, Thumbnail = upload.ThumbnailData, VideoFileName = upload.VideoFileName ?? "video.mp4"
                    };
                    clips.Add(clip);
                    return Reply(req, new { HighlightId = clip.Id, VideoUrl = MediaUrl(req, clip, "video"), ThumbnailUrl = MediaUrl(req, clip, "thumbnail") });
                }
            });

            app.MapPut("/api/v2/synono/highlight", async (HttpRequest req) =>
            {
                var f = await Form(req);
                var device = DeviceId(req);
                var organisationId = ToInt(f["OrganisationId"]) ?? 0;
                if (FindOrg(organisationId) == null) return Bad("Organisation not found.");
                lock (gate)
                {
                    var clip = clips.FirstOrDefault(c => c.Id == ToInt(f["HighlightId"]) && c.DeviceId == device);
                    if (clip == null) return NotFound("Highlight not found.");
                    clip.Name = f["Name"];
                    clip.OrganisationId = organisationId;
                    clip.TeamId = ToInt(f["TeamId"]);
                    clip.ExternalTeamId = ToInt(f["ExternalTeamId"]);
                    clip.TagIds = f["TagIds"].Select(ToInt).Where(x => x.HasValue).Select(x => x.Value).ToArray();
                    return Results.Json(new { Updated = true });
                }
            });

            app.MapGet("/api/v2/synono/highlight/history", (HttpRequest req) =>
            {
                var device = DeviceId(req);
                lock (gate)
                {
                    return Results.Json(clips.Where(c => c.DeviceId == device).OrderByDescending(c => c.UploadedOnUtc).Select(c => new
                    {
                        HighlightId = c.Id, VideoUrl = MediaUrl(req, c, "video"), ThumbnailUrl = MediaUrl(req, c, "thumbnail"),
                        ApprovedOnUtc = (DateTime?)null, c.Name, c.OrganisationId, OrganisationName = FindOrg(c.OrganisationId)?.Name,
                        c.TeamId, c.UploadedOnUtc
                    }).ToList());
                }
            });

            app.MapDelete("/api/v2/synono/highlight/{id:int}", (int id, HttpRequest req) =>
            {
                var device = DeviceId(req);
                lock (gate)
                {
                    return clips.RemoveAll(c => c.Id == id && c.DeviceId == device) > 0 ? Results.Json(true) : NotFound("Highlight not found.");
                }
            });

            app.MapGet("/api/v2/synono/highlight/{id:int}/{part}", (int id, string part) =>
            {
                Clip clip;
                lock (gate) clip = clips.FirstOrDefault(c => c.Id == id);
                if (clip == null) return NotFound("Highlight not found.");
                if (part == "video")
                {
                    new FileExtensionContentTypeProvider().TryGetContentType(clip.VideoFileName, out var type);
                    return Results.Bytes(clip.Video, type ?? "application/octet-stream", clip.VideoFileName);
                }
                if (part == "thumbnail" && clip.Thumbnail?.Length > 0)
                    return Results.Bytes(clip.Thumbnail, clip.Thumbnail[0] == 0x89 ? "image/png" : "image/jpeg");
                return NotFound("Not found.");
            });

            return app;
        }

        private static async Task<IFormCollection> Form(HttpRequest req) => req.HasFormContentType ? await req.ReadFormAsync() : FormCollection.Empty;

        private static string MediaUrl(HttpRequest req, Clip clip, string part) => $"{req.Scheme}://{req.Host}/api/v2/synono/highlight/{clip.Id}/{part}";

        private static string NewToken() => Convert.ToHexString(RandomNumberGenerator.GetBytes(32));

        private static int? ToInt(string text) => int.TryParse(text, out var value) ? value : null;

        /// <summary>
        /// OAuth token-endpoint error; "account_notlinked" is the one the client raises as ApiAuthProviderException.
        /// </summary>
        private static IResult OAuthError(string error, string description) => Results.Json(new { error, error_description = description }, statusCode: 400);

        /// <summary>BSON for a client that asks for it in its Accept header, else JSON.</summary>
        private static IResult Reply(HttpRequest req, object value)
        {
            if (!req.Headers.Accept.ToString().Contains("application/bson")) return Results.Json(value);
            var body = new MemoryStream();
            using (var writer = new BsonDataWriter(body)) new Newtonsoft.Json.JsonSerializer().Serialize(writer, value);
            return Results.Bytes(body.ToArray(), "application/bson");
        }

        private static IResult Bad(string message) => Results.Json(new { Message = message }, statusCode: 400);

        private static IResult NotFound(string message) => Results.Json(new { Message = message }, statusCode: 404);

        private static IResult Unauthorized() => Results.Json(new { Message = UnauthorizedText }, statusCode: 401);

        private sealed class User
        {
            public string Id { get; set; }
            public string Email { get; set; }
            public string FirstName { get; set; }
            public string LastName { get; set; }
            public string ResetPin { get; set; }
            private byte[] _salt;
            private byte[] _hash;

            public void SetPassword(string password)
            {
                _salt = RandomNumberGenerator.GetBytes(16);
                _hash = Hash(password, _salt);
            }

            public bool Checks(string password) => _hash != null && CryptographicOperations.FixedTimeEquals(_hash, Hash(password, _salt));

            private static byte[] Hash(string password, byte[] salt) => Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(password ?? ""), salt, 10000, HashAlgorithmName.SHA256, 32);
        }

        /// <summary>
        /// The fields of the client's NewHighlightRequest, as its BSON body carries them.
        /// </summary>
        private sealed class Upload
        {
            public string Name { get; set; }
            public int? TeamId { get; set; }
            public int OrganisationId { get; set; }
            public byte[] ThumbnailData { get; set; }
            public byte[] VideoData { get; set; }
            public string VideoFileName { get; set; }
            public int[] TagIds { get; set; }
            public string UserCreatedOnUtc { get; set; }
            public int? ExternalTeamId { get; set; }
        }

        private sealed class Clip
        {
            public int Id { get; set; }
            public string DeviceId { get; set; }
            public string Name { get; set; }
            public int OrganisationId { get; set; }
            public int? TeamId { get; set; }
            public int? ExternalTeamId { get; set; }
            public int[] TagIds { get; set; }
            public string UserCreatedOnUtc { get; set; }
            public DateTime UploadedOnUtc { get; set; }
            public byte[] Video { get; set; }
            public byte[] Thumbnail { get; set; }
            public string VideoFileName { get; set; }
        }

        private sealed class Seed
        {
            public List<Org> Organisations { get; set; }
            public List<Tag> Tags { get; set; }
        }

        private sealed class Org
        {
            public int Id { get; set; }
            public string Name { get; set; }
            public string LogoUrl { get; set; }
            public List<Team> Teams { get; set; }
        }

        /// <summary>
        /// The client's ApiTeam shape.
        /// </summary>
        private sealed class Team
        {
            public int SortOrder { get; set; }
            public string Grade { get; set; }
            public string Sport { get; set; }
            public int Year { get; set; }
            public string TeamName { get; set; }
            public int? Id { get; set; }
            public string DisplayName { get; set; }
            public int? ExternalTeamId { get; set; }
        }

        private sealed class Tag
        {
            public int Id { get; set; }
            public string Name { get; set; }
        }
    }
}
