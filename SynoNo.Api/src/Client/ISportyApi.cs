/*
 * Declares one client surface that exposes the auth, organisation, teams, tags and highlight
 * endpoints, plus a setter for the access token.
 */
using SynoNo.Api.Endpoints;
using SynoNo.Core.Abstractions;

namespace SynoNo.Api.Client
{
    public partial interface ISportyApi
    {
        AuthApiEndpoint Auth { get; }
        OrganisationApiEndpoint Organisation { get; }
        TeamsApiEndpoint Teams { get; }
        TagsEndpoint Tags { get; }
        HighlightEndpoint Highlights { get; }

        void SetToken(IToken token);
    }
}
