/*
 * Dialog for choosing a front cover with its paper type and paper source, opened from the print
 * preferences window that owns it. Window_Loaded takes the owner, localizes the captions and binds
 * the cover choice list to the owner's DocumentCoverFront feature. It then calls InitFrontCover,
 * which reads the owner's capabilities XML to fill the type and source lists and preselect the
 * owner's current values. The selection handlers keep the chosen values in private fields, OK
 * writes them back to the owner, and Cancel leaves the owner untouched. F1 or a right-click on a
 * control opens a context help popup at the control's screen position.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows.Markup;
using IXVEVO.PrinterExtension.Helpers;
using IXVEVO.PrinterExtension.Types;
using System.Windows.Documents;
using System.Windows.Media;

namespace PrinterExtensionDesktop
{
    /// <summary>
    /// Interaction logic for FrontCover.xaml
    /// </summary>
    public partial class FrontCover : Window
    {
        /// <summary>
        /// Set in Window_Loaded from Owner, and read by InitFrontCover and by the OK and help
        /// handlers, so none of these can run before the window has loaded with a
        /// DesktopPrintPreference owner.
        /// </summary>
        DesktopPrintPreference owner;

        /// <summary>
        /// Working copies of the owner's settings, taken in InitFrontCover; the selection handlers
        /// update type and input bin, and OK writes those two back.
        /// </summary>
        private string _frontCoverMediaSize;
        private string _frontCoverMediaType;
        private string _frontCoverInputBin;
        /// <summary>
        /// Topic id chosen by showPopupHtmlHelp; zero means the control has no topic.
        /// </summary>
        private int HtmlHelpID;
        
        /// <summary>
        /// Native help popup, called with the help file path, a topic id and the screen point where
        /// the popup should appear.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("userfors.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern void popupHelp([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPTStr)] string HelpFile, int helpID, int posx, int posy);

        public FrontCover()
        {
            InitializeComponent();
            // The UI language follows the current culture, and Arabic or Hebrew tags (prefix "ar"
            // or "he", in any case) switch the layout to right to left.
            string lang = System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag;
            Language = XmlLanguage.GetLanguage(lang);
            if (lang.ToLower().StartsWith("ar") || lang.ToLower().StartsWith("he"))
            {
                FlowDirection = FlowDirection.RightToLeft;
            }
            else FlowDirection = FlowDirection.LeftToRight;

        }

        private void btnFrontCoverOK_Click(object sender, RoutedEventArgs e)
        {

            // Namespace prefix used to build the qualified option name "ns0000:UsePageMediaSize".
            string hpPrefix = "ns0000";

            // The chosen cover option goes straight into the owner's feature helper; if the
            // printer has no DocumentCoverFront feature, the choice is dropped.
            var feature = owner.PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "DocumentCoverFront");
            if (feature != null) feature.SelectedOption = (IPrintSchemaOption)cboDocumentCoverFront.SelectedItem;

            // These hold the values last set by the selection handlers, or the owner's own values
            // if nothing was changed.
            owner.FrontCoverInputBin = _frontCoverInputBin;
            owner.FrontCoverMediaType = _frontCoverMediaType;
            owner.FrontCoverMediaSize = owner.BackCoverMediaSize = hpPrefix + ":UsePageMediaSize";
            // Setting DialogResult makes ShowDialog return true to the caller.
            DialogResult = true;
            Close();
        }

        private void btnFrontCoverCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

                
        private void cboFrontCoverInputBin_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The item's Tag holds the full option name from the capabilities XML, set when the
            // source list is filled.
            _frontCoverInputBin = ((ComboBoxItem)cboFrontCoverInputBin.SelectedItem).Tag as string;
        }

        private void cboFrontCoverMediaType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cbo = sender as ComboBox;
            // Media type items are customComboItem objects, so the option name comes from their
            // name field rather than from a Tag.
            if (cbo != null) _frontCoverMediaType = ((DesktopPrintPreference.customComboItem)cbo.SelectedItem).name;
        }

        private void cboFrontCover_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        public void InitFrontCover(bool bFillCombos = true)
        {
            lblFrontCoverMediaType.Content = GPDStrings.LoadString(true, "IDS_PAPER_TYPE_COL_HK");
            lblFrontCoverInputBin.Content = GPDStrings.LoadString(true, "IDS_PAPER_SOURCE_COL_HK");

            var featuresJob = owner.xlTicket.Elements(owner.psf + "Feature").ToList();

            _frontCoverMediaSize = owner.FrontCoverMediaSize;
            _frontCoverMediaType = owner.FrontCoverMediaType;
            _frontCoverInputBin = owner.FrontCoverInputBin;

            // In the capabilities, DocumentCoverFront is a feature that nests its own MediaType
            // and InputBin sub-features; when it is absent, neither list is filled.
            XElement funcDocumentCoverFront = owner.xlCaps.Elements(owner.psf + "Feature").FirstOrDefault(node => node.Attribute("name").Value == owner.getQName("DocumentCoverFront", owner.hp));
            if (funcDocumentCoverFront != null)
            {
                List<XElement> featuresDocumentCoverFront = funcDocumentCoverFront.Elements(owner.psf + "Feature").ToList();

                featuresJob.Find(n => n.Attribute("name").Value == owner.getQName("DocumentCoverFront", owner.hp));

                // The handlers are attached before the lists are filled, so the SelectedIndex
                // assignments below also update the private fields.
                cboFrontCoverMediaType.SelectionChanged += cboFrontCoverMediaType_SelectionChanged;
                cboFrontCoverInputBin.SelectionChanged += cboFrontCoverInputBin_SelectionChanged;

                int ii = 0;
                try
                {
                    // If the MediaType sub-feature is missing, Find returns null and the Elements
                    // call throws; the catch then hides the type label and its list.
                    var mediaTypeOptions = featuresDocumentCoverFront.Find(n => n.Attribute("name").Value == owner.getQName("MediaType", owner.hp)).Elements(owner.psf + "Option").ToList();
                    ii = 0;
                    foreach (XElement xlOption in mediaTypeOptions)
                    {
                        var xlDisplayName = xlOption.Element(owner.psf + "Property");
                        if (xlDisplayName == null) continue;
                        if (bFillCombos)
                        {
                            // Each item keeps the option name for the ticket and the Property text
                            // for display.
                            cboFrontCoverMediaType.Items.Add(new DesktopPrintPreference.customComboItem(xlOption.Attribute("name").Value, xlDisplayName.Value));
                        }
                        // ii counts only the options listed, those with a display Property.
                        if (_frontCoverMediaType == xlOption.Attribute("name").Value)
                            cboFrontCoverMediaType.SelectedIndex = ii;
                        ii++;
                    }
                    // Only an empty stored type falls back to the first entry; a value that
                    // matches no option leaves the selection as it was.
                    if (_frontCoverMediaType == "")
                        cboFrontCoverMediaType.SelectedIndex = 0;
                }
                catch
                {
                    lblFrontCoverMediaType.Visibility = Visibility.Collapsed;
                    cboFrontCoverMediaType.Visibility = Visibility.Collapsed;
                }


                // A missing InputBin sub-feature leaves the paper source list empty.
                var inputBinOptions = featuresDocumentCoverFront.Find(n => n.Attribute("name").Value == owner.getQName("InputBin", owner.hp))?.Elements(owner.psf + "Option").ToList() ?? new List<XElement>();
                ii = 0;
                cboFrontCoverInputBin.Items.Clear();
                foreach (XElement xlOption in inputBinOptions)
                {
                    if (bFillCombos)
                    {
                        ComboBoxItem item = new ComboBoxItem();
                        // Lock state is read from the job-level JobInputBin options by position.
                        // The cover's tray options must line up one to one with that list; a
                        // tray with no such option stays enabled.
                        PrintSchemaConstrainedSetting? constraint = owner.PrintSchemaHelperSource.Features.Find(new Predicate<PrintSchemaFeatureHelper>(node => node.FeatureName == "JobInputBin"))?.Options.ElementAtOrDefault(ii)?.Constrained;
                        item.Tag = xlOption.Attribute("name").Value;

                        var xlDisplayName = xlOption.Element(owner.psf + "Property");
                        if (xlDisplayName != null) item.Content = xlDisplayName.Value;
                        // Only a Locked constraint greys out and disables a tray; any other state,
                        // or no matching job option, keeps it selectable. For example, the third
                        // cover tray (ii = 2) takes its state from the third JobInputBin option.
                        if (constraint != PrintSchemaConstrainedSetting.Locked)
                        {
                            item.Foreground = Brushes.Black;
                            item.IsEnabled = true;
                        }
                        else
                        {
                            item.Foreground = Brushes.Gray;
                            item.IsEnabled = false;
                        }

                        cboFrontCoverInputBin.Items.Add(item);
                    }
                    // Unlike the media type loop, every option here gets an item, so ii matches
                    // the list index.
                    if (_frontCoverInputBin == xlOption.Attribute("name").Value) cboFrontCoverInputBin.SelectedIndex = ii;

                    ii++;

                }

            }
            // This runs even when the capabilities have no DocumentCoverFront feature.
            if (_frontCoverInputBin == "") cboFrontCoverInputBin.SelectedIndex = 0;
        }

        #region HtmlHelp

        void HtmlHelp_F1KeyDown(object sender, KeyEventArgs e)
        {
            var dep = sender as DependencyObject;
            if (dep != null)
            {
                // The element's Name selects the help topic in showPopupHtmlHelp.
                string str = dep.GetValue(FrameworkElement.NameProperty) as string;
                var element = sender as FrameworkElement;

                if (element != null)
                {
                    // Turns the element's top-left corner into screen coordinates so the popup
                    // appears over the control.
                    Point pnt1 = element.TranslatePoint(new Point(0, 0), element);
                    Point p2 = element.PointToScreen(pnt1);

                    if (e.Key == Key.F1)
                    {
                        showPopupHtmlHelp(str, (int)p2.X, (int)p2.Y);
                        // Marking the event handled stops F1 from routing further.
                        e.Handled = true;
                    }
                }

            }
        }

        /// <summary>
        /// Shows the same popup as F1, but with no key check.
        /// </summary>
        void HtmlHelp_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            var dep = sender as DependencyObject;
            if (dep != null)
            {
                string str = dep.GetValue(FrameworkElement.NameProperty) as string;
                var element = sender as FrameworkElement;

                if (element != null)
                {
                    Point pnt1 = element.TranslatePoint(new Point(0, 0), element);
                    Point p2 = element.PointToScreen(pnt1);

                    showPopupHtmlHelp(str, (int)p2.X, (int)p2.Y);
                }
            }            
        }

        private void showPopupHtmlHelp(string objectName, int x, int y)
        {
            HtmlHelpID = 0;
            // Each list shares one topic with its label; any other name leaves the id at zero.
            switch (objectName)
            {
                case "cboFrontCoverInputBin":
                case "lblFrontCoverInputBin":
                    HtmlHelpID = 14025;
                    break;

                case "cboFrontCoverMediaType":
                case "lblFrontCoverMediaType":
                    HtmlHelpID = 14100;
                    break;
            }

            // No popup is shown when the owner has no help file name or the control has no topic.
            if (!string.IsNullOrEmpty(owner.HtmlHelpFileName) && HtmlHelpID != 0)
                popupHelp(owner.HtmlHelpFileName, HtmlHelpID, x, y);
        }
        #endregion
        
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

            // The caller must set Owner before ShowDialog. The explicit cast throws for any other
            // window type, and a null Owner skips all the setup below.
            owner = (DesktopPrintPreference)Owner;
            Title = GPDStrings.LoadString(false, "IDS_FRONT_DOVER");

            btnFrontCoverOK.Content = GPDStrings.LoadString(true, "IDS_OK");
            btnFrontCoverCancel.Content = GPDStrings.LoadString(true, "IDS_CANCEL");

            btnFrontCoverCancel.Click += btnFrontCoverCancel_Click;
            btnFrontCoverOK.Click += btnFrontCoverOK_Click;

            if (owner != null)
            {
                var feature = owner.PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "DocumentCoverFront");
                // Without the feature, OK is disabled and the lists are never filled, so the
                // dialog cannot save.
                if (feature == null)
                {
                    btnFrontCoverOK.IsEnabled = false;
                }
                else
                {
                    cboDocumentCoverFront.ItemsSource = feature.Options;
                    cboDocumentCoverFront.SelectionChanged += cboFrontCover_SelectionChanged;
                    // The owner's current option is preselected before the lists are filled.
                    cboDocumentCoverFront.SelectedItem = feature.SelectedOption;
                    InitFrontCover();

                }
            }
        }
    }
}
