/*
 * Shows message boxes through WPF MessageBox and turns the pressed button into a UserDecision for
 * the view models.
 */
using System.Windows;
using Selnorix;

namespace PublishingManager6
{
    public class ViewService:IDialogService
    {
        public UserDecision ShowYesNoDialog(string title, string message)
        {
            // Any result other than Yes becomes No.
            MessageBoxResult result = MessageBox.Show(message, title, MessageBoxButton.YesNo);
            if (result == MessageBoxResult.Yes)
            {
                return UserDecision.Yes;
            }
            return UserDecision.No;
        }

        public UserDecision ShowYesNoCancelDialog(string title, string message)
        {
            MessageBoxResult result = MessageBox.Show(message, title, MessageBoxButton.YesNoCancel);
            switch (result)
            {
                case MessageBoxResult.Yes: return UserDecision.Yes;
                case MessageBoxResult.No: return UserDecision.No;
                case MessageBoxResult.Cancel: return UserDecision.Cancel;
            }
            // Fallback for any result not matched above, so an unexpected result counts as Cancel.
            return UserDecision.Cancel;
        }

        public void ShowConfirmDialog(string title, string message)
        {
            // Shows only an OK button; the result is not read.
            MessageBox.Show(message, title, MessageBoxButton.OK);
        }
    }
}
