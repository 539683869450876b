namespace Core
{
    public interface IPasscodeResult
    {
        bool Canceled { get; set; }

        bool Remember { get; set; }

        string Result { get; set; }
    }
}
