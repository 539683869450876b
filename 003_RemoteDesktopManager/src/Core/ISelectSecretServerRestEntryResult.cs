namespace Core
{
    public interface ISelectSecretServerRestEntryResult
    {
        bool Canceled { get; set; }

        int? ID { get; set; }

        string Name { get; set; }

        string SecretTemplateName { get; set; }
    }
}
