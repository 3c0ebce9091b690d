#region using directives
using System;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Resources;
using System.Windows.Interop;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Windows.Media;
using IXVEVO.PrinterExtension.Helpers;
using IXVEVO.PrinterExtension.Types;
#endregion
namespace PrinterExtensionDesktop
{
    public partial class DesktopPrintPreference : Window, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        #region Host, namespaces and state
        /// <summary>
        /// The print system's own ticket. ModifyPrintTicketXml reads the options out of its XmlNode
        /// and, on save, commits xlTicket back into it.
        /// </summary>
        internal IPrintSchemaTicket displayedPrintTicket;
        internal IPrinterQueue PrinterQueue;
        internal IPrinterPropertyBag DriverPropertyBag;
        internal PrintSchemaHelper PrintSchemaHelperSource;
        internal PrintSchemaFeatureHelper PageMediaSizeFeature;
        /// <summary>
        /// xlTicket is a deep copy made by the XElement copy constructor, so edits to it stay local
        /// until Commit. xlCaps is the capabilities node itself, not a copy.
        /// </summary>
        internal XElement xlTicket, xlCaps, xlShortcuts, xlCustomSizes;

        internal XNamespace psf = "http://schemas.microsoft.com/windows/2003/08/printing/printschemaframework";
        internal XNamespace psk = "http://schemas.microsoft.com/windows/2003/08/printing/printschemakeywords";
        internal XNamespace xsi = "http://www.w3.org/2001/XMLSchema-instance";
        internal XNamespace xsd = "http://www.w3.org/2001/XMLSchema";
        // The driver's private namespace is the one the ticket binds to the prefix the code writes literally ("ns0000:").
        internal XNamespace hp;
        /// <summary>
        /// QName values are written as plain text, such as psk:PageMediaSize. They only resolve if
        /// their prefix matches a declaration in the ticket, which is why getQName builds them from
        /// a namespace.
        /// </summary>
        private string psfPrefix = "psf", pskPrefix = "psk", xsiPrefix = "xsi", xsdPrefix = "xsd", hpPrefix = "ns0000";

        /// <summary>
        /// These hold the capability Option elements of one feature each, filled by
        /// CapabilityOptions. A list is empty rather than null when the capabilities lack that
        /// feature.
        /// </summary>
        private List<XElement> xlPageMediaSizeOptions, xlPageMediaTypeOptions, xlJobInputBinOptions, xlColorOptions, xlBorderlessOptions, xlPrintQualityOptions, xlDcoumentNup;

        /// <summary>
        /// This is a shared buffer. GetCustomSizeElements allocates it and has EnumUserForms write
        /// into it, and RemoveSpclCharFrmCustPaperSize then edits it in place, so the allocation
        /// must come first.
        /// </summary>
        private System.Text.StringBuilder sb;
        internal string HtmlHelpFileName = "";
        private int HtmlHelpID, KeyDownMouseUp, SelectedTab, gridsToLoad;
        internal int CustMinW, CustMinH, CustMaxW, CustMaxH;
        private string tintTesting, duplexInstalled, noDuplexPaperSize = "", noDuplexPaperType = "";
        private string sHPPhotoPapers, sOtherPhotoInkPapers;
        /// <summary>
        /// Max over uint values yields a uint, so the division by 100 is an integer division done
        /// before the value becomes a double. For example, a largest side of 431801 microns gives
        /// 4318, not 4318.01.
        /// </summary>
        private double WidthBase;
        /// <summary>
        /// This captures the culture in effect when the window is built; later culture changes are
        /// not seen here.
        /// </summary>
        private string defaultLocaleName = CultureInfo.CurrentCulture.Name;
        internal string newSettingsName;
        private PrintingShortcut ps;
        private bool Check;
        private string JobStoragePINType = "Numeric", JobStoragePasswdType;
        private string IDS_JOBR_OFF_String, IDS_JOBR_PROOF_String, IDS_JOBSTORAGE_PERSOANL_PRIVATE_NONE_String, IDS_JOBSTORAGE_PERSOANL_PRIVATE_PIN_String,
            IDS_JOBSTORAGE_PERSOANL_PRIVATE_PASSWORD_String, IDS_JOBR_QUICK_COPY_String, IDS_JOBR_STORED_String, IDS_JOBSTORAGE_STORED_PRIVATE_PIN_String,
            IDS_JOBSTORAGE_STORED_PRIVATE_PASSWORD_String;

