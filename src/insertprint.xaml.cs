/*
 * Provides two dialogs that a DesktopPrintPreference window opens as their owner: InsertPrint, for
 * pages printed on different paper, and ManualDuplexInstruction. InsertPrint copies the owner's
 * stored insert values into its own public fields, then fills the media type and input bin combo
 * boxes from the owner's capabilities XML, reading the page list from the owner's ticket XML. Its
 * selection handlers update the fields, and OK writes them back to the owner. Both dialogs take
 * their owner in their Loaded handler, so no other handler can use it before the window has
 * loaded. ManualDuplexInstruction fills its text blocks and step images from the owner's driver
 * property bag.
 */
namespace PrinterExtensionDesktop
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Xml.Linq;
    using System.Windows.Media.Imaging;
    using System.Text.RegularExpressions;
    using IXVEVO.PrinterExtension.Types;
    using IXVEVO.PrinterExtension.Helpers;
    using System.Runtime.InteropServices;
    /// <summary>
    /// Interaction logic for Insert Print Pages setting.
    /// </summary>
    public partial class InsertPrint : Window
    {
        /// <summary>
        /// Assigned from the window's Owner in the Loaded handler; it stays null when no owner was
        /// set, and in that case InitInsertPrint is never called.
        /// </summary>
        private DesktopPrintPreference owner;
        /// <summary>
        /// Working copies of the owner's values. InitInsertPrint loads them, the two combo handlers
        /// overwrite the media type and input bin, and the OK handler copies those two back.
        /// </summary>
        public string InsertsMediaSize, InsertsMediaType, InsertsInputBin, InsertsExceptionUsage, InsertsPagesText;

        /// <summary>
        /// Set on each call to showPopupHtmlHelp; a value of 0 means the element has no help topic
        /// and no popup is shown.
        /// </summary>
        int HtmlHelpID;

        /// <summary>
        /// Native export that takes the help file path, a topic id and the screen coordinates to
        /// show the popup at. The path is marshalled as a Unicode string.
        /// </summary>
        [DllImport("userfors.dll", CharSet = CharSet.Unicode)]
        public static extern void popupHelp([MarshalAs(UnmanagedType.LPTStr)] string HelpFile, int helpID, int posx, int posy);

        /// <summary>
        /// Initializes a new instance of the <see cref="InsertPrint"/> class.
        /// </summary>
        public InsertPrint()
        {
            InitializeComponent();
            string language = System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag;
            // A tag such as "he-IL" gives a right-to-left layout below, while "en-US" gives
            // left-to-right.
            this.Language = System.Windows.Markup.XmlLanguage.GetLanguage(language); // Set the correct lanaguage in the printing preference dialog

            //Set the Flow orientation of the dialog according to the lanaguage
            if (language.ToLower().StartsWith("ar") || language.ToLower().StartsWith("he"))
            {
                this.FlowDirection = FlowDirection.RightToLeft;
            }
            else
            {
                this.FlowDirection = FlowDirection.LeftToRight;
            }
        }

        /// <summary>
        /// Event handler for inserte print pages settings OK button
        /// </summary>
        /// <param name="sender">sender of this event</param>
        /// <param name="e">Parameter for the event</param>
        private void btnInsertPrintOK_Click(object sender, RoutedEventArgs e)
        {
            // Prefix for the two fixed option names written below. Both branches store the same
            // media size and exception usage values.
            string hpPrefix = "ns0000";
            // A non-blank page list keeps the chosen bin and media type. A blank list takes the
            // bin from the current selection, resets the media type to the first option and stores
            // an empty page list.
            if (edInsertPrintPages.Text.Trim() != "")
            {
                owner.InsertsPrintInputBin = InsertsInputBin;
                owner.InsertsPrintMediaType = InsertsMediaType;
                owner.InsertsPrintMediaSize = hpPrefix + ":UsePageMediaSize";
                owner.InsertsPrintExceptionUsage = hpPrefix + ":SpecifiedPages";
                owner.InsertPrintPagesList = edInsertPrintPages.Text.Trim();
            }
            else
            {
                // With no bin selected, the stored bin is kept.
                owner.InsertsPrintInputBin = (cboInsertPrintInputBin.SelectedItem as ComboBoxItem)?.Tag as string ?? InsertsInputBin;
                // Resets to the first listed media type, the same item InitInsertPrint selects
                // when no type was stored.
                owner.InsertsPrintMediaType = ((DesktopPrintPreference.customComboItem)cboInsertPrintMediaType.Items[0]).name;
                owner.InsertsPrintMediaSize = hpPrefix + ":UsePageMediaSize";
                owner.InsertsPrintExceptionUsage = hpPrefix + ":SpecifiedPages";
                owner.InsertPrintPagesList = "";
            }

            // Setting DialogResult to true makes ShowDialog return true, so the caller knows the
            // owner's insert fields were just written.
            this.DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// Event handler for inserte print pages settings Cancel button
        /// </summary>
        /// <param name="sender">sender of this event</param>
        /// <param name="e">Parameter for the event</param>
        private void btnInsertPrintCancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel leaves every owner field as it was, because nothing is copied back.
            this.DialogResult = false;
            this.Close();
        }

        /// <summary>
        /// Event handler for inserte print pages settings Input Bin combobox
        /// </summary>
        /// <param name="sender">sender of this event</param>
        /// <param name="e">Parameter for the event</param>
        private void cboInsertPrintInputBin_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The item's Tag holds the option's name attribute, set when InitInsertPrint built the
            // item, so the stored value is the option name and not the displayed text.
            InsertsInputBin = (cboInsertPrintInputBin.SelectedItem as ComboBoxItem).Tag as string;
        }

        /// <summary>
        /// Event handler for inserte print pages settings Media Type combobox
        /// </summary>
        /// <param name="sender">sender of this event</param>
        /// <param name="e">Parameter for the event</param>
        private void cboInsertPrintMediaType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Each item is a customComboItem built from an option's name and its Property text,
            // and only the name is kept.
            ComboBox cbx = sender as ComboBox;
            if (cbx != null)
                InsertsMediaType = ((DesktopPrintPreference.customComboItem)cbx.SelectedItem).name;
        }

        /// <summary>
        /// Initialize the Insert Print Dialog
        /// </summary>
        /// <param name="bFillCombos">Whether or not to fill the Input Bin and Media Type ComboBoxes (some scenarios do not require this)</param>
        private void InitInsertPrint(bool bFillCombos = true)
        {
            lblInsertPrintMediaType.Content = GPDStrings.LoadString(true, "IDS_PAPER_TYPE_COL_HK");
            lblInsertPrintInputBin.Content = GPDStrings.LoadString(true, "IDS_PAPER_SOURCE_COL_HK");
            lblInsertPrintPages.Content = GPDStrings.LoadString(false, "IDS_EG_1_3_5_12");


            // Takes the owner's stored values before the combos are filled, because the selection
            // matching below compares option names against these fields.
            InsertsMediaSize = owner.InsertsPrintMediaSize;
            InsertsMediaType = owner.InsertsPrintMediaType;
            InsertsInputBin = owner.InsertsPrintInputBin;
            InsertsExceptionUsage = owner.InsertsPrintExceptionUsage;

            // Current settings come from the ticket and the allowed options from the capabilities.
            // Both are looked up under the same DocumentMediaException1 qualified name.
            List<XElement> features = owner.xlTicket.Elements(owner.psf + "Feature").ToList();
            XElement feature = owner.xlCaps.Elements(owner.psf + "Feature").FirstOrDefault(node => node.Attribute("name").Value == owner.getQName("DocumentMediaException1", owner.hp));

            if (feature == null)
            {
                // Without the capability feature, the method returns before any combo is filled or
                // any handler is attached.
                return;
            }

            // The MediaType and InputBin sub-features that are searched below both sit under the
            // capability feature.
            List<XElement> subFeatures = feature.Elements(owner.psf + "Feature").ToList();
            
            XElement exceptionMediaOptions = features.Find(node => node.Attribute("name").Value == owner.getQName("DocumentMediaException1", owner.hp));
            cboInsertPrintInputBin.SelectionChanged += cboInsertPrintInputBin_SelectionChanged;
            cboInsertPrintMediaType.SelectionChanged += cboInsertPrintMediaType_SelectionChanged;
            // Counts only the options that become combo items, so that a matching name maps
            // straight to its SelectedIndex.
            int idx = 0;

            try
            {
                // If the MediaType sub-feature is missing, Find returns null and the Elements call
                // throws; the catch below then hides the media type row.
                IList<XElement> mediaTypes = subFeatures.Find(node => node.Attribute("name").Value == owner.getQName("MediaType", owner.hp)).Elements(owner.psf + "Option").ToList();

                foreach (var mediaType in mediaTypes)
                {
                    XElement propertyNode = mediaType.Element(owner.psf + "Property");
                    // Options without a Property element are skipped before idx is incremented, so
                    // idx stays aligned with the items added.
                    if (propertyNode == null) continue;
                    if (bFillCombos)
                    {
                        cboInsertPrintMediaType.Items.Add(new DesktopPrintPreference.customComboItem(mediaType.Attribute("name").Value, propertyNode.Value));
                    }

                    // For example, a stored name equal to the third added option's name sets
                    // SelectedIndex to 2, which also fires the handler with that same name.
                    if (InsertsMediaType == mediaType.Attribute("name").Value)
                        cboInsertPrintMediaType.SelectedIndex = idx;

                    idx++;
                }
                // An empty stored type falls back to the first option.
                if (InsertsMediaType == "")
                    cboInsertPrintMediaType.SelectedIndex = 0;
            }
            catch
            {
                lblInsertPrintMediaType.Visibility = Visibility.Collapsed;
                cboInsertPrintMediaType.Visibility = Visibility.Collapsed;
            }

            // If the capabilities lack an InputBin sub-feature, the bin list stays empty.
            IList<XElement> inputbins = subFeatures.Find(node => node.Attribute("name").Value == owner.getQName("InputBin", owner.hp))?.Elements(owner.psf + "Option").ToList() ?? new List<XElement>();
            idx = 0;

            // Clearing first stops repeated initialisation from listing each bin twice.
            cboInsertPrintInputBin.Items.Clear();
            foreach (var inputbin in inputbins)
            {
                if (bFillCombos)
                {
                    ComboBoxItem ci = new ComboBoxItem();
                    // The option at position idx in the JobInputBin helper is taken to match the
                    // idx-th InputBin option in the capabilities; the two lists must stay in the
                    // same order, or the wrong item is greyed out. A bin with no such option stays
                    // enabled.
                    PrintSchemaConstrainedSetting? curOptionConstrainedSetting = owner.PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "JobInputBin")?.Options.ElementAtOrDefault(idx)?.Constrained;
                    ci.Tag = inputbin.Attribute("name").Value;
                    XElement propertyNode = inputbin.Element(owner.psf + "Property");
                    if (propertyNode != null)
                        ci.Content = propertyNode.Value;

                    // Only a Device constraint greys the bin out and disables it; any other
                    // constraint value, or none, keeps it selectable.
                    if (curOptionConstrainedSetting != PrintSchemaConstrainedSetting.Device)
                    {
                        ci.Foreground = Brushes.Black;
                        ci.IsEnabled = true;
                    }
                    else
                    {
                        ci.Foreground = Brushes.Gray;
                        ci.IsEnabled = false;
                    }

                    cboInsertPrintInputBin.Items.Add(ci);
                }

                // Matching uses the option name also stored in the item's Tag. The comparison does
                // not check whether the item is enabled.
                if (InsertsInputBin == inputbin.Attribute("name").Value)
                    cboInsertPrintInputBin.SelectedIndex = idx;

                idx++;
            }

            // An empty stored bin falls back to the first bin.
            if (InsertsInputBin == "")
                cboInsertPrintInputBin.SelectedIndex = 0;


            // The page list comes from the ticket's DocumentExceptionPages2 parameter; when that
            // parameter is absent, the box starts empty.
            XElement item = owner.xlTicket.Elements(owner.psf + "ParameterInit").FirstOrDefault(node => node.Attribute("name").Value == owner.getQName("DocumentExceptionPages2", owner.hp));

            if (item != null)
                edInsertPrintPages.Text = item.Value;
            else
                edInsertPrintPages.Text = "";

            // Typed input is filtered, and the text is normalised when the box loses focus;
            // neither step runs on the value loaded above.
            edInsertPrintPages.PreviewTextInput += edInsertPrintPages_PreviewTextInput;
            edInsertPrintPages.LostFocus += edInsertPrintPages_LostFocus;
        }
        private void edInsertPrintPages_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox txt = sender as TextBox;
            string strPages = string.Empty;
            if (txt != null)
            {               
                strPages = txt.Text.Trim();
                // Runs of whitespace become commas, repeated commas collapse, and outer commas are
                // stripped. For example, ",1  3,,5 " is trimmed to ",1  3,,5", then becomes
                // ",1,3,,5", then ",1,3,5", and finally "1,3,5".
                strPages = Regex.Replace(strPages, @"\s+", ",");
                strPages = Regex.Replace(strPages, @",+", ",");
                strPages = strPages.TrimStart(new char[] { ',' });
                strPages = strPages.TrimEnd(new char[] { ',' });
                txt.Text = strPages.Trim();
            }
        }
        #region HtmlHelp

        /// <summary>
        /// The element's Name chooses the help topic. Translating (0,0) to the element itself gives
        /// (0,0), so PointToScreen returns the element's top-left corner on screen, which is where
        /// the popup is placed. Only F1 is marked as handled.
        /// </summary>
        private void HtmlHelp_F1KeyDown(object sender, KeyEventArgs e)
        {
            DependencyObject d = sender as DependencyObject;
            if (d != null)
            {
                string elementName = d.GetValue(FrameworkElement.NameProperty) as string;
                FrameworkElement fe = sender as FrameworkElement;
                if (fe != null)
                {
                    Point point = fe.TranslatePoint(new Point(0, 0), fe);
                    Point ptScreen = fe.PointToScreen(point);

                    if (e.Key == Key.F1)
                    {
                        showPopupHtmlHelp(elementName, (int)ptScreen.X, (int)ptScreen.Y);
                        e.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Same lookup as the F1 handler, but it runs on any right-button release over the element,
        /// with no key check.
        /// </summary>
        private void HtmlHelp_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            DependencyObject d = sender as DependencyObject;
            if (d != null)
            {
                string elementName = d.GetValue(FrameworkElement.NameProperty) as string;
                FrameworkElement fe = sender as FrameworkElement;
                if (fe != null)
                {
                    Point point = fe.TranslatePoint(new Point(0, 0), fe);
                    Point ptScreen = fe.PointToScreen(point);

                    showPopupHtmlHelp(elementName, (int)ptScreen.X, (int)ptScreen.Y);
                }
            }
        }

        /// <summary>
        /// Only the input bin and media type combo boxes and their labels have topics. For example,
        /// "lblInsertPrintMediaType" maps to 14100, while any other name leaves 0 and shows
        /// nothing.
        /// </summary>
        private void showPopupHtmlHelp(string objectName, int x, int y)
        {
            HtmlHelpID = 0;
            switch (objectName)
            {
                case "cboInsertPrintInputBin":
                case "lblInsertPrintInputBin": HtmlHelpID = 14025; break;
                case "cboInsertPrintMediaType":
                case "lblInsertPrintMediaType": HtmlHelpID = 14100; break;
            }

            // No popup is shown when the owner has no help file name, even if a topic was found.
            if (!string.IsNullOrEmpty(owner.HtmlHelpFileName) && HtmlHelpID != 0)
                popupHelp(owner.HtmlHelpFileName, HtmlHelpID, x, y);
        }
        #endregion

        /// <summary>
        /// A typed space is rejected outright, and any other input must consist only of digits and
        /// commas. For example, "7" passes and "-" is blocked.
        /// </summary>
        private void edInsertPrintPages_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (e.Text == " ")
                e.Handled = true;
            else
                e.Handled = !IsTextAllowed(e.Text);
        }

        static bool IsTextAllowed(string text)
        {
            // Matches any run of characters other than digits and commas, so a string passes only
            // when no such character appears in it; an empty string passes.
            Regex regex = new Regex("[^0-9,]+"); //regex that matches disallowed text
            return !regex.IsMatch(text);
        }

        private void Window_InsertPrint_Loaded(object sender, RoutedEventArgs e)
        {
            // Every later handler depends on this assignment; InitInsertPrint reads the owner
            // throughout.
            owner = (DesktopPrintPreference)Owner;
            Title = GPDStrings.LoadString(false, "IDS_PRINT_PAGES_ON_DIFFERENT_PAPER");

            // Both buttons are wired before the owner check, so Cancel and OK can still close the
            // dialog without an owner.
            btnInsertPrintCancel.Click += new RoutedEventHandler(btnInsertPrintCancel_Click);
            btnInsertPrintOK.Click += new RoutedEventHandler(btnInsertPrintOK_Click);

            if (owner != null)
            {
                btnInsertPrintOK.Content = GPDStrings.LoadString(true, "IDS_OK");
                btnInsertPrintCancel.Content = GPDStrings.LoadString(true, "IDS_CANCEL");

                // When the owner's schema helper has no DocumentMediaException1 feature, OK is
                // disabled and the combos stay empty.
                PrintSchemaFeatureHelper insertPrintExceptionFeature = owner.PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "DocumentMediaException1");
                if (insertPrintExceptionFeature == null)
                {
                    btnInsertPrintOK.IsEnabled = false;
                }
                else
                    InitInsertPrint(); 
            }
        }
       
        /// <summary>
        /// Marks Copy, Cut and Paste as handled so that they never run on the control this handler
        /// is attached to. All other commands pass through.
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
     /// <summary>
    /// Interaction logic for Manual Duplex setting.
    /// </summary>
    public partial class ManualDuplexInstruction : Window
    {
        /// <summary>
        /// Assigned from Owner in the Loaded handler; fillInfo reads its DriverPropertyBag.
        /// </summary>
        private DesktopPrintPreference owner;
        /// <summary>
        /// Initializes a new instance of the <see cref="ManualDuplexInstruction"/> class.
        /// </summary>
        public ManualDuplexInstruction()
        {
            InitializeComponent();
            string language = System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag;
            this.Language = System.Windows.Markup.XmlLanguage.GetLanguage(language); // Set the correct lanaguage in the printing preference dialog

            //Set the Flow orientation of the dialog according to the lanaguage
            if (language.ToLower().StartsWith("ar") || language.ToLower().StartsWith("he"))
            {
                this.FlowDirection = FlowDirection.RightToLeft;
            }
            else
            {
                this.FlowDirection = FlowDirection.LeftToRight;
            }
        }

        /// <summary>
        /// Event handler for manual duplex setting OK button
        /// </summary>
        /// <param name="sender">sender of this event</param>
        /// <param name="e">Parameter for the event</param>
        private void btnManualDuplexOK_Click(object sender, RoutedEventArgs e)
        {
            // The dialog only informs the user, so OK just closes it with a true result.
            this.DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// Reads two text parts, and an icon name when an image element is given, from the property
        /// bag. If a read throws, the values already read are kept and the rest stay empty: for
        /// example, when key2 fails, str1 is kept and str2 is "". The parts are joined into the
        /// named TextBlock, and the icon is shown in the named Image.
        /// </summary>
        private void fillInfo(string key1, string key2, string key3, string labelFeatureName, string iconFeatureName)
        {
            String iconName = ""; String str1 = ""; String str2 = "";
            if (iconFeatureName == "")
            {
                try
                {
                    str1 = owner.DriverPropertyBag.GetString(key1);
                    str2 = owner.DriverPropertyBag.GetString(key2);
                }
                catch { }
            }
            else
            {
                try
                {
                    str1 = owner.DriverPropertyBag.GetString(key1);
                    str2 = owner.DriverPropertyBag.GetString(key2);
                    iconName = owner.DriverPropertyBag.GetString(key3);
                }
                catch { }
            }
            String T1 = "", T2 = "";
            // A value containing "IDS_" or "STR_" is treated as a string table key and loaded from
            // the table, while any other value, such as plain text, is used as it is.
            if (str1 != "" && (str1.Contains("IDS_") || str1.Contains("STR_"))) T1 = GPDStrings.LoadString(false, str1); else T1 = str1;
            if (str2 != "" && (str2.Contains("IDS_") || str2.Contains("STR_"))) T2 = GPDStrings.LoadString(false, str2); else T2 = str2;
            TextBlock txtb;
            // FindName looks in this window's name scope; if the element is missing or is not a
            // TextBlock, the text is skipped.
            txtb = this.FindName(labelFeatureName) as TextBlock;
            if (txtb != null) txtb.Text = T1 + T2;
            // The icon is set only when both the image element name and the icon name read from
            // the bag are non-empty.
            if (iconFeatureName != "" && iconName != "")
            {
                BitmapImage imgManual = new BitmapImage();
                object ctrl1 = this.FindName(iconFeatureName);
                // For example, the icon name "step1" becomes the relative URI "Images/step1.bmp".
                iconName = "Images/" + iconName + ".bmp";
                imgManual.BeginInit();
                imgManual.UriSource = new Uri(iconName, UriKind.RelativeOrAbsolute);
                imgManual.EndInit();
                Image img1 = ctrl1 as Image;
                if (img1 != null) img1.Source = imgManual;
                // All four settings act on the same element and apply only if that element is an
                // Image. The bitmap is fitted uniformly into a centred 160 by 70 box.
                Image imgWidth = ctrl1 as Image;
                if (imgWidth != null) imgWidth.Width = 160;
                Image imgHeight = ctrl1 as Image;
                if (imgHeight != null) imgHeight.Height = 70;
                Image imgStretch = ctrl1 as Image;
                if (imgStretch != null) imgStretch.Stretch = Stretch.Uniform;
                Image imgAligtment = ctrl1 as Image;
                if (imgAligtment != null) imgAligtment.HorizontalAlignment = HorizontalAlignment.Center;
            }

        }


        private void WindowManualDuplexInst_Loaded(object sender, RoutedEventArgs e)
        {
            // The button text, the click handler and the title are set even without an owner; only
            // fillInfo depends on the owner.
            owner = (DesktopPrintPreference)Owner;

            btnManualDuplexOK.Content = GPDStrings.LoadString(true, "IDS_OK");
            btnManualDuplexOK.Click += new RoutedEventHandler(btnManualDuplexOK_Click);
            this.Title = GPDStrings.LoadString(false, "IDS_MANUAL_DUPLEX_INSTRUCTIONS_LINK");
            if (owner != null)
            {
                // The first call passes empty icon names, so only the intro text is read. Each of
                // the next three calls fills one step's text and image, from keys numbered 1 to 3.
                fillInfo("ManualDuplexInfo.UserInfo.1.StringID", "ManualDuplexInfo.UserInfo.1.StringPart2ID", "", "lblManualDuplexInstruction", "");
                fillInfo("ManualDuplexInfo.UserInfoIcon.1.StringID", "ManualDuplexInfo.UserInfoIcon.1.StringPart2ID", "ManualDuplexInfo.UserInfoIcon.1.IconID", "lblManualDuplexStep1", "imgManualDuplexStep1");
                fillInfo("ManualDuplexInfo.UserInfoIcon.2.StringID", "ManualDuplexInfo.UserInfoIcon.2.StringPart2ID", "ManualDuplexInfo.UserInfoIcon.2.IconID", "lblManualDuplexStep2", "imgManualDuplexStep2");
                fillInfo("ManualDuplexInfo.UserInfoIcon.3.StringID", "ManualDuplexInfo.UserInfoIcon.3.StringPart2ID", "ManualDuplexInfo.UserInfoIcon.3.IconID", "lblManualDuplexStep3", "imgManualDuplexStep3");
            }

        }
    }
}
