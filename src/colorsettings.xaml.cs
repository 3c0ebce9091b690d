/*
 * Code-behind for the colour dialog. On load it sets localised labels from GPDStrings and has
 * InkSettings add a row to gridColorSettings for each listed colour feature of the owner. OK
 * writes those rows back with InkSettings.SaveFeatureRows and then sets DialogResult, which closes
 * the dialog.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Markup;

namespace PrinterExtensionDesktop
{
	/// <summary>
	/// Edits the colour features that no control of the main window shows. OK returns true, so
	/// the owner collects the settings again.
	/// </summary>
	public partial class ColorSettings : Window
	{
		public ColorSettings()
		{
			InitializeComponent();
			string lang = CultureInfo.CurrentCulture.IetfLanguageTag;
			Language = XmlLanguage.GetLanguage(lang);
			FlowDirection = lang.ToLower().StartsWith("ar") || lang.ToLower().StartsWith("he") ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
		}

		private void btnColorSettingsOK_Click(object sender, RoutedEventArgs e)
		{
			InkSettings.SaveFeatureRows(gridColorSettings);
			DialogResult = true;
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			Title = GPDStrings.LoadString(false, "IDS_COLOR_SETTINGS");
			btnColorSettingsOK.Content = GPDStrings.LoadString(true, "IDS_OK");
			btnColorSettingsCancel.Content = GPDStrings.LoadString(true, "IDS_CANCEL");
			btnColorSettingsOK.Click += btnColorSettingsOK_Click;
			// The cast needs the dialog to be shown with a DesktopPrintPreference as its Owner;
			// otherwise it throws.
			InkSettings.AddFeatureRows((DesktopPrintPreference)Owner, gridColorSettings, "PageGeneralEdgeControl", "PageGeneralHalftone", "PageTextHalftone", "PageTextGrays",
				"PageGraphicsHalftone", "PageGraphicsGrays", "PageImageHalftone", "PageImageGrays");
		}
	}
}
