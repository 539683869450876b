namespace Core
{
    public interface IWaitProgressWindow
    {
        void SetProgress(int value);
    }
}
