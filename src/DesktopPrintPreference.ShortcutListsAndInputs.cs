/*
 * Fills the personalized-print shortcut combos for color, borderless and media type from print
 * schema features, keeps them in step with the main document combos, and filters typed input for
 * the PIN, password, copies and zoom fields. Each Add method looks up a schema feature and the
 * shortcut feature named by GetCurrentShortuctname. It splits one of that shortcut's option
 * DisplayNames on ';' into an allow-list, builds one ComboBoxItem per XML option element, then
 * reselects the item whose Tag appears in the current option's qualified name. SelectionChanged
 * handlers are detached before clearing and reattached just before the final SelectedIndex
 * assignment. The snap methods push a matching option index into a schema feature, its preview
 * feature and a combo together.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.Windows;
using System.Windows.Controls;
using IXVEVO.PrinterExtension.Helpers;
using IXVEVO.PrinterExtension.Types;
using Microsoft.Win32;
using System.Management.Automation;
using System.ComponentModel;
using System.Management.Automation.Runspaces;
using System.Globalization;



namespace PrinterExtensionDesktop
{
    public partial class DesktopPrintPreference
    {

        /// <summary>
        ///   Populate Presonalized Print setting.
        /// </summary>
        /// <param name="cboSCColor"> ComboBox to which data should be populated</param>
        void AddColorSC(System.Windows.Controls.ComboBox cboSCColor)
        {
            // PageOutputColor's Options are read with the same counter j as the xlColorOptions
            // elements below, so both lists are expected in the same order, and Options needs at
            // least as many entries as there are XML elements.
            PrintSchemaFeatureHelper PageOutputColorFeature = PrintSchemaHelperSource.Features.Find
                                                                                            (node => (node.FeatureName == "PageOutputColor"));
            string[] ShortcutsColor = null;
            // When no feature carries the name GetCurrentShortuctname returns, ShortcutsColor
            // stays null and every color option is offered.
            string ShortcutGPDName = GetCurrentShortuctname();

            PrintSchemaFeatureHelper ShortcutFeatures = PrintSchemaHelperSource.Features.Find
                                                                                        (node => (node.FeatureName == ShortcutGPDName));
            if (ShortcutFeatures != null)
            {
                // Only the first option named ColorMode is used; its DisplayName is read as a
                // ';'-separated list of option names, for example "A;B" gives the entries A and B.
                for (int i = 0; i < ShortcutFeatures.Options.Count; i++)
                {
                    if (ShortcutFeatures.Options[i].Name == "ColorMode")
                    {
                        ShortcutsColor = ShortcutFeatures.Options[i].DisplayName.Split(';');
                        break;
                    }
                }
            }

            // Detaching first keeps the rebuild from firing cboSCColor_SelectionChanged, which
            // would push a half-built selection into cboPrintInGrayscale; the handler is attached
            // again at the end of the populated branch.
            if (cboSCColor.Items.Count > 0)
            {
                cboSCColor.SelectionChanged -= cboSCColor_SelectionChanged;
                cboSCColor.Items.Clear();
            }

            lblSCColor.Content = GPDStrings.LoadString(true, "IDS_PRINT_IN_GRAYSCALE_COL_HK");
           
            int j = 0;
            int index = 0;
            if (PageOutputColorFeature != null)
            {
                
                // paperoutput is the selected option as a qualified name from getQName; each
                // item's Tag is later searched inside this string.
                string paperoutput = getQName(PageOutputColorFeature.SelectedOption.Name, PageOutputColorFeature.SelectedOption.XmlNamespace);
                cboSCColor.Items.Clear();
                foreach (XElement xmlnode in xlColorOptions)
                {

                    // With a single XML option there is nothing to choose, so the combo and its
                    // label are collapsed, although the item is still added below.
                    if (xlColorOptions.Count == 1)
                    {
                        cboSCColor.Visibility = Visibility.Collapsed;
                        lblSCColor.Visibility = Visibility.Collapsed;
                    }

                    ComboBoxItem addcolornode = new ComboBoxItem();

                    // Locked options are still built and may be added, but greyed, disabled and
                    // collapsed, so they count as items yet cannot be seen or picked.
                    var constrained = PageOutputColorFeature.Options[j].Constrained;

                    addcolornode.Tag = PageOutputColorFeature.Options[j].Name;
                    // Content is the value of the first psf Property element whose name attribute
                    // equals the qualified DisplayName; an element without that property makes
                    // FirstOrDefault return null and reading Value throws.
                    addcolornode.Content = xmlnode.Elements(psf + "Property").FirstOrDefault(node => (node.Attribute("name").Value == getQName("DisplayName", psk))).Value;
                    
                    if (constrained != PrintSchemaConstrainedSetting.Locked)
                    {
                        addcolornode.IsEnabled = true;
                    }
                    else
                    {
                        addcolornode.Foreground = System.Windows.Media.Brushes.Gray;
                        addcolornode.IsEnabled = false;
                        addcolornode.Visibility = Visibility.Collapsed;

                    }

                    // With a shortcut list, an option is kept only if its Name equals an entry
                    // exactly, e.g. entries A and B keep options named A or B; j still advances
                    // for dropped options so later elements pair with the right Options entry.
                    if (ShortcutsColor != null)
                    {
                        bool found = false;
                        foreach (string sz in ShortcutsColor)
                        {
                            if (PageOutputColorFeature.Options[j].Name == sz)
                            {
                                found = true;
                                break;
                            }
                        }
                        if (found)
                        {
                            cboSCColor.Items.Add(addcolornode);
                        }
                    }
                    else
                    {
                        cboSCColor.Items.Add(addcolornode);
                    }
                   
                    j++;
                }

                // The selection stays cleared while the match is searched, so the assignment at
                // the end is a real change when items exist and the reattached handler runs.
                cboSCColor.SelectedIndex = -1;

                // The first item whose Tag is a substring of paperoutput wins; with no match index
                // stays 0 and the first item is selected. Because this is a substring test, a
                // short name contained in a longer one can match first.
                if (cboSCColor.Items.Count > 0)
                {
                    for (int i = 0; i < cboSCColor.Items.Count; i++)
                    {
                        if (paperoutput.Contains(((ComboBoxItem)cboSCColor.Items[i]).Tag.ToString()))
                        {
                            index = i;
                            break;
                        }
                    }
                }
                // Reattaching before the assignment lets the restored selection flow through
                // cboSCColor_SelectionChanged into cboPrintInGrayscale.
                cboSCColor.SelectionChanged += cboSCColor_SelectionChanged;
                cboSCColor.SelectedIndex = index;

            }
        }




        /// <summary>
        /// Event when Content combo selction changed, update the selection of the PrintInGrayScale dropdown.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>

        private void cboSCColor_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //200001897 -   mechanism to avoid the selection of grey color for photo papers for setting from personalized print.
            string str = ((System.Windows.Controls.ComboBoxItem)(cboSCPageMediaType.SelectedItem))?.Content.ToString();
            // When the shortcut media type's text equals either photo paper string, the third
            // color item is greyed and disabled, and a selection resting on it is moved to the
            // second item. With no media type selected, str is null and neither comparison
            // matches. Nothing in this handler enables the third item again.
            if (string.Equals(sHPPhotoPapers, str) || string.Equals(sOtherPhotoInkPapers, str))
            {
                if(cboSCColor.Items.Count > 2)
                {
                    var colorItem = (ComboBoxItem)cboSCColor.Items[2];
                    colorItem.Foreground = System.Windows.Media.Brushes.Gray;
                    colorItem.IsEnabled = false;
                }
                if(cboSCColor.SelectedIndex == 2)
                {
                    cboSCColor.SelectedIndex = 1;
                }               
            }
            // When both combos hold items, the grayscale index comes from CompareComboboxItems,
            // since the shortcut list may be filtered and its positions need not line up with
            // cboPrintInGrayscale; otherwise the raw index is copied across.
            if (cboPrintInGrayscale.Items.Count > 0 && cboSCColor.Items.Count > 0)
            {
                cboPrintInGrayscale.SelectedIndex = CompareComboboxItems(cboPrintInGrayscale, cboSCColor);
            }
            else
            {
                cboPrintInGrayscale.SelectedIndex = cboSCColor.SelectedIndex;                            
            }
        }

        /// <summary>
        ///   Populate Presonalized Print setting.
        /// </summary>
        /// <param name="cboSCBorderless"> ComboBox to which data should be populated</param>
        void AddBordeless(System.Windows.Controls.ComboBox cboSCBorderless)
        {
            // Follows the same rebuild pattern as AddColorSC, but its allow-list comes from the
            // shortcut's BorderlessPrint option, and that option is read only when PageBorderless
            // exists.
            PrintSchemaFeatureHelper PageBorderlessFeature = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "PageBorderless");
            string[] ShortcutsGPD = null;
            string ShortcutGPDName = GetCurrentShortuctname();

            PrintSchemaFeatureHelper ShortcutFeatures = PrintSchemaHelperSource.Features.Find
                                                                                            (node => (node.FeatureName == ShortcutGPDName));

            // Detached so that clearing and refilling does not run
            // cboSCBorderless_SelectionChanged on intermediate states.
            if (cboSCBorderless.Items.Count > 0)
            {
                cboSCBorderless.SelectionChanged -= cboSCBorderless_SelectionChanged;
                cboSCBorderless.Items.Clear();
            }

            lblSCBorderless.Content = GPDStrings.LoadString(true, "IDS_PS_BORDERLESS");


            int j = 0;
            int index = 0;
            if (PageBorderlessFeature != null)
            {
                if (ShortcutFeatures != null)
                {
                    for (int i = 0; i < ShortcutFeatures.Options.Count; i++)
                    {
                        if (ShortcutFeatures.Options[i].Name == "BorderlessPrint")
                        {
                            ShortcutsGPD = ShortcutFeatures.Options[i].DisplayName.Split(';');
                            break;
                        }
                    }
                }
                // selectedBorderless is the qualified name of the current option, matched against
                // item Tags after the list is built.
                string selectedBorderless = getQName(PageBorderlessFeature.SelectedOption.Name, PageBorderlessFeature.SelectedOption.XmlNamespace);
                cboSCBorderless.Items.Clear();
                foreach (XElement xmlnode in xlBorderlessOptions)
                {
                    ComboBoxItem borderlessItem = new ComboBoxItem();

                    // As with color, Options[j] must line up with the j-th element of
                    // xlBorderlessOptions; Locked options end up invisible and disabled.
                    var constrained = PageBorderlessFeature.Options[j].Constrained;

                    borderlessItem.Tag = PageBorderlessFeature.Options[j].Name;
                    borderlessItem.Content = xmlnode.Elements(psf + "Property").FirstOrDefault(node => (node.Attribute("name").Value == getQName("DisplayName", psk))).Value;
                    if (constrained != PrintSchemaConstrainedSetting.Locked)
                    {
                        borderlessItem.IsEnabled = true;
                    }
                    else
                    {
                        borderlessItem.Foreground = System.Windows.Media.Brushes.Gray;
                        borderlessItem.IsEnabled = false;
                        borderlessItem.Visibility = Visibility.Collapsed;                    

                    }
                    
                    // Unlike the color list, these entries are resource keys: each is loaded
                    // through GPDStrings.LoadString and then tested as a substring of the option's
                    // DisplayName.
                    if (ShortcutsGPD != null)
                    {
                        bool found = false;
                        foreach (string sz in ShortcutsGPD)
                        {
                            string tag = GPDStrings.LoadString(true, sz);
                            string culture = CultureInfo.CurrentCulture.IetfLanguageTag;

                            // An option passes if its DisplayName contains the loaded string, if
                            // an nl culture meets the Ingeschakeld and Aan pair, or whenever the
                            // culture tag does not start with en. So under de-DE every option
                            // passes on the first entry, while under en-US only substring matches
                            // are kept.
                            if (PageBorderlessFeature.Options[j].DisplayName.Contains(tag) ||     // We found the string
                                (culture.ToLower().StartsWith("nl") && 
                                 PageBorderlessFeature.Options[j].DisplayName.Contains("Ingeschakeld") && 
                                 tag == "Aan") ||             /* Dutch naming of the borderless option */
                                 !culture.ToLower().StartsWith("en")) /* Other than English, every option is accepted */

                            {
                                found = true;
                                break;
                            }
                        }
                        if (found)
                        {
                            cboSCBorderless.Items.Add(borderlessItem);
                        }
                    }
                    else
                    {
                        cboSCBorderless.Items.Add(borderlessItem);
                    }

                    j++;
                }

                // Picks the first item whose Tag occurs in selectedBorderless, falling back to
                // index 0.
                if (cboSCBorderless.Items.Count > 0)
                {
                    for (int i = 0; i < cboSCBorderless.Items.Count; i++)
                    {
                        if (selectedBorderless.Contains(((ComboBoxItem)cboSCBorderless.Items[i]).Tag.ToString()))
                        {
                            index = i;
                            break;
                        }
                    }
                }
                // Reattached before the assignment so the restored selection raises
                // cboSCBorderless_SelectionChanged.
                cboSCBorderless.SelectionChanged += cboSCBorderless_SelectionChanged;
                cboSCBorderless.SelectedIndex = index;
            }
        }


        /// <summary>
        ///   Populate Presonalized Print setting.
        /// </summary>
        /// <param name="cboSCPageMediaType"> ComboBox to which data should be populated</param>
        void AddMediaTypes(System.Windows.Controls.ComboBox cboSCPageMediaType)
        {
            // Unlike the color and borderless lists there is no Locked handling here: every item
            // is enabled. When PageMediaType is missing, the label and combo are collapsed instead
            // of filled.
            PrintSchemaFeatureHelper PaperTypeScKeyword = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "PageMediaType");

            string[] sPageMediaType = null;
            string ShortcutGPDName = GetCurrentShortuctname();

            PrintSchemaFeatureHelper ShortcutFeatures = PrintSchemaHelperSource.Features.Find
                                                                                        (node => (node.FeatureName == ShortcutGPDName));
            if (ShortcutFeatures != null)
            {
                for (int i = 0; i < ShortcutFeatures.Options.Count; i++)
                {
                    if (ShortcutFeatures.Options[i].Name == "MediaType")
                    {
                        // The shortcut's MediaType option supplies ';'-separated resource keys;
                        // with no such option every media type is listed.
                        sPageMediaType = ShortcutFeatures.Options[i].DisplayName.Split(';');
                        break;
                    }
                }

            }


            // Detached so the handler only runs once the list is rebuilt and reselected.
            if (cboSCPageMediaType.Items.Count > 0)
            {
                cboSCPageMediaType.SelectionChanged -= cboSCPageMediaType_SelectionChanged;
                cboSCPageMediaType.Items.Clear();
            }

            if (PaperTypeScKeyword != null)
            {
                lblSCPaperType.Content = GPDStrings.LoadString(true, "IDS_PAPER_TYPE_COL_HK");

                int i = 0;
                int index = 0;

                // papertype is the qualified name of the selected media type, later searched for
                // each item's Tag.
                string papertype = getQName(PaperTypeScKeyword.SelectedOption.Name, PaperTypeScKeyword.SelectedOption.XmlNamespace);
                foreach (XElement xmlnode in xlPageMediaTypeOptions)
                {
                    ComboBoxItem mediaTypeItem = new ComboBoxItem();

                    // i pairs each xlPageMediaTypeOptions element with the same position in
                    // PaperTypeScKeyword.Options, so both must be in the same order.
                    mediaTypeItem.Tag = PaperTypeScKeyword.Options[i].Name;
                    mediaTypeItem.Content = xmlnode.Elements(psf + "Property").FirstOrDefault(node => (node.Attribute("name").Value == getQName("DisplayName", psk))).Value;
                    

                    
                    mediaTypeItem.IsEnabled = true;                   
                    
                    
                    if (sPageMediaType != null)
                    {
                        bool found = false;
                        foreach (string s1 in sPageMediaType)
                        {
                            string tag = GPDStrings.LoadString(true, s1);
                            // Here the loaded string must equal the option DisplayName exactly,
                            // stricter than the substring test used for borderless.
                            if (PaperTypeScKeyword.Options[i].DisplayName == tag)
                            {
                                found = true;
                                break;
                            }
                        }
                        if (found)
                        {
                            cboSCPageMediaType.Items.Add(mediaTypeItem);
                        }
                    }
                    else
                    {
                        cboSCPageMediaType.Items.Add(mediaTypeItem);
                    }
                    i++;
                }

                // The first item whose Tag is contained in papertype is selected; with none, the
                // first item is.
                if (cboSCPageMediaType.Items.Count > 0)
                {
                    for (int j = 0; j < cboSCPageMediaType.Items.Count; j++)
                    {
                        if (papertype.Contains(((ComboBoxItem)cboSCPageMediaType.Items[j]).Tag.ToString()))
                        {
                            index = j;
                            break;
                        }
                    }
                }

                cboSCPageMediaType.SelectionChanged += cboSCPageMediaType_SelectionChanged;
                cboSCPageMediaType.SelectedIndex = index;
            }
            else
            {
                // Without a PageMediaType feature the shortcut media type control is hidden rather
                // than left empty.
                lblSCPaperType.Visibility = Visibility.Collapsed;
                cboSCPageMediaType.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Mirrors the main borderless choice into the shortcut combo. A result from
        /// CompareComboboxItems equal to cboSCBorderless.Items.Count, in a non-empty list, counts
        /// as no match: the shortcut list is moved to its first entry instead of changing
        /// cboSCBorderless.
        /// </summary>
        private void cboBorderless_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int index = CompareComboboxItems(cboSCBorderless, cboBorderless);
            if((index == cboSCBorderless.Items.Count) && (cboSCBorderless.Items.Count != 0))
            {
                this.listPrintingShortcuts.SelectedIndex = 0;
            }
            else
                cboSCBorderless.SelectedIndex = index;

            // A negative index, such as an empty shortcut combo, leaves the schema untouched.
            if (cboSCBorderless.SelectedIndex >= 0)
            {
                PrintSchemaFeatureHelper BorderlessFeature = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "JobBorderlessPrev");
                PrintSchemaFeatureHelper JobTouchByUser = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "JobTouchByUser");
                if (BorderlessFeature != null && JobTouchByUser != null)
                {
                    // Only a change of option name updates JobBorderlessPrev and sets
                    // JobTouchByUser to its second option, so reselecting the same option leaves
                    // both as they are.
                    if (BorderlessFeature.SelectedOption.Name != ((ComboBoxItem)(cboSCBorderless.Items[cboSCBorderless.SelectedIndex])).Tag.ToString())
                    {
                        // The shortcut list may be filtered, so the option is found by its name.
                        BorderlessFeature.SelectedOption = BorderlessFeature.Options.Find(option => option.Name == ((ComboBoxItem)cboSCBorderless.SelectedItem).Tag.ToString());
                        JobTouchByUser.SelectedOption = JobTouchByUser.Options[1];
                    }
                }
            }
        }
        /// <summary>
        /// Both features are looked up on each change; if either is missing, the selection does not
        /// reach the schema.
        /// </summary>
        private void cboDocumentInputBin_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            PrintSchemaFeatureHelper InputBinPreview = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "JobInputBinPrev");
            PrintSchemaFeatureHelper JobTouchByUser = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "JobTouchByUser");

            if (cboDocumentInputBin.SelectedIndex >= 0)
            {
                if (InputBinPreview != null && JobTouchByUser != null)
                {
                    if (cboDocumentInputBin.SelectedIndex >= 0)
                    {
                        // The preview feature and the touched flag change only when the chosen Tag
                        // differs from the current option name, and the combo index is used as the
                        // option index.
                        if (InputBinPreview.SelectedOption.Name != ((ComboBoxItem)(cboDocumentInputBin.Items[cboDocumentInputBin.SelectedIndex])).Tag.ToString() )
                        {
                            InputBinPreview.SelectedOption = InputBinPreview.Options[cboDocumentInputBin.SelectedIndex];
                            JobTouchByUser.SelectedOption = JobTouchByUser.Options[1];
                        }
                    }
                }
            }
        }
        
        private void edConfirm_PasswordChanged(object sender, RoutedEventArgs e)
        {
        }

        private void edPIN_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
        }

        /// <summary>
        /// Only the last character of the composed text is checked, and a failing character rejects
        /// the whole input by marking it handled. Numeric allows digits only; any other
        /// JobStoragePINType allows letters and digits, e.g. under Numeric "7" passes and "a" is
        /// blocked.
        /// </summary>
        private void edPIN_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            if (e.Text.Length > 0)
            {
                if (JobStoragePINType == "Numeric")
                {
                    if (char.IsDigit(e.Text, e.Text.Length - 1) == false)
                        e.Handled = true;
                }
                else
                {
                    if (char.IsLetterOrDigit(e.Text, e.Text.Length - 1) == false)
                        e.Handled = true;
                }
            }
        }

        private void edPassword_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
        }

        /// <summary>
        /// Three types are filtered: Numeric allows digits, Alpha letters, AlphaNumeric both. Any
        /// other JobStoragePasswdType leaves input unfiltered, unlike the PIN field, which falls
        /// back to letters and digits.
        /// </summary>
        private void edPassword_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            if (e.Text.Length > 0)
            {
                if (JobStoragePasswdType == "Numeric")
                {
                    if (char.IsDigit(e.Text, e.Text.Length - 1) == false)
                        e.Handled = true;
                }
                else if (JobStoragePasswdType == "Alpha")
                {
                    if (char.IsLetter(e.Text, e.Text.Length - 1) == false)
                        e.Handled = true;
                }
                else if (JobStoragePasswdType == "AlphaNumeric")
                {
                    if (char.IsLetterOrDigit(e.Text, e.Text.Length - 1) == false)
                        e.Handled = true;
                }
            }
        }

        private void edConfirm_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
        }

        /// <summary>
        /// Applies the same rules as edPassword_PreviewTextInput, so the confirmation field accepts
        /// exactly the characters the password field does.
        /// </summary>
        private void edConfirm_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            if (e.Text.Length > 0)
            {
                if (JobStoragePasswdType == "Numeric")
                {
                    if (char.IsDigit(e.Text, e.Text.Length - 1) == false)
                        e.Handled = true;
                }
                else if (JobStoragePasswdType == "Alpha")
                {
                    if (char.IsLetter(e.Text, e.Text.Length - 1) == false)
                        e.Handled = true;
                }
                else if (JobStoragePasswdType == "AlphaNumeric")
                {
                    if (char.IsLetterOrDigit(e.Text, e.Text.Length - 1) == false)
                        e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Lets through top-row D0 to D9, keypad NumPad0 to NumPad9, Backspace, Tab, both Alt keys
        /// and Key.System; every other key, Delete and arrows included, is marked handled and
        /// swallowed. The range tests rely on those digit keys being consecutive in the Key
        /// enumeration.
        /// </summary>
        private void edCopies_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (((int)e.Key < (int)System.Windows.Input.Key.D0) || ((int)e.Key > (int)System.Windows.Input.Key.D9))
            {
                if (((int)e.Key < (int)System.Windows.Input.Key.NumPad0) || ((int)e.Key > (int)System.Windows.Input.Key.NumPad9))
                    if ((e.Key != System.Windows.Input.Key.Back) && (e.Key != System.Windows.Input.Key.Tab) && (e.Key != System.Windows.Input.Key.LeftAlt) && (e.Key != System.Windows.Input.Key.RightAlt) && (e.Key != System.Windows.Input.Key.System))
                        e.Handled = true;
            }
        }

        /// <summary>
        /// Uses the same key filter as edCopies_KeyDown.
        /// </summary>
        private void edZoom_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (((int)e.Key < (int)System.Windows.Input.Key.D0) || ((int)e.Key > (int)System.Windows.Input.Key.D9))
            {
                if (((int)e.Key < (int)System.Windows.Input.Key.NumPad0) || ((int)e.Key > (int)System.Windows.Input.Key.NumPad9))
                    if ((e.Key != System.Windows.Input.Key.Back) && (e.Key != System.Windows.Input.Key.Tab) && (e.Key != System.Windows.Input.Key.LeftAlt) && (e.Key != System.Windows.Input.Key.RightAlt) && (e.Key != System.Windows.Input.Key.System))
                        e.Handled = true;
            }
        }

        private void edZoom_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            if (e.Text.Length > 0)
            {
                // char.IsNumber also accepts Unicode numeric characters beyond 0 to 9, such as
                // other-script digits or fractions, so the key filter above is the stricter check.
                if (char.IsNumber(e.Text, e.Text.Length - 1) == false)
                    e.Handled = true;
            }
        }

        private void cboJobPrivateSecure_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// These checkbox handlers only refresh the summary through UpdateSummary; they change no
        /// schema feature themselves.
        /// </summary>
        private void chkDisplayJobID_CheckedUnckecked(object sender, RoutedEventArgs e)
        {
            UpdateSummary();
        }

        private void chkJobEconoMode_CheckedUnckecked(object sender, RoutedEventArgs e)
        {
            UpdateSummary();
        }

        private void chkCollate_Unchecked(object sender, RoutedEventArgs e)
        {
            UpdateSummary();
        }

        private void chkAltLetterheadMode_CheckedUnckecked(object sender, RoutedEventArgs e)
        {
            UpdateSummary();
        }      

        private void chkAltLetterheadMode_Unchecked(object sender, RoutedEventArgs e)
        {
            UpdateSummary();
        }

        private void chkCollate_Checked(object sender, RoutedEventArgs e)
        {
            UpdateSummary();
        }

        private void edCopies_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
        }

        private void chkReverse_CheckedUnchecked(object sender, RoutedEventArgs e)
        {
            UpdateSummary();
        }

        private void chkRLT_CheckedUnchecked(object sender, RoutedEventArgs e)
        {
            // Only acts when tintTesting is "auto": checking enables cboTintTesting, unchecking
            // resets it to its first item and then disables it, so it is left on that item.
            if (tintTesting == "auto")
            {
                if (this.chkRLT.IsChecked == true)
                {
                    cboTintTesting.IsEnabled = true;
                }
                else
                {
                    cboTintTesting.SelectedIndex = 0;
                    cboTintTesting.IsEnabled = false;
				}
            }
        }

        private void bookletGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            System.Windows.Media.RectangleGeometry rg = new System.Windows.Media.RectangleGeometry();
            Grid boundingGrid = sender as Grid;
            if (boundingGrid != null)
            {
                // Clips the grid to its bounds inset by one pixel per side, e.g. a 100 by 60 grid
                // gets the rectangle at (1,1) sized 98 by 58. A grid under 2 units in either
                // dimension gives a negative size, which Rect rejects with an exception.
                rg.Rect = new Rect(1, 1, boundingGrid.ActualWidth - 2, boundingGrid.ActualHeight - 2);
                boundingGrid.Clip = rg;
            }
        }



        private void chkRotate180_Unchecked(object sender, RoutedEventArgs e)
        {
            // A new RotateTransform replaces whatever RenderTransform boundingBorder had;
            // unchecking sets 0 degrees and checking sets 180.
            System.Windows.Media.RotateTransform rt = new System.Windows.Media.RotateTransform();
            rt.Angle = 0;
            boundingBorder.RenderTransform = rt;
        }

        private void chkRotate180_Checked(object sender, RoutedEventArgs e)
        {
            System.Windows.Media.RotateTransform rt = new System.Windows.Media.RotateTransform();
            rt.Angle = 180;
            boundingBorder.RenderTransform = rt;
        }

        bool IsInchSize(IPrintSchemaPageMediaSizeOption mediaSize)
        {
            // Inch sizes are recognized only by the option name containing NorthAmerica; a null
            // option counts as not inch.
            if (mediaSize == null)
                return false;
            else
                return mediaSize.Name.Contains("NorthAmerica");
        }

        bool IsEnvelopeSize(IPrintSchemaPageMediaSizeOption mediaSize)
        {
            // Envelope and postcard sizes are recognized by substring of the option name; null
            // returns false.
            if (mediaSize == null)
                return false;
            else
                return mediaSize.Name.Contains("Envelope") || mediaSize.Name.Contains("Postcard");
        }

        bool IsPortraitLayout()
        {
            // Starts from the orientation radios, then flips for N-up counts that turn the page
            // images. On portrait paper 2, 6 and 8 pages per sheet flip; on paper not taller than
            // wide 1, 4, 9 and 16 flip. E.g. portrait with 2-up on portrait paper returns false,
            // and landscape with 1-up on landscape paper returns true.
            bool portraitLayout = true;

            // cboPageMediaSize.SelectedIndex indexes PageMediaSizeFeature.Options directly, so it
            // needs a selection and the combo must list options in the same order.
            IPrintSchemaPageMediaSizeOption mediaSize = (IPrintSchemaPageMediaSizeOption)PageMediaSizeFeature.Options[cboPageMediaSize.SelectedIndex];

            if (rdoLandscape != null && rdoLandscape.IsChecked == true)
            {
                portraitLayout = false;
            }

            if (mediaSize.WidthInMicrons < mediaSize.HeightInMicrons)
            {
                if (cboDocumentNUp != null)
                {
                    if (cboDocumentNUp.SelectedItem != null)
                    {
                        // The cast means this combo's items are the option objects themselves, not
                        // ComboBoxItems.
                        IPrintSchemaNUpOption mySelectedOption = (IPrintSchemaNUpOption)(cboDocumentNUp.SelectedItem);

                        switch (mySelectedOption.PagesPerSheet)
                        {
                            case 2:
                            case 6:
                            case 8:
                                portraitLayout = !portraitLayout;
                                break;
                        }
                    }
                }
            }
            else
            {
                if (cboDocumentNUp != null)
                {
                    if (cboDocumentNUp.SelectedItem != null)
                    {
                        IPrintSchemaNUpOption mySelectedOption = (IPrintSchemaNUpOption)(cboDocumentNUp.SelectedItem);

                        switch (mySelectedOption.PagesPerSheet)
                        {
                            case 1:
                            case 4:
                            case 9:
                            case 16:
                                portraitLayout = !portraitLayout;
                                break;
                        }
                    }
                }
            }

            return portraitLayout;
        }

        string ExtractString(string s, string start, string end)
        {
            // Returns the text between the first start and the next end after it, e.g. "a[bc]d"
            // with "[" and "]" gives "bc". If start is absent, IndexOf gives -1 and the search
            // begins at start.Length - 1; if end is absent, Substring receives a negative length
            // and throws.
            int startindex = s.IndexOf(start) + start.Length;
            int endindex = s.IndexOf(end, startindex);

            return s.Substring(startindex, endindex - startindex);
        }

        void MediaTypeSnapping(string sMediaSnapping)
        {            
            // Matching ignores case by upper-casing both sides, and each match overwrites the
            // previous one, so the last matching element wins. nIndex pairs each XML element with
            // the same position in JobMediaTypePrev, PageMediaType and cboPageMediaType. A null
            // key changes nothing.
            PrintSchemaFeatureHelper JobTouchByUser  = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "JobTouchByUser");

            PrintSchemaFeatureHelper PaperTypeScKeyword    = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "PageMediaType");
            PrintSchemaFeatureHelper JobMediaTypePrev = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "JobMediaTypePrev");

            if (PaperTypeScKeyword != null && JobMediaTypePrev != null)
            {

                if (sMediaSnapping != null)
                {
                    int nIndex = 0;
                    foreach (XElement xmlnode in xlPageMediaTypeOptions)
                    {
                        string nodeName = xmlnode.Attribute("name").Value;

                        if (nodeName.ToUpper().Contains(sMediaSnapping.ToUpper()))
                        {
                            JobMediaTypePrev.SelectedOption = JobMediaTypePrev.Options[nIndex];
                            PaperTypeScKeyword.SelectedOption = PaperTypeScKeyword.Options[nIndex];

                            cboPageMediaType.SelectedIndex = nIndex;
                        }
                        nIndex++;
                    }
                    // Runs after the loop even if nothing matched, setting JobTouchByUser to its
                    // first option, whereas the user selection handlers set the second.
                    JobTouchByUser.SelectedOption = JobTouchByUser.Options[0];
                }
            }
        }

        void InputBinSnap(string InputBinSnapping)
        {
           
            // Works like MediaTypeSnapping for input bins, except the match is a case-sensitive
            // Contains, e.g. key "Tray" matches "Tray1" but not "TRAY1"; the last match wins and
            // JobTouchByUser goes to its first option.
            PrintSchemaFeatureHelper JobTouchByUser  = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "JobTouchByUser");
            PrintSchemaFeatureHelper JobInputBin     = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "JobInputBin");
            PrintSchemaFeatureHelper JobInputBinPrev = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "JobInputBinPrev");

            if (JobInputBin != null && JobInputBinPrev != null)
            {

                if (InputBinSnapping != null)
                {
                    int nIndex = 0;
                    foreach (XElement xmlnode in xlJobInputBinOptions)
                    {
                        string nodeName = xmlnode.Attribute("name").Value;

                        if (nodeName.Contains(InputBinSnapping))
                        {
                            JobInputBinPrev.SelectedOption = JobInputBinPrev.Options[nIndex];
                            JobInputBin.SelectedOption = JobInputBin.Options[nIndex];

                            cboDocumentInputBin.SelectedIndex = nIndex;
                        }
                        nIndex++;
                    }
                    JobTouchByUser.SelectedOption = JobTouchByUser.Options[0];
                }
            }
        }

        void BorderlessSnap(string BorderlessSnapping)
        {           
            // Borderless form of the same snap: a case-sensitive name match writes the index to
            // PageBorderless, JobBorderlessPrev and cboBorderless, then JobTouchByUser takes its
            // first option.
            PrintSchemaFeatureHelper JobTouchByUser      = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "JobTouchByUser");                     

            PrintSchemaFeatureHelper PageBorderless      = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "PageBorderless");
            PrintSchemaFeatureHelper JobBorderlessPrev   = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "JobBorderlessPrev");

            if (PageBorderless != null && JobBorderlessPrev != null)
            {

                if (BorderlessSnapping != null)
                {
                    int nIndex = 0;
                    foreach (XElement xmlnode in xlBorderlessOptions)
                    {
                        string nodeName = xmlnode.Attribute("name").Value;

                        if (nodeName.Contains(BorderlessSnapping))
                        {
                            JobBorderlessPrev.SelectedOption = JobBorderlessPrev.Options[nIndex];
                            PageBorderless.SelectedOption = PageBorderless.Options[nIndex];

                            cboBorderless.SelectedIndex  = nIndex;
                        }
                        nIndex++;
                    }
                    JobTouchByUser.SelectedOption = JobTouchByUser.Options[0];
                }
            }
        }
    }
}
