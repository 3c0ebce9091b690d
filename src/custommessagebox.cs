using System.Globalization;
using System.Windows;

namespace PrinterExtensionDesktop
{
	/// <summary>
	/// The system message box, read right to left for Arabic and Hebrew. Its Yes/No box has no
	/// close button, so it always returns Yes or No.
	/// </summary>
	internal static class CustomMessageBox
	{
		public static MessageBoxResult Show(Window owner, string text, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult)
		{
			string lang = CultureInfo.CurrentCulture.IetfLanguageTag.ToLower();
			MessageBoxOptions options = lang.StartsWith("ar") || lang.StartsWith("he") ? MessageBoxOptions.RtlReading | MessageBoxOptions.RightAlign : MessageBoxOptions.None;
			return MessageBox.Show(owner, text, caption, button, icon, defaultResult, options);
		}
	}
}
