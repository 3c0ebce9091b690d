/*
 * Fills hidden combo boxes from the printer capabilities XML for N-up, page ranges, maximum
 * resolution and print quality, and keeps the N-up layout, presentation direction and preview zoom
 * in step when those selections change. It sets up the poster option, which resets N-up and
 * booklet layout when a poster mode is picked, and maps five job-storage radio buttons to option
 * positions 0 to 4 of the JobStorage feature helper. The job-storage description texts are loaded
 * from GPDStrings and can then be overridden from a UI resource file through LoadStringEx. Cover
 * and insert settings are read from the ticket XML into string fields, and addFeature replaces a
 * named Feature element in a ticket tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.Windows;
using System.Windows.Controls;
using IXVEVO.PrinterExtension.Types;
using IXVEVO.PrinterExtension.Helpers;
using System.ComponentModel;
using IXVEVO.PrinterExtension;
using System.Runtime.InteropServices;
using System.Management.Automation;

namespace PrinterExtensionDesktop
{
    public partial class DesktopPrintPreference : 
        System.Windows.Window, 
        INotifyPropertyChanged, 
        System.Windows.Markup.IComponentConnector
    {
        /// <summary>
        /// Fills four hidden combos (cboDummyNup, cboDummyptop, cboDummyMaxdpi, cboDummyResolution)
        /// from xlCaps, pairing each XML Option element by position with the Options list of the
        /// same-named feature helper. Each combo's Tag gets a localized label ending in a colon,
        /// and each item gets the option's DisplayName property as Content. Pairing by position
        /// assumes both lists hold the same options in the same order and count.
        /// </summary>
        private void InitInvisibleCombo()
        {
            // i walks FeatureNUp.Options in step with the XML option elements; i1, i2 and i3 do
            // the same for the later features.
            int i = 0;
            ComboBoxItem cboItem;

            // Initialize Invisible Combo with Nup options

            List<XElement> NupOptions = null;

            // List.Find returns null when no helper carries this feature name.
            PrintSchemaFeatureHelper FeatureNUp = PrintSchemaHelperSource.Features.Find(
                delegate(PrintSchemaFeatureHelper node)
                {
                    return node.FeatureName == "DocumentNUp";
                });

            // Capability features are matched on the qualified name from getQName; N-up and
            // quality use the psk prefix, while page ranges and max dpi use hp.
            XElement xlNUpOptions = xlCaps.Elements(psf + "Feature")
                .FirstOrDefault(node => node.Attribute("name").Value == getQName("DocumentNUp", psk));

            string strLabel;


            // When the capabilities lack the feature, the whole N-up block is skipped and
            // cboDummyNup keeps whatever items it already had.
            if (xlNUpOptions != null)
            {
                NupOptions = xlNUpOptions.Elements(psf + "Option").ToList();

                strLabel = GPDStrings.LoadString(true, "IDS_NUP");
                strLabel += ":";
                // The label is kept in the combo's Tag rather than being shown as an item.
                cboDummyNup.Tag = strLabel;

                // Clearing first keeps a repeated call from adding every option a second time.
                cboDummyNup.Items.Clear();

                if (NupOptions != null)
                {
                    foreach (XElement el in NupOptions)
                    {
                        cboItem = new ComboBoxItem();
                        // The N-up item Tag holds the helper's DisplayName, while the other three
                        // combos store the option Name.
                        cboItem.Tag = FeatureNUp.Options[i].DisplayName;
                        // Each option is expected to carry a DisplayName property, since .Value is
                        // read straight from the FirstOrDefault result.
                        cboItem.Content = el.Elements(psf + "Property")
                            .FirstOrDefault(node => node.Attribute("name").Value == getQName("DisplayName", psk)).Value;
                        cboItem.IsEnabled = true;
                        cboDummyNup.Items.Add(cboItem);

                        i++;
                    }
                }
            }


            // Initialize Invisible Combo with Pages to print options

            int i1 = 0;
            // Position of the item whose XML name matches the ticket's selected option; it stays 0
            // when nothing matches.
            int nSelectedIndexOfPageRanges = 0;

            List<XElement> PageRangesOptions = null;

            PrintSchemaFeatureHelper FeaturePageRanges = PrintSchemaHelperSource.Features.Find(
                delegate(PrintSchemaFeatureHelper node)
                {
                    return node.FeatureName == "DocumentPageRanges";
                });


            XElement xlPageRangesOptions = xlCaps.Elements(psf + "Feature")
                .FirstOrDefault(node => node.Attribute("name").Value == getQName("DocumentPageRanges", hp));

            string sPageRangesValue;

            if (xlPageRangesOptions != null)
            {
                PageRangesOptions = xlPageRangesOptions.Elements(psf + "Option").ToList();

                // The selected option's name is qualified the same way as the XML option names, so
                // the plain string compare further down can find it.
                sPageRangesValue = getQName(FeaturePageRanges.SelectedOption.Name, FeaturePageRanges.SelectedOption.XmlNamespace);


                strLabel = GPDStrings.LoadString(false, "IDS_PAGES_TO_PRINT");
                strLabel += ":";
                cboDummyptop.Tag = strLabel;

                cboDummyptop.Items.Clear();

                if (PageRangesOptions != null)
                {
                    foreach (XElement el in PageRangesOptions)
                    {
                        cboItem = new ComboBoxItem();
                        cboItem.Tag = FeaturePageRanges.Options[i1].Name;
                        cboItem.Content = el.Elements(psf + "Property")
                            .FirstOrDefault(node => node.Attribute("name").Value == getQName("DisplayName", psk)).Value;
                        cboItem.IsEnabled = true;
                        cboDummyptop.Items.Add(cboItem);

                        // Items.Count - 1 is the index of the item just added; a match on the
                        // third Option element gives 2.
                        if (el.Attribute("name").Value == sPageRangesValue)
                            nSelectedIndexOfPageRanges = cboDummyptop.Items.Count - 1;

                        i1++;
                    }
                }
                // The hidden page-range combo takes its index from the visible cboPagestoprint.
                cboDummyptop.SelectedIndex = cboPagestoprint.SelectedIndex;
            }

            // Initialize Invisible Combo with Printer Resolution options

            int i2 = 0;
            int nSelectedIndexOfMaxdpi = 0;
            List<XElement> HPMaxOptions = null;

            PrintSchemaFeatureHelper FeatureHPMaxdpi = PrintSchemaHelperSource.Features.Find(
                delegate(PrintSchemaFeatureHelper node)
                {
                    return node.FeatureName == "JobHPMaxDpi";
                });

            XElement xlHPMaxdpiOptions = xlCaps.Elements(psf + "Feature")
                .FirstOrDefault(node => node.Attribute("name").Value == getQName("JobHPMaxDpi", hp));

            string sMaxdpiValue;

            if (xlHPMaxdpiOptions != null)
            {
                HPMaxOptions = xlHPMaxdpiOptions.Elements(psf + "Option").ToList();

                // Qualified name of the currently selected max-dpi option, compared against each
                // Option's name attribute below.
                sMaxdpiValue = getQName(FeatureHPMaxdpi.SelectedOption.Name, FeatureHPMaxdpi.SelectedOption.XmlNamespace);


                strLabel = GPDStrings.LoadString(true, "IDS_MAXDPI");
                strLabel += ":";
                cboDummyMaxdpi.Tag = strLabel;

                cboDummyMaxdpi.Items.Clear();

                if (HPMaxOptions != null)
                {
                    foreach (XElement el in HPMaxOptions)
                    {
                        cboItem = new ComboBoxItem();
                        cboItem.Tag = FeatureHPMaxdpi.Options[i2].Name;
                        cboItem.Content = el.Elements(psf + "Property")
                            .FirstOrDefault(node => node.Attribute("name").Value == getQName("DisplayName", psk)).Value;
                        cboItem.IsEnabled = true;
                        cboDummyMaxdpi.Items.Add(cboItem);

                        if (el.Attribute("name").Value == sMaxdpiValue)
                            nSelectedIndexOfMaxdpi = cboDummyMaxdpi.Items.Count - 1;

                        i2++;
                    }
                }
                // Falls back to the first item (index 0) when no option matched the selection.
                cboDummyMaxdpi.SelectedIndex = nSelectedIndexOfMaxdpi;
            }

                // Initialize Invisible Combo with Print Quality options

                int i3 = 0;
                int nSelectedIndexOfQuality = 0;
                List<XElement> PageOutputOptions = null;

                PrintSchemaFeatureHelper FeaturePageOutputQuality = PrintSchemaHelperSource.Features.Find(
                    delegate(PrintSchemaFeatureHelper node)
                    {
                        return node.FeatureName == "PageOutputQuality";
                    });

                // Unlike the blocks above, the label, Clear and selection below run whether or not
                // the capability exists; only filling the items depends on it.
                XElement xlPageOutputOptions = xlCaps.Elements(psf + "Feature")
                    .FirstOrDefault(node => node.Attribute("name").Value == getQName("PageOutputQuality", psk));

                if (xlPageOutputOptions != null)
                    PageOutputOptions = xlPageOutputOptions.Elements(psf + "Option").ToList();

                // This reads FeaturePageOutputQuality.SelectedOption without a null check, so the
                // helper must contain PageOutputQuality.
                string sQualityValue = getQName(FeaturePageOutputQuality.SelectedOption.Name, FeaturePageOutputQuality.SelectedOption.XmlNamespace);
                string strQualityLabel = GPDStrings.LoadString(true, "IDS_PRINT_QUALITY");
                // Underscores, which WPF treats as access-key markers, are stripped so a label
                // such as "Print _Quality" reads "Print Quality".
                if (strQualityLabel.Contains("_"))
                {
                    strQualityLabel = strQualityLabel.Replace("_", "");
                }

                strQualityLabel += ":";
                cboDummyResolution.Tag = strQualityLabel;

                cboDummyResolution.Items.Clear();

                if (PageOutputOptions != null)
                {
                    foreach (XElement el in PageOutputOptions)
                    {
                        cboItem = new ComboBoxItem();
                        cboItem.Tag = FeaturePageOutputQuality.Options[i3].Name;
                        cboItem.Content = el.Elements(psf + "Property")
                            .FirstOrDefault(node => node.Attribute("name").Value == getQName("DisplayName", psk)).Value;
                        cboItem.IsEnabled = true;
                        cboDummyResolution.Items.Add(cboItem);

                        if (el.Attribute("name").Value == sQualityValue)
                            nSelectedIndexOfQuality = cboDummyResolution.Items.Count - 1;

                        i3++;
                    }
                }
                // Selects the matching quality option, or index 0 when none matched.
                cboDummyResolution.SelectedIndex = nSelectedIndexOfQuality;
        }

        /// <summary>
        /// While the 2-up layout combo is shown, layout index 0 maps to presentation direction 0
        /// and any other index maps to 2. The direction handler maps back through (index / 2) &amp;
        /// 1, giving 0 for 0 and 1 for 2, so the two handlers agree with each other.
        /// </summary>
        private void cbo2UpLayout_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (cbo2UpLayout.Visibility == Visibility.Visible)
            {
                if (cbo2UpLayout.SelectedIndex == 0)
                    cboJobPresentationDirection.SelectedIndex = 0;
                else
                    cboJobPresentationDirection.SelectedIndex = 2;
            }
        }

        /// <summary>
        /// Divisor for the preview zoom, chosen by pages per sheet. For example, 4-up gives 1.4 and
        /// 9-up gives 2.45; 16 and 25 share 4.0, and odd counts or any unlisted count give 1.0.
        /// </summary>
        double NUpFontSizeFactor(uint NUp)
        {
            switch (NUp)
            {
                case 1:
                    return 1.0;
                case 2:
                    return 1.2;
                case 3:
                    return 1.0;
                case 4:
                    return 1.4;
                case 5:
                    return 1.0;
                case 6:
                    return 2.0;
                case 7:
                    return 1.0;
                case 8:
                    return 2.2;
                case 9: 
                    return 2.45; 
                case 16:
                case 25:
                    return 4.0;
            }
            return 1.0;
        }


        private void cboJobPresentationDirection_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // The cast expects cboDocumentNUp to hold an IPrintSchemaNUpOption as its selected
            // item.
            var rSelectedOption = (IPrintSchemaNUpOption)cboDocumentNUp.SelectedItem; 

            double zoomRatio = 100;
            double fontFactor = NUpFontSizeFactor(rSelectedOption.PagesPerSheet);
            // Zoom percentage = 100 × border height ÷ (page grid height × factor). For example, a
            // border of 300, a grid of 500 and 4-up give 100 × 300 / (500 × 1.4) ≈ 42.86.
            zoomRatio = zoomRatio * boundingBorder.Height / (pageGrid.Height * fontFactor);
            // (index / 2) & 1 gives 0 for directions 0 and 1, 1 for 2 and 3, 0 again for 4 and 5,
            // and 1 for 6 and 7.
            cbo2UpLayout.SelectedIndex = ((cboJobPresentationDirection.SelectedIndex / 2) & 1) == 1 ? 1 : 0;

            // MarkFrameNo receives the computed zoom percentage.
            MarkFrameNo(zoomRatio);
        }

        public void InitPageScaling(bool bFillCombos = true)
        {
        }

        private void edZoom_TextChanged(object sender, TextChangedEventArgs e)
        {
        }


        private void edZoom_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        private void chkScaleToFit_Unchecked(object sender, RoutedEventArgs e)
        {
            // Both checking and unchecking scale-to-fit recompute the paper dimensions the same
            // way.
            adjustPaperDim();
        }

        private void chkScaleToFit_Checked(object sender, RoutedEventArgs e)
        {
            adjustPaperDim();
        }

        
        private void cboPrintDocumentOn_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }
        
        /// <summary>
        /// Runs only when the displayed ticket has a PagePoster feature. The group header comes
        /// from the capability's display name with the ampersand removed, and the combo is bound to
        /// the helper's options.
        /// </summary>
        public void InitPoster()
        {
            if(displayedPrintTicket.GetFeature("PagePoster") != null )
            {
                IPrintSchemaFeature schemaCapsFeature = displayedPrintTicket.GetCapabilities().GetFeature("PagePoster");

                groupPoster.Header = removeAmpersand(true, schemaCapsFeature.DisplayName);

                PrintSchemaFeatureHelper schemaFeaturePosterHelper =
                    PrintSchemaHelperSource.Features.Find(
                        delegate(PrintSchemaFeatureHelper node)
                        {
                            return node.FeatureName == "PagePoster";
                        });


                // Without a matching helper the header is still set, but the combo is left unbound
                // and unsubscribed.
                if (schemaFeaturePosterHelper == null)
                    return;


                cboPagePoster.SelectionChanged += new SelectionChangedEventHandler(cboPagePoster_SelectionChanged);
                cboPagePoster.ItemsSource = schemaFeaturePosterHelper.Options;
                // Setting SelectedItem after subscribing raises cboPagePoster_SelectionChanged, so
                // the N-up and booklet resets below also apply to the initial selection.
                cboPagePoster.SelectedItem = schemaFeaturePosterHelper.SelectedOption;
            }
        }

        /// <summary>
        /// Any poster option after the first (index 0) forces N-up to its first entry and turns a
        /// booklet layout back to index 0; displayPoster runs for every selection, including index
        /// 0.
        /// </summary>
        private void cboPagePoster_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Make Nup = None
            if( cboPagePoster.SelectedIndex > 0 )
            {
                if (cboDocumentNUp != null)
                    cboDocumentNUp.SelectedIndex = 0;

                // Make Booklet = Off
                if (cboBookletLayout != null)
                {
                    if (cboBookletLayout.SelectedItem != null)
                    {
                        ComboBoxItem item = cboBookletLayout.SelectedItem as ComboBoxItem;
                        if (item != null)
                        {
                            // Only the two booklet tags are reset, and Tag must be non-null for
                            // ToString.
                            if (item.Tag.ToString() ==  "Booklet" || item.Tag.ToString() == "JapaneseBooklet")
                                cboBookletLayout.SelectedIndex = 0;
                        }
                    }
                }
            }
            displayPoster();
        }

        /// <summary>
        /// Checks the radio at the position of the selected JobStorage option. The array order must
        /// match the hard-coded indices 0 to 4 in the five rdo*_Checked handlers. Checking a radio
        /// raises its Checked handler, which writes the same option back and refreshes the
        /// description and summary.
        /// </summary>
        public void InitJobStorageMode()
        {
            PrintSchemaFeatureHelper featureJobStorage = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "JobStorage");
            if (featureJobStorage != null)
            {
                // The same positions as the storage radio handlers use.
                RadioButton[] modes = { rdoJobStorageOff, rdoJobStorageProof, rdoJobStoragePersonal, rdoJobQuickCopy, rdoStoredJob };
                modes[featureJobStorage.Options.IndexOf(featureJobStorage.SelectedOption)].IsChecked = true;
            }
        }

        private void disable_enable_JobStorageTab()
        {
        }

        /// <summary>
        /// For the front cover, back cover, blank inserts and printed inserts, copies the Option
        /// name of each nested MediaSize, MediaType, InputBin and ExceptionUsage sub-feature into
        /// fields. This happens only when both the capabilities and the ticket contain the parent
        /// feature.
        /// </summary>
        private void InitSpecialPageVariables()
        {
            // Ticket features are taken once as a List so that List.Find can be used for each of
            // the four lookups.
            List<XElement> ticketFeatures = xlTicket.Elements(psf + "Feature").ToList();

            // Front cover

            XElement xlFrontCover = xlCaps.Elements(psf + "Feature")
                .FirstOrDefault(node => node.Attribute("name").Value == getQName("DocumentCoverFront", hp));

            if (xlFrontCover != null)
            {
                XElement xlFrontCoverTicket = ticketFeatures.Find(
                    node => node.Attribute("name").Value == getQName("DocumentCoverFront", hp));

                if (xlFrontCoverTicket != null)
                {
                    // Nested features with other names are ignored; a field whose sub-feature is
                    // absent keeps its previous value.
                    foreach (XElement el in xlFrontCoverTicket.Elements(psf + "Feature").ToList())
                    {
                        if (el.Attribute("name").Value == getQName("MediaSize", hp))
                            FrontCoverMediaSize = el.Element(psf + "Option").Attribute("name").Value;
                        else if (el.Attribute("name").Value == getQName("MediaType", hp))
                            FrontCoverMediaType = el.Element(psf + "Option").Attribute("name").Value;
                        else if (el.Attribute("name").Value == getQName("InputBin", hp))
                            FrontCoverInputBin = el.Element(psf + "Option").Attribute("name").Value;
                    }
                }
            }

            // Back cover

            XElement xlBackCover = xlCaps.Elements(psf + "Feature")
                .FirstOrDefault(node => node.Attribute("name").Value == getQName("DocumentCoverBack", hp));

            if (xlBackCover != null)
            {
                XElement xlBackCoverTicket = ticketFeatures.Find(
                    node => node.Attribute("name").Value == getQName("DocumentCoverBack", hp));

                if (xlBackCoverTicket != null)
                {
                    foreach (XElement el in xlBackCoverTicket.Elements(psf + "Feature").ToList())
                    {
                        if (el.Attribute("name").Value == getQName("MediaSize", hp))
                            BackCoverMediaSize = el.Element(psf + "Option").Attribute("name").Value;
                        else if (el.Attribute("name").Value == getQName("MediaType", hp))
                            BackCoverMediaType = el.Element(psf + "Option").Attribute("name").Value;
                        else if (el.Attribute("name").Value == getQName("InputBin", hp))
                            BackCoverInputBin = el.Element(psf + "Option").Attribute("name").Value;
                    }
                }
            }

            // Empty inserts

            XElement xlException = xlCaps.Elements(psf + "Feature")
                .FirstOrDefault(node => node.Attribute("name").Value == getQName("DocumentBlankSheetException1", hp));

            if (xlException != null)
            {
                XElement xlBlankSheetTicket = ticketFeatures.Find(
                    node => node.Attribute("name").Value == getQName("DocumentBlankSheetException1", hp));

                if (xlBlankSheetTicket != null)
                {
                    foreach (XElement el in xlBlankSheetTicket.Elements(psf + "Feature").ToList())
                    {
                        if (el.Attribute("name").Value == getQName("MediaSize", hp))
                            InsertsEmptyMediaSize = el.Element(psf + "Option").Attribute("name").Value;
                        else if (el.Attribute("name").Value == getQName("MediaType", hp))
                            InsertsEmptyMediaType = el.Element(psf + "Option").Attribute("name").Value;
                        else if (el.Attribute("name").Value == getQName("InputBin", hp))
                            InsertsEmptyInputBin = el.Element(psf + "Option").Attribute("name").Value;
                        else if (el.Attribute("name").Value == getQName("ExceptionUsage", hp))
                            InsertsEmptyExceptionUsage = el.Element(psf + "Option").Attribute("name").Value;
                    }

                    // The blank-insert page list comes from the DocumentExceptionPages1
                    // ParameterInit; if it is missing, the list becomes an empty string.
                    XElement xlPages = xlTicket.Elements(psf + "ParameterInit")
                        .FirstOrDefault(node => node.Attribute("name").Value == getQName("DocumentExceptionPages1", hp));

                    if (xlPages != null)
                        InsertEmptyPagesList = xlPages.Value;
                    else
                        InsertEmptyPagesList = "";
                }
                else
                {
                    // When the capability exists but the ticket lacks the feature, the page list
                    // and three fields are cleared to empty strings; InsertsEmptyInputBin keeps
                    // its previous value.
                    InsertEmptyPagesList = "";
                    InsertsEmptyMediaSize = InsertsEmptyMediaType = InsertsEmptyExceptionUsage = "";
                }
            }

            // Printed inserts

            xlException = xlCaps.Elements(psf + "Feature")
                .FirstOrDefault(node => node.Attribute("name").Value == getQName("DocumentMediaException1", hp));

            if (xlException != null)
            {
                XElement xlMediaExceptionTicket = ticketFeatures.Find(
                    node => node.Attribute("name").Value == getQName("DocumentMediaException1", hp));

                if (xlMediaExceptionTicket != null)
                {
                    foreach (XElement el in xlMediaExceptionTicket.Elements(psf + "Feature").ToList())
                    {
                        if (el.Attribute("name").Value == getQName("MediaSize", hp))
                            InsertsPrintMediaSize = el.Element(psf + "Option").Attribute("name").Value;
                        else if (el.Attribute("name").Value == getQName("MediaType", hp))
                            InsertsPrintMediaType = el.Element(psf + "Option").Attribute("name").Value;
                        else if (el.Attribute("name").Value == getQName("InputBin", hp))
                            InsertsPrintInputBin = el.Element(psf + "Option").Attribute("name").Value;
                        else if (el.Attribute("name").Value == getQName("ExceptionUsage", hp))
                            InsertsPrintExceptionUsage = el.Element(psf + "Option").Attribute("name").Value;
                    }

                    // Printed inserts take their page list from DocumentExceptionPages2, the
                    // counterpart of the blank-insert parameter.
                    XElement xlPages = xlTicket.Elements(psf + "ParameterInit")
                        .FirstOrDefault(node => node.Attribute("name").Value == getQName("DocumentExceptionPages2", hp));

                    if (xlPages != null)
                        InsertPrintPagesList = xlPages.Value;
                    else
                        InsertPrintPagesList = "";
                }
                else
                {
                    InsertPrintPagesList = "";
                    // As for blank inserts, the input-bin field is left unchanged in this branch.
                    InsertsPrintMediaSize = InsertsPrintMediaType = InsertsPrintExceptionUsage = "";
                }
            }

            // Runs after all four sections, whichever features were found.
            mark_unmark_listSpecialPages();
        }

        /// <summary>
        /// The five storage handlers differ only in the option index they write (Off 0, Proof 1,
        /// Personal 2, Quick copy 3, Stored 4), matching the modes array in InitJobStorageMode.
        /// </summary>
        private void rdoJobStorageOff_Checked(object sender, RoutedEventArgs e)
        {
            PrintSchemaFeatureHelper featureJobStorage = PrintSchemaHelperSource.Features.Find(
                delegate(PrintSchemaFeatureHelper node)
                {
                    return node.FeatureName == "JobStorage";
                });

            if (featureJobStorage != null)
            {
                featureJobStorage.SelectedOption = featureJobStorage.Options[0];
            }

            // By the time Checked fires, the radio's IsChecked is already true, so the description
            // picks this mode.
            Display_JobStorage_Description();
            UpdateSummary();
        }

        private void rdoJobStorageProof_Checked(object sender, RoutedEventArgs e)
        {
            PrintSchemaFeatureHelper featureJobStorage = PrintSchemaHelperSource.Features.Find(
                delegate(PrintSchemaFeatureHelper node)
                {
                    return node.FeatureName == "JobStorage";
                });

            if (featureJobStorage != null)
            {
                featureJobStorage.SelectedOption = featureJobStorage.Options[1];
            }

            Display_JobStorage_Description();
            UpdateSummary();
        }

        private void rdoJobStoragePersonal_Checked(object sender, RoutedEventArgs e)
        {
            PrintSchemaFeatureHelper featureJobStorage = PrintSchemaHelperSource.Features.Find(
                delegate(PrintSchemaFeatureHelper node)
                {
                    return node.FeatureName == "JobStorage";
                });

            if (featureJobStorage != null)
            {
                featureJobStorage.SelectedOption = featureJobStorage.Options[2];
            }

            Display_JobStorage_Description();
            UpdateSummary();
        }

        private void rdoJobQuickCopy_Checked(object sender, RoutedEventArgs e)
        {
            PrintSchemaFeatureHelper featureJobStorage = PrintSchemaHelperSource.Features.Find(
                delegate(PrintSchemaFeatureHelper node)
                {
                    return node.FeatureName == "JobStorage";
                });

            if (featureJobStorage != null)
            {
                featureJobStorage.SelectedOption = featureJobStorage.Options[3];
            }

            Display_JobStorage_Description();
            UpdateSummary();
        }

        private void rdoStoredJob_Checked(object sender, RoutedEventArgs e)
        {
            PrintSchemaFeatureHelper featureJobStorage = PrintSchemaHelperSource.Features.Find(
                delegate(PrintSchemaFeatureHelper node)
                {
                    return node.FeatureName == "JobStorage";
                });

            if (featureJobStorage != null)
            {
                featureJobStorage.SelectedOption = featureJobStorage.Options[4];
            }

            Display_JobStorage_Description();
            UpdateSummary();
        }

        /// <summary>
        /// Create the Long Strings from Resource Files for the JobStorage Tabs and Use them in Display...
        /// </summary>
        private void CreateLongStrings()
        {
            // Defaults come from GPDStrings; the block below may replace each one from the
            // driver's UI resource file.
            IDS_JOBR_OFF_String = GPDStrings.LoadString(false, "IDS_JOBR_OFF");
            IDS_JOBR_PROOF_String = GPDStrings.LoadString(false, "IDS_JOBR_PROOF");
            IDS_JOBSTORAGE_PERSOANL_PRIVATE_NONE_String = GPDStrings.LoadString(false, "IDS_JOBSTORAGE_PERSOANL_PRIVATE_NONE");
            IDS_JOBSTORAGE_PERSOANL_PRIVATE_PIN_String = GPDStrings.LoadString(false, "IDS_JOBSTORAGE_PERSOANL_PRIVATE_PIN");
            IDS_JOBSTORAGE_PERSOANL_PRIVATE_PASSWORD_String = GPDStrings.LoadString(false, "IDS_JOBSTORAGE_PERSOANL_PRIVATE_PASSWORD");
            IDS_JOBR_QUICK_COPY_String = GPDStrings.LoadString(false, "IDS_JOBR_QUICK_COPY");
            IDS_JOBR_STORED_String = GPDStrings.LoadString(false, "IDS_JOBR_STORED");
            IDS_JOBSTORAGE_STORED_PRIVATE_PIN_String = GPDStrings.LoadString(false, "IDS_JOBSTORAGE_STORED_PRIVATE_PIN");
            IDS_JOBSTORAGE_STORED_PRIVATE_PASSWORD_String = GPDStrings.LoadString(false, "IDS_JOBSTORAGE_STORED_PRIVATE_PASSWORD");

            int len;

            // An empty name means no override, and the GPDStrings texts stay.
            string uiResourceFile = "";

            if (DriverPropertyBag != null)
            {
                try
                {
                    // Any failure to read UIResource from the property bag is treated as having no
                    // resource file.
                    uiResourceFile = DriverPropertyBag.GetString("UIResource");
                }
                catch
                {
                    uiResourceFile = "";
                }
            }

            if (uiResourceFile != "")
            {
                // Each lookup uses a fresh 1024-character buffer, and only a positive returned
                // length replaces the default, so a missing id keeps the GPDStrings text.
                System.Text.StringBuilder str = new System.Text.StringBuilder(1024);
                len = LoadStringEx(uiResourceFile, 175, str, 1024);
                if (len > 0)
                    IDS_JOBR_OFF_String = str.ToString();

                str = new System.Text.StringBuilder(1024);
                len = LoadStringEx(uiResourceFile, 176, str, 1024);
                if (len > 0)
                    IDS_JOBR_PROOF_String = str.ToString();


                str = new System.Text.StringBuilder(1024);
                len = LoadStringEx(uiResourceFile, 7482, str, 1024);
                if (len > 0)
                    IDS_JOBSTORAGE_PERSOANL_PRIVATE_NONE_String = str.ToString();

                str = new System.Text.StringBuilder(1024);
                len = LoadStringEx(uiResourceFile, 7483, str, 1024);
                if (len > 0)
                    IDS_JOBSTORAGE_PERSOANL_PRIVATE_PIN_String = str.ToString();


                str = new System.Text.StringBuilder(1024);
                len = LoadStringEx(uiResourceFile, 7484, str, 1024);
                if (len > 0)
                    IDS_JOBSTORAGE_PERSOANL_PRIVATE_PASSWORD_String = str.ToString();

                str = new System.Text.StringBuilder(1024);
                len = LoadStringEx(uiResourceFile, 178, str, 1024);
                if (len > 0)
                    IDS_JOBR_QUICK_COPY_String = str.ToString();

                str = new System.Text.StringBuilder(1024);
                len = LoadStringEx(uiResourceFile, 179, str, 1024);
                if (len > 0)
                    IDS_JOBR_STORED_String = str.ToString();


                str = new System.Text.StringBuilder(1024);
                len = LoadStringEx(uiResourceFile, 7485, str, 1024);
                if (len > 0)
                    IDS_JOBSTORAGE_STORED_PRIVATE_PIN_String = str.ToString();


                str = new System.Text.StringBuilder(1024);
                len = LoadStringEx(uiResourceFile, 7486, str, 1024);
                if (len > 0)
                    IDS_JOBSTORAGE_STORED_PRIVATE_PASSWORD_String = str.ToString();
            }
        }

        /// <summary>
        /// Shows the description of the job-storage mode that is checked.
        /// </summary>
        private void Display_JobStorage_Description()
        {
            // Checked in the order proof, personal, quick copy, stored; when none of these is
            // checked, the off text is shown. Personal mode shows the _NONE variant.
            if (rdoJobStorageProof.IsChecked == true)
                txtJobStorageDescription.Text = IDS_JOBR_PROOF_String;
            else if (rdoJobStoragePersonal.IsChecked == true)
                txtJobStorageDescription.Text = IDS_JOBSTORAGE_PERSOANL_PRIVATE_NONE_String;
            else if (rdoJobQuickCopy.IsChecked == true)
                txtJobStorageDescription.Text = IDS_JOBR_QUICK_COPY_String;
            else if (rdoStoredJob.IsChecked == true)
                txtJobStorageDescription.Text = IDS_JOBR_STORED_String;
            else
                txtJobStorageDescription.Text = IDS_JOBR_OFF_String;
        }

        public void InitJobStorageUserName()
        {
        }

        private void rdoUserName_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void rdoCustomUserName_Checked(object sender, RoutedEventArgs e)
        {
        }

        public void InitJobStorageJobName()
        {
        }

        private void edJobName_TextChanged(object sender, TextChangedEventArgs e)
        {
        }



        private void rdoAutomatic_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void rdoCustomJobName_Checked(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Removes every child Feature whose name attribute exactly equals featureName, then
        /// appends a fresh Feature, with one Option when optionName is given, and returns it so
        /// callers can nest more content. Names are compared as plain strings, so callers pass the
        /// same qualified form (for example getQName output) as the ticket uses.
        /// </summary>
        public XElement addFeature(XElement parent, string featureName, string optionName = null)
        {
            // Remove all features with the specified name
            List<XElement> features = parent.Elements(psf + "Feature").ToList();
            // The features were copied into a List first, so removing elements does not disturb
            // the enumeration.
            foreach (XElement f in features)
                if (f.Attribute("name").Value == featureName)
                    f.Remove();

            var element = new XElement(psf + "Feature");
            element.SetAttributeValue("name", featureName);
            if (optionName != null)
            {
                var option = new XElement(psf + "Option");
                option.SetAttributeValue("name", optionName);
                element.Add(option);
            }

            // The replacement is appended after the parent's existing children, so it does not
            // take the removed feature's position.
            parent.Add(element);

            return element;
        }
    }
}
