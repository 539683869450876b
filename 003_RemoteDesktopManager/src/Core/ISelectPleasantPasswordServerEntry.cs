namespace Core
{
    public interface ISelectPleasantPasswordServerEntry
    {
        bool Canceled { get; }

        string ID { get; }

        string Name { get; }
    }
}
