namespace Client.Interfaces
{
    /// <summary>
    /// A window that hands the option changes of one of its views on to its other views.
    /// </summary>
    public interface IOptionChangeDispatcher
    {
        void DispatchSignal(object sender, string optionName, object option);
    }
}
