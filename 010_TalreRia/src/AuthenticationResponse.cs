/*
 * Carries the refresh and access token strings of an authentication reply.
 */
namespace TalreRia
{
    public class AuthenticationResponse
    {
        public string Refresh { get; set; }

        public string Access { get; set; }
    }
}
