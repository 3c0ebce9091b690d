using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using IXVEVO.PrinterExtension.Helpers;
using IXVEVO.PrinterExtension.Types;

namespace PrinterExtensionDesktop
{
	/// <summary>
	/// Edits the ink features that no control of the main window shows.
	/// </summary>
	public partial class InkSettings : Window
	{
		public InkSettings()
		{
			InitializeComponent();
			string lang = CultureInfo.CurrentCulture.IetfLanguageTag;
			Language = XmlLanguage.GetLanguage(lang);
			FlowDirection = lang.ToLower().StartsWith("ar") || lang.ToLower().StartsWith("he") ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
		}

		/// <summary>
		/// Adds a row (display name, option list) to the grid for each named feature the printer
		/// has. Each list keeps its feature helper in Tag for SaveFeatureRows.
		/// </summary>
		internal static void AddFeatureRows(DesktopPrintPreference owner, Grid grid, params string[] featureNames)
		{
			foreach (string name in featureNames)
			{
				PrintSchemaFeatureHelper feature = owner.PrintSchemaHelperSource.Features.Find(f => f.FeatureName == name);
				if (feature == null) continue;
				int row = grid.RowDefinitions.Count;
				grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
				TextBlock label = new TextBlock { Text = feature.DisplayName, Margin = new Thickness(3), VerticalAlignment = VerticalAlignment.Center };
				ComboBox cbo = new ComboBox { ItemsSource = feature.Options, DisplayMemberPath = "DisplayName", SelectedItem = feature.SelectedOption, Tag = feature, Margin = new Thickness(3), MinWidth = 200 };
				Grid.SetRow(label, row);
				Grid.SetRow(cbo, row);
				Grid.SetColumn(cbo, 1);
				grid.Children.Add(label);
				grid.Children.Add(cbo);
			}
		}

		/// <summary>
		/// Writes every changed list selection back to its feature.
		/// </summary>
		internal static void SaveFeatureRows(Grid grid)
		{
			foreach (ComboBox cbo in grid.Children.OfType<ComboBox>())
			{
				PrintSchemaFeatureHelper feature = (PrintSchemaFeatureHelper)cbo.Tag;
				if (cbo.SelectedItem != feature.SelectedOption) feature.SelectedOption = (IPrintSchemaOption)cbo.SelectedItem;
			}
		}

		private void btnInkSettingsOK_Click(object sender, RoutedEventArgs e)
		{
			SaveFeatureRows(gridInkSettings);
			DialogResult = true;
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			Title = GPDStrings.LoadString(false, "IDS_INK_SETTINGS");
			btnInkSettingsOK.Content = GPDStrings.LoadString(true, "IDS_OK");
			btnInkSettingsCancel.Content = GPDStrings.LoadString(true, "IDS_CANCEL");
			btnInkSettingsOK.Click += btnInkSettingsOK_Click;
			AddFeatureRows((DesktopPrintPreference)Owner, gridInkSettings, "DocumentInkSaturation", "DocumentInkDryTime", "DocumentBlackInkSpread");
		}
	}
}
