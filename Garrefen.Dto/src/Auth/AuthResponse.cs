/*
 * Holds an access token, its expiry as text, and a user's id and name.
 */
namespace Garrefen.Dto.Auth
{
    public class AuthResponse
    {
        public string access_token { get; set; }
        public string expires { get; set; }
        public int userid { get; set; }
        public string username { get; set; }
    }
}
