/*
 * Restores the printer preference dialog from a saved shortcut element. restoreSettings first
 * picks the base print ticket: for a last-job shortcut it reparses a ticket stored in the
 * printer's property bag, and otherwise it rebuilds xlTicket from driver defaults through
 * LoadDefault and, for a preset, lays LoadPresetShortcut on top. It then walks every Feature
 * element of xlTicket and pushes each selection into a combo box, a check box or a
 * PrintSchemaHelperSource feature helper. LoadDefault edits xlTicket in place, filling
 * ParameterInit values and Feature options from "default."-prefixed driver properties and options
 * copied from xlCaps. The methods share xlTicket, xlCaps, the feature helpers and the dialog's
 * controls, so LoadDefault has to finish before restoreSettings reads the ticket back.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Printing;
using System.Linq;
using System.Printing ;
using System.ServiceProcess;
using System.Text ;
using System.Windows.Media;
using System.Xml.Linq;
using System.Management.Automation;

using IXVEVO.PrinterExtension;
using IXVEVO.PrinterExtension.Types;
using IXVEVO.PrinterExtension.Helpers;
using System.Security.Cryptography;


// Windows Print Extension (WPE) Sample
// 
// The preference UI is the dialog displayed when user presses 
// the "preference" button from the print application caps dialog
// 

namespace PrinterExtensionDesktop
{
    /// <summary>
    /// Interaction logic for DesktopPrintPreference.xaml
    /// </summary>
    public partial class DesktopPrintPreference : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Fills the dialog from the shortcut element, which needs a "type" attribute, plus a
        /// "name" attribute when the type is not a default or preset. Features are read in document
        /// order, so when two features drive the same control the later one wins. For example,
        /// JobUserResolution and PageOutputQuality both set cboResolution.
        /// </summary>
        private void restoreSettings (XElement xlShortcut)
        {
            string ticketname;
            bool isPrinterInstalled = false;
            IEnumerable<XElement> lstParamInit, lstFeatures;

            // Any type other than "factorydefault" or "preset" takes this branch and reuses a
            // ticket saved in the printer's properties.
            if (!((xlShortcut.Attribute("type").Value == "factorydefault") || xlShortcut.Attribute("type").Value == "preset")) //type=="lastjob"
            {
                // The queue counts as installed only if one installed printer name equals
                // PrinterQueue.Name exactly. The comparison is ordinal and case-sensitive.
                System.Drawing.Printing.PrinterSettings.StringCollection printers = System.Drawing.Printing.PrinterSettings.InstalledPrinters;
                foreach (var item in printers)
                {
                    if (item.ToString() == PrinterQueue.Name)
                        isPrinterInstalled = true;
                }
                // Load settings from printer properties
                ticketname = xlShortcut.Attribute("name").Value;
                // When the printer is not installed, xlTicket is left as it was and the UI is
                // filled from that ticket.
                if (isPrinterInstalled)
                {
                    // The shortcut's name attribute is the key under which the ticket XML was
                    // stored in the printer property bag.
                    IPrinterPropertyBag propertyBag = PrinterQueue.GetProperties();
                    try
                    {
                        // The stored ticket has its quotes escaped as "&quot;", so they are turned
                        // back into '"' before parsing.
                        xlTicket = XElement.Parse(propertyBag.GetString(ticketname).Replace("&quot;", "\""));
                    }
                    catch
                    {
                        //keep lastjob ticket and load UI from lastjob ticket
                    } 
                }
            }
            else
            {
                //Load factory default as base shortcut or as preset base
                LoadDefault();
                // LoadDefault has already reset xlTicket to driver defaults, so a preset only has
                // to override the settings it carries.
                if (xlShortcut.Attribute("type").Value == "preset")
                    LoadPresetShortcut(xlShortcut);
            }

            //Load all settings
            lstParamInit = xlTicket.Elements(psf + "ParameterInit").Select(c => c);
            // Elements returns the direct Feature children lazily. The loop below therefore sees
            // xlTicket as it is at iteration time, including any changes LoadDefault or
            // LoadPresetShortcut made.
            lstFeatures = xlTicket.Elements(psf + "Feature").Select(c => c);

            foreach (XElement item in lstFeatures)
            {
                // Each branch compares the ticket feature's prefixed name with the name getQName
                // builds from a local name and the hp or psk namespace value. The two must match
                // character for character.
                if (item.Attribute("name").Value == getQName("JobUserResolution", hp))
                {
                    // The ticket's Feature element is handed to getOptionIndex, and the index it
                    // returns selects the resolution entry.
                    cboResolution.SelectedIndex = getOptionIndex(item);

                }
                else if (item.Attribute("name").Value == getQName("PageMediaSize", psk))
                {
                    // i counts how many options in xlPageMediaSizeOptions come before the match.
                    // If no name matches, i ends equal to the number of options, one past the last
                    // index.
                    int i = 0;
                    // Element returns only the first Option child, so a feature carrying several
                    // options is restored from the first one.
                    string selectName = item.Element(psf + "Option").Attribute("name").Value;
                    foreach (XElement option in xlPageMediaSizeOptions)
                    {
                        string name = option.Attribute("name").Value;
                        if (selectName == name)
                            break;
                        i++;
                    }
                    // Using the position in xlPageMediaSizeOptions as the combo index selects the
                    // right entry only while cboPageMediaSize lists its items in the same order.
                    cboPageMediaSize.SelectedIndex = i;

                }
                else if (item.Attribute("name").Value == getQName("DocumentNUp", psk))
                {
                    cboDocumentNUp.SelectedIndex = getOptionIndex(item);

                }
                else if (item.Attribute("name").Value == getQName("JobDuplexAllDocumentsContiguously", psk))
                {
                    string selectName = item.Element(psf + "Option").Attribute("name").Value;

                    // The two check boxes are set only when the driver exposes a
                    // JobDuplexAllDocumentsContiguously helper. Without it, both keep their
                    // current state.
                    PrintSchemaFeatureHelper featHelper = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "JobDuplexAllDocumentsContiguously");
                    if (featHelper != null)
                    {
                        // Long edge maps to two-sided with no flip, and short edge to two-sided
                        // with flip. Any other option, such as one-sided, clears both-sides and
                        // disables the flip box while leaving its IsChecked value alone. The
                        // two-sided branches do not touch IsEnabled.
                        if (selectName == getQName("TwoSidedLongEdge", psk))
                        {
                            chkPrintOnBothSides.IsChecked = true;
                            chkFlipPagesUp.IsChecked = false;
                        }
                        else if (selectName == getQName("TwoSidedShortEdge", psk))
                        {
                            chkPrintOnBothSides.IsChecked = true;
                            chkFlipPagesUp.IsChecked = true;
                        }
                        else
                        {
                            chkPrintOnBothSides.IsChecked = false;
                            chkFlipPagesUp.IsEnabled = false;
                        }
                    }
                }
                else if (item.Attribute("name").Value == getQName("DocumentCoverFront", hp))
                {
                    // The ticket's option is matched against the helper's options by qualified
                    // name. A match becomes the helper's selection, and the current PageMediaType
                    // and JobInputBin selections are recorded as the front cover's media and bin.
                    // Those values are whatever the two helpers hold at this moment, not values
                    // taken from the cover option.
                    PrintSchemaFeatureHelper coverFrontFeatureHelper = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "DocumentCoverFront");
                    if (coverFrontFeatureHelper != null)
                    {
                        foreach (IPrintSchemaOption option in coverFrontFeatureHelper.Options)
                        {
                            if (getQName(option.Name, option.XmlNamespace) == item.Element(psf + "Option").Attribute("name").Value)
                            {
                                coverFrontFeatureHelper.SelectedOption = option;

                                PrintSchemaFeatureHelper featHelper = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "PageMediaType");
                                FrontCoverMediaType = getQName(featHelper.SelectedOption.Name, featHelper.SelectedOption.XmlNamespace);

                                featHelper = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "JobInputBin");
                                FrontCoverInputBin = getQName(featHelper.SelectedOption.Name, featHelper.SelectedOption.XmlNamespace);

                                // This runs only after a matching option was applied. The break
                                // stops at the first match, and when nothing matches neither the
                                // cover fields nor the special-page list are touched.
                                mark_unmark_listSpecialPages();
                                break;
                            }
                        }
                    }
                }
                else if (item.Attribute("name").Value == getQName("DocumentCoverBack", hp))
                {
                    // Same flow as the front cover, but the media type and input bin go into the
                    // back-cover fields.
                    PrintSchemaFeatureHelper coverBackFeatureHelper = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "DocumentCoverBack");
                    if (coverBackFeatureHelper != null)
                    {
                        foreach (IPrintSchemaOption option in coverBackFeatureHelper.Options)
                        {
                            if (getQName(option.Name, option.XmlNamespace) == item.Element(psf + "Option").Attribute("name").Value)
                            {
                                coverBackFeatureHelper.SelectedOption = option;

                                PrintSchemaFeatureHelper featHelper = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "PageMediaType");
                                BackCoverMediaType = getQName(featHelper.SelectedOption.Name, featHelper.SelectedOption.XmlNamespace);

                                featHelper = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "JobInputBin");
                                BackCoverInputBin = getQName(featHelper.SelectedOption.Name, featHelper.SelectedOption.XmlNamespace);

                                mark_unmark_listSpecialPages();
                                break;
                            }
                        }
                    }
                }
                else if (item.Attribute("name").Value == getQName("DocumentBlankSheetException1", hp))
                {
                    // Blank inserts are not matched against the ticket's option. When the helper
                    // exists, the current media type and bin are recorded and the insert page list
                    // is reset to empty.
                    PrintSchemaFeatureHelper blankInserts = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "DocumentBlankSheetException1");

                    if (blankInserts != null)
                    {
                        PrintSchemaFeatureHelper featHelper = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "PageMediaType");
                        InsertsEmptyMediaType = getQName(featHelper.SelectedOption.Name, featHelper.SelectedOption.XmlNamespace);

                        featHelper = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "JobInputBin");
                        InsertsEmptyInputBin = getQName(featHelper.SelectedOption.Name, featHelper.SelectedOption.XmlNamespace);
                        InsertEmptyPagesList = "";

                        mark_unmark_listSpecialPages();

                    }
                }
                else if (item.Attribute("name").Value == getQName("DocumentMediaException1", hp))
                {

                    // Printed inserts follow the same pattern as blank inserts: current media type
                    // and bin are recorded, and InsertPrintPagesList starts empty.
                    PrintSchemaFeatureHelper printInserts = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "DocumentMediaException1");

                    if (printInserts != null)
                    {
                        PrintSchemaFeatureHelper featHelper = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "PageMediaType");
                        InsertsPrintMediaType = getQName(featHelper.SelectedOption.Name, featHelper.SelectedOption.XmlNamespace);

                        featHelper = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "JobInputBin");
                        InsertsPrintInputBin = getQName(featHelper.SelectedOption.Name, featHelper.SelectedOption.XmlNamespace);
                        InsertPrintPagesList = "";

                        mark_unmark_listSpecialPages();

                    }

                }
                else if (item.Attribute("name").Value == getQName("JobScaleOffsetAlignment", hp))
                {
                    string selectName = item.Element(psf + "Option").Attribute("name").Value;

                }
                else if (item.Attribute("name").Value == getQName("PageMediaType", psk))
                {
                    // The ticket's Feature element goes to getOptionIndex, and the index it
                    // returns selects the media type entry.
                    cboPageMediaType.SelectedIndex = getOptionIndex(item);
                }
                else if (item.Attribute("name").Value == getQName("PageOutputColor", psk))
                {
                    // PageOutputColor is shown through cboPrintInGrayscale, with the index taken
                    // from getOptionIndex.
                    cboPrintInGrayscale.SelectedIndex = getOptionIndex(item);
                }
                else if (item.Attribute("name").Value == getQName("PageBorderless", psk))
                {
                    // The borderless selection is restored the same way, through getOptionIndex.
                    cboBorderless.SelectedIndex = getOptionIndex(item);
                }
                else if (item.Attribute("name").Value == getQName("PageOutputQuality", psk))
                {
                    // cboResolution is also set by JobUserResolution, so whichever of the two
                    // features appears later in the ticket decides the final index.
                    cboResolution.SelectedIndex = getOptionIndex(item);
                }
                else if (item.Attribute("name").Value == getQName("DocumentBinding", psk))
                {
                    // Without a DocumentBinding helper, continue skips the rest of this feature,
                    // InitBinding included.
                    PrintSchemaFeatureHelper featHelper = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "DocumentBinding");
                    if (featHelper == null)
                        continue;

                    string selectName = item.Element(psf + "Option").Attribute("name").Value;
                    // The first helper option whose qualified name equals the ticket's option
                    // becomes selected. If none matches, the previous selection stays.
                    foreach (IPrintSchemaOption option in featHelper.Options)
                    {
                        if (getQName(option.Name, option.XmlNamespace) == selectName)
                        {
                            featHelper.SelectedOption = option;
                            break;
                        }
                    }
                    // InitBinding runs whenever the helper exists, even when no option matched.
                    InitBinding(false);

                }
                else if (item.Attribute("name").Value == getQName("JobNUpBorders", hp))
                {
                    // The first option in the helper's list is treated as the off value. For
                    // example, a ticket naming Options[1] checks chkNUpBorders, while one naming
                    // Options[0] clears it. The helper needs at least one option.
                    string selectName = item.Element(psf + "Option").Attribute("name").Value;
                    PrintSchemaFeatureHelper featHelper = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "JobNUpBorders");
                    if (featHelper != null)
                    {
                        string offOptionName = getQName(featHelper.Options[0].Name, featHelper.Options[0].XmlNamespace);
                        if (selectName == getQName(featHelper.Options[0].Name, featHelper.Options[0].XmlNamespace))   //user set off value
                            chkNUpBorders.IsChecked = false;
                        else  //user set on value
                            chkNUpBorders.IsChecked = true;

                    }
                }
                else if (item.Attribute("name").Value == getQName("PageGeneralEdgeControl", hp))
                {
                    // For this and each of the halftone, gray and ink features below, the helper
                    // option whose qualified name matches the ticket's option becomes selected. No
                    // dialog control is set directly, and when nothing matches the helper keeps
                    // its earlier selection.
                    PrintSchemaFeatureHelper featHelper = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "PageGeneralEdgeControl");
                    if (featHelper != null)
                    {
                        foreach (IPrintSchemaOption option in featHelper.Options)
                        {
                            if (getQName(option.Name, option.XmlNamespace) == item.Element(psf + "Option").Attribute("name").Value)
                            {
                                featHelper.SelectedOption = option;
                                break;
                            }
                        }
                    }
                }
                else if (item.Attribute("name").Value == getQName("PageGeneralHalftone", hp))
                {
                    // Same lookup for the general halftone setting: a match replaces the helper's
                    // selection and a miss changes nothing.
                    PrintSchemaFeatureHelper featHelper = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "PageGeneralHalftone");
                    if (featHelper != null)
                    {
                        foreach (IPrintSchemaOption option in featHelper.Options)
                        {
                            if (getQName(option.Name, option.XmlNamespace) == item.Element(psf + "Option").Attribute("name").Value)
                            {
                                featHelper.SelectedOption = option;
                                break;
                            }
                        }
                    }
                }
                else if (item.Attribute("name").Value == getQName("PageTextHalftone", hp))
                {
                    PrintSchemaFeatureHelper featHelper = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "PageTextHalftone");
                    if (featHelper != null)
                    {
                        foreach (IPrintSchemaOption option in featHelper.Options)
                        {
                            if (getQName(option.Name, option.XmlNamespace) == item.Element(psf + "Option").Attribute("name").Value)
                            {
                                featHelper.SelectedOption = option;
                                break;
                            }
                        }
                    }
                }
                else if (item.Attribute("name").Value == getQName("PageTextGrays", hp))
                {
                    // Text gray levels use the same name match against the PageTextGrays helper's
                    // options.
                    PrintSchemaFeatureHelper featHelper = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "PageTextGrays");
                    if (featHelper != null)
                    {
                        foreach (IPrintSchemaOption option in featHelper.Options)
                        {
                            if (getQName(option.Name, option.XmlNamespace) == item.Element(psf + "Option").Attribute("name").Value)
                            {
                                featHelper.SelectedOption = option;
                                break;
                            }
                        }
                    }
                }
                else if (item.Attribute("name").Value == getQName("PageGraphicsHalftone", hp))
                {
                    PrintSchemaFeatureHelper featHelper = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "PageGraphicsHalftone");
                    if (featHelper != null)
                    {
                        foreach (IPrintSchemaOption option in featHelper.Options)
                        {
                            if (getQName(option.Name, option.XmlNamespace) == item.Element(psf + "Option").Attribute("name").Value)
                            {
                                featHelper.SelectedOption = option;
                                break;
                            }
                        }
                    }
                }
                else if (item.Attribute("name").Value == getQName("PageGraphicsGrays", hp))
                {
                    // Graphics gray levels are restored through the same option lookup as the
                    // halftone features.
                    PrintSchemaFeatureHelper featHelper = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "PageGraphicsGrays");
                    if (featHelper != null)
                    {
                        foreach (IPrintSchemaOption option in featHelper.Options)
                        {
                            if (getQName(option.Name, option.XmlNamespace) == item.Element(psf + "Option").Attribute("name").Value)
                            {
                                featHelper.SelectedOption = option;
                                break;
                            }
                        }
                    }
                }
                else if (item.Attribute("name").Value == getQName("PageImageHalftone", hp))
                {
                    PrintSchemaFeatureHelper featHelper = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "PageImageHalftone");
                    if (featHelper != null)
                    {
                        foreach (IPrintSchemaOption option in featHelper.Options)
                        {
                            if (getQName(option.Name, option.XmlNamespace) == item.Element(psf + "Option").Attribute("name").Value)
                            {
                                featHelper.SelectedOption = option;
                                break;
                            }
                        }
                    }
                }
                else if (item.Attribute("name").Value == getQName("PageImageGrays", hp))
                {
                    // Image gray levels use the same match. An option missing from the helper
                    // leaves its selection unchanged.
                    PrintSchemaFeatureHelper featHelper = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "PageImageGrays");
                    if (featHelper != null)
                    {
                        foreach (IPrintSchemaOption option in featHelper.Options)
                        {
                            if (getQName(option.Name, option.XmlNamespace) == item.Element(psf + "Option").Attribute("name").Value)
                            {
                                featHelper.SelectedOption = option;
                                break;
                            }
                        }
                    }
                }
                else if (item.Attribute("name").Value == getQName("DocumentInkSaturation", hp))
                {
                    // Ink saturation, dry time and black ink spread are restored only into their
                    // feature helpers, by the same qualified-name match.
                    PrintSchemaFeatureHelper featHelper = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "DocumentInkSaturation");
                    if (featHelper != null)
                    {
                        foreach (IPrintSchemaOption option in featHelper.Options)
                        {
                            if (getQName(option.Name, option.XmlNamespace) == item.Element(psf + "Option").Attribute("name").Value)
                            {
                                featHelper.SelectedOption = option;
                                break;
                            }
                        }
                    }
                }
                else if (item.Attribute("name").Value == getQName("DocumentInkDryTime", hp))
                {
                    PrintSchemaFeatureHelper featHelper = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "DocumentInkDryTime");
                    if (featHelper != null)
                    {
                        foreach (IPrintSchemaOption option in featHelper.Options)
                        {
                            if (getQName(option.Name, option.XmlNamespace) == item.Element(psf + "Option").Attribute("name").Value)
                            {
                                featHelper.SelectedOption = option;
                                break;
                            }
                        }
                    }
                }
                else if (item.Attribute("name").Value == getQName("DocumentBlackInkSpread", hp))
                {
                    // Last feature handled. Any feature name not listed above is ignored and keeps
                    // nothing from the ticket.
                    PrintSchemaFeatureHelper featHelper = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "DocumentBlackInkSpread");
                    if (featHelper != null)
                    {
                        foreach (IPrintSchemaOption option in featHelper.Options)
                        {
                            if (getQName(option.Name, option.XmlNamespace) == item.Element(psf + "Option").Attribute("name").Value)
                            {
                                featHelper.SelectedOption = option;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    //don't have feature
                }
            }

        }

        /// <summary>
        /// The method just loads default settings.
        /// </summary>
        public void LoadDefault()
        {
            //Load parameters setting
            List<XElement> lstParamInit = xlTicket.Elements(psf + "ParameterInit").ToList();
            // LoadDefault rewrites xlTicket in place from driver properties named "default." plus
            // the local name. succeed records whether an integer or a string default was written
            // for the current parameter.
            bool succeed;
            // The parameters are copied to a list first because elements may be removed from
            // xlTicket inside the loop. Indexing the snapshot keeps every original element visited
            // even after one is detached.
            for (int i=0; i< lstParamInit.Count(); i++)
            {
                // The local name is the text after the first colon. For example,
                // "psk:JobCopiesAllDocuments" gives "JobCopiesAllDocuments". A name without a
                // colon makes IndexOf return -1, so the whole name is used.
                string paraName = lstParamInit[i].Attribute("name").Value;
                string rawParaName = paraName.Substring(paraName.IndexOf(':') + 1);

                // The devmode snapshot parameter is left exactly as the ticket provides it.
                if (rawParaName == "PageDevmodeSnapshot")
                {

                }
                else if (rawParaName.Contains("CopiesAllDocuments")) 
                {
                    //Load Copies setting from driver properties as the default value.
                    int defaultValue;
                    // Copies reads the fixed key "default.Copies", not a key built from the
                    // parameter name. If that read throws, the Value child is set to "1".
                    try
                    {
                        defaultValue = DriverPropertyBag.GetInt("default.Copies");
                        // SetElementValue creates the Value child when it is missing and replaces
                        // its content when it exists.
                        lstParamInit[i].SetElementValue(psf + "Value", defaultValue.ToString());
                    }
                    catch
                    {
                        //Keep the default one as xPS provided.
                        lstParamInit[i].SetElementValue(psf + "Value", "1");
                    }
                }
                else
                {
                    // Each remaining parameter is tried first as an integer and then as a string
                    // under the same key. Only when both reads throw is the parameter dropped.
                    succeed = false;
                    //Load the parameter setting from driver properties as the default value.
                    try
                    {
                        // For example, a parameter named "psk:JobNUpAllDocumentsContiguously"
                        // reads the key "default.JobNUpAllDocumentsContiguously".
                        int defaultValue = DriverPropertyBag.GetInt("default." + rawParaName);
                        lstParamInit[i].SetElementValue(psf + "Value", defaultValue.ToString());
                        succeed = true;
                    }
                    catch
                    {

                    }

                    if (!succeed)
                    {
                        try
                        {
                            // This fallback covers defaults whose GetInt call threw, and writes
                            // the string exactly as the driver returns it.
                            string defaultValue = DriverPropertyBag.GetString("default." + rawParaName);
                            lstParamInit[i].SetElementValue(psf + "Value", defaultValue);
                            succeed = true;
                        }
                        catch
                        {

                        }
                    }

                    // Remove detaches the element from xlTicket, so the ticket no longer carries a
                    // parameter without a driver default. The snapshot list still holds it, so the
                    // indices stay valid.
                    if (!succeed)  //read default failed, remove the setting
                        lstParamInit[i].Remove();
                }
            }

            //Load features setting
            List<XElement> lstFeature = xlTicket.Elements(psf + "Feature").ToList();
            // Features are also snapshotted to a list. Their Option children are swapped while the
            // loop runs.
            for(int i=0; i<lstFeature.Count(); i++)
            {
                string fullName = lstFeature[i].Attribute("name").Value;
                string rawFeatureName = fullName.Substring(fullName.IndexOf(':') + 1);
                // The key uses the local feature name. For example, "psk:PageMediaType" becomes
                // "default.PageMediaType".
                string key = "default." + rawFeatureName;
                // PagePoster and DocumentNUp store integer defaults that are matched against an
                // option's scored value. Every other feature stores an option name.
                if ((rawFeatureName != "PagePoster") && (rawFeatureName != "DocumentNUp"))
                {
                    string defaultValue =null;
                    //Load all features from driver properties as the default value.
                    try
                    {
                        // Page size is not read from the driver. It is NorthAmericaLetter when
                        // IsMetrics() returns false and ISOA4 when it returns true.
                        if (rawFeatureName == "PageMediaSize")
                        {
                            if (!IsMetrics())  //inches
                            {
                                defaultValue = "NorthAmericaLetter";
                            }
                            else
                            {
                                defaultValue = "ISOA4";
                            }
                        }
                        else
                            defaultValue = DriverPropertyBag.GetString(key);

                        //find node match the defaultvalue
                        XElement capsFeature = xlCaps.Elements(psf + "Feature").FirstOrDefault(node => node.Attribute("name").Value == fullName);
                        // The feature's option changes only when xlCaps has a feature with the
                        // same full name and that feature has an option matching the default.
                        // Otherwise the ticket's own option stays.
                        if (capsFeature != null)
                        {
                            // The option name carries a namespace prefix, so the part after it is
                            // compared, e.g. "psk:ISOA4" matches "ISOA4".
                            XElement capsFeatureOption = capsFeature.Elements(psf + "Option").FirstOrDefault(node => node.Attribute("name").Value.Split(':').Last() == defaultValue);
                            // All existing Option children are removed before the caps option is
                            // added, so the feature ends with exactly one option. The caps option
                            // still has a parent, so LINQ to XML adds a copy and xlCaps itself is
                            // left unchanged.
                            if (capsFeatureOption != null)
                            {
                                lstFeature[i].Elements(psf + "Option").Remove();
                                lstFeature[i].Add(capsFeatureOption);
                            }
                        }
                    }
                    catch
                    {
                        //Keep the default one provided in feature's option.
                    }
                }
                else
                {
                    int defaultValue;
                    try
                    {
                        // If the key is missing or not an integer, the catch leaves the ticket's
                        // current option in place.
                        defaultValue = DriverPropertyBag.GetInt(key);

                        // The caps feature is found by the same full-name match used for named
                        // defaults.
                        XElement capsFeature = xlCaps.Elements(psf + "Feature").FirstOrDefault(node => node.Attribute("name").Value == fullName);
                        if (capsFeature != null)
                        {
                            // Only the first ScoredProperty of each option is tested, and its
                            // Value joins all nested text. For example, a ScoredProperty holding a
                            // Value element with text "4" matches an integer default of 4.
                            XElement capOption = capsFeature.Elements(psf + "Option").FirstOrDefault(node => node.Element(psf + "ScoredProperty")!=null && node.Element(psf + "ScoredProperty").Value == defaultValue.ToString());
                            if (capOption != null)
                            {
                                // As in the named branch, the old options are cleared and a copy
                                // of the caps option becomes the feature's only option.
                                lstFeature[i].Elements(psf + "Option").Remove();
                                lstFeature[i].Add(capOption);
                            }
                        }

                    }
                    catch
                    {
                        //Keep the default one provided in feature's option.
                    }
                }
            }

        }
    }
}
