namespace NordaLix.Xamarin
{
    /// <summary>
    /// The device's status bar; the platform code registers the implementation with
    /// DependencyService.
    /// </summary>
    public interface IStatusBar
    {
        void HideStatusBar();
        void ShowStatusBar();
    }
}
