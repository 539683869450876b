// Stand-in for the maker's Daldevel.Hub client library: how the Hub enforces password templates (0: not enforced).
namespace Daldevel.Hub.Clients
{
    public enum PasswordTemplateEnforcement
    {
        EntriesMustUseTemplates = 1,
        EntriesMustUseColorCodedTemplates = 2
    }
}