        internal string FrontCoverMediaSize = "", FrontCoverMediaType = "", FrontCoverInputBin = "";
        internal string BackCoverMediaSize = "", BackCoverMediaType = "", BackCoverInputBin = "";
        internal string InsertsEmptyMediaSize = "", InsertsEmptyMediaType = "", InsertsEmptyInputBin = "", InsertsEmptyExceptionUsage = "", InsertEmptyPagesList = "";
        internal string InsertsPrintMediaSize = "", InsertsPrintMediaType = "", InsertsPrintInputBin = "", InsertsPrintExceptionUsage = "", InsertPrintPagesList = "";

        private bool IsUserAdministrator
        {
            // The check asks the current process token about the Administrators role. A token
            // filtered by User Account Control reports false for an administrator who is not
            // running elevated.
            get { return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator); }
        }

        private bool PrinterWithSameNameExist
        {
            get
            {
                // The comparison is exact and case-sensitive against the names of the locally
                // installed printers. An empty list yields false.
                foreach (string printer in System.Drawing.Printing.PrinterSettings.InstalledPrinters)
                    if (printer == PrinterQueue.Name)
                        return true;
                return false;
            }
        }
        #endregion

        #region Natives
        [DllImport("userfors.dll", CharSet = CharSet.Unicode)]
        public static extern void popupHelp([MarshalAs(UnmanagedType.LPTStr)] string HelpFile, int helpID, int posx, int posy);
        /// <summary>
        /// The StringBuilder arguments are output buffers. Their capacity must be set before the
        /// call, because the native side writes into them.
        /// </summary>
        [DllImport("userfors.dll", CharSet = CharSet.Unicode)]
        public static extern bool DriverInfo(string printerName, System.Text.StringBuilder oemDriverVer, System.Text.StringBuilder plugInVer, System.Text.StringBuilder plugInUIClsid, System.Text.StringBuilder plugInUITypeLib);
        [DllImport("userfors.dll", CharSet = CharSet.Unicode)]
        public static extern void LocaleToString(System.Text.StringBuilder buffer, int cch);
        [DllImport("userfors.dll", CharSet = CharSet.Unicode)]
        public static extern int LoadStringEx(string moduleFile, int id, System.Text.StringBuilder buffer, int cch);
        /// <summary>
        /// No buffer length is passed, so the capacity given to the StringBuilder beforehand is all
        /// the room the call has.
        /// </summary>
        [DllImport("userfors.dll", CharSet = CharSet.Unicode)]
        public static extern void EnumUserForms(string serverOrPrinter, System.Text.StringBuilder xmlOut);
        #endregion

        /// <summary>
        /// The print system hands over the ticket (with its capabilities), the printer queue and
        /// the driver's property bag; the window is then filled in the order its data needs.
        /// </summary>
        public DesktopPrintPreference(IPrintSchemaTicket printTicket, IPrinterQueue printerQueue, IPrinterPropertyBag driverPropertyBag)
        {
            displayedPrintTicket = printTicket;
            PrinterQueue = printerQueue;
            DriverPropertyBag = driverPropertyBag;
            // The copy is taken before any edits, so the window works on its own tree.
            xlTicket = new XElement(printTicket.XmlNode);
            xlCaps = printTicket.GetCapabilities().XmlNode;
            // GetNamespaceOfPrefix returns null when the ticket does not declare ns0000, and hp is
            // then null.
            hp = xlTicket.GetNamespaceOfPrefix(hpPrefix);
            // This must run before the first getQName call, which CapabilityOptions makes just
            // below.
            InitNamespacePrefix();
            // The string table is built from the capabilities here. The LoadString calls further
            // down, and in settingsLBItem, come after it.
            GPDStrings.Init(xlCaps);

            // Each list holds the Option elements the device advertises for that feature. A
            // feature the device lacks gives an empty list.
            xlPageMediaSizeOptions = CapabilityOptions("PageMediaSize");
            xlPageMediaTypeOptions = CapabilityOptions("PageMediaType");
            xlJobInputBinOptions = CapabilityOptions("JobInputBin");
            xlColorOptions = CapabilityOptions("PageOutputColor");
            xlBorderlessOptions = CapabilityOptions("PageBorderless");
            xlPrintQualityOptions = CapabilityOptions("PageOutputQuality");
            xlDcoumentNup = CapabilityOptions("DocumentNUp");
            PrintSchemaHelperSource = new PrintSchemaHelper(printTicket);
            PageMediaSizeFeature = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "PageMediaSize");
            // The largest sheet, in tenths of a millimetre, fills the preview.
            WidthBase = PageMediaSizeFeature.Options.Cast<IPrintSchemaPageMediaSizeOption>().Max(option => Math.Max(option.WidthInMicrons, option.HeightInMicrons)) / 100;
            sHPPhotoPapers = GPDStrings.LoadString(false, "IDS_MT_PHOTO");
            sOtherPhotoInkPapers = GPDStrings.LoadString(false, "IDS_MT_OTHER_PHOTO");
            checkDuplexUnit();
            checkTinTesting();
            // GetCustomSizeElements walks xlPageMediaSizeOptions, so it has to run after that list
            // is filled above.
            xlCustomSizes = GetCustomSizeElements();

            // The named controls exist only after this call, so every use of cbo and other
            // controls comes after it.
            InitializeComponent();
            string lang = CultureInfo.CurrentCulture.IetfLanguageTag;
            Language = XmlLanguage.GetLanguage(lang);
            // Tags beginning with "ar" or "he", such as ar-SA or he-IL, switch the window to
            // right-to-left layout; every other tag uses left-to-right.
            if (lang.ToLower().StartsWith("ar") || lang.ToLower().StartsWith("he"))
                FlowDirection = FlowDirection.RightToLeft;
            else FlowDirection = FlowDirection.LeftToRight;

            init_help();
            CreateLongStrings();
            InitJobStorageMode();

            // Items first, selections after the shortcut lists exist: the selection handlers read them.
            var featureCombos = new[] {
                Tuple.Create(cboPageMediaType, "PageMediaType"), Tuple.Create(cboDocumentInputBin, "JobInputBin"),
                Tuple.Create(cboBorderless, "PageBorderless"), Tuple.Create(cboResolution, "PageOutputQuality"),
                Tuple.Create(cboPrintInGrayscale, "PageOutputColor"), Tuple.Create(cboPagestoprint, "DocumentPageRanges"),
                Tuple.Create(cboPreserveLayout, "DocumentMargins"), Tuple.Create(cboTintTesting, "DocumentTintTesting"),
                Tuple.Create(cboRasterCompression, "DocumentRasterCompression"), Tuple.Create(cboPageMediaSize, "PageMediaSize") };
            foreach (var featureCombo in featureCombos)
            {
                // Find returns null for a feature the ticket lacks, and that combo is then left
                // empty.
                PrintSchemaFeatureHelper feature = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == featureCombo.Item2);
                if (feature != null)
                    // The custom size (last, so indexes stay aligned) has no size to preview.
                    foreach (IPrintSchemaOption option in feature.Options.Where(node => node.Name != "CustomMediaSize"))
                    {
                        // The Tag keeps the schema keyword name used when writing the ticket, and
                        // the Content shows the localized display name.
                        ComboBoxItem item = new ComboBoxItem() { Tag = option.Name, Content = option.DisplayName };
                        // Options constrained by the device keep their place but cannot be picked.
                        if (option.Constrained == PrintSchemaConstrainedSetting.Device)
                        {
                            item.Foreground = System.Windows.Media.Brushes.Gray;
                            item.IsEnabled = false;
                            // A collapsed item still counts in Items. This keeps the index
                            // positions matching feature.Options for the SelectedIndex step
                            // further down.
                            item.Visibility = Visibility.Collapsed;
                        }
                        featureCombo.Item1.Items.Add(item);
                    }
            }
            customSizeSupport();
            InitSettings();
            // Only a user whose token is in the Administrators role can save a new shortcut.
            btnSettingsSaveAs.IsEnabled = IsUserAdministrator;
            AddPSPaperSizes(cboSCPageMediaSize);
            AddMediaTypes(cboSCPageMediaType);
            AddBordeless(cboSCBorderless);
            // The quality and colour shortcut lists are built only when the main combo offers more
            // than one choice.
            if (cboResolution.Items.Count > 1)
                AddPrintQualitySC(cboSCResolution);
            if (cboPrintInGrayscale.Items.Count > 1)
                AddColorSC(cboSCColor);
            foreach (var featureCombo in featureCombos)
            {
                PrintSchemaFeatureHelper feature = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == featureCombo.Item2);
                if (feature != null)
                    featureCombo.Item1.SelectedIndex = feature.Options.IndexOf(feature.SelectedOption);
            }
            // Read by InitBinding/InitDuplex; CollectSettings maps [0] portrait, [1] landscape.
            PrintSchemaFeatureHelper orientation = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "PageOrientation");
            (orientation != null && orientation.Options.IndexOf(orientation.SelectedOption) == 1 ? rdoLandscape : rdoPortrait).IsChecked = true;

            // These initialisers run after the orientation radio buttons are set, because binding
            // and duplex read them.
            InitNUp();
            InitBinding();
            InitDuplex();
            checkMaxDPI();
            PrintSchemaFeatureHelper checkFeature = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "PageBlackText");
            if (checkFeature != null)
                chkBlackText.IsChecked = checkFeature.Options[1].Selected;
            checkFeature = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "DocumentHPEasyColor");
            if (checkFeature != null)
                chkRLT.IsChecked = checkFeature.Options[1].Selected;
            checkFeature = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "JobPageOrder");
            // Only the option named exactly "Reverse" checks the box.
            if (checkFeature != null)
                chkReverse.IsChecked = checkFeature.SelectedOption.Name == "Reverse";
            InitPoster();
            InitlistSpecialPages();
            InitSpecialPageVariables();
            // Paper dimensions and layout grids are adjusted after every control has its value.
            // The summary is built last so it reflects them all.
            adjustPaperDim();
            adjustLayoutGrids();
            UpdateSummary();
        }

        private List<XElement> CapabilityOptions(string featureName)
        {
            // Features are matched by the text of their name attribute. For example,
            // "PageMediaSize" is compared against "psk:PageMediaSize" when psk is the prefix in
            // use.
            XElement feature = xlCaps.Elements(psf + "Feature").FirstOrDefault(node => node.Attribute("name").Value == getQName(featureName, psk));
            return feature == null ? new List<XElement>() : feature.Elements(psf + "Option").ToList();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Settings are collected and committed before DialogResult is set, because setting
            // DialogResult closes the dialog.
            CollectSettings(true);
            DialogResult = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        #region Print ticket XML
        internal string getQName(string name, XNamespace ns)
        {
            // The prefix comes from the namespace, not a literal. With the psk namespace bound to
            // "psk", ("DisplayName", psk) gives "psk:DisplayName".
            return NamespaceToPrefix(ns.NamespaceName) + ":" + name;
        }

        /// <summary>
        /// The feature helpers write their selections into the print system's ticket; those options
        /// are carried into xlTicket before its own edits, and the result is handed back on save.
        /// </summary>
        private void ModifyPrintTicketXml(bool bSaveTicket)
        {
            foreach (XElement feature in displayedPrintTicket.XmlNode.Elements(psf + "Feature"))
            {
                // Only features present in both trees are synchronised. A feature that exists only
                // in the print system's ticket is not added to xlTicket.
                XElement xlFeature = xlTicket.Elements(psf + "Feature").FirstOrDefault(node => node.Attribute("name").Value == feature.Attribute("name").Value);
                if (xlFeature != null)
                {
                    xlFeature.Elements(psf + "Option").Remove();
                    // The options are put first, ahead of any Property children the feature
                    // already has in xlTicket.
                    xlFeature.AddFirst(feature.Elements(psf + "Option"));
                }
            }
            // These edits run after the option sync, so the copied options cannot overwrite them.
            // With bSaveTicket false, xlTicket is still updated but not committed.
            ModifyDocumentBinding();
            ModifyDuplex();
            ModifyNUp();
            ModifyCovers();
            ModifyInserts();
            AddJobVars();
            if (bSaveTicket)
                displayedPrintTicket.Commit(xlTicket);
        }

        private XElement createProperty(XElement parent, string name, string value)
        {
            // A null value leaves an empty Property with only its name. The element is returned so
            // callers can nest further properties under it.
            XElement property = new XElement(psf + "Property", new XAttribute("name", name));
            if (value != null)
                property.Add(new XElement(psf + "Value", new XAttribute(xsi + "type", getQName("string", xsd)), value));
            parent.Add(property);
            return property;
        }

        private void addScoredProperty(XElement option, string name, uint value)
        {
            // This appends the property. Any ScoredProperty already present with the same name is
            // kept, unlike in addQNameScoredProperty.
            option.Add(new XElement(psf + "ScoredProperty", new XAttribute("name", name),
                new XElement(psf + "Value", new XAttribute(xsi + "type", getQName("integer", xsd)), value)));
        }

        private void addQNameScoredProperty(XElement option, string name, string value)
        {
            // Any existing ScoredProperty with this name is removed first, so an option holds at
            // most one. The value is always written as a psk QName.
            option.Elements(psf + "ScoredProperty").Where(node => node.Attribute("name").Value == name).Remove();
            option.Add(new XElement(psf + "ScoredProperty", new XAttribute("name", name),
                new XElement(psf + "Value", new XAttribute(xsi + "type", getQName("QName", xsd)), getQName(value, psk))));
        }

        private void AddParameterInit(string name, string value)
        {
            // Earlier ParameterInit entries with the same name are dropped, so each name appears
            // once, holding the latest string value.
            xlTicket.Elements(psf + "ParameterInit").Where(node => node.Attribute("name").Value == name).Remove();
            xlTicket.Add(new XElement(psf + "ParameterInit", new XAttribute("name", name),
                new XElement(psf + "Value", new XAttribute(xsi + "type", getQName("string", xsd)), value)));
        }

        private uint getMediaWidth(string mediaSizeName)
        {
            // The lookup is by keyword name. An unknown name, or an option that is not a media
            // size option, returns 0, which callers get instead of a size in microns.
            IPrintSchemaPageMediaSizeOption option = PageMediaSizeFeature.Options.FirstOrDefault(node => node.Name == mediaSizeName) as IPrintSchemaPageMediaSizeOption;
            return option == null ? 0 : option.WidthInMicrons;
        }

        private uint getMediaHeight(string mediaSizeName)
        {
            IPrintSchemaPageMediaSizeOption option = PageMediaSizeFeature.Options.FirstOrDefault(node => node.Name == mediaSizeName) as IPrintSchemaPageMediaSizeOption;
            return option == null ? 0 : option.HeightInMicrons;
        }
        #endregion

        private void applyClip()
        {
            foreach (Grid grid in new[] { NUpGrid, envelopeGrid })
                grid.Clip = new RectangleGeometry(new Rect(1, 1, grid.Width - 2, grid.Height - 2));
        }

        private void displayPoster()
        {
        }

        /// <summary>
        /// Form names come back unescaped from the forms database; control characters would still
        /// break the parse, so they are dropped.
        /// </summary>
        private void RemoveSpclCharFrmCustPaperSize()
        {
            // The loop walks backwards, so removing a character does not shift the positions still
            // to be checked. For "a\tb" it removes index 1 and leaves "ab".
            for (int i = sb.Length - 1; i >= 0; i--)
                if (char.IsControl(sb[i]))
                    sb.Remove(i, 1);
        }

        /// <summary>
        /// This pairs a keyword name with the text a combo shows. ToString returns displayName, so
        /// a ComboBox needs no template to display it.
        /// </summary>
        internal class customComboItem
        {
            public string name;
            public string displayName;

            public customComboItem(string name, string displayName)
            {
                this.name = name;
                this.displayName = displayName;
            }

            public override string ToString()
            {
                return displayName;
            }
        }

        /// <summary>
        /// The list entry of a shortcut, captioned as Save As names it.
        /// </summary>
        private class settingsLBItem
        {
            public ListBoxItem lbi = new ListBoxItem();

            public settingsLBItem(XElement shortcut)
            {
                lbi.Tag = shortcut;
                // A "preset" displayname is a resource key looked up through GPDStrings. Any other
                // type, except "factorydefault", shows the displayname as written.
                if (shortcut.Attribute("type").Value == "factorydefault")
                    lbi.Content = GPDStrings.LoadString(false, "IDS_FACTORY_DEFAULTS");
                else if (shortcut.Attribute("type").Value == "preset")
                    lbi.Content = GPDStrings.LoadString(false, shortcut.Attribute("displayname").Value);
                else
                    lbi.Content = shortcut.Attribute("displayname").Value;
            }
        }

        #region CustomPaperSize
        private XElement GetCustomSizeElements()
        {
            // The capacity is 10240 characters, the space EnumUserForms has for its XML.
            sb = new System.Text.StringBuilder(1024 * 10);
            XElement xeCustomSizes;
            try
            {
                DesktopPrintPreference.EnumUserForms(null, sb);
                // Control characters are removed before any escaping or parsing.
                RemoveSpclCharFrmCustPaperSize();
                if (this.xlPageMediaSizeOptions != null)
                {
                    foreach (XElement element in this.xlPageMediaSizeOptions)
                    {
                        var strValue = element.Attribute("name").Value;
                        if (strValue != null)
                        {
                            // The match uses the literal "psk:" prefix in the option's name
                            // attribute text.
                            if (strValue.Contains("psk:CustomMediaSize"))
                            {
                                var xeDisplayName = element.Elements(psf + "Property").FirstOrDefault(node => node.Attribute("name").Value == getQName("DisplayName", psk));
                                if (xeDisplayName != null)
                                {
                                    var strVal = xeDisplayName.Value;
                                    #region CustomSizes
                                    if (!string.IsNullOrEmpty(strVal))
                                    {
                                        // The pattern matches names with none of the characters "
                                        // & ' < >, so only a name containing one of them is
                                        // escaped.
                                        var regex = new System.Text.RegularExpressions.Regex(@"^[^""&'<>]+$");
                                        if (!regex.IsMatch(strVal))
                                        {
                                            var strCustXml = strVal;
                                            // The ampersand must be escaped first; done later it
                                            // would turn the entities just produced into
                                            // "&amp;lt;" and the like.
                                            strCustXml = strCustXml.Replace("&", "&amp;");
                                            strCustXml = strCustXml.Replace("<", "&lt;");
                                            strCustXml = strCustXml.Replace(">", "&gt;");
                                            strCustXml = strCustXml.Replace("\"", "&quot;");
                                            strCustXml = strCustXml.Replace("'", "&apos;");
                                            // StringBuilder.Replace rewrites every occurrence of
                                            // the raw name in the whole buffer. For example, "A&B"
                                            // becomes "A&amp;B" wherever it appears.
                                            sb = sb.Replace(strVal, strCustXml);
                                        }
                                    }
                                    #endregion
                                }
                            }
                        }
                    }
                }
                // Any exception thrown in the try block, from the native call, the edits or the
                // parse, falls to the catch. It yields an empty CustomSizes element, so the window
                // still opens with no user forms.
                xeCustomSizes = XElement.Parse(sb.ToString());
            }
            catch
            {
                xeCustomSizes = new XElement("CustomSizes");
            }
            return xeCustomSizes;

        }
        #endregion
    }
}
