// Stand-in for the maker's Daldevel.Protocols library, which can't be had here: makes the secrets that the protocols take.
namespace Daldevel.Protocols
{
    public static class SecretStringUtils
    {
        public static SecretString FromString(string value)
        {
            return new SecretString(value);
        }

        public static SecretString ToSecretString(this string value)
        {
            return new SecretString(value);
        }
    }
}
