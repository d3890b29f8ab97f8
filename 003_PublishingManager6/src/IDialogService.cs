namespace PublishingManager6
{
    /// <summary>
    /// The dialogs a view model asks for; the start registers it in the ServiceLocator.
    /// </summary>
    public interface IDialogService
    {
        UserDecision ShowYesNoDialog(string title, string message);
        UserDecision ShowYesNoCancelDialog(string title, string message);
        void ShowConfirmDialog(string title, string message);
    }
}
