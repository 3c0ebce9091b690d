using System.Globalization;
using System.Windows;
using System.Windows.Markup;

namespace PrinterExtensionDesktop
{
	/// <summary>
	/// Wait window shown while a shortcut is saved; the owner closes it when the save ends.
	/// </summary>
	public partial class PrintingShortcut : Window
	{
		public PrintingShortcut()
		{
			InitializeComponent();
			string lang = CultureInfo.CurrentCulture.IetfLanguageTag;
			Language = XmlLanguage.GetLanguage(lang);
			FlowDirection = lang.ToLower().StartsWith("ar") || lang.ToLower().StartsWith("he") ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			Title = GPDStrings.LoadString(false, "IDS_PRINTING_SHORTCUTS");
			txtPrintingShortcutSaving.Text = GPDStrings.LoadString(false, "IDS_PS_MSG_SAVING");
		}
	}
}
