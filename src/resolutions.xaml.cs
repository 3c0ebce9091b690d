/*
 * On load, looks up the owner's PageResolution feature helper by name and binds listResolutions to
 * its options, pre-selecting the helper's current option.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Markup;
using IXVEVO.PrinterExtension.Helpers;

namespace PrinterExtensionDesktop
{
	/// <summary>
	/// Shows the printer's resolutions with the ticket's one selected; changes nothing.
	/// </summary>
	public partial class Resolutions : Window
	{
		public Resolutions()
		{
			InitializeComponent();
			string lang = CultureInfo.CurrentCulture.IetfLanguageTag;
			Language = XmlLanguage.GetLanguage(lang);
			FlowDirection = lang.ToLower().StartsWith("ar") || lang.ToLower().StartsWith("he") ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			DesktopPrintPreference owner = (DesktopPrintPreference)Owner;
			Title = GPDStrings.LoadString(false, "IDS_PRINT_QUALITY");
			btnResolutionsOK.Content = GPDStrings.LoadString(true, "IDS_OK");
			PrintSchemaFeatureHelper feature = owner.PrintSchemaHelperSource.Features.Find(f => f.FeatureName == "PageResolution");
			// If there is no PageResolution helper, for example when the ticket or the
			// capabilities lack that feature, the list stays empty.
			if (feature != null)
			{
				listResolutions.ItemsSource = feature.Options;
				listResolutions.SelectedItem = feature.SelectedOption;
			}
		}
	}
}
