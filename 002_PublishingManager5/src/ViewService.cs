/*
 * Asks the user to confirm exit with a Yes/No message box and returns the result as an int.
 */
namespace PublishingManager5
{
	using System.Windows;

	public class ViewService : IVeiwService
	{
		public int ShowDialog()
		{
			return (int)MessageBox.Show("The program is still running now. Are you sure to exit this program?", "Warnning", MessageBoxButton.YesNo);
		}
	}
}
