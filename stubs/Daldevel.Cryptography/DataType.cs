// Stand-in for the maker's Daldevel.Cryptography library: the kind of data a header marks.
namespace Daldevel.Cryptography
{
    public enum DataType
    {
        Ciphertext = 2
    }
}
