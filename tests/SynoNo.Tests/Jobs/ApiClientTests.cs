/*
 * Exercises the portal client end to end against the server a started phone talks to. It covers
 * registration and sign-in, tokens in the shared HTTP wrapper, how server errors map to
 * exceptions, organisation, team and tag lookups, upload and deletion, offline behaviour, and the
 * highlight manager's bulk upload. Every test awaits Phone.StartAsync before any call and only
 * then resolves services through ServiceLocator. Register is the common setup step.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using CommonServiceLocator;
using SynoNo.Api.Client;
using SynoNo.Api.Execptions;
using SynoNo.Api.Request;
using SynoNo.Core.Enums;
using SynoNo.Data.Managers;
using SynoNo.Data.PersistenceModels;
using SynoNo.Data.Stores;
using Xamarin.Essentials;
using Xunit;

namespace SynoNo.Tests.Jobs
{
    /// <summary>
    /// The club portal client as the app builds it: SportyApi over the one HttpWrapper of IocConfig.
    /// </summary>
    public class ApiClientTests
    {
        /// <summary>
        /// Every account shares this password, so only the email changes between sign-ins.
        /// </summary>
        private const string Password = "Secret-123";

        /// <summary>
        /// Resolved on every access rather than cached, so each use gets what the current container
        /// hands out.
        /// </summary>
        private static ISportyApi Api => ServiceLocator.Current.GetInstance<ISportyApi>();

        /// <summary>
        /// Answers true on success and false when offline. A duplicate email throws ApiException
        /// instead of answering false.
        /// </summary>
        private static Task<bool> Register(string email) => Api.Auth.RegisterAsync(new RegisterRequest
        {
            Email = email, Password = Password, ConfirmPassword = Password, FirstName = "Ana", LastName = "Kahu"
        });

        [Fact]
        public async Task RegisteredUser_SignsIn_ReadsTheProfile_AndAsksForAPin()
        {
            await using var phone = await Phone.StartAsync();

            Assert.True(await Register("ana+club@example.org"));
            // The token carries a refresh token and an expiry more than 50 minutes ahead.
            var token = await Api.Auth.LoginAsync("ana+club@example.org", Password, AuthProvider.None);
            // No token is passed here, so the call relies on the token the wrapper now holds.
            var profile = await Api.Auth.GetUserProfileAsync();

            Assert.False(string.IsNullOrEmpty(token.RefreshToken));
            Assert.True(token.ExpiresAtUtc > DateTime.UtcNow.AddMinutes(50));
            Assert.Equal("ana+club@example.org", profile.Email);
            Assert.Equal("A reset pin has been sent to ana+club@example.org.", await Api.Auth.ForgotPasswordAsync("ana+club@example.org"));
            Assert.Equal("Ana Kahu", profile.FullName);
        }

        [Fact]
        public async Task WrapperSendsTheTokenSetOnIt_AndMapsTheUnauthorizedAnswer()
        {
            await using var phone = await Phone.StartAsync();
            var http = ServiceLocator.Current.GetInstance<IHttpWrapper>();
            var failures = 0;
            // Counts each AuthorizationFailed raise, so the check below shows that one rejected
            // call raises it exactly once.
            http.AuthorizationFailed += (s, e) => failures++;
            await Register("ben@example.org");
            var token = await Api.Auth.LoginAsync("ben@example.org", Password, AuthProvider.Sporty);

            // The wrapper sends whatever token was set last. The server rejects this one, and that
            // answer becomes ApiUnathorizedException plus one event.
            http.SetToken(new HttpToken { AccessToken = "not-a-token" });
            await Assert.ThrowsAsync<ApiUnathorizedException>(() => Api.Auth.GetUserProfileAsync());
            Assert.Equal(1, failures);

            // Restoring the real token makes the same call succeed again, so the rejection leaves
            // no lasting failure state.
            http.SetToken(token);
            Assert.Equal("ben@example.org", (await Api.Auth.GetUserProfileAsync()).Email);

            // A refresh yields a different access token, and profile calls keep working
            // afterwards.
            var renewed = await Api.Auth.RefreshTokenAsync(token.RefreshToken);
            Assert.NotEqual(token.AccessToken, renewed.AccessToken);
            Assert.Equal("ben@example.org", (await Api.Auth.GetUserProfileAsync()).Email);
        }

        [Fact]
        public async Task ServerErrors_MapToApiExceptions()
        {
            await using var phone = await Phone.StartAsync();
            await Register("cai@example.org");

            // Both failures surface as ApiException with the server's message text unchanged.
            var wrong = await Assert.ThrowsAsync<ApiException>(() => Api.Auth.LoginAsync("cai@example.org", "wrong", AuthProvider.None));
            Assert.Equal("The user name or password is incorrect.", wrong.Message);
            var taken = await Assert.ThrowsAsync<ApiException>(() => Register("cai@example.org"));
            Assert.Equal("An account already uses that email address.", taken.Message);

            // External providers do not sign in directly. Each call throws
            // ApiAuthProviderException, whose RedirectUrl names the provider.
            var facebook = await Assert.ThrowsAsync<ApiAuthProviderException>(() => Api.Auth.LoginFacebookAsync("fb-token"));
            Assert.Contains("facebook", facebook.RedirectUrl);
            var google = await Assert.ThrowsAsync<ApiAuthProviderException>(() => Api.Auth.LoginGoogleAsync("g-token"));
            Assert.Contains("google", google.RedirectUrl);
        }

        [Fact]
        public async Task Lookups_FindOrganisations_Teams_AndTags()
        {
            await using var phone = await Phone.StartAsync();

            // Surrounding spaces are ignored and case does not matter. The names are sorted
            // because the result order is not part of the check.
            var found = await Api.Organisation.FindByName(" hill ");
            Assert.Equal(new[] { "Hillcrest High School", "Hillside Hockey Club" }, found.Select(x => x.Name).OrderBy(x => x));
            // The second argument caps how many results come back.
            Assert.Single(await Api.Organisation.FindByName("club", 1));

            var teams = (await Api.Teams.Get(101)).Teams;
            // A team can have no Id and still carry an ExternalTeamId, as the third team here
            // does.
            Assert.Equal(new int?[] { 1001, 1002, null }, teams.Select(x => x.Id));
            Assert.Equal(55003, teams[2].ExternalTeamId);
            Assert.True((await Api.Teams.Any(102)).HasTeams);
            Assert.False((await Api.Teams.Any(103)).HasTeams);

            // Of all eight tags, only one matches "tr".
            Assert.Equal(new[] { "Try" }, (await Api.Tags.Find("tr")).Select(x => x.Name));
            Assert.Equal(8, (await Api.Tags.All()).Length);
        }

        [Fact]
        public async Task Upload_ShowsInHistory_ServesTheVideo_AndDeletes()
        {
            await using var phone = await Phone.StartAsync();
            var video = new byte[] { 1, 2, 3, 4, 5 };

            var uploaded = await Api.Highlights.NewCloudHighlight(new NewHighlightRequest
            {
                Name = "Try time", OrganisationId = 101, TeamId = 1002, VideoData = video, ThumbnailData = new byte[] { 9 },
                VideoFileName = "clip.mp4", TagIds = new[] { 1 }, UserCreatedOnUtc = DateTime.UtcNow.ToString("o")
            });

            var item = Assert.Single(await Api.Highlights.History());
            // The server fills in the organisation's name from its id, next to the ids that were
            // sent.
            Assert.Equal((uploaded.HighlightId, "Try time", 101, "Riverside Rugby Club", (int?) 1002),
                (item.HighlightId, item.Name, item.OrganisationId, item.OrganisationName, item.TeamId));
            Assert.Equal(video, await new HttpClient().GetByteArrayAsync(uploaded.VideoUrl));

            await Api.Highlights.DeleteCloudHighlight(uploaded.HighlightId);
            Assert.Empty(await Api.Highlights.History());
            await Assert.ThrowsAsync<ApiException>(() => Api.Highlights.DeleteCloudHighlight(uploaded.HighlightId));
        }

        [Fact]
        public async Task Offline_CallsReturnDefault()
        {
            await using var phone = await Phone.StartAsync();
            await phone.WaitForPage<Pages.Organisation.FindOrganisation>();
            // With no network every call below returns its default: null for lookups and sign-in,
            // false for Register.
            Connectivity.SetNetworkAccess(NetworkAccess.None);

            Assert.Null(await Api.Organisation.FindByName("rugby"));
            Assert.Null(await Api.Tags.All());
            Assert.Null(await Api.Highlights.History());
            Assert.False(await Register("dee@example.org"));
            Assert.Null(await Api.Auth.LoginAsync("dee@example.org", Password, AuthProvider.None));

            Connectivity.SetNetworkAccess(NetworkAccess.Internet);
            // Back online, this sign-in fails, which shows that the offline Register never reached
            // the server.
            await Assert.ThrowsAsync<ApiException>(() => Api.Auth.LoginAsync("dee@example.org", Password, AuthProvider.None));
        }

        [Fact]
        public async Task UploadAllHighlights_UploadsOnlyKeptOnesWithAnOrganisation_NotYetUploadedOrUnderway()
        {
            await using var phone = await Phone.StartAsync();
            // Every row points at these two files, so each one has a video and a thumbnail on
            // disk.
            var documents = Path.Combine(Phone.Documents, "HighlightVideo");
            Directory.CreateDirectory(documents);
            File.WriteAllText(Path.Combine(documents, "a.mp4"), "video");
            File.WriteAllText(Path.Combine(documents, "a.jpg"), "thumb");
            var teams = ServiceLocator.Current.GetInstance<ITeamStore>();
            // Rows refer to this team by its local PkId. The upload is expected to carry the
            // server TeamId 1002 instead.
            var team = new Team { OrganisationId = 101, TeamId = 1002, ExternalTeamId = 55002 };
            teams.Add(team);
            var store = ServiceLocator.Current.GetInstance<IHighlightStore>();
            Highlight Row(string name, HighlightType mode, int? org, int? cloudId = null, DateTime? started = null)
            {
                var row = new Highlight
                {
                    Name = name, Mode = mode, OrganisationId = org, CloudId = cloudId, UploadStartedOnUtc = started, TeamId = team.PkId,
                    AppRelativeVideoPath = "HighlightVideo/a.mp4", AppRelativeThumbImagePath = "HighlightVideo/a.jpg", CreatedOnUtc = DateTimeOffset.UtcNow
                };
                store.Add(row);
                return row;
            }
            // Only this row qualifies. Each other row fails one rule: it already has a CloudId, an
            // upload has already started, its mode is not Kept, its organisation is 0, or it has
            // no organisation.
            var kept = Row("Kept", HighlightType.Kept, 101);
            Row("Already uploaded", HighlightType.Kept, 101, cloudId: 77);
            Row("Underway", HighlightType.Kept, 101, started: DateTime.UtcNow);
            Row("Needs action", HighlightType.UserActionRequired, 101);
            Row("Not sport related", HighlightType.Kept, 0);
            Row("No organisation", HighlightType.Kept, null);

            // Not on IHighlightManager, so reached on the class the container hands out.
            await ((HighlightManager) ServiceLocator.Current.GetInstance<IHighlightManager>()).UploadAllHighlights();

            var item = Assert.Single(await Api.Highlights.History());
            Assert.Equal(("Kept", (int?) 1002), (item.Name, item.TeamId));
            var after = store.All().Single(x => x.Id == kept.Id);
            // After upload the row holds the server's HighlightId and VideoUrl, and its upload
            // start time is cleared.
            Assert.Equal((item.HighlightId, item.VideoUrl, (DateTime?) null), (after.CloudId, after.CloudUrl, after.UploadStartedOnUtc));
            // The other rows are left alone: 77 stays, and the rest remain null.
            Assert.Equal(new int?[] { 77, null, null, null, null }, store.All().Where(x => x.Id != kept.Id).Select(x => x.CloudId));
        }
    }
}
