/*
 * Manages the printing-shortcut part of the print preferences window: it deletes user shortcuts,
 * reacts when another shortcut is picked, and rebuilds the shortcut combo boxes from the printer's
 * print-schema features. When a shortcut is selected, each shortcut combo is first checked against
 * its main combo and then refilled by an Add builder. After that, restoreSettings applies the
 * shortcut's element and visible_collapsed_shortcuts shows, hides or disables controls by the
 * shortcut's Feature rules. Shortcuts are Shortcut elements in xlShortcuts, and each list item
 * keeps its element in Tag. SelectionChanged handlers are detached while a list or combo is
 * rebuilt, then reattached before the new index is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using IXVEVO.PrinterExtension;
using IXVEVO.PrinterExtension.Helpers;
using System.Runtime;
using System.Xml.Linq;
using System.IO.Compression;
using System.Xml.Serialization;
using System.ComponentModel;
using Microsoft.Win32;
using System.Security.Principal;
using System.Security.AccessControl;
using System.Windows.Interop;
using System.Management.Automation;
using PrinterExtensionDesktop;
using System.Drawing.Printing;
using System.Drawing;
using System.Xml.XPath;
using IXVEVO.PrinterExtension.Types;
using System.Diagnostics.Eventing;

namespace PrinterExtensionDesktop
{
    /// <summary>
    /// Interaction logic for DesktopPrintPreference.xaml
    /// </summary>
    public partial class DesktopPrintPreference : Window, INotifyPropertyChanged
    {
        #region Constructor, Declarations and Callbacks

        //Methods
        private void btnSettingsDelete_Click(object sender, RoutedEventArgs e)
        {
            //No shortcut is selected or selected none shortcut index.
            if (listPrintingShortcuts.SelectedIndex == -1)
            {
                // An index of -1 means nothing is selected, so there is nothing to delete and no
                // dialog is shown.
                return;
            }

            //Allow the user to click on No.
            if (CustomMessageBox.Show(this, GPDStrings.LoadString(false, "IDS_WM_DELETE_ENTRY_TEXT"), GPDStrings.LoadString(false, "IDS_PRINTING_SHORTCUTS"), MessageBoxButton.YesNo, MessageBoxImage.Exclamation, MessageBoxResult.No) == MessageBoxResult.No)
            {
                // The dialog's default result is No, so closing or confirming by default keeps the
                // shortcut.
                return;
            }

            else
            {
                // The element stored in the list item's Tag holds the shortcut definition. Every
                // such element must carry a type attribute, because Value is read directly.
                XElement valueOfSelectedShortcut = ((ListBoxItem)listPrintingShortcuts.SelectedItem).Tag as XElement;
                //Only User created shortcuts are editable.
                if (valueOfSelectedShortcut != null && valueOfSelectedShortcut.Attribute("type").Value != "custom")
                {
                    // Preset, factorydefault and any other non-custom shortcut leave the method
                    // here without changes.
                    return;
                }

                if (valueOfSelectedShortcut != null)
                {
                    // The handler is detached so that removing the list item does not run
                    // restoreSettings and the checks for a half-deleted shortcut.
                    listPrintingShortcuts.SelectionChanged -= listPrintingShortcuts_SelectionChanged;
                    //Find the shortcut which has to be deleted and remove it.
                    string filename = valueOfSelectedShortcut.Attribute("name").Value;
                    // The match is by the name attribute. If several Shortcut elements share the
                    // name, all of them match.
                    IEnumerable<XElement> node = (from node1 in xlShortcuts.Elements("Shortcut") where (node1.Attribute("name").Value == filename) select node1);
                    if (node != null)
                    {
                        // The LINQ to XML Remove extension removes every matched element from
                        // xlShortcuts, not just the first.
                        node.Remove();
                    }

                    //Remove entry from registry
                    DeleteRegistryEntryForShortcut(filename);
                    // The button is turned off at once. The selection change raised later sets it
                    // again for whichever shortcut ends up selected.
                    btnSettingsDelete.IsEnabled = false;
                    int nSelectedIndex = listPrintingShortcuts.SelectedIndex;
                    // The index is kept before removal because it is needed to pick the neighbour
                    // that takes the deleted item's place.
                    listPrintingShortcuts.Items.RemoveAt(nSelectedIndex);
                    // The handler is reattached before the new index is assigned, so the following
                    // selection change runs the full restore path.
                    listPrintingShortcuts.SelectionChanged += listPrintingShortcuts_SelectionChanged;
                    // The same index is kept unless it now points past the end. For example, with
                    // three items and index 2 deleted, Count becomes 2 and index 1 is selected.
                    // Deleting the only item gives -1. Tag mirrors the index, as in the selection
                    // handler.
                    listPrintingShortcuts.Tag = listPrintingShortcuts.SelectedIndex = nSelectedIndex >= listPrintingShortcuts.Items.Count ? listPrintingShortcuts.Items.Count - 1 : nSelectedIndex;
                    // The changed xlShortcuts is saved once both the XML and the list have been
                    // updated.
                    SaveShortcut(null);
                }

            }
        }

        /// <summary>
        /// Returns the position in ComboBox1 of the first item whose Tag text equals the Tag of
        /// ComboBox2's selected item. If no item matches, it returns ComboBox1.Items.Count, and if
        /// ComboBox1 is empty it returns 0. For example, with three items and a match at position 1
        /// it returns 1, and with no match it returns 3.
        /// </summary>
        private int CompareComboboxItems(ComboBox ComboBox1, ComboBox ComboBox2)
        {
            // The loop counter doubles as the result, so a loop that runs to the end leaves Count
            // in it as the "not found" marker.
            int result = 0;
            if (ComboBox1.Items.Count > 0)
            {
                for (result = 0; result < ComboBox1.Items.Count; result++)
                {
                    // ComboBox2 must have a selection here, because index -1 would throw. This
                    // only runs when ComboBox1 has items.
                    if (((ComboBoxItem)ComboBox1.Items[result]).Tag.ToString() == ((ComboBoxItem)ComboBox2.Items[ComboBox2.SelectedIndex]).Tag.ToString())
                    {
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns true when any Tag in ComboBox1 equals the Tag of ComboBox2's selected item. It
        /// returns false for an empty ComboBox1 or when no Tag matches.
        /// </summary>
        private bool CheckComboboxItems(ComboBox ComboBox1, ComboBox ComboBox2)
        {
            bool result = false;
            if (ComboBox1.Items.Count > 0)
            {
                for (int nItem = 0; nItem < ComboBox1.Items.Count; nItem++)
                {
                    if (((ComboBoxItem)ComboBox1.Items[nItem]).Tag.ToString() == ((ComboBoxItem)ComboBox2.Items[ComboBox2.SelectedIndex]).Tag.ToString())
                    {
                        result = true;
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Works like CheckComboboxItems but compares item Content instead of Tag, and also returns
        /// false when ComboBox2 is empty.
        /// </summary>
        private bool checkDuplexOptionItems(ComboBox ComboBox1, ComboBox ComboBox2)
        {
            bool result = false;
            if (ComboBox1.Items.Count > 0 && ComboBox2.Items.Count > 0)
            {
                for (int nItem = 0; nItem < ComboBox1.Items.Count; nItem++)
                {
                    if (((ComboBoxItem)ComboBox1.Items[nItem]).Content.ToString() == ((ComboBoxItem)ComboBox2.Items[ComboBox2.SelectedIndex]).Content.ToString())
                    {
                        result = true;
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// The main combo indices are captured before anything changes, so they can be reassigned
        /// if the newly selected shortcut cannot represent the current main selection.
        /// </summary>
        private void listPrintingShortcuts_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {          
            int currentindex = cboPageMediaSize.SelectedIndex;
            int pageMediaTypeIndex = cboPageMediaType.SelectedIndex;
            int borderlessIndex = cboBorderless.SelectedIndex;
            int duplexIndex = cboPrintOnBothSides.SelectedIndex;
            int qualityIndex = cboResolution.SelectedIndex;
            int documentNupIndex = cboDocumentNUp.SelectedIndex;
            int rgbColorIndex = cboPrintInGrayscale.SelectedIndex;

            bool bCheck = false, bPageMediaTypeCheck = false, bBorderlessCheck = false,
                 bDuplexCheck = false, bQualityCheck = false, bDocumentNupCheck = false, bRgbColorCheck = false;
            // Each check runs before its Add builder, so it tests the main selection against the
            // shortcut combo's previous items, not the rebuilt ones.
            if (listPrintingShortcuts.SelectedIndex >-1)
            {
                bCheck = CheckComboboxItems(cboSCPageMediaSize, cboPageMediaSize);
                AddPSPaperSizes(cboSCPageMediaSize);
                bPageMediaTypeCheck = CheckComboboxItems(cboSCPageMediaType, cboPageMediaType);
                AddMediaTypes(cboSCPageMediaType);
                bBorderlessCheck = CheckComboboxItems(cboSCBorderless, cboBorderless);
                AddBordeless(cboSCBorderless);
                bDuplexCheck = checkDuplexOptionItems(cboSCPrintOnBothSides, cboPrintOnBothSides);
                AddDuplexPS(cboSCPrintOnBothSides);
                bQualityCheck = CheckComboboxItems(cboSCResolution, cboResolution);
                // The shortcut quality combo is rebuilt only when the main resolution combo offers
                // more than one choice. Otherwise it keeps its old items.
                if (cboResolution.Items.Count > 1)
                {
                    AddPrintQualitySC(cboSCResolution);
                }
                // The pages-per-sheet check uses cboDummyNup as the main-side combo rather than
                // cboDocumentNUp.
                bDocumentNupCheck = CheckComboboxItems(cboSCDocumentNUp, cboDummyNup);
                AddNupOnPS(cboSCDocumentNUp);
                // The argument order is swapped here: this tests whether cboSCColor's selected Tag
                // exists among the cboPrintInGrayscale items.
                bRgbColorCheck = CheckComboboxItems(cboPrintInGrayscale, cboSCColor);
                if (cboPrintInGrayscale.Items.Count > 1)
                {
                    AddColorSC(cboSCColor);
                }                
            }

            // Tag stores the selected index (possibly -1) as a boxed int, and the delete handler
            // keeps it in step.
            listPrintingShortcuts.Tag = listPrintingShortcuts.SelectedIndex;
            if (listPrintingShortcuts.SelectedIndex >-1)
            {
                if (((int)listPrintingShortcuts.Tag) > 0)
                {
                    restoreSettings(((ListBoxItem)listPrintingShortcuts.SelectedItem).Tag as XElement);
                }
                else
                    restoreSettings(((ListBoxItem)listPrintingShortcuts.SelectedItem).Tag as XElement);

                // The indices are reassigned when at least one check failed for a non-empty main
                // combo. For example, if the main media size Tag was not among the shortcut's size
                // items, all captured indices are put back, not just the size.
                if ((!bCheck && cboPageMediaSize.Items.Count > 0) || (!bPageMediaTypeCheck && cboPageMediaType.Items.Count > 0) || (!bBorderlessCheck && cboBorderless.Items.Count > 0) || (!bDuplexCheck && cboSCPrintOnBothSides.Items.Count > 0) || (!bQualityCheck && cboResolution.Items.Count > 0) || (!bDocumentNupCheck && cboDummyNup.Items.Count > 0) || (!bRgbColorCheck && cboPrintInGrayscale.Items.Count > 0))
                {                    
                    cboPageMediaSize.SelectedIndex = currentindex;
                    cboPageMediaType.SelectedIndex = pageMediaTypeIndex;
                    cboBorderless.SelectedIndex = borderlessIndex;
                    // duplexIndex came from cboPrintOnBothSides but is applied to the shortcut
                    // duplex combo, and rgbColorIndex likewise goes to cboSCColor.
                    cboSCPrintOnBothSides.SelectedIndex = duplexIndex;
                    cboResolution.SelectedIndex = qualityIndex;
                    cboDocumentNUp.SelectedIndex = documentNupIndex;
                    // Both pages-per-sheet combos get the index captured from cboDocumentNUp.
                    cboDummyNup.SelectedIndex = documentNupIndex;
                    cboSCColor.SelectedIndex = rgbColorIndex;
                }
                //only user created shortcuts can be deleted. Preset ones can't be deleted.
                ListBoxItem currentShortcut = listPrintingShortcuts.SelectedItem as ListBoxItem;
                // Preset shortcuts can never be deleted. Any other type, and an item without an
                // element, enables the button at first, and the rules below may turn it off again.
                if (currentShortcut != null)
                {
                    XElement xlCurrentShortcut = currentShortcut.Tag as XElement;
                    if (xlCurrentShortcut != null && xlCurrentShortcut.Attribute("type").Value == "preset")
                        btnSettingsDelete.IsEnabled = false;
                    else
                        btnSettingsDelete.IsEnabled = true;
                }
                if (btnSettingsDelete.IsEnabled)
                {
                    // For non-administrators, a shortcut whose IsAdmin attribute is "true" stays
                    // locked. Elements reaching this point must carry IsAdmin, because Value is
                    // read directly.
                    if (!IsUserAdministrator)
                    {
                        XElement xlCurrentShortcut = (listPrintingShortcuts.SelectedItem as ListBoxItem).Tag as XElement;
                        if (xlCurrentShortcut != null && xlCurrentShortcut.Attribute("IsAdmin").Value == "true")
                            btnSettingsDelete.IsEnabled = false;
                    }
                }
                // The first list entry can never be deleted, whatever its type.
                if (listPrintingShortcuts.SelectedIndex == 0)
                    btnSettingsDelete.IsEnabled = false;
                visible_collapsed_shortcuts(((ListBoxItem)listPrintingShortcuts.SelectedItem).Tag as XElement);
            }
        }

        /// <summary>
        /// Shows, hides and enables the shortcut controls for the given shortcut element. A
        /// factorydefault shortcut only resets a few rows and leaves the borderless, media size and
        /// paper type rows as they were. Any other type resets all rows and then applies the
        /// Feature rules.
        /// </summary>
        private void visible_collapsed_shortcuts(XElement xlShortcut)
        {
            bool factory = xlShortcut.Attribute("type").Value == "factorydefault";
            if (factory)
            {
                lblSCPrintOnBothSides.Visibility = cboSCPrintOnBothSides.Visibility = Visibility.Visible;
                lblSCPagesPerSheet.Visibility = cboSCDocumentNUp.Visibility = Visibility.Visible;
                // The quality row becomes visible only when the main resolution combo has more
                // than one entry. Otherwise its current visibility is left alone.
                if (cboResolution.Items.Count > 1)
                {
                    lblSCPrintQuality.Visibility = cboSCResolution.Visibility = Visibility.Visible;
                }
                lblSCBookletLayout.Visibility = cboSCBookletLayout.Visibility = Visibility.Collapsed;
                lblSCRGBColor.Visibility = cboSCRGBColor.Visibility = Visibility.Collapsed;
            }
            else
            {
                lblSCPrintOnBothSides.Visibility = cboSCPrintOnBothSides.Visibility = Visibility.Visible;
                lblSCPagesPerSheet.Visibility = cboSCDocumentNUp.Visibility = Visibility.Visible;
                if (cboResolution.Items.Count > 1)
                {
                    lblSCPrintQuality.Visibility = cboSCResolution.Visibility = Visibility.Visible;
                }
                lblSCBorderless.Visibility = cboSCBorderless.Visibility = Visibility.Visible;
                lblSCBorderless.IsEnabled = cboSCBorderless.IsEnabled = lblSCPrintOnBothSides.IsEnabled = cboSCPrintOnBothSides.IsEnabled = lblSCPagesPerSheet.IsEnabled = cboSCDocumentNUp.IsEnabled = true;
                lblSCMediaSize.Visibility = cboSCPageMediaSize.Visibility = Visibility.Visible;
                lblSCPaperType.Visibility = cboSCPageMediaType.Visibility = Visibility.Visible;
                //check printer has borderless capability or not
                PrintSchemaFeatureHelper pageBorderlessFeature = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "PageBorderless");

                if (pageBorderlessFeature == null)
                {
                    lblSCBorderless.IsEnabled = cboSCBorderless.IsEnabled = false;
                    lblSCBorderless.Visibility = cboSCBorderless.Visibility = Visibility.Collapsed; ;
                }
                XElement xlRulesShortcut = xlShortcut;
                // A custom shortcut takes its rules from the Shortcut element named by its parent
                // attribute. If no element has that name, its own Feature elements are used.
                if (xlShortcut.Attribute("type").Value == "custom")
                {
                    foreach (XElement item1 in this.xlShortcuts.Elements("Shortcut"))
                    {
                        if (xlShortcut.Attribute("parent").Value == item1.Attribute("name").Value)
                        {
                            xlRulesShortcut = item1;
                            break;
                        }
                    }
                }
                foreach (XElement item in xlRulesShortcut.Elements("Feature"))
                {
                    // Every Feature element must have name, option and visibility attributes,
                    // because each Value is read directly.
                    string name = item.Attribute("name").Value;
                    string option = item.Attribute("option").Value;
                    string visibility = item.Attribute("visibility").Value;
                    if (name == "JobDuplexAllDocumentsContiguously")
                    {
                        if (visibility == "False")
                        {
                            lblSCPrintOnBothSides.Visibility = cboSCPrintOnBothSides.Visibility = Visibility.Collapsed;
                        }
                        else if (visibility == "Disabled" || IsSharedPrinter(this.PrinterQueue) && duplexInstalled != "Installed")
                        {
                            // The label text changes to the manual-duplex string while the combo
                            // is disabled and drawn in grey.
                            lblSCPrintOnBothSides.Content = GPDStrings.LoadString(true, "IDS_DUPLEX_MANUAL");
                            lblSCPrintOnBothSides.IsEnabled = cboSCPrintOnBothSides.IsEnabled = false;
                            cboSCPrintOnBothSides.Foreground = System.Windows.Media.Brushes.Gray;

                        }
                    }
                    else if (name == "DocumentNUp")
                    {
                        if (visibility == "False")
                        {
                            lblSCPagesPerSheet.Visibility = cboSCDocumentNUp.Visibility = Visibility.Collapsed;
                        }
                        else if (visibility == "Disabled")
                        {
                            lblSCPagesPerSheet.IsEnabled = cboSCDocumentNUp.IsEnabled = false;
                        }
                    }
                    else if (name == "PageOutputQuality")
                    {
                        if (visibility == "False")
                        {
                            lblSCPrintQuality.Visibility = cboSCResolution.Visibility = Visibility.Collapsed;
                        }
                    }
                    else if (name == "PageMediaType")
                    {
                        if (visibility == "False")
                        {
                            lblSCPaperType.Visibility = cboSCPageMediaType.Visibility = Visibility.Collapsed;
                        }
                    }
                    else if (name == "PageMediaSize")
                    {
                        if (visibility == "False")
                        {
                            lblSCMediaSize.Visibility = cboSCPageMediaSize.Visibility = Visibility.Collapsed;
                        }
                    }
                    else if (name == "PageBorderless")
                    {
                        // "True" re-enables the borderless row, but if the printer has no
                        // PageBorderless feature the row stays collapsed.
                        if (visibility == "True")
                        {
                            lblSCBorderless.IsEnabled = cboSCBorderless.IsEnabled = true;
                            if (pageBorderlessFeature == null)
                            {
                                lblSCBorderless.Visibility = cboSCBorderless.Visibility = Visibility.Collapsed;
                            }
                        }
                        else if (visibility == "Disabled")
                        {
                            lblSCBorderless.IsEnabled = cboSCBorderless.IsEnabled = false;
                            if (pageBorderlessFeature == null)
                            {
                                lblSCBorderless.Visibility = cboSCBorderless.Visibility = Visibility.Collapsed;
                            }

                        }
                    }
                }
            }
        }

        private void SetPreviewVisible(object sender, RoutedEventArgs e)
        {
            // Visible shows the preview pane.
            previewPane.Visibility = Visibility.Visible;
        }

        private void SetPreviewInvisible(object sender, RoutedEventArgs e)
        {
            // Hidden, unlike Collapsed, keeps the pane's layout space while it is not drawn.
            previewPane.Visibility = Visibility.Hidden;
        }

        private void cboPageMediaType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The selected item's displayed text is compared with the two photo paper names, so
            // the check depends on display text rather than on Tag.
            String sType = ((System.Windows.Controls.ComboBoxItem)(cboPageMediaType.SelectedItem)).Content.ToString();
         
            // Disable Grayscale printing when selecting Photo media
            if ((string.Equals(sHPPhotoPapers, sType)) || (string.Equals(sOtherPhotoInkPapers, sType)))
            {
                // Disable Grayscale(expert mode) printing
                if (cboPrintInGrayscale.Items.Count > 2)
                {
                    // Position 2 of the grayscale combo is the entry disabled for photo media. The
                    // Count > 2 test makes sure that entry exists.
                    ComboBoxItem cboItem = (ComboBoxItem)cboPrintInGrayscale.Items[2];
                    cboItem.Foreground = System.Windows.Media.Brushes.Gray;
                    cboItem.IsEnabled = false;
                }

                // Disable Grayscale(expert mode) printing
                if (cboSCColor.Items.Count > 2)
                {
                    ComboBoxItem cboItem1 = (ComboBoxItem)cboSCColor.Items[2];
                    cboItem1.Foreground = System.Windows.Media.Brushes.Gray;
                    cboItem1.IsEnabled = false;
                }
                // If the disabled entry was selected, both the main and the shortcut combos move
                // to position 1, so neither keeps a disabled choice.
                if (cboPrintInGrayscale.SelectedIndex == 2)
                {
                    cboPrintInGrayscale.SelectedIndex = 1;
                    cboSCColor.SelectedIndex = 1;
                }
            }
            else if (((String.Compare(sHPPhotoPapers, sType)) != 0) && (String.Compare(sOtherPhotoInkPapers, sType) != 0))
            {
                // For non-photo media, the position 2 entries are re-enabled in both combos and
                // their text colour is reset to black.
                if (cboPrintInGrayscale.Items.Count > 2)
                {
                    ComboBoxItem cboItemGrayScale = (ComboBoxItem)cboPrintInGrayscale.Items[2];
                    if (!cboItemGrayScale.IsEnabled)
                    {
                        cboItemGrayScale.Foreground = System.Windows.Media.Brushes.Black;
                        cboItemGrayScale.IsEnabled = true;
                    }
                }

                if (cboSCColor.Items.Count > 2)
                {
                    ComboBoxItem cboItemGrayScale = (ComboBoxItem)cboSCColor.Items[2];
                    if (!cboItemGrayScale.IsEnabled)
                    {
                        cboItemGrayScale.Foreground = System.Windows.Media.Brushes.Black;
                        cboItemGrayScale.IsEnabled = true;
                    }

                }
            }

            // CompareComboboxItems returns Items.Count when the new main media type has no
            // matching Tag in the shortcut combo.
            int nResult = CompareComboboxItems(cboSCPageMediaType, cboPageMediaType);

            // No match in a non-empty shortcut combo switches the list to the first shortcut. With
            // an empty combo the result is 0, so index 0 is selected.
            if (nResult == cboSCPageMediaType.Items.Count && cboSCPageMediaType.Items.Count != 0)
            {
                listPrintingShortcuts.SelectedIndex = 0;
            }
            else
                cboSCPageMediaType.SelectedIndex = nResult;


            if (cboPageMediaType.SelectedIndex >= 0)
            {
                PrintSchemaFeatureHelper pageMediaType = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "JobMediaTypePrev");
                PrintSchemaFeatureHelper pageMediaTypeHand = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "JobTouchByUser");
                if (pageMediaType != null && pageMediaTypeHand != null)
                {
                    {
                        // JobMediaTypePrev records the last media type. It is updated only when
                        // its option name differs from the Tag of the newly selected main item.
                        if (pageMediaType.SelectedOption.Name != (this.cboPageMediaType.Items[this.cboPageMediaType.SelectedIndex] as ComboBoxItem).Tag.ToString())
                        {                            
                            //to reset the hand flag settings
                            pageMediaType.SelectedOption = pageMediaType.Options[this.cboPageMediaType.SelectedIndex];
                            // The replacement option is picked by the main combo's index, so the
                            // feature's Options must be in the same order as the combo items.
                            // JobTouchByUser is always set to its option at position 1.
                            pageMediaTypeHand.SelectedOption = pageMediaTypeHand.Options[1];


                        }
                    }
                }
            }
        }

        /// <summary>
        /// The parameter has the same name as the field. Unqualified uses refer to the parameter
        /// and this. uses refer to the field. The caller shown passes the field, so both are the
        /// same control.
        /// </summary>
        private void AddNupOnPS(ComboBox cboSCDocumentNUp)
        {
            string displayNameString = getQName("DisplayName", psk);
            PrintSchemaFeatureHelper documentSNUp = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "DocumentNUp");
            string[] arrValidValues = null;
            // The current shortcut has a print-schema feature of its own. Its option named
            // DocumentNUp carries, in DisplayName, a semicolon-separated list of string resource
            // IDs for the allowed pages-per-sheet values.
            string ShortcutGPDName = GetCurrentShortuctname();
            PrintSchemaFeatureHelper currentShortcut = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == ShortcutGPDName);
            if (currentShortcut != null)
            {
                for (int nPOption = 0; nPOption < currentShortcut.Options.Count; nPOption++)
                {
                    if (currentShortcut.Options[nPOption].Name == "DocumentNUp")
                    {
                        String validValues = currentShortcut.Options[nPOption].DisplayName;
                        // For example, a DisplayName of "X;Y" gives the IDs X and Y. If the
                        // shortcut feature or that option is missing, arrValidValues stays null
                        // and no filtering is done.
                        arrValidValues = validValues.Split(new char[] { ';' });
                        break;
                    }
                }
            }

            if (cboSCDocumentNUp.Items.Count > 0)
            {
                // The handler is detached before clearing, so emptying the combo raises no
                // selection handling.
                this.cboSCDocumentNUp.SelectionChanged -= cboSCDocumentNUp_SelectionChanged;
                cboSCDocumentNUp.Items.Clear();
            }

            //Set Pages Per Sheet
            this.lblSCPagesPerSheet.Content = GPDStrings.LoadString(true, "IDS_PAGES_PER_SHEET_HK");

            //Code added To Remove DocumentNUp from Feature list if option is not available in xlDcoumentNup
            int index = 0;
            int comboIndex = 0;

           

            if (documentSNUp != null)
            {
                String strDefaultDisplayName = documentSNUp.SelectedOption.DisplayName;
                cboSCDocumentNUp.Items.Clear();
                // Entries of xlDcoumentNup are walked in parallel with documentSNUp.Options by
                // position. There must be at least as many options as entries, and both must be in
                // the same order.
                foreach (XElement xlOption in this.xlDcoumentNup)
                {
                    ComboBoxItem optionsComboBox = new ComboBoxItem();
                    PrintSchemaConstrainedSetting constrained = documentSNUp.Options[index].Constrained;
                    // Tag holds the option's display name, which both the allowed-value test and
                    // the default selection compare against.
                    optionsComboBox.Tag = documentSNUp.Options[index].DisplayName;

                    // Content is the Property element whose name attribute equals the qualified
                    // DisplayName key. Each option entry must contain one, or FirstOrDefault
                    // yields null and .Value throws.
                    optionsComboBox.Content = (from node in xlOption.Elements(psf + "Property") where (node.Attribute("name").Value == displayNameString) select node).FirstOrDefault().Value;
                    // An option constrained by the device is still added if allowed, but it is
                    // disabled and collapsed, so it keeps its place without being shown.
                    if (constrained != PrintSchemaConstrainedSetting.Device)
                    {
                        optionsComboBox.IsEnabled = true;
                    }
                    else
                    {
                        optionsComboBox.Foreground = System.Windows.Media.Brushes.Gray;
                        optionsComboBox.IsEnabled = false;
                        optionsComboBox.Visibility = Visibility.Collapsed;
                    }
                   

                    if (arrValidValues != null)
                    {
                        bool bFound = false;
                        foreach (string sValidValue in arrValidValues)
                        {
                            // Each ID is turned into text with LoadString and then compared with
                            // the option's display name. This is unlike AddPrintQualitySC, which
                            // compares raw option names.
                            String sValue = GPDStrings.LoadString(true, sValidValue);
                            if (documentSNUp.Options[index].DisplayName == sValue)
                            {
                                bFound = true;
                                break;
                            }
                        }
                        if (bFound)
                        {
                            this.cboSCDocumentNUp.Items.Add(optionsComboBox);
                        }
                       
                    }
                    else
                    {
                        this.cboSCDocumentNUp.Items.Add(optionsComboBox);
                    }
                    index++;                    
                }

                // The default is the first item. It is replaced by the first item whose Tag equals
                // the display name of the feature's current option.
                comboIndex = 0;
                if (cboSCDocumentNUp.Items.Count > 0)
                {
                    // Determine index of current value in ordered value list
                    for (int j = 0; j < cboSCDocumentNUp.Items.Count; j++)
                    {

                        if (strDefaultDisplayName == ((ComboBoxItem)cboSCDocumentNUp.Items[j]).Tag.ToString())
                        {
                            comboIndex = j;
                            break;
                        }

                    }
                }

                // The handler is reattached before SelectedIndex is set, so assigning the default
                // selection goes through cboSCDocumentNUp_SelectionChanged.
                this.cboSCDocumentNUp.SelectionChanged += new SelectionChangedEventHandler(this.cboSCDocumentNUp_SelectionChanged);
                // Set the selected value for the default page media type
                this.cboSCDocumentNUp.SelectedIndex = comboIndex;
            }

        }

        private void AddPrintQualitySC(ComboBox cboSCResolution)
        {
            // This follows the same pattern as AddNupOnPS but works on PageOutputQuality and
            // xlPrintQualityOptions. Item Tags hold option Names rather than display names.
            string displayNameString = getQName("DisplayName", psk);
            PrintSchemaFeatureHelper qualityItemsName = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "PageOutputQuality");
            string[] arrValidValues = null;
            string ShortcutGPDName = GetCurrentShortuctname();

            PrintSchemaFeatureHelper currentShortcut = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == ShortcutGPDName);
            if (currentShortcut != null)
            {
                for (int nPOption = 0; nPOption < currentShortcut.Options.Count; nPOption++)
                {
                    if (currentShortcut.Options[nPOption].Name == "PageOutputQuality")
                    {
                        String validValues = currentShortcut.Options[nPOption].DisplayName;
                        // Here the semicolon-separated values are compared with option Names
                        // directly, with no string resource lookup.
                        arrValidValues = validValues.Split(new char[] { ';' });
                        break;
                    }
                }
            }

            if (cboSCResolution.Items.Count > 0)
            {
                this.cboSCResolution.SelectionChanged -= cboSCResolution_SelectionChanged;
                cboSCResolution.Items.Clear();
            }

            //Set Print Quality
            this.lblSCPrintQuality.Content = GPDStrings.LoadString(true, "IDS_PRINT_QUALITY_COL_HK");

            int index = 0;
            int comboIndex = 0;          

            if (qualityItemsName != null)
            {
                // The current option's qualified name is built once here, and the default
                // selection below looks for it.
                String strDefaultQName = getQName((qualityItemsName.SelectedOption).Name, qualityItemsName.SelectedOption.XmlNamespace);
                cboSCResolution.Items.Clear();
                // Options are indexed in step with xlPrintQualityOptions. The feature must have at
                // least as many options as there are entries, and both must be in the same order.
                foreach (XElement xlOption in this.xlPrintQualityOptions)
                {
                    ComboBoxItem optionsComboBox = new ComboBoxItem();
                    PrintSchemaConstrainedSetting constrained = qualityItemsName.Options[index].Constrained;
                    optionsComboBox.Tag = qualityItemsName.Options[index].Name;

                    optionsComboBox.Content = (from node in xlOption.Elements(psf + "Property") where (node.Attribute("name").Value == displayNameString) select node).FirstOrDefault().Value;
                    if (constrained != PrintSchemaConstrainedSetting.Device)
                    {
                        optionsComboBox.IsEnabled = true;
                    }
                    else
                    {
                        optionsComboBox.Foreground = System.Windows.Media.Brushes.Gray;
                        optionsComboBox.IsEnabled = false;
                        // Device-constrained qualities are hidden and disabled but still added
                        // when allowed. This keeps the item positions in line with the entries
                        // that passed the filter.
                        optionsComboBox.Visibility = Visibility.Collapsed;
                    }                    
                    
                    if (arrValidValues != null)
                    {
                        bool bFound = false;
                        foreach (string sValidValue in arrValidValues)
                        {
                            if (qualityItemsName.Options[index].Name == sValidValue)
                            {
                                bFound = true;
                                break;
                            }
                        }
                        if (bFound)
                        {
                            this.cboSCResolution.Items.Add(optionsComboBox);
                        }
                    }
                    else
                    {
                        this.cboSCResolution.Items.Add(optionsComboBox);
                    }
                    index++;                 
                }

                comboIndex = 0;
                if (cboSCResolution.Items.Count > 0)
                {
                    // Determine index of current value in ordered value list
                    for (int j = 0; j < cboSCResolution.Items.Count; j++)
                    {
                        // Contains is a substring test. The first item whose Tag appears anywhere
                        // in the qualified name is chosen, and if no Tag matches, the first item
                        // is selected.
                        if (strDefaultQName.Contains(((ComboBoxItem)cboSCResolution.Items[j]).Tag.ToString()))
                        {
                            comboIndex = j;
                            break;
                        }
                    }
                }

                // The handler is reattached before the selection is set, so the default selection
                // is handled like a user change.
                this.cboSCResolution.SelectionChanged += new SelectionChangedEventHandler(this.cboSCResolution_SelectionChanged);
                // Set the selected value for the default print quality

                this.cboSCResolution.SelectedIndex = comboIndex;
            }
        }
        #endregion
    }
}
