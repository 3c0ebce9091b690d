/*
 * A dialog for choosing the media type, input bin and page list used for inserted blank sheets.
 * When the window loads, it takes its owner window and fills two combo boxes from the owner's
 * capabilities XML, under the DocumentBlankSheetException1 feature. It preselects the values the
 * owner already holds and reads the page list from the owner's ticket. Selection handlers keep the
 * public Inserts* fields current, and OK writes the chosen values back onto the owner. Help popups
 * for the combos and their labels go through a native function, placed at the control's screen
 * position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Linq;
using System.Runtime.InteropServices;
using IXVEVO.PrinterExtension.Types;
using IXVEVO.PrinterExtension.Helpers;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Globalization;
using System.Text.RegularExpressions;


namespace PrinterExtensionDesktop
{
    /// <summary>
    /// Interaction logic for InsertEmpty.xaml
    /// </summary>
    public partial class InsertEmpty : Window
    {
        /// <summary>
        /// Set only in Window_InsertEmpty_Loaded from the Owner cast, so it stays null until then.
        /// The OK, init and help code all dereference it.
        /// </summary>
        private DesktopPrintPreference owner;
        /// <summary>
        /// These working fields are copied from the owner in InitInsertEmpty and then updated by
        /// the combo SelectionChanged handlers.
        /// </summary>
        public string InsertsMediaSize;
        public string InsertsMediaType;
        public string InsertsInputBin;
        public string InsertsExceptionUsage;
        public string InsertsPagesText;

        /// <summary>
        /// Reset to 0 on each help request; 0 means no topic was matched, and then no popup is
        /// shown.
        /// </summary>
        private int HtmlHelpID;

        /// <summary>
        /// Native help popup that receives the help file, a topic ID and screen coordinates in
        /// pixels.
        /// </summary>
        [DllImport("userfors.dll", CharSet = CharSet.Unicode)]
        public static extern void popupHelp(
        [MarshalAs(UnmanagedType.LPTStr)] string HelpFile,
        int helpID,
        int posx,
        int posy);
        /// <summary>
        /// Sets the window language from the current culture's IETF tag, then picks the flow
        /// direction.
        /// </summary>
        public InsertEmpty()
        {
            InitializeComponent();
            //set locales
            String sLocale = CultureInfo.CurrentCulture.IetfLanguageTag;
            this.Language = XmlLanguage.GetLanguage(sLocale);
            //adjust the flow direction
            if (sLocale.ToLower().StartsWith("ar") || sLocale.ToLower().StartsWith("he"))
            {
                this.FlowDirection = FlowDirection.RightToLeft;
            }
            else
            {
                this.FlowDirection = FlowDirection.LeftToRight;
            }
        }

        /// <summary>
        /// Writes the chosen values onto the owner. Both branches set the same fixed size and
        /// exception-usage names, and they differ only in where the bin, media type and page list
        /// come from.
        /// </summary>
        private void btnInsertEmptyOK_Click(object sender, RoutedEventArgs e)
        {
            // Combined with a local name to form qualified names such as prefix plus
            // ":SpecifiedPages".
            string ns_long = "ns0000";
            // With a page list, for example " 1,3 " stored as "1,3", the working fields are used.
            // With an empty list, the current bin and the first media-type item are used, and the
            // page list is cleared.
            if (edInsertEmptyPages.Text.Trim() != "")
            {
                owner.InsertsEmptyInputBin = InsertsInputBin;
                owner.InsertsEmptyMediaType = InsertsMediaType;
                owner.InsertsEmptyMediaSize = ns_long + ":UsePageMediaSize";
                owner.InsertsEmptyExceptionUsage = ns_long + ":SpecifiedPages";
                owner.InsertEmptyPagesList = edInsertEmptyPages.Text.Trim();
            }
            else
            {
                // The items are the ComboBoxItems built in InitInsertEmpty, whose Tag holds the
                // option's name attribute.
                owner.InsertsEmptyInputBin = ((ComboBoxItem)cboInsertEmptyInputBin.SelectedItem).Tag as string;
                owner.InsertsEmptyMediaType = (cboInsertEmptyMediaType.Items[0] as DesktopPrintPreference.customComboItem).name;
                owner.InsertsEmptyMediaSize = ns_long + ":UsePageMediaSize";
                owner.InsertsEmptyExceptionUsage = ns_long + ":SpecifiedPages";
                owner.InsertEmptyPagesList = "";
            }
            // Setting DialogResult to true makes ShowDialog return true to the caller.
            DialogResult = true;
            this.Close();
        }

        private void btnInsertEmptyCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            this.Close();
        }

        /// <summary>
        /// Keeps InsertsInputBin in step with the selected item's option name.
        /// </summary>
        private void cboInsertEmptyInputBin_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            InsertsInputBin = ((ComboBoxItem)cboInsertEmptyInputBin.SelectedItem).Tag as string;

        }

        /// <summary>
        /// Media-type items are customComboItem objects whose name is the option's name attribute.
        /// </summary>
        private void cboInsertEmptyMediaType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox mediaType = sender as ComboBox;
            if (mediaType != null) InsertsMediaType = (mediaType.SelectedItem as DesktopPrintPreference.customComboItem).name;
        }

        /// <summary>
        /// Fills the combos from the capabilities XML and selects the owner's stored values. When
        /// bFillCombos is false, no items are added and only the selection logic runs. If the
        /// capabilities have no DocumentBlankSheetException1 feature, it returns early with no
        /// items and no handlers attached.
        /// </summary>
        private void InitInsertEmpty(bool bFillCombos = true)
        {
            lblInsertEmptyMediaType.Content = GPDStrings.LoadString(true, "IDS_PAPER_TYPE_COL_HK");
            lblInsertEmptyInputBin.Content = GPDStrings.LoadString(true, "IDS_PAPER_SOURCE_COL_HK");
            lblInsertEmptyPages.Content = GPDStrings.LoadString(false, "IDS_EG_1_3_5_12");
            //get informational settings from data store
            InsertsMediaSize = owner.InsertsEmptyMediaSize;
            InsertsMediaType = owner.InsertsEmptyMediaType;
            InsertsInputBin = owner.InsertsEmptyInputBin;
            InsertsExceptionUsage = owner.InsertsEmptyExceptionUsage;

            //find input bin
            List<XElement> availableConfigFeatures = owner.xlTicket.Elements(owner.psf + "Feature").ToList();
            // getQName qualifies the local name with the owner's hp namespace, and the result is
            // compared with each feature's name attribute.
            XElement parentfeatureBlankSheetException = owner.xlCaps.Elements(owner.psf + "Feature").FirstOrDefault(node => node.Attribute("name").Value == owner.getQName("DocumentBlankSheetException1", owner.hp));
            if (parentfeatureBlankSheetException == null) return;
            List<XElement> subFeaturesBlankSheetException = parentfeatureBlankSheetException.Elements(owner.psf + "Feature").ToList();

            var childfeatureBlankSheetExceptionInTicket = availableConfigFeatures.Find(node => node.Attribute("name").Value == owner.getQName("DocumentBlankSheetException1", owner.hp));
            // Attached before the SelectedIndex assignments below, so each selection rewrites the
            // working field with the selected option's name.
            cboInsertEmptyInputBin.SelectionChanged += new SelectionChangedEventHandler(cboInsertEmptyInputBin_SelectionChanged);
            cboInsertEmptyMediaType.SelectionChanged += new SelectionChangedEventHandler(cboInsertEmptyMediaType_SelectionChanged);
            // i counts only options that have a Property, so it matches the position of the combo
            // item that was added for that option.
            int i = 0;
            try
            {
                // If there is no MediaType sub-feature, Find returns null and the Elements call
                // throws. The catch then hides the combo and its label, as it does for any other
                // exception in this block.
                List<XElement> optionList = subFeaturesBlankSheetException.Find(node => node.Attribute("name").Value == owner.getQName("MediaType", owner.hp)).Elements(owner.psf + "Option").ToList();
                foreach (XElement option in optionList)
                {
                    XElement prop = option.Element(owner.psf + "Property");
                    if (prop == null) continue;
                    if (bFillCombos)
                    {
                        cboInsertEmptyMediaType.Items.Add(new DesktopPrintPreference.customComboItem(option.Attribute("name").Value, prop.Value));
                    }
                    // For example, if the stored name equals the third option that has a Property,
                    // SelectedIndex becomes 2.
                    if (InsertsMediaType == option.Attribute("name").Value) cboInsertEmptyMediaType.SelectedIndex = i;
                    i++;
                }
                // An empty stored value defaults to the first item, which through the handler also
                // sets InsertsMediaType to that item's name.
                if (InsertsMediaType == "") cboInsertEmptyMediaType.SelectedIndex = 0;
            }
            catch { cboInsertEmptyMediaType.Visibility = System.Windows.Visibility.Hidden; lblInsertEmptyMediaType.Visibility = System.Windows.Visibility.Hidden; }


            // The null-conditional chain turns a missing InputBin sub-feature into an empty list,
            // leaving the combo empty rather than throwing.
            List<XElement> optionListSR = subFeaturesBlankSheetException.Find(node => node.Attribute("name").Value == owner.getQName("InputBin", owner.hp))?.Elements(owner.psf + "Option").ToList() ?? new List<XElement>();
            i = 0;
            cboInsertEmptyInputBin.Items.Clear();
            foreach (XElement option in optionListSR)
            {
                if (bFillCombos)
                {
                    ComboBoxItem li = new ComboBoxItem();
                    // The lock state is taken by position, so the i-th InputBin option in the
                    // capabilities must line up with the i-th JobInputBin option of the helper; a
                    // source with no such option stays enabled.
                    PrintSchemaConstrainedSetting? isconstrained = owner.PrintSchemaHelperSource.Features
                        .Find(node => node.FeatureName == "JobInputBin")?.Options.ElementAtOrDefault(i)?.Constrained;

                    li.Tag = option.Attribute("name").Value;
                    XElement prop = option.Element(owner.psf + "Property");
                    if (prop != null) li.Content = prop.Value;
                    // Only Locked disables the item and greys it out. Any other value, including
                    // null when no matching helper option exists, leaves it enabled in black.
                    if (isconstrained != PrintSchemaConstrainedSetting.Locked)
                    {
                        li.Foreground = System.Windows.Media.Brushes.Black;
                        li.IsEnabled = true;
                    }
                    else
                    {
                        li.Foreground = System.Windows.Media.Brushes.Gray;
                        li.IsEnabled = false;
                    }
                    cboInsertEmptyInputBin.Items.Add(li);
                }
                // Here i counts every option, matching the item positions in this combo.
                if (InsertsInputBin == option.Attribute("name").Value) cboInsertEmptyInputBin.SelectedIndex = i;
                i++;
            }
            if (InsertsInputBin == "") cboInsertEmptyInputBin.SelectedIndex = 0;

            //set value from ticket parameters or set to empty
            XElement pagesParameter = owner.xlTicket.Elements(owner.psf + "ParameterInit").FirstOrDefault(node => node.Attribute("name").Value == owner.getQName("DocumentExceptionPages1", owner.hp));
            // If the ticket has no DocumentExceptionPages1 parameter, the text box is cleared.
            if (pagesParameter != null) edInsertEmptyPages.Text = pagesParameter.Value.Trim();
            else edInsertEmptyPages.Text = "";

            // Attached only when init runs, so input filtering and normalisation depend on the
            // feature being present.
            edInsertEmptyPages.PreviewTextInput += new TextCompositionEventHandler(edInsertEmptyPages_PreviewTextInput);
            edInsertEmptyPages.LostFocus += new RoutedEventHandler(edInsertEmptyPages_LostFocus);
        }

        /// <summary>
        /// Normalises the page list on focus loss: runs of whitespace become commas, repeated
        /// commas collapse, and leading and trailing commas are removed. For example, " 1  3,,5, "
        /// becomes "1,3,,5," then "1,3,5," and finally "1,3,5".
        /// </summary>
        private void edInsertEmptyPages_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox pages = sender as TextBox;
            string pagesValue = string.Empty;
            if (pages != null)
            {
                pagesValue = pages.Text.Trim();
                pagesValue = Regex.Replace(pagesValue, @"\s+", ",");
                pagesValue = Regex.Replace(pagesValue, @",+", ",");
                pagesValue = pagesValue.TrimStart(',');
                pagesValue = pagesValue.TrimEnd(',');
                pages.Text = pagesValue.Trim();
            }
        }

        /// <summary>
        /// Generic event handler of F1 Help pressed in a feature for insert empty page/printed paper
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HtmlHelp_F1KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // The offset is computed for every key, but only F1 opens help and marks the event
            // handled.
            DependencyObject obj = sender as DependencyObject;

            if (obj != null)
            {
                string objectName = obj.GetValue(NameProperty) as string;

                FrameworkElement ctrl = sender as FrameworkElement;
                if (ctrl != null)
                {
                    // Translating (0,0) into the control's own space gives (0,0), which
                    // PointToScreen then turns into the control's top-left corner on screen.
                    System.Windows.Point pointRelativeToWPFWindow =
                        ctrl.TranslatePoint(new Point(0.0, 0.0), ctrl);

                    System.Windows.Point pointRelativeToEntireScreen =
                        ctrl.PointToScreen(pointRelativeToWPFWindow);

                    if (e.Key == System.Windows.Input.Key.F1)
                    {
                        showPopupHtmlHelp(objectName, (int)pointRelativeToEntireScreen.X, (int)pointRelativeToEntireScreen.Y);
                        e.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Generic event handler of Right mouse up inclusion "What's This Help" in a feature for insert empty page/printed paper
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HtmlHelp_MouseRightButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Same positioning as the F1 handler, but with no key check. The event is not marked
            // handled.
            DependencyObject obj = sender as DependencyObject;
            if (obj != null)
            {
                string objectName = obj.GetValue(NameProperty) as string;
                FrameworkElement ctrl = sender as FrameworkElement;
                if (ctrl != null)
                {
                    System.Windows.Point pointRelativeToWPFWindow =
                        ctrl.TranslatePoint(new Point(0.0, 0.0), ctrl);

                    System.Windows.Point pointRelativeToEntireScreen =
                        ctrl.PointToScreen(pointRelativeToWPFWindow);

                    showPopupHtmlHelp(objectName, (int)pointRelativeToEntireScreen.X, (int)pointRelativeToEntireScreen.Y);
                }
            }
        }

        /// <summary>
        /// Generic function for popping up html help for insert empty page/printed paper feature
        /// </summary>
        /// <param name="objectName"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        private void showPopupHtmlHelp(string objectName, int x, int y)
        {
            // Control names map to topic IDs; for example, "lblInsertEmptyMediaType" gives 14100.
            // Any other name leaves 0.
            HtmlHelpID = 0;
            switch (objectName)
            {
                case "cboInsertEmptyInputBin":
                case "lblInsertEmptyInputBin":
                    HtmlHelpID = 14025;
                    break;
                case "cboInsertEmptyMediaType":
                case "lblInsertEmptyMediaType":
                    HtmlHelpID = 14100;
                    break;
            }
            // The popup needs both a help file name from the owner and a matched topic.
            if (!string.IsNullOrEmpty(owner.HtmlHelpFileName) && HtmlHelpID != 0)
                popupHelp(owner.HtmlHelpFileName, HtmlHelpID, x, y);
        }

        /// <summary>
        /// A typed space is rejected outright. Other input passes only if it has nothing but digits
        /// and commas, so "7" and "," pass and "a" is blocked.
        /// </summary>
        private void edInsertEmptyPages_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (e.Text == " ") e.Handled = true;
            else e.Handled = !IsCharacterAllowed(e.Text);
        }

        private static bool IsCharacterAllowed(string text)
        {
            // Matches any run of characters that are neither digits nor commas. No match means the
            // text is allowed, which also holds for an empty string.
            Regex regex = new Regex("[^0-9,]+");
            return !regex.IsMatch(text);
        }

        private static bool IsTextAllowed(string text)
        {
            // Accepts whole lists of numbers separated by single commas: "1,3,5" and "12" match,
            // while "1,,3", "1," and "" do not.
            Regex regex = new Regex("^([0-9]+,)*[0-9]+$");                      //regex that matches allowed text
            return regex.IsMatch(text);
        }


        /// <summary>
        /// Reads the owner before any init. The button handlers are attached before the owner
        /// check, so Cancel works even when the owner is null.
        /// </summary>
        private void Window_InsertEmpty_Loaded(object sender, RoutedEventArgs e)
        {
            //store owner in a class variable
            owner = (DesktopPrintPreference)Owner;
            Title = GPDStrings.LoadString(false, "IDS_INSERT_BLANK_OR_PRINTED_SHEETS");
            btnInsertEmptyCancel.Click += new RoutedEventHandler(btnInsertEmptyCancel_Click);
            btnInsertEmptyOK.Click += new RoutedEventHandler(btnInsertEmptyOK_Click);

            if (owner != null)
            {
                btnInsertEmptyOK.Content = GPDStrings.LoadString(true, "IDS_OK");
                btnInsertEmptyCancel.Content = GPDStrings.LoadString(true, "IDS_CANCEL");

                // If the owner's schema helper lacks DocumentBlankSheetException1, OK is disabled
                // and the combos stay empty.
                PrintSchemaFeatureHelper parentfeatureBlankSheetException =
                    owner.PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "DocumentBlankSheetException1");
                if (parentfeatureBlankSheetException == null)
                {
                    btnInsertEmptyOK.IsEnabled = false;
                }
                else
                    InitInsertEmpty();

            }
        }

        /// <summary>
        /// Handling these commands in the preview phase stops copy, cut and paste from running on
        /// the sender.
        /// </summary>
        void textBox_PreviewExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Command == ApplicationCommands.Copy ||
                e.Command == ApplicationCommands.Cut ||
                e.Command == ApplicationCommands.Paste)
            {
                e.Handled = true;
            }
        }
    }
}
