/*
 * A modal dialog for the back cover settings of the owning DesktopPrintPreference window. The
 * Loaded handler must run first because it sets _owner, which every other method uses.
 * InitBackCover copies the owner's current media type and input bin into local fields and fills
 * the two combos from the owner's capabilities XML. The selection handlers update those local
 * copies. OK writes them back to the owner, along with the cover option chosen in the combo bound
 * to the DocumentCoverBack helper, while Cancel leaves the owner unchanged. F1 or a right click on
 * a control opens a help popup chosen by the control's name.
 */
using IXVEVO.PrinterExtension.Helpers;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Xml.Linq;

namespace PrinterExtensionDesktop
{
	/// <summary>
	/// Interaction logic for BackCover.xaml
	/// </summary>
	public partial class BackCover : Window
	{

		/// <summary>
		/// These hold pending choices: copied from the owner in InitBackCover and written back only
		/// when OK is pressed.
		/// </summary>
		string _backCoverInputBin;
		string _backCoverMediaType;
		int _htmlHelpId;
		DesktopPrintPreference _owner;

		/// <summary>
		/// Shows a popup topic of the HTML help file
		/// </summary>
		/// <param name="helpFile">HTML file to use</param>
		/// <param name="helpId">help topic id</param>
		/// <param name="posx">screen X position</param>
		/// <param name="posy">screen Y position</param>
		[DllImport("userfors.dll", CharSet = CharSet.Unicode)]
		public static extern void popupHelp([MarshalAs(UnmanagedType.LPTStr)] string helpFile, int helpId, int posx, int posy);

		public BackCover()
		{
			this.InitializeComponent();
		}

		#region "events"

		/// <summary>
		/// The helper's SelectedOption setter also pushes the option into the print ticket feature,
		/// so the cover choice takes effect right away. After that, the staged bin and media type
		/// are copied back, and both cover media sizes are reset to follow the page media size.
		/// </summary>
		private void BtnBackCoverOk_Click(object sender, RoutedEventArgs e)
		{
			PrintSchemaFeatureHelper helper;

			helper = _owner.PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "DocumentCoverBack");
			if (helper != null) helper.SelectedOption = (IXVEVO.PrinterExtension.Types.IPrintSchemaOption)cboDocumentCoverBack.SelectedItem;
			_owner.BackCoverInputBin = _backCoverInputBin;
			_owner.BackCoverMediaType = _backCoverMediaType;
			// let's smartly clean these two properties
			_owner.FrontCoverMediaSize = _owner.BackCoverMediaSize = "ns0000:UsePageMediaSize";
			this.DialogResult = true;
			Close();
		}

