namespace Client.Interfaces
{
    /// <summary>
    /// A web page view driven from a web browser toolbar.
    /// </summary>
    public interface IWebBrowserToolbarController
    {
        bool CanFind { get; }

        bool CanGoBack { get; }

        bool CanGoForward { get; }

        bool SupportAutoFillLogin { get; }

        bool SupportTypingMacro { get; }

        void ExecuteTypingMacro();

        void FillAutoLogin(bool alreadySubmitedValue, out bool submited);

        void Find();

        void GoBack();

        void GoForward();

        void Navigate();

        void NavigateHome();

        void RefreshPage();

        void Stop();
    }
}
