/*
 * Handles the paper, quality, colour and duplex parts of a WPF print-preferences window, reading
 * and writing print-schema features found by name in PrintSchemaHelperSource.Features. Choosing a
 * media size runs through the selection handler, which redraws the paper preview, syncs the
 * matching shortcut-tab combo and then calls Snapping. Snapping reads a per-size feature whose
 * selected option name packs media type, input bin, quality and borderless values, and applies
 * them through the snap helpers. The shortcut-tab paper-size and duplex lists are rebuilt from the
 * shortcut named by the selected entry of listPrintingShortcuts, and are limited to the names that
 * shortcut lists. InitDuplex fills the main and shortcut duplex combos, sets the flip-pages
 * checkbox and then attaches its event handlers. A few helpers read configuration strings from the
 * printer's property bag and fall back to fixed values when a read throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Xml.Linq;
using Microsoft.Win32;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Markup;
using IXVEVO.PrinterExtension;
using IXVEVO.PrinterExtension.Helpers;
using IXVEVO.PrinterExtension.Types;
using System.Windows.Media.Animation;
using Point = System.Windows.Point;
using Size = System.Windows.Size;
using System.Net.NetworkInformation;

namespace PrinterExtensionDesktop
{
    /// <summary>
    /// IXVEVO Desktop Print Driver Main UI Implementation.
    /// </summary>
    public partial class DesktopPrintPreference : Window, INotifyPropertyChanged
    {
        #region Print Quality Snap
       
        //This function deal with print Quality snapping
        private void PrintQualitySnap(string PQsnapping)
        {
            // Only PageOutputQuality and JobOutputQualityPrev decide whether anything is changed;
            // JobTouchByUser is reset at the end once a quality name was supplied.
            PrintSchemaFeatureHelper JobTouchByUserSetting = PrintSchemaHelperSource.Features.Find((node) => node.FeatureName == "JobTouchByUser");
            PrintSchemaFeatureHelper PageOutputQualitySetting = PrintSchemaHelperSource.Features.Find((node) => node.FeatureName == "PageOutputQuality");
            PrintSchemaFeatureHelper JobOutputQualityPrevSetting = PrintSchemaHelperSource.Features.Find((node) => node.FeatureName == "JobOutputQualityPrev");

            if (PageOutputQualitySetting != null && JobOutputQualityPrevSetting != null)
            {
                if (PQsnapping != null)
                {
                    // count1 is an index into xlPrintQualityOptions, and the same index is used on
                    // both features' Options and on cboResolution, so all four must list the
                    // qualities in the same order.
                    int count1 = 0;
                    foreach (var Option in xlPrintQualityOptions)
                    {
                        string name = Option.Attribute("name").Value;
                        // A case-sensitive substring test. The loop does not stop at the first
                        // hit, so when several option names contain the text, the last one wins.
                        if (name.Contains(PQsnapping))
                        {
                            
                            JobOutputQualityPrevSetting.SelectedOption = JobOutputQualityPrevSetting.Options[count1];
                            PageOutputQualitySetting.SelectedOption = PageOutputQualitySetting.Options[count1];
                            cboResolution.SelectedIndex = count1;
                        }
                        count1++;
                    }
                    // Puts JobTouchByUser back on its first option, whatever its name. Snapping
                    // only acts while the selected option's name is "Off".
                    JobTouchByUserSetting.SelectedOption = JobTouchByUserSetting.Options[0];
                }
            }
        }

        //This function deal with Snapping

        private void Snapping(ComboBox MediaSizeComboBox)
        {
            // Applies the media type, input bin, borderless mode and print quality stored for the
            // chosen paper size. It only does so while the JobTouchByUser option is "Off".
            PrintSchemaFeatureHelper JobTouchByUserSetting = PrintSchemaHelperSource.Features.Find((node) => node.FeatureName == "JobTouchByUser");

            PrintSchemaFeatureHelper JobSnappingDataSetting = PrintSchemaHelperSource.Features.Find((node) => node.FeatureName == "JobSnappingData");

            string NameOfJobSnapString;
            string MediaType = null;
            string BorderlessMode = null;
            string PrintQualityMode = null;
            string InputBin = null;
            if (JobTouchByUserSetting != null)
            {
                if (JobTouchByUserSetting.SelectedOption.Name == "Off")
                {
                    // The feature name is built from the selected size's Tag; for example, a Tag
                    // of "A4" looks up the feature "JobSnapp_A4".
                    string MediaSizeSnapString = "JobSnapp_" + (MediaSizeComboBox.SelectedItem as ComboBoxItem).Tag;

                    if (MediaSizeSnapString != null)
                    {
                        PrintSchemaFeatureHelper JobSnappingSetting = PrintSchemaHelperSource.Features.Find((node) => node.FeatureName == MediaSizeSnapString);
                        if (JobSnappingSetting != null)
                        {
                            NameOfJobSnapString = JobSnappingSetting.SelectedOption.Name;
                            if (NameOfJobSnapString != null)
                            {
                                // Each value is cut out of the option name by ExtractString
                                // between a start marker and an end marker. The pairs chain MTS_
                                // to _IB, IB_ to _PQ, PQ_ to _BD and BD_ to _END.
                                MediaType = ExtractString(NameOfJobSnapString, "MTS_", "_IB");
                                BorderlessMode = ExtractString(NameOfJobSnapString, "BD_", "_END");
                                PrintQualityMode = ExtractString(NameOfJobSnapString, "PQ_", "_BD");
                                InputBin = ExtractString(NameOfJobSnapString, "IB_", "_PQ");
                            }

                        }
                        // A missing JobSnapp_ feature, or a value that stays null, falls back to a
                        // fixed default. This means the snap calls below receive non-null strings.
                        if (MediaType == null)
                            MediaType = "0_1004_0000_0_600x600";
                        if (BorderlessMode == null)
                            BorderlessMode = "None";

                        if (InputBin == null)
                        {
                            // The default bin depends on how many input-bin options exist. With 3
                            // options it is "1"; with 4 or more it is "7".
                            if (xlJobInputBinOptions.Count < 4)
                            {
                                InputBin = "1";
                            }
                            else
                                InputBin = "7";
                        }

                        if (PrintQualityMode == null)
                            PrintQualityMode = "Normal";
                    }


                    // The order is media type, then input bin, then borderless mode, and print
                    // quality comes last.
                    MediaTypeSnapping(MediaType);
                    InputBinSnap(InputBin);
                    BorderlessSnap(BorderlessMode);

                    // With one or no resolution entries there is nothing to choose, so quality
                    // snapping is skipped.
                    if (cboResolution.Items.Count > 1)
                    {
                        PrintQualitySnap(PrintQualityMode);
                    }
                }
            }
        }

        #endregion

        #region UI Event Handler

        /// <summary>
        /// Refreshes the dimension preview and mirrors it into the shortcut tab before Snapping
        /// runs. This way the snap sees the new size and the shortcut tab already matches.
        /// </summary>
        private void cboPageMediaSize_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            adjustPaperDim();

            if (rdoLandscape.IsChecked == true)
                envelopeGrid.HorizontalAlignment = HorizontalAlignment.Center;
            else
                envelopeGrid.HorizontalAlignment = HorizontalAlignment.Left;

            txtSCPaperDim.Tag = txtPaperDim.Tag;
            txtSCPaperDim.Text = txtPaperDim.Text;
            // A result equal to the shortcut combo's item count (with at least one item) means no
            // index is set. In that case the first entry of listPrintingShortcuts is selected
            // instead.
            int result = CompareComboboxItems(cboSCPageMediaSize, cboPageMediaSize);
            if (result == cboSCPageMediaSize.Items.Count && cboSCPageMediaSize.Items.Count != 0)
            {
                listPrintingShortcuts.SelectedIndex = 0;
            }
            else
                cboSCPageMediaSize.SelectedIndex = result;

            Snapping(cboPageMediaSize);
        }

        #endregion
        /// <summary>
        /// Builds the feature name for the selected shortcut by prefixing "Job". A custom shortcut
        /// uses its "parent" attribute and any other uses its "name"; for example, a custom entry
        /// with parent "Photo" gives "JobPhoto". The selected item must be a ListBoxItem whose Tag
        /// is an XElement with a "type" attribute.
        /// </summary>
        private string GetCurrentShortuctname()
        {
            string ShortcutGPDName;
            string ShortcutName;
            XElement elem = ((ListBoxItem)listPrintingShortcuts.SelectedItem).Tag as XElement;

            if (elem.Attribute("type").Value == "custom")
            {
                ShortcutName = elem.Attribute("parent").Value;
                ShortcutGPDName = "Job" + ShortcutName;
            }
            else
            {
                ShortcutName = elem.Attribute("name").Value;
                ShortcutGPDName = "Job" + ShortcutName;
            }
            return ShortcutGPDName;
        }
        #region Add Paper Size from PrinterSetting
        /// <summary>
        /// Rebuilds the shortcut tab's paper-size combo and reselects the size currently chosen in
        /// PageMediaSize. The handler is detached while items are removed and attached again before
        /// the final SelectedIndex is set, so only that last change raises SelectionChanged.
        /// </summary>
        private void AddPSPaperSizes(ComboBox cboSCPageMediaSize)
        {

            string[] FullPaperNameArray = null;
            string currentPaperTag = null;
            var PageSizeValue = 0;
            PrintSchemaFeatureHelper PageMediaSizeSetting = PrintSchemaHelperSource.Features.Find((node) => node.FeatureName == "PageMediaSize");
            //Detect Current Shortcut in top Horizontal list
            string ShortcutGPDName = GetCurrentShortuctname();

            //Get Current Shortcut Paper name series
            PrintSchemaFeatureHelper ShortcutSetting = PrintSchemaHelperSource.Features.Find((node) => node.FeatureName == ShortcutGPDName);
            if (ShortcutSetting != null)
            {
                for (int i = 0; i < ShortcutSetting.Options.Count; i++)
                {
                    if (ShortcutSetting.Options[i].Name == "PaperSize")
                    {
                        // The shortcut's "PaperSize" option keeps its list of allowed size names
                        // in DisplayName, separated by ';'. For example, "A4;Letter" gives two
                        // names.
                        string FullPaperName = ShortcutSetting.Options[i].DisplayName;
                        FullPaperNameArray = FullPaperName.Split(';');
                        break;

                    }
                }
            }

            if (PageMediaSizeSetting != null)
            {
                int optionIndex = 0;
                lblSCMediaSize.Content = GPDStrings.LoadString(true, "IDS_PAGE_SIZE_COL_HK");

                if (PageMediaSizeSetting.SelectedOption != null)
                {
                    // Item Tags hold bare option names, so a "ns0000:" or "psk:" prefix is cut at
                    // the first colon. For example, "psk:ISOA4" becomes "ISOA4".
                    currentPaperTag = getQName(PageMediaSizeSetting.SelectedOption.Name, PageMediaSizeSetting.SelectedOption.XmlNamespace);
                    if (currentPaperTag != "")
                    {
                        if (currentPaperTag.Contains("ns0000:") || currentPaperTag.Contains("psk:"))
                        {
                            int index = currentPaperTag.IndexOf(':');
                            currentPaperTag = currentPaperTag.Substring(index + 1);
                        }
                    }
                }

                if (cboSCPageMediaSize.Items.Count > 0)
                {
                    // The handler is only detached when there were items to clear.
                    cboSCPageMediaSize.SelectionChanged -= cboSCPageMediaSize_SelectionChanged;
                    cboSCPageMediaSize.Items.Clear();
                }

                foreach (XElement Option in xlPageMediaSizeOptions)
                {

                    // CustomMediaSize is skipped, and optionIndex advances only for the options that are
                    // kept. The feature's Options list is therefore indexed as if it holds the
                    // same sizes, in the same order, without the custom entry.
                    if (Option.Attribute("name").Value != getQName("CustomMediaSize", psk))
                    {
                        ComboBoxItem cbi = new ComboBoxItem();

                        cbi.Tag = PageMediaSizeSetting.Options[optionIndex].Name;

                        string ps2 = "";

                        try
                        {
                            // The driver property bag, keyed by option name, gives the label. If
                            // it has no entry or the read throws, the capabilities DisplayName
                            // property is used.
                            ps2 = DriverPropertyBag.GetString(cbi.Tag.ToString());
                        }
                        catch
                        {
                            ps2 = "";
                        }

                        if (ps2 != "")
                        {
                            // A "string:" value is literal text after the first colon; for
                            // example, "string:Photo 4x6" shows "Photo 4x6". Any other value is a
                            // resource ID loaded through GPDStrings.
                            if (ps2.Contains("string:"))
                            {
                                int index2 = ps2.IndexOf(':');

                                cbi.Content = ps2.Substring(index2 + 1);
                            }
                            else
                                cbi.Content = GPDStrings.LoadString(false, ps2);
                        }
                        else
                        {
                            cbi.Content = Option.Elements(psf + "Property").FirstOrDefault(node => node.Attribute("name").Value == getQName("DisplayName", psk)).Value;
                        }

                        cbi.IsEnabled = true;

                        // Without a shortcut paper list, every size is offered. With one, only the
                        // sizes it names are added, but optionIndex still advances so that later indexes
                        // stay aligned.
                        if (FullPaperNameArray != null)
                        {
                            bool isInShortcutList = false;
                            foreach (string EachPaperName in FullPaperNameArray)
                            {
                                if (PageMediaSizeSetting.Options[optionIndex].Name == EachPaperName)
                                {
                                    isInShortcutList = true;
                                    break;
                                }

                            }

                            if (isInShortcutList)
                            {
                                cboSCPageMediaSize.Items.Add(cbi);
                            }
                        }
                        else
                        {
                            cboSCPageMediaSize.Items.Add(cbi);
                        }

                        optionIndex++;
                    }

                }

            }

            // Finds the item whose Tag equals the stripped current size. When none matches, or no
            // size was selected, index 0 is used.
            if (cboSCPageMediaSize.Items.Count > 0 && currentPaperTag != null)
            {
                for (int i = 0; i < cboSCPageMediaSize.Items.Count; i++)
                {
                    if (currentPaperTag.Equals((((ComboBoxItem)cboSCPageMediaSize.Items[i]).Tag).ToString()))
                    {
                        PageSizeValue = i;
                        break;
                    }
                }
            }

            cboSCPageMediaSize.SelectionChanged += cboSCPageMediaSize_SelectionChanged;
            cboSCPageMediaSize.SelectedIndex = PageSizeValue;

        }

        /// <summary>
        /// Picks the paper or envelope preview, sizes the bounding border and writes the dimension
        /// text. The text's Tag holds the unit label, which the media-size handler copies to the
        /// shortcut tab.
        /// </summary>
        private void adjustPaperDim()
        {
            // Indexes PageMediaSizeFeature.Options with the combo's index, so the combo must list
            // the sizes in that order.
            var Option = PageMediaSizeFeature.Options[cboPageMediaSize.SelectedIndex] as IPrintSchemaPageMediaSizeOption;
            uint x = Option.WidthInMicrons;
            uint y = Option.HeightInMicrons;

            // show correct preview
            if (IsEnvelopeSize(Option))
            {
                paperGrid.Visibility = Visibility.Collapsed;
                envelopeGrid.Visibility = Visibility.Visible;
            }
            else
            {
                paperGrid.Visibility = Visibility.Visible;
                envelopeGrid.Visibility = Visibility.Collapsed;
            }

            // setup layout
            paperGrid.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            paperGrid.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            // Microns are first divided by 100 in uint arithmetic, which truncates. For example, a
            // width of 210000 gives 2100 before scaling by pageGrid.Width and WidthBase.
            boundingBorder.Width = pageGrid.Width * (x / 100) / WidthBase;
            boundingBorder.Height = pageGrid.Height * (y / 100) / WidthBase;

            if (IsInchSize(Option))
            {
                txtPaperDim.Tag = GPDStrings.LoadString(true, "IDS_INCHES");
                // 25400 microns make an inch, and "##.0##" keeps at least one decimal. For
                // example, 215900 x 279400 shows "8.5 x 11.0" followed by the inches label.
                txtPaperDim.Text = string.Format("{0:##.0##}", (Option.WidthInMicrons / 25400.0)) + " x " + string.Format("{0:##.0##}", (Option.HeightInMicrons / 25400.0)) + " " + GPDStrings.LoadString(true, "IDS_INCHES");
            }
            else
            {
                txtPaperDim.Tag = GPDStrings.LoadString(true, "IDS_MM");
                // 1000 microns make a millimetre, and "##.##" drops an empty fraction. For
                // example, 210000 x 297000 shows "210 x 297" followed by the mm label.
                txtPaperDim.Text = string.Format("{0:##.##}", (Option.WidthInMicrons / 1000.0)) + " x " + string.Format("{0:##.##}", (Option.HeightInMicrons / 1000.0)) + " " + GPDStrings.LoadString(true, "IDS_MM");
            }
            adjustLayoutGrids();
        }
        /// <summary>
        /// Restricts the colour choices for photo papers, syncs the shortcut colour combo and
        /// recolours the preview bars. Items disabled here are not re-enabled by this method.
        /// </summary>
        private void cboPrintInGrayscale_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            string currentValue = ((ComboBoxItem)cboSCPageMediaType.SelectedItem)?.Content.ToString();
            // The shortcut media type is matched by its displayed text against the two photo-paper
            // labels.
            if (string.Equals(sHPPhotoPapers, currentValue) || string.Equals(sOtherPhotoInkPapers, currentValue))
            {
               if(cboPrintInGrayscale.Items.Count>2)
               {
                ComboBoxItem TargetItem = (ComboBoxItem)cboPrintInGrayscale.Items[2];
                TargetItem.Foreground = Brushes.Gray;
                TargetItem.IsEnabled = false;
               }
               if (cboSCColor.Items.Count > 2)
               {
                ComboBoxItem TargetItem1 = (ComboBoxItem)cboSCColor.Items[2];
                TargetItem1.Foreground = Brushes.Gray;
                TargetItem1.IsEnabled = false;
               }
                // Moves off the third entry once it is disabled. The existing comment names index
                // 1 as None.
                if (cboPrintInGrayscale.SelectedIndex == 2)
                {
                    cboPrintInGrayscale.SelectedIndex = 1; // Change to None
                }
            }
           int result = CompareComboboxItems(cboSCColor, cboPrintInGrayscale);

           // Same rule as the media-size handler: a result equal to the item count selects the
           // first shortcut entry instead of setting an index.
           if (result == cboSCColor.Items.Count && cboSCColor.Items.Count != 0)
           {
               listPrintingShortcuts.SelectedIndex = 0;
           }
            else
                   cboSCColor.SelectedIndex = result;

           var comboBoxItem = cboPrintInGrayscale.SelectedItem as ComboBoxItem;
           if (comboBoxItem != null)
           {
               string color = comboBoxItem.Tag.ToString();
               // The bars are red, green and blue only for a "Color" tag and all black for
               // "Monochrome". Any other tag, or a hidden PaperTab, uses gray shades.
               if ((PaperTab.Visibility == System.Windows.Visibility.Visible)
                   && (color == "Color"))
               {
                   RedBar.Fill = Brushes.Red;
                   GreenBar.Fill = Brushes.Green;
                   BlueBar.Fill = Brushes.Blue;
                   txtPreviewCaption.Foreground = Brushes.Blue;

               }
               else if ((PaperTab.Visibility == System.Windows.Visibility.Visible)
                   && (color == "Monochrome"))
               {
                   RedBar.Fill = Brushes.Black;
                   GreenBar.Fill = Brushes.Black;
                   BlueBar.Fill = Brushes.Black;
                   txtPreviewCaption.Foreground = Brushes.Black;
               }
               else
               {
                   RedBar.Fill = Brushes.Gray;
                   GreenBar.Fill = Brushes.LightGray;
                   BlueBar.Fill = Brushes.DarkGray;
                   txtPreviewCaption.Foreground = Brushes.Black;
               }
           }







        }
        /// <summary>
        /// Rebuilds the shortcut tab's duplex combo from the shortcut's "Duplex" option, whose
        /// DisplayName is a ';'-separated list of string-resource IDs. Without that list it adds
        /// none, long edge and short edge in that order. Items get no Tag, so matching with the
        /// current setting is done on text.
        /// </summary>
        private void AddDuplexPS(ComboBox cboSCPrintOnBothSides)
        {

            PrintSchemaFeatureHelper PrintDuplexFeature = PrintSchemaHelperSource.Features.Find((node) => node.FeatureName == "JobDuplexAllDocumentsContiguously");
            XElement IthDuplexAllDocFeatureElement = xlCaps.Elements(psf + "Feature").FirstOrDefault(node => node.Attribute("name").Value == getQName("JobDuplexAllDocumentsContiguously", psk));
            List<XElement> xlDuplexAllDocOptions = IthDuplexAllDocFeatureElement.Elements(psf + "Option").ToList();
            string[] FullDuplexNameArray = null;

            //Detect Current Shortcut in top Horizontal list
            string ShortcutGPDName = GetCurrentShortuctname();

            //Get Current Shortcut Duplex name series

            PrintSchemaFeatureHelper ShortcutSetting = PrintSchemaHelperSource.Features.Find((node) => node.FeatureName == ShortcutGPDName);
            if (ShortcutSetting != null)
            {
                for (int i = 0; i < ShortcutSetting.Options.Count; i++)
                {
                    if (ShortcutSetting.Options[i].Name == "Duplex")
                    {
                        string FullDuplexName = ShortcutSetting.Options[i].DisplayName;
                        FullDuplexNameArray = FullDuplexName.Split(';');
                        break;
                    }
                }
            }

            //Clear Items to ComboBox to add new Duplex Option 
            if (cboSCPrintOnBothSides.Items.Count > 0)
            {
                cboSCPrintOnBothSides.SelectionChanged -= cboSCPrintOnBothSides_SelectionChanged;
                cboSCPrintOnBothSides.Items.Clear();
            }

            //Add Duplex Option to ComboBox
            if (FullDuplexNameArray != null)
            {
                foreach (string EachDuplexName in FullDuplexNameArray)
                {
                    ComboBoxItem cbi = new ComboBoxItem();

                    cbi.Content = GPDStrings.LoadString(false, EachDuplexName);

                    cbi.IsEnabled = true;

                    cboSCPrintOnBothSides.Items.Add(cbi);
                }
            }
            else
            {

                ComboBoxItem cbi = new ComboBoxItem();

                cbi.Content = GPDStrings.LoadString(false, "IDS_HPBOOKLET_NONE");

                cbi.IsEnabled = true;

                cboSCPrintOnBothSides.Items.Add(cbi);

                cbi = new ComboBoxItem();

                cbi.Content = GPDStrings.LoadString(false, "IDS_PS_FLIP_LONGEDGE");

                cbi.IsEnabled = true;

                cboSCPrintOnBothSides.Items.Add(cbi);

                cbi = new ComboBoxItem();

                cbi.Content = GPDStrings.LoadString(false, "IDS_PS_FLIP_SHORT_EDGE");

                cbi.IsEnabled = true;

                cboSCPrintOnBothSides.Items.Add(cbi);
            }

            string duplexText = null;
            int DuplexValue = 0;
            foreach (var Option in xlDuplexAllDocOptions)
            {
                string name = Option.Attribute("name").Value;
                // Finds the capabilities option whose name contains the selected option name and
                // uses its DisplayName as the text to match.
                if (name.Contains(PrintDuplexFeature.SelectedOption.Name))
                {
                    duplexText = Option.Elements(psf + "Property").FirstOrDefault(node => node.Attribute("name").Value == getQName("DisplayName", psk)).Value;
                    break;
                }
            }

            if (cboSCPrintOnBothSides.Items.Count > 0 && duplexText != null)
            {

                for (int i = 0; i < cboSCPrintOnBothSides.Items.Count; i++)
                {

                    // The first item whose label appears inside that text is chosen, so item order
                    // decides ties; with no match, index 0 is used.
                    if (duplexText.Contains((((ComboBoxItem)cboSCPrintOnBothSides.Items[i])).Content.ToString()))
                    {
                        DuplexValue = i;
                        break;
                    }
                }
            }
            // Setting SelectedIndex after re-attaching makes the handler run once for the final
            // choice.
            cboSCPrintOnBothSides.SelectionChanged += cboSCPrintOnBothSides_SelectionChanged;
            cboSCPrintOnBothSides.SelectedIndex = DuplexValue;
        }
        /// <summary>
        /// Sets up the duplex controls when JobDuplexAllDocumentsContiguously exists and hides them
        /// otherwise. The order matters: the main combo is filled before the shortcut combo is
        /// rebuilt and synced from it. The checkbox state is set before its handlers are attached,
        /// so the first setting does not raise them.
        /// </summary>
        public void InitDuplex()
        {
            PrintSchemaFeatureHelper PrintDuplexFeature = PrintSchemaHelperSource.Features.Find((node) => node.FeatureName == "JobDuplexAllDocumentsContiguously");
            if (PrintDuplexFeature != null)
            {
                chkFlipPagesUp.Content = GPDStrings.LoadString(true, "IDS_PS_FLIP_SHORT_EDGE");
                lblBookletLayout.Content = GPDStrings.LoadString(true, "IDS_BOOKLET_PRINTING_SUI");
                lblSCBookletLayout.Content = GPDStrings.LoadString(true, "IDS_BOOKLET_PRINTING_SUI");

                int count = 0;
                int Currentvalue = 0;
                XElement IthDuplexAllDocFeatureElement = xlCaps.Elements(psf + "Feature").FirstOrDefault(node => node.Attribute("name").Value == getQName("JobDuplexAllDocumentsContiguously", psk));
                List<XElement> xlDuplexAllDocOptions = IthDuplexAllDocFeatureElement.Elements(psf + "Option").ToList();
                string currentLongName = getQName(PrintDuplexFeature.SelectedOption.Name, PrintDuplexFeature.SelectedOption.XmlNamespace);

                cboPrintOnBothSides.Tag = GPDStrings.LoadString(false, "IDS_DUPLEX_AUTO");
                cboPrintOnBothSides.Items.Clear();
                foreach (XElement Option in xlDuplexAllDocOptions)
                {
                    ComboBoxItem cbi = new ComboBoxItem();

                    // Options are paired by position, so the feature's Options and the
                    // capabilities list must be in the same order.
                    cbi.Tag = PrintDuplexFeature.Options[count].Name;

                    cbi.Content = Option.Elements(psf + "Property").FirstOrDefault(node => node.Attribute("name").Value == getQName("DisplayName", psk)).Value;
                    cbi.IsEnabled = true;
                    cboPrintOnBothSides.Items.Add(cbi);
                    // Compares qualified names, so the current option is found even though the Tag
                    // holds the bare name.
                    if (Option.Attribute("name").Value == currentLongName)
                        Currentvalue = cboPrintOnBothSides.Items.Count - 1;
                    count++;
                }
                cboPrintOnBothSides.SelectedIndex = Currentvalue;

                AddDuplexPS(cboSCPrintOnBothSides);

                PrintDuplexFeature = PrintSchemaHelperSource.Features.Find((node) => node.FeatureName == "JobFlipPageUp");
                if (PrintDuplexFeature != null)
                {
                    IPrintSchemaNUpOption nup = (IPrintSchemaNUpOption)cboDocumentNUp.SelectedItem;
                    int pagesSheet = 1;
                    if (cboDocumentNUp.SelectedIndex > 0)
                        pagesSheet = (int)nup.PagesPerSheet;

                    // Only the third entry, short edge, checks the flip checkbox; none and long
                    // edge leave it unchecked.
                    if (cboPrintOnBothSides.SelectedIndex == 0) // None
                    {
                        chkFlipPagesUp.IsChecked = false;
                    }
                    else if (cboPrintOnBothSides.SelectedIndex == 1) // Long edge
                    {
                        chkFlipPagesUp.IsChecked = false;
                    }
                    else if (cboPrintOnBothSides.SelectedIndex == 2) // Short edge
                    {
                        chkFlipPagesUp.IsChecked = true;
                    }
                }



                chkFlipPagesUp.Checked += chkFlipPagesUp_CheckedUnchecked;
                chkFlipPagesUp.Unchecked += chkFlipPagesUp_CheckedUnchecked;

                chkPrintOnBothSides.Checked += chkPrintOnBothSides_CheckedUnchecked;
                chkPrintOnBothSides.Unchecked += chkPrintOnBothSides_CheckedUnchecked;



                // Maps the main duplex state onto the shortcut combo. Off gives 0; on with flip
                // gives 2; on without flip gives 1.
                if ((cboPrintOnBothSides.SelectedIndex > 0) &&
                    (chkFlipPagesUp.IsChecked == true))
                    cboSCPrintOnBothSides.SelectedIndex = 2;
                else if ((cboPrintOnBothSides.SelectedIndex > 0) &&
                    (chkFlipPagesUp.IsChecked == false))
                    cboSCPrintOnBothSides.SelectedIndex = 1;
                else
                    cboSCPrintOnBothSides.SelectedIndex = 0;

                try
                {
                    // These strings default to empty when the property bag read throws. They are
                    // set before changeDuplexDisplay and enable_disable_PrintOnBothSides run.
                    noDuplexPaperSize = DriverPropertyBag.GetString("NoDuplexSize");
                }
                catch
                {
                    noDuplexPaperSize = "";
                }
                try
                {
                    noDuplexPaperType = DriverPropertyBag.GetString("NoDuplexType");
                }
                catch
                {
                    noDuplexPaperType = "";
                }
                changeDuplexDisplay();
                enable_disable_PrintOnBothSides();
            }
            else
            {
                chkPrintOnBothSides.Visibility = System.Windows.Visibility.Collapsed;
                chkFlipPagesUp.Visibility = System.Windows.Visibility.Collapsed;
                lblBookletLayout.Visibility = System.Windows.Visibility.Collapsed;
                cboBookletLayout.Visibility = System.Windows.Visibility.Collapsed;
            }
        }


        private void checkTinTesting()
        {

            IPrinterPropertyBag ipb = PrinterQueue.GetProperties();
            try
            {
                // The value falls back to "Disable" when the read throws.
                tintTesting = ipb.GetString("Config:TintTesting");
            }
            catch
            {
                tintTesting = "Disable";
            }
        }


        private void checkDuplexUnit()
        {
  
            IPrinterPropertyBag ipb = PrinterQueue.GetProperties();
            try
            {
                // The value falls back to "Installed" when the read throws, so a duplex unit is
                // then treated as present.
                duplexInstalled = ipb.GetString("Config:DuplexUnit");
            }
            catch
            {
                duplexInstalled = "Installed";
            }
        }

        private void checkMaxDPI()
        {
            PrintSchemaFeatureHelper MaxDPISetting = PrintSchemaHelperSource.Features.Find((node) => node.FeatureName == "JobHPMaxDpi"); 
            if (MaxDPISetting != null) 
            {
                // The checkbox follows whether JobHPMaxDpi's second option is selected; while it
                // is checked, both resolution combos are disabled.
                chkMaxDPI.IsChecked = MaxDPISetting.Options[1].Selected;
                if (chkMaxDPI.IsChecked == true)
                {
                    cboResolution.IsEnabled = false;   
                    cboSCResolution.IsEnabled = false;
                }
                else if (chkMaxDPI.IsChecked == false)
                {
                    cboResolution.IsEnabled = true;
                    cboSCResolution.IsEnabled = true;
                }

            }
        }

        /// <summary>
        /// Treats a queue as shared only when its name contains a backslash and the
        /// EnablePointandPrint property reads true. For example, a name like "\\host\queue" is
        /// checked, while "queue" returns false at once. A failed property read also returns false.
        /// </summary>
        public static bool IsSharedPrinter(IPrinterQueue queue)
        {
            bool isShared = false;

            // following condition will not work for WSD printer. But this check is not required
            // for WSD printer.
            string[] printerUNC = queue.Name.Split('\\');
            if (printerUNC.Length > 1)
            {
                // This printer is shared but 'EnablePointandPrint' property may not available.
                // tcp/ip printer may be local printer but if shared then no way to check locally.
                try
                {
                    isShared = queue.GetProperties().GetBool("EnablePointandPrint");
                }
                catch
                {
                    isShared = false;
                }
            }
            return isShared;
        }
        #endregion
    }
}
