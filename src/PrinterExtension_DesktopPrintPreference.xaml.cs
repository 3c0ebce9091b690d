/*
 * Code-behind for the desktop print-preferences window, built on two Print Schema XML trees: the
 * capabilities (xlCaps) and the job ticket (xlTicket). Shortcut-tab combo boxes copy their
 * selections onto the matching main-tab combos. Printing shortcuts come from the driver's property
 * bag plus the user's own shortcuts on the queue, and a chosen preset writes its options into the
 * ticket by copying the matching option elements from the capabilities. InitNamespacePrefix must
 * run before NamespaceToPrefix, or the prefix fields stay unset. Custom sizes and the cover and
 * insert dialogs reopen as owned modal windows, and the window re-checks its state after each one
 * closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Linq;
using IXVEVO.PrinterExtension;
using IXVEVO.PrinterExtension.Helpers;
using IXVEVO.PrinterExtension.Types;
using System.Management.Automation;
using System.Windows.Markup;
using Microsoft.Win32;
using System.Windows.Media;

namespace PrinterExtensionDesktop
{
	public partial class DesktopPrintPreference : System.Windows.Window, INotifyPropertyChanged, System.Windows.Markup.IComponentConnector
	{
		// Methods
		#region custom code
		private int getOptionIndex(string featureName, string featureValue)
		{
			// The query is evaluated lazily and only the first matching Feature is examined,
			// because every branch below returns from inside the first loop pass.
			var featureElements = from c in this.xlCaps.Elements(this.psf + "Feature") where c.Attribute("name").Value == featureName select c;
			
			if (featureElements != null)
			{
				// Poster and N-up options are identified by their ScoredProperty value, such as
				// "2" or "4", rather than by option name.
				if( (featureName == getQName("PagePoster", this.psk)) || (featureName == getQName("DocumentNUp", this.psk)))
				{
					foreach (XElement el in featureElements)
					{
						 var queryoption = el.Elements(this.psf + "Option");
					for (int i = 0; i < queryoption.Count(); i++)
					{
						// An option with no ScoredProperty ends the search with index 0, even if
						// later options would match.
						if (queryoption.ElementAt(i).Element(this.psf + "ScoredProperty") == null)
								return 0;
						if (queryoption.ElementAt(i).Element(this.psf + "ScoredProperty").Value == featureValue)
						{
							return i;
						}
					}
						 return 0;
					}
				}
				else
              	{
					foreach (XElement el in featureElements)
					{
						var queryoption = el.Elements(this.psf + "Option");
						for (int i = 0; i < queryoption.Count(); i++)
						{
							// An unnamed option returns -1, which sets a combo's SelectedIndex to
							// no selection.
							if (queryoption.ElementAt(i).Attribute("name") == null)
								return -1;
							// Matches the option name case-insensitively by substring, with a ":"
							// prefix. For example, with options "psk:ISOA4" and
							// "psk:NorthAmericaLetter", a featureValue of "NorthAmericaLetter"
							// finds ":NORTHAMERICALETTER" at index 1.
							if (queryoption.ElementAt(i).Attribute("name").Value.ToUpper().Contains(":" + featureValue.ToUpper()))
							{
								return i;
							}
						}
						return 0;
					}
				}
				 return 0;
			}
			return 0;

		}
		#endregion
		#region WinForm MouseDown

		/// <summary>
		/// Each click toggles the paper-size label between inches and millimetres, and the Tag
		/// records the unit now shown. Letter paper (215900 x 279400 microns) reads "8.5 x 11.0"
		/// inches, or "215.9 x 279.4" mm.
		/// </summary>
		private void txtPaperDim_MouseDown(object sender, MouseButtonEventArgs e)
		{
			  // The combo index is used directly as an index into PageMediaSizeFeature.Options, so
			  // both must list the sizes in the same order.
			  IPrintSchemaPageMediaSizeOption opt = (IPrintSchemaPageMediaSizeOption)PageMediaSizeFeature.Options[cboPageMediaSize.SelectedIndex];
                if (txtPaperDim.Tag as string == GPDStrings.LoadString(true, "IDS_MM"))
                {
                    txtPaperDim.Text = string.Format("{0:##.0##}", (double)opt.WidthInMicrons / 25400) + " x " + string.Format("{0:##.0##}", (double)opt.HeightInMicrons / 25400)
                        + " " + GPDStrings.LoadString(true, "IDS_INCHES");
                    txtPaperDim.Tag = GPDStrings.LoadString(true, "IDS_INCHES");
                }
                else
                {
                    txtPaperDim.Text = string.Format("{0:##.##}", (double)opt.WidthInMicrons / 1000) + " x " + string.Format("{0:##.##}", (double)opt.HeightInMicrons / 1000)
                        + " " + GPDStrings.LoadString(true, "IDS_MM");
                    txtPaperDim.Tag = GPDStrings.LoadString(true, "IDS_MM");
                }
        }

		private void txtSCPaperDim_MouseDown(object sender, MouseButtonEventArgs e)
		{
			// Uses the same toggle as txtPaperDim_MouseDown but writes to the shortcut-tab label.
			// Its size still comes from the main-tab combo cboPageMediaSize.
			IPrintSchemaPageMediaSizeOption opt = (IPrintSchemaPageMediaSizeOption)PageMediaSizeFeature.Options[cboPageMediaSize.SelectedIndex];
			if (txtSCPaperDim.Tag as string == GPDStrings.LoadString(false, "IDS_MM"))
			{
				
				
				txtSCPaperDim.Text = string.Format("{0:##.0##}",
					(double)opt.WidthInMicrons / 25400) + " x " +
						string.Format("{0:##.0##}", (double)opt.HeightInMicrons / 25400)
						+ " "+ GPDStrings.LoadString(true, "IDS_INCHES");
				txtSCPaperDim.Tag = GPDStrings.LoadString(true, "IDS_INCHES");
			}
			else
			{
				txtSCPaperDim.Text = string.Format("{0:##.##}",
					(double)opt.WidthInMicrons / 1000) + " x " +
						string.Format("{0:##.##}", (double)opt.HeightInMicrons / 1000)
						+ " " + GPDStrings.LoadString(true, "IDS_MM");
				txtSCPaperDim.Tag = GPDStrings.LoadString(true, "IDS_MM");
			}
		}
		#endregion
		#region DROP-DOWN Boxes Change

		/// <summary>
		/// Any UI culture other than exactly "en-US" counts as metric, so "en-GB" and "en-CA" both
		/// return true.
		/// </summary>
		public bool IsMetrics()
		{
            string localName = Thread.CurrentThread.CurrentUICulture.Name;
			return (localName != "en-US");
		}

		private void edUserName_TextChanged(object sender, TextChangedEventArgs e)
		{
		}
		
		private void cboSCPrintOnBothSides_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			enable_disable_PrintOnBothSides();
		}

		private void cboSCPageMediaSize_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// When both combos have items, CompareComboboxItems picks the main combo's index, so
			// the two lists need not share an order. Otherwise the raw index is copied.
			if (cboPageMediaSize.Items.Count > 0 && cboSCPageMediaSize.Items.Count > 0)
			{                      
				int idx = CompareComboboxItems(cboPageMediaSize, cboSCPageMediaSize);
				cboPageMediaSize.SelectedIndex = idx;
			}
			else
			{
				cboPageMediaSize.SelectedIndex = cboSCPageMediaSize.SelectedIndex;
			}
			changeDuplexDisplay();
		}

		private void cboSCBorderless_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (cboBorderless.Items.Count > 0 && cboSCBorderless.Items.Count > 0)
			{
				int index = CompareComboboxItems(cboBorderless, cboSCBorderless);

				cboBorderless.SelectedIndex = index;
			}
			else
				cboBorderless.SelectedIndex = cboSCBorderless.SelectedIndex;
		}

		private void cboSCDocumentNUp_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (cboDocumentNUp.Items.Count > 0 && cboSCDocumentNUp.Items.Count > 0)
			{
				// The index is computed against cboDummyNup and then applied to both cboDummyNup
				// and cboDocumentNUp, so those two must list the same entries in the same order.
				int idx = CompareComboboxItems(cboDummyNup, cboSCDocumentNUp);
				cboDummyNup.SelectedIndex = idx;
				cboDocumentNUp.SelectedIndex = idx;
			}
			else
			{
				cboDocumentNUp.SelectedIndex = cboSCDocumentNUp.SelectedIndex;
			}
		}

		private void cboSCPageMediaType_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// The selected media type is matched by its displayed caption, so sHPPhotoPapers and
			// sOtherPhotoInkPapers must hold the same localized text as the items.
			string SelectedMediaType = ((System.Windows.Controls.ComboBoxItem)cboSCPageMediaType.SelectedItem).Content.ToString();
			if (string.Equals(sHPPhotoPapers, SelectedMediaType) || string.Equals(sOtherPhotoInkPapers, SelectedMediaType))
			{
				// For photo media, the third color choice (index 2) is greyed out and disabled in
				// both color combos. If it was selected, both combos move back to index 1.
				if (cboSCColor.Items.Count > 2)
				{
					ComboBoxItem c = ((ComboBoxItem)(cboSCColor.Items[2]));
					c.Foreground = Brushes.Gray;
					c.IsEnabled = false;
				}
				if (cboPrintInGrayscale.Items.Count > 2)
                {
					ComboBoxItem c = ((ComboBoxItem)(cboPrintInGrayscale.Items[2]));
					c.Foreground = Brushes.Gray;
					c.IsEnabled = false;
				}
				if (cboSCColor.SelectedIndex == 2)
				{
					cboSCColor.SelectedIndex = 1;
					cboPrintInGrayscale.SelectedIndex = 1;
				}
			}
			else if ((String.Compare(sHPPhotoPapers, SelectedMediaType) != 0) && (String.Compare(sOtherPhotoInkPapers, SelectedMediaType) != 0))
			{
				// For other media, only cboSCColor's third item is re-enabled.
				if (cboSCColor.Items.Count > 2)
				{
					ComboBoxItem c = ((ComboBoxItem)(cboSCColor.Items[2]));
					if (!c.IsEnabled)
					{
						c.Foreground = Brushes.Black;
						c.IsEnabled = true;
					}
				}
			}

			// The media type is mirrored onto the main tab only after the color adjustments above,
			// and the duplex display is refreshed last.
			if (cboPageMediaType.Items.Count > 0 && cboSCPageMediaType.Items.Count > 0)
			{
					int idx = CompareComboboxItems(cboPageMediaType, cboSCPageMediaType);
					cboPageMediaType.SelectedIndex = idx;
			}
			else
            {
				cboPageMediaType.SelectedIndex = cboSCPageMediaType.SelectedIndex;
			}
			changeDuplexDisplay();
		}
		#endregion

		private void btnCustomSizes_Click(object sender, RoutedEventArgs e)
		{
			// xlCustomSizes is refreshed before the modal dialog opens. After the dialog closes,
			// adjustPageMediaSize handles a selected custom size that was deleted.
			CustomSizes newCustomsizes = new CustomSizes();
			xlCustomSizes = this.GetCustomSizeElements();
			newCustomsizes.Owner = this;
			newCustomsizes.ShowDialog();
			adjustPageMediaSize();
		}
		#region CreateCustomSize
		private void adjustPageMediaSize()
		{
			string tagName;
			tagName = ((ComboBoxItem)(cboPageMediaSize.SelectedItem)).Tag.ToString();
			// Only user-defined sizes, whose Tag starts with "UserForm", are checked. When the
			// selected one no longer appears by name among the CustomSize elements, the selection
			// falls back to Letter for en-US or A4 for other cultures. Nothing changes if
			// xlCustomSizes is null or no item has the fallback Tag.
			if (((ComboBoxItem)(cboPageMediaSize.SelectedItem)).Tag.ToString().IndexOf("UserForm") == 0)
			{
				xlCustomSizes = this.GetCustomSizeElements();
				string paperName = ((ComboBoxItem)(cboPageMediaSize.SelectedItem)).Content.ToString();
				if ((xlCustomSizes != null) && ((xlCustomSizes.Elements("CustomSize").Count() == 0) || (xlCustomSizes.Elements("CustomSize").FirstOrDefault<XElement>(node => node.Attribute("name").Value == paperName) == null)))
				{
					string tagVal;
					if (!this.IsMetrics())
						tagVal = "NorthAmericaLetter";
					else
						tagVal = "ISOA4";
					for (int i = 0; i < cboPageMediaSize.Items.Count; i++)
					{
						if (((ComboBoxItem)(cboPageMediaSize.Items[i])).Tag.ToString() == tagVal)
						{
							cboPageMediaSize.SelectedItem = cboPageMediaSize.Items[i];
							break;
						}
					}
				}
			}
		}
		#endregion
		#region Paper Size
		/// <summary>
		/// Opens the dialog of the selected cover or insert; its OK stores the choice, and the list
		/// marks are refreshed afterwards.
		/// </summary>
		private void btnSetSpecialPages_Click(object sender, RoutedEventArgs e)
		{
			ListBoxItem item = listSpecialPages.SelectedItem as ListBoxItem;
			if (item == null)
				return;
			Window dialog;
			switch ((string)item.Tag)
			{
				case "DocumentCoverFront": dialog = new FrontCover(); break;
				case "DocumentCoverBack": dialog = new BackCover(); break;
				case "DocumentBlankSheetException1": dialog = new InsertEmpty(); break;
				default: dialog = new InsertPrint(); break;
			}
			dialog.Owner = this;
			dialog.ShowDialog();
			mark_unmark_listSpecialPages();
		}

		/// <summary>
		/// Lists the covers and inserts the printer offers, captioned as their dialogs are.
		/// </summary>
		private void InitlistSpecialPages()
		{
			string[,] specialPages = { { "DocumentCoverFront", "IDS_FRONT_DOVER" }, { "DocumentCoverBack", "IDS_BACK_COVER" },
				{ "DocumentBlankSheetException1", "IDS_INSERT_BLANK_OR_PRINTED_SHEETS" }, { "DocumentMediaException1", "IDS_PRINT_PAGES_ON_DIFFERENT_PAPER" } };
			// Only features that the capabilities declare in the hp namespace get an entry. The
			// Set button stays disabled until an entry is selected.
			for (int i = 0; i < specialPages.GetLength(0); i++)
			{
				string featureName = specialPages[i, 0];
				if (xlCaps.Elements(psf + "Feature").Any(node => node.Attribute("name").Value == getQName(featureName, hp)))
					listSpecialPages.Items.Add(new ListBoxItem() { Tag = featureName, Content = GPDStrings.LoadString(false, specialPages[i, 1]) });
			}
			btnSetSpecialPages.IsEnabled = false;
		}

		/// <summary>
		/// A cover is set when its option is not NoCover, an insert when it has pages; set entries
		/// are shown bold.
		/// </summary>
		public void mark_unmark_listSpecialPages()
		{
			foreach (ListBoxItem item in listSpecialPages.Items)
			{
				string featureName = (string)item.Tag;
				bool isSet;
				if (featureName == "DocumentBlankSheetException1")
					isSet = InsertEmptyPagesList != "";
				else if (featureName == "DocumentMediaException1")
					isSet = InsertPrintPagesList != "";
				else
				{
					PrintSchemaFeatureHelper cover = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == featureName);
					isSet = cover != null && cover.SelectedOption != null && cover.SelectedOption.Name != "NoCover";
				}
				item.FontWeight = isSet ? FontWeights.Bold : FontWeights.Normal;
			}
		}
		
		private void listSpecialPages_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// The Set button is enabled only while an entry is selected, because
			// btnSetSpecialPages_Click ignores a null selection.
			btnSetSpecialPages.IsEnabled = listSpecialPages.SelectedItem != null;
		}

		#endregion
		#region Shortcuts load and details
		/// <summary>
		/// Strips access-key markers from a caption. "&amp;Print" becomes "Print", or "_Print" when
		/// underline is true, so WPF shows an underlined access key. A doubled "&amp;&amp;" becomes
		/// a single "&amp;" in both modes.
		/// </summary>
		public static string removeAmpersand(bool underline, string s)
		{
			if (s != null)
			{
				if (!underline)
				{
					return Regex.Replace(s, @"&(.?)", "$1");
				}
				else
				{
					string er = Regex.Replace(s, @"&(.?)", "_$1");
					return Regex.Replace(er, @"_&", @"&");
				}
		  
			}
			else
				return string.Empty;
		}

		/// <summary>
		/// Copies the raw UTF-16 code units, two bytes per char, with no encoding step. GetString
		/// reverses this exactly.
		/// </summary>
		static byte[] GetBytes(string str)
		{
			byte[] bytes = new byte[str.Length * sizeof(char)];
			System.Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);
			return bytes;
		}

		/// <summary>
		/// Returns UTF-8 bytes. The preallocated array is replaced by the encoder's result.
		/// </summary>
		static byte[] GetASCIIBytes(string str)
		{
			byte[] bytes = new byte[str.Length * sizeof(char)];
			bytes = Encoding.UTF8.GetBytes(str);
			return bytes;
		}
		static string GetString(byte[] bytes)
		{
			char[] chars = new char[bytes.Length / sizeof(char)];
			System.Buffer.BlockCopy(bytes, 0, chars, 0, bytes.Length);
			return new string(chars);
		}

		/// <summary>
		/// XORs each UTF-16 byte of the input with the key byte at i modulo the key length, then
		/// Base64-encodes the result. Decrypt reverses the process because XOR with the same key
		/// byte undoes itself.
		/// </summary>
		public string Encrypt(string inputstring)
		{
			byte[] KEY_256 = GetASCIIBytes("ENCRYPTION_KEY_PLACEHOLDER");
			byte[] source = GetBytes(inputstring);
			for (int i = 0; i < source.Length; i++)
			{
				source[i] = (byte)(source[i] ^ KEY_256[i % KEY_256.Length]);
			}
			string base64Source = System.Convert.ToBase64String(source);
			return base64Source;
		}

		public string Decrypt(string inputstring)
		{
			byte[] KEY_256 = GetASCIIBytes("ENCRYPTION_KEY_PLACEHOLDER");
			
			// Converting the string to bytes and back to chars yields the original Base64
			// characters, which are then decoded to the XORed bytes.
			byte[] bytes = GetBytes(inputstring);

			char[] chars = new char[bytes.Length / sizeof(char)];
			System.Buffer.BlockCopy(bytes, 0, chars, 0, bytes.Length);

			byte[] decodedbytes = System.Convert.FromBase64CharArray(chars, 0, chars.Length);

			for (int i = 0; i < decodedbytes.Length; i++)
			{
				decodedbytes[i] = (byte)(decodedbytes[i] ^ KEY_256[i % KEY_256.Length]);
			}
			string source = GetString(decodedbytes);
			return source;
		}
		#region ToolTip
		/// <summary>
		/// Places the tooltip to the right of the control, offset 50 px horizontally and by the
		/// control's height vertically. It is shown only while the control has keyboard focus and
		/// no mouse capture, and is suppressed on tabs 0–3 unless KeyDownMouseUp is 1.
		/// </summary>
		public void showToolTip(Object sender, DependencyPropertyChangedEventArgs e)
		{
			if (sender == null)
				return;

			System.Windows.Controls.ToolTip tt = (System.Windows.Controls.ToolTip)(sender as System.Windows.Controls.Control).ToolTip;
			tt.PlacementTarget = (System.Windows.UIElement)sender;
			tt.Placement = System.Windows.Controls.Primitives.PlacementMode.Right;
			tt.PlacementRectangle = new System.Windows.Rect(50, (sender as System.Windows.Controls.Control).Height, 0, 0);

			if (this.SelectedTab == 1 && this.KeyDownMouseUp != 1)
			{
				tt.IsOpen = false;
			}
			else if ((sender as System.Windows.Controls.Control).IsMouseCaptureWithin)
			{
				tt.IsOpen = false;
			}
			else
			{
				tt.IsOpen = (sender as System.Windows.Controls.Control).IsKeyboardFocused;
			}
		}
		#endregion

		private void TabControl_SelectionChanged(Object sender, SelectionChangedEventArgs e)
		{
			int i = (sender as System.Windows.Controls.TabControl).SelectedIndex;

			// SelectionChanged also bubbles up from combo boxes and list boxes inside the tabs, so
			// only events raised by the TabControl itself update the tab state.
			if ((e.Source is System.Windows.Controls.TabControl))
			{
				// Tabs 0 to 3 set SelectedTab to 1 and reset KeyDownMouseUp, which suppresses
				// tooltips in showToolTip. Any later tab sets SelectedTab to 0.
				if (i >= 0 && i < 4)
				{
					this.SelectedTab = 1;
					this.KeyDownMouseUp = 0;
				}
				else
				{
					this.SelectedTab = 0;
				}
			}
		}
		/// <summary>
		/// Maps a namespace URI to the prefix the ticket declares for it. Unknown namespaces fall
		/// back to hpPrefix.
		/// </summary>
		string NamespaceToPrefix(string Namespace)
		{
			if ((XNamespace)Namespace == this.psk)
				return this.pskPrefix;
			else if ((XNamespace)Namespace == this.psf)
				return this.psfPrefix;
			else if ((XNamespace)Namespace == this.hp)
				return this.hpPrefix;
			else if ((XNamespace)Namespace == this.xsd)
				return this.xsdPrefix;
			else if ((XNamespace)Namespace == this.xsi)
				return this.xsiPrefix;
			else
				return this.hpPrefix;
		}
		void InitNamespacePrefix()
		{
			// Reads the ticket root's namespace declarations, whose values are URIs, and keeps
			// each declared prefix name. A namespace the ticket does not declare leaves its prefix
			// field unchanged.
			foreach (XAttribute x in xlTicket.Attributes())
			{
				if ((XNamespace)x.Value == psk)
					pskPrefix = x.Name.LocalName;
				else if ((XNamespace)x.Value == psf)
					psfPrefix = x.Name.LocalName;
				else if ((XNamespace)x.Value == hp)
					hpPrefix = x.Name.LocalName;
				else if ((XNamespace)x.Value == xsi)
					xsiPrefix = x.Name.LocalName;
				else if ((XNamespace)x.Value == xsd)
					xsdPrefix = x.Name.LocalName;
			}
		}

		private void LoadPresetShortcut(XElement xlShortcut)
		{
			string shortName, fullName;
			string ColorMode = "Monochrome";
			int InitalPPM = 0;
			// ColorMode defaults to "Monochrome" and InitalPPM to 0 when the property bag is
			// missing or a read throws. Those defaults never qualify for duplex below.
			if (DriverPropertyBag != null)
			{
				try
				{
					ColorMode = DriverPropertyBag.GetString("ColorSupport");
				}
				catch
				{
					ColorMode = "Monochrome";
				}

				try
				{
					InitalPPM = DriverPropertyBag.GetInt("EngineSpeedPPM");
				}
				catch
				{
					InitalPPM = 0;
				}
			}
			foreach (XElement shortProp in xlShortcut.Elements("Feature"))
			{
				shortName = shortProp.Attribute("name").Value;
				// A shortcut names features without a prefix, so the ticket feature is found by a
				// ":" + name suffix match, and the first hit supplies the full qualified name.
				var queryFeature = from node in xlTicket.Elements(this.psf + "Feature") where (node.Attribute("name").Value.Contains(":" + shortName)) select node;
				if (queryFeature.Count() < 1)
					continue;
				var feature = queryFeature.ElementAt(0);
				fullName = feature.Attribute("name").Value;

				if (shortName == "DocumentNUp" || shortName == "PagePoster")
				{
					int desiredValue = 0;
					try
					{
						// A non-numeric option value, or any other failure, is swallowed, and the
						// ticket feature is left as it was.
						desiredValue = int.Parse(shortProp.Attribute("option").Value);

						XElement queryFeatureOpt = (from node in this.xlCaps.Elements(this.psf + "Feature") where (node.Attribute("name").Value == fullName) select node).FirstOrDefault<XElement>();

						if (queryFeatureOpt != null)
						{
							XElement queryOption = queryFeatureOpt.Elements(this.psf + "Option").FirstOrDefault<XElement>(node =>
							{
								XElement el = node.Element(this.psf + "ScoredProperty");
								if (el != null)
								{
									return el.Value == desiredValue.ToString();
								}
								else
									return false;
							});

							if (queryOption != null)
							{
								// The ticket's current options are removed and the capability
								// option is added. Because that element already has a parent,
								// XContainer.Add inserts a copy and xlCaps stays unchanged.
								feature.Elements(this.psf + "Option").Remove();
								feature.Add(queryOption);
							}
						}
					}
					catch
					{
					}
				}
				else
				{
					string desiredValue = shortProp.Attribute("option").Value;

					if (shortName == "PageMediaSize")
					{
						// Placeholder values are resolved per locale. _Globalized_MediaSize
						// becomes Letter for en-US and A4 otherwise. This uses defaultLocaleName,
						// not the UI culture that IsMetrics reads.
						if (desiredValue == "_Globalized_MediaSize")
						{
                            if (this.defaultLocaleName == "en-US")
                                desiredValue = "NorthAmericaLetter";
                            else
                                desiredValue = "ISOA4";
						}
						else if (desiredValue == "_Globalized_PhotoMediaSize")
						{
							desiredValue = "HP_4X6_IN";
						}
					}

					if (shortName == "JobDuplexAllDocumentsContiguously")
					{
						{
							if (desiredValue == "_Globalized_Duplex")
							{
								switch (defaultLocaleName)
								{
									case "en-GB":// Great Britain
									case "de-AT":// Austria
									case "nl-BE":// Belgium
									case "fr-BE":// Belgium
									case "bg-BG":// Bulgaria
									case "cs-CZ":// Czechoslovakia, Czech Republic
									case "da-DK":// Denmark
									case "et-EE":// Estonia
									case "fi-FI":// Finland
									case "fr-FR":// France
									case "de-DE":// Germany
									case "el-GR":// Greece
									case "hu-HU":// Hungary
									case "en-IE":// Ireland
									case "it-IT":// Italy
									case "lv-LV":// Latvia
									case "lt-LT":// Lithuania
									case "de-LU":// Luxemburg
									case "fr-LU":// Luxemburg
									case "nl-NL":// Netherlands
									case "pl-PL":// Poland
									case "pt-PT":// Portugal
									case "ro-RO":// Romania
									case "sk-SK":// Slovakia
									case "sl-SI":// Slovenia
									case "es-ES":// Spain
									case "sv-SE":// Sweden
									case "mt-MT":// Malta
										// In the listed locales, duplex defaults to
										// TwoSidedLongEdge only with a duplex unit installed and
										// enough engine speed. Color needs 40 ppm or more,
										// monochrome 45 or more. For example, Color at 42 ppm
										// gives two-sided, but Monochrome at 42 ppm gives
										// OneSided. Every other locale gets OneSided.
										if (duplexInstalled == "Installed")
										{
											if ((ColorMode == "Color" && InitalPPM >= 40)
												|| (ColorMode == "Monochrome" && InitalPPM >= 45))
												desiredValue = "TwoSidedLongEdge";
											else
												desiredValue = "OneSided";
										}
										else
											desiredValue = "OneSided";
										break;
									default:
										desiredValue = "OneSided";
										break;
								}
							}
						}
					}

					XElement queryFeatureOpt = (from node in this.xlCaps.Elements(this.psf + "Feature") where (node.Attribute("name").Value == fullName) select node).FirstOrDefault<XElement>();
					if (queryFeatureOpt != null)
					{

						// The first capability option whose name contains the value, compared
						// case-insensitively, is chosen. If none matches, the ticket keeps its
						// current option.
						XElement queryOption = queryFeatureOpt.Elements(this.psf + "Option").FirstOrDefault<XElement>(node => node.Attribute("name").Value.ToUpper().Contains( desiredValue.ToUpper()));

						if (queryOption != null)
						{
							feature.Elements(this.psf + "Option").Remove();
							feature.Add(queryOption);
						}
					}
				}
			}
		}

		private void InitSettings()
		{
			XElement xlShortcutsUser;

			// Presets are built only once, while xlShortcuts is still null. Preset N is read from
			// "Shortcut.N", starting at 1, and an entry that fails to parse is skipped.
			if (this.xlShortcuts == null)
			{
				IPrinterPropertyBag propBag = PrinterQueue.GetProperties();
				string duplexUnit = "";
				try
				{
					duplexUnit = propBag.GetString("Config:DuplexUnit");
				}
				catch
				{
					// If the queue cannot report "Config:DuplexUnit", a unit is assumed to be
					// installed, so no shortcuts are masked.
					duplexUnit = "Installed";
				}
				PrintSchemaFeatureHelper manualDuplexFeature = PrintSchemaHelperSource.Features.Find
                        (new Predicate<PrintSchemaFeatureHelper>(node => node.FeatureName == "JobHPManualDuplexSupport"));
				//mask out duplex shortcuts if no duplex unit is installed and manual duplex is supported or the printer is shared
				int cntShortcuts = 0;
				xlShortcuts = XElement.Parse("<Shortcuts/>");

				try
				{
					cntShortcuts = DriverPropertyBag.GetInt("NumShortcuts");
				}
				catch (Exception)
				{

				}

				try
				{
					bool bShared = IsSharedPrinter(PrinterQueue);
					string shortcutName = "";
					for (int idx = 0; idx < cntShortcuts; idx++)
					{
						XElement el;
						try { el = XElement.Parse(DriverPropertyBag.GetString("Shortcut." + (idx + 1))); }
						catch (Exception) { continue; }
						shortcutName = el.Attribute("name").Value;
						// The _Duplex, _FastEcono and _FastEco presets are dropped only when no
						// duplex unit is installed and either manual duplex is supported or the
						// printer is shared.
						if ((shortcutName == "_Duplex" || shortcutName == "_FastEcono" || shortcutName == "_FastEco") &&
							((manualDuplexFeature != null) | bShared) && duplexUnit != "Installed")
						{
						}
						else
							xlShortcuts.Add(el);
					}
				}
				catch (Exception)
				{ }
			}
			// capture shortcuts on the printer
			try
			{
				IPrinterPropertyBag propBag = PrinterQueue.GetProperties();
				xlShortcutsUser = XElement.Parse(propBag.GetString("Shortcuts"));
			}
			catch (Exception)
			{
				xlShortcutsUser = new XElement("Shortcuts");
			}

			var queryShortcutsCustom = from c in this.xlShortcuts.Elements("Shortcut") select c;
			foreach (XElement elPreset in queryShortcutsCustom)
			{
				// Each user shortcut is inserted directly after the preset named in its "parent"
				// attribute and marked docked="true". A user shortcut without a "parent" attribute
				// throws, and this catch does not cover it.
				var queryShortcutsUser = from elCustom in xlShortcutsUser.Elements("Shortcut") where (elPreset != null && elCustom.Attribute("parent").Value == elPreset.Attribute("name").Value) select elCustom;
				foreach (XElement es in queryShortcutsUser) //We set docked as true
					es.SetAttributeValue("docked", "true");
				elPreset.AddAfterSelf(queryShortcutsUser);
			}
			// The query is rebuilt so the list also includes the user shortcuts just inserted.
			queryShortcutsCustom = from c in this.xlShortcuts.Elements("Shortcut") select c;

			foreach (XElement el in queryShortcutsCustom)
			{
				settingsLBItem lbel = new settingsLBItem(el);
				listPrintingShortcuts.Items.Add(lbel.lbi);
			}
			//Print "Custom" settings and enable/disable delete button
			XElement xlProp = this.xlTicket.Elements(this.psf + "Property").FirstOrDefault<XElement>
				(node => node.Attribute("name").Value == this.getQName("JobVars", this.hp));
			XElement xlshortcut = null;
			if (xlProp != null)
				xlshortcut = xlProp.Elements(this.psf + "Property").FirstOrDefault<XElement>
					(node => node.Attribute("name").Value == this.getQName("ShortcutName", this.hp));

			// The shortcut named by the ticket's JobVars/ShortcutName property is selected. If no
			// item has that name, index 0 is used.
			if (xlshortcut != null)
			{
				int j = 0;
				for (int i = 0; i < listPrintingShortcuts.Items.Count; i++)
				{
					if (((XElement)((ListBoxItem)listPrintingShortcuts.Items[i]).Tag).Attribute("name").Value == xlshortcut.Value)
					{
						j = i;
						break;
					}
				}
				listPrintingShortcuts.SelectedIndex = j;
			}
			else
				listPrintingShortcuts.SelectedIndex = 0;

			if (listPrintingShortcuts.SelectedItem != null)
				visible_collapsed_shortcuts(((ListBoxItem)listPrintingShortcuts.SelectedItem).Tag as XElement);
			ListBoxItem lbi = listPrintingShortcuts.SelectedItem as ListBoxItem;
			if (lbi != null)
			{
				XElement el = lbi.Tag as XElement;
				// Presets and the first item cannot be deleted. Only user shortcuts that are not
				// first enable the Delete button.
				if (el != null && el.Attribute("type").Value == "preset")
					btnSettingsDelete.IsEnabled = false;
				else
					btnSettingsDelete.IsEnabled = true;
			}
			if (listPrintingShortcuts.SelectedIndex == 0) // The first shortcut "Custom" is not deletable in any case.
				btnSettingsDelete.IsEnabled = false;
			listPrintingShortcuts.Tag = -1;
			// These handlers are attached only after the initial selection is made, so setting
			// SelectedIndex above does not reach them through this subscription.
			listPrintingShortcuts.SelectionChanged += new SelectionChangedEventHandler(listPrintingShortcuts_SelectionChanged);
			listPrintingShortcuts.Loaded += new RoutedEventHandler(listPrintingShortcuts_Loaded);
		}

		void listPrintingShortcuts_Loaded(object sender, RoutedEventArgs e)
		{
			// Scrolling waits for Loaded because the list has no layout while InitSettings runs.
			listPrintingShortcuts.ScrollIntoView(listPrintingShortcuts.SelectedItem);
		}
		#endregion
	}
}