		private void BtnBackCoverCancel_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = false;
			Close();
		}

		private void CboBackCoverInputBin_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Tag holds the capability option name, not the display text shown in the combo.
			_backCoverInputBin = ((ComboBoxItem)cboBackCoverInputBin.SelectedItem).Tag as string;
		}

		private void CboBackCoverMediaType_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			ComboBox cb = sender as ComboBox;

			if (cb != null)
			{
				// Media type items are customComboItem objects, and only their option name is
				// kept.
				_backCoverMediaType = ((DesktopPrintPreference.customComboItem)cb.SelectedItem).name;
			}
		}

		private void cboBackCover_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{

		}

		#endregion "events"

		#region "internal function"
		/// <summary>
		/// This needs _owner, so it is called from the Loaded handler. With bFillCombos false,
		/// media type items are not added again and only the selection is reapplied from the
		/// owner's values.
		/// </summary>
		public void InitBackCover(bool bFillCombos = true)
		{
			// Backcover localization
			lblBackCoverMediaType.Content = GPDStrings.LoadString(true, "IDS_PAPER_TYPE_COL_HK");
			lblBackCoverInputBin.Content = GPDStrings.LoadString(true, "IDS_PAPER_SOURCE_COL_HK");

			_backCoverMediaType = _owner.BackCoverMediaType;
			_backCoverInputBin = _owner.BackCoverInputBin;

			// Names are compared in qualified form through getQName with the owner's hp namespace.
			// If there is no DocumentCoverBack feature in the capabilities, neither combo is
			// filled.
			XElement xFeature = _owner.xlCaps.Elements(_owner.psf + "Feature").FirstOrDefault(node => node.Attribute("name").Value == _owner.getQName("DocumentCoverBack", _owner.hp));
			if (xFeature != null)
			{
				List<XElement> lstFeature = xFeature.Elements(_owner.psf + "Feature").ToList();
				cboBackCoverMediaType.SelectionChanged += CboBackCoverMediaType_SelectionChanged;
				cboBackCoverInputBin.SelectionChanged += CboBackCoverInputBin_SelectionChanged;
				try
				{
					// If the MediaType sub-feature is missing, Find returns null and Elements
					// throws. The catch below then hides both the media type label and its combo.
					List<XElement> lstMediaTypeOption = lstFeature.Find(node => node.Attribute("name").Value == _owner.getQName("MediaType", _owner.hp)).Elements(_owner.psf + "Option").ToList();
					int ictrlIndex = 0;
					foreach (XElement xOption in lstMediaTypeOption)
					{
						XElement xDisplayName = xOption.Element(_owner.psf + "Property");
						// Options with no Property element are skipped without advancing
						// ictrlIndex, so the index keeps matching combo positions. For options A
						// (no Property), B and C, B lands at index 0 and C at index 1.
						if (xDisplayName == null) continue;
						if (bFillCombos) cboBackCoverMediaType.Items.Add(new DesktopPrintPreference.customComboItem(xOption.Attribute("name").Value, xDisplayName.Value));
						if (_backCoverMediaType == xOption.Attribute("name").Value) cboBackCoverMediaType.SelectedIndex = ictrlIndex;
						ictrlIndex++;
					}
					// An empty staged value selects the first media type.
					if (_backCoverMediaType == "") cboBackCoverMediaType.SelectedIndex = 0;
				}
				catch
				{
					lblBackCoverMediaType.Visibility = cboBackCoverMediaType.Visibility = Visibility.Collapsed;
				}

				// InputBin
				List<XElement> lstInputBinOption = lstFeature.Find(node => node.Attribute("name").Value == _owner.getQName("InputBin", _owner.hp))?.Elements(_owner.psf + "Option").ToList() ?? new List<XElement>();
				int i = 0;
				cboBackCoverInputBin.Items.Clear();
				foreach (XElement xOption in lstInputBinOption)
				{
					if (bFillCombos)
					{
						ComboBoxItem Item = new ComboBoxItem();

						// An item is greyed and disabled when the JobInputBin option at the same
						// position is ReadOnly. This relies on the capability options and the
						// helper's options sharing order; a bin with no such option stays enabled.
						var constrain = _owner.PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "JobInputBin")?.Options.ElementAtOrDefault(i)?.Constrained;

						// Unlike media types, every bin option gets an item, even one with no
						// Property (shown without text). So i stays equal to the option's
						// position.
						Item.Tag = xOption.Attribute("name").Value;
						XElement xDisplayName = xOption.Element(_owner.psf + "Property");
						if (xDisplayName != null)
						{
							Item.Content = xDisplayName.Value;
						}
						if (constrain != IXVEVO.PrinterExtension.Types.PrintSchemaConstrainedSetting.ReadOnly)
						{
							Item.Foreground = System.Windows.Media.Brushes.Black;
							Item.IsEnabled = true;
						}
						else
						{
							Item.Foreground = System.Windows.Media.Brushes.Gray;
							Item.IsEnabled = false;
						}
						cboBackCoverInputBin.Items.Add(Item);
					}
					// The bin whose option name matches the staged value is selected. If nothing
					// matches and the value is not empty, the selection is left as it is.
					if (_backCoverInputBin == xOption.Attribute("name").Value) cboBackCoverInputBin.SelectedIndex = i;
					i++;
				}
				if (_backCoverInputBin == "") cboBackCoverInputBin.SelectedIndex = 0;
			}
		}
		#endregion "internal function"

		#region "Html Help"
		private void HtmlHelp_F1KeyDown(object sender, KeyEventArgs e)
		{
			DependencyObject dependencyObject = sender as DependencyObject;
			FrameworkElement frameworkElement = sender as FrameworkElement;

			if (dependencyObject != null && frameworkElement != null && e.Key == Key.F1)
			{
				string sName = dependencyObject.GetValue(FrameworkElement.NameProperty) as string;
				// Translating the element's origin to itself gives (0,0), so the popup is anchored
				// at the control's top-left corner in screen coordinates.
				Point origin = frameworkElement.TranslatePoint(new Point(0.0, 0.0), frameworkElement);
				Point screenPoint = frameworkElement.PointToScreen(origin);
				ShowPopupHtmlHelp(sName, (int)screenPoint.X, (int)screenPoint.Y);
				e.Handled = true;
			}
		}

		private void HtmlHelp_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
		{
			DependencyObject dependencyObject = sender as DependencyObject;
			FrameworkElement frameworkElement = sender as FrameworkElement;

			if (dependencyObject != null && frameworkElement != null)
			{
				string sName = dependencyObject.GetValue(FrameworkElement.NameProperty) as string;
				Point origin = frameworkElement.TranslatePoint(new Point(0.0, 0.0), frameworkElement);
				Point screenPoint = frameworkElement.PointToScreen(origin);
				ShowPopupHtmlHelp(sName, (int)screenPoint.X, (int)screenPoint.Y);
			}
		}

		private void ShowPopupHtmlHelp(string objectName, int x, int y)
		{
			// Both the label and the combo for a setting map to the same topic. Any other control
			// name keeps id 0 and shows no popup.
			_htmlHelpId = 0;

			switch (objectName)
			{
				case "cboBackCoverInputBin":
				case "lblBackCoverInputBin":
					_htmlHelpId = 14025;
					break;

				case "cboBackCoverMediaType":
				case "lblBackCoverMediaType":
					_htmlHelpId = 14100;
					break;
			}
			// A popup appears only when the owner has a help file name and the control has a known
			// topic.
			if (!string.IsNullOrEmpty(_owner.HtmlHelpFileName) && _htmlHelpId != 0)
				popupHelp(_owner.HtmlHelpFileName, _htmlHelpId, x, y);
		}
		#endregion "Html Help"

		private void Window_BackCover_Loaded(object sender, RoutedEventArgs e)
		{
			_owner = (DesktopPrintPreference)this.Owner;
			this.Title = GPDStrings.LoadString(false, "IDS_BACK_COVER");

			btnBackCoverOK.Content = GPDStrings.LoadString(true, "IDS_OK");
			btnBackCoverCancel.Content = GPDStrings.LoadString(true, "IDS_CANCEL");
			btnBackCoverCancel.Click += BtnBackCoverCancel_Click;
			btnBackCoverOK.Click += BtnBackCoverOk_Click;

			if (_owner != null)
			{
				// With no DocumentCoverBack helper, OK is disabled and InitBackCover is never
				// called, so the bin and media type combos stay empty.
				var helper = _owner.PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "DocumentCoverBack");
				if (helper == null)
				{
					btnBackCoverOK.IsEnabled = false;
				}
				else
				{
					this.cboDocumentCoverBack.ItemsSource = helper.Options;
					cboDocumentCoverBack.SelectionChanged += cboBackCover_SelectionChanged;
					// The helper's current option is selected before the other combos are filled,
					// so the dialog opens showing the existing setting.
					cboDocumentCoverBack.SelectedItem = helper.SelectedOption;
					InitBackCover();
				}
			}
		}
	}
}
