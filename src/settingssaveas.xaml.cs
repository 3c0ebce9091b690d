using System.Globalization;
using System.Windows;
using System.Windows.Markup;

namespace PrinterExtensionDesktop
{
	/// <summary>
	/// Asks for the name of a new printing shortcut. The owner checks the limit and duplicates.
	/// </summary>
	public partial class SettingsSaveAs : Window
	{
		private DesktopPrintPreference owner;

		public SettingsSaveAs()
		{
			InitializeComponent();
			string lang = CultureInfo.CurrentCulture.IetfLanguageTag;
			Language = XmlLanguage.GetLanguage(lang);
			FlowDirection = lang.ToLower().StartsWith("ar") || lang.ToLower().StartsWith("he") ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
		}

		private void btnSettingsSaveAsOK_Click(object sender, RoutedEventArgs e)
		{
			// An empty name is passed on too; the owner treats "" as nothing to save.
			owner.newSettingsName = txtSettingsName.Text.Trim();
			DialogResult = true;
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			owner = (DesktopPrintPreference)Owner;
			Title = GPDStrings.LoadString(false, "IDS_PRINTING_SHORTCUTS");
			lblSettingsName.Content = GPDStrings.LoadString(true, "IDS_PS_SAVE_AS_NAME");
			btnSettingsSaveAsOK.Content = GPDStrings.LoadString(true, "IDS_OK");
			btnSettingsSaveAsCancel.Content = GPDStrings.LoadString(true, "IDS_CANCEL");
			btnSettingsSaveAsOK.Click += btnSettingsSaveAsOK_Click;
		}
	}
}
