// Stand-in for the maker's Daldevel.IdentityModel library: where and as which client the program signs in to a Daldevel account.
namespace Daldevel.IdentityModel
{
    public class DaldevelLoginAuthenticationParameters
    {
        public string Authority { get; set; }

        public string ClientId { get; set; }

        public string Scope { get; set; } = "openid profile offline_access";
    }
}
