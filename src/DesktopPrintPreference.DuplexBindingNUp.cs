/*
 * Keeps the print-preferences window's duplex, booklet and pages-per-sheet controls in step with
 * the print schema features and with the matching controls on the shortcuts tab. InitBinding and
 * InitNUp fill the booklet, pages-per-sheet, page-order and border controls from their features
 * and attach the change handlers. After that, the checkbox and combo handlers write the user's
 * choice back into the feature's SelectedOption, copy it to the shortcut-tab twin, then call
 * changeDuplexDisplay, enable_disable_PrintOnBothSides, UpdateSummary and adjustLayoutGrids to
 * refresh enabled states and captions. Feature lookups run again on each call by FeatureName, so a
 * missing feature simply skips that part of the work.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.ComponentModel;
using System.IO.Packaging;
using System.Security.RightsManagement;
using System.Security.AccessControl;
using System.Resources;
using IXVEVO.PrinterExtension.Helpers;
using Microsoft.Win32;
using IXVEVO.PrinterExtension.Types;
using System.Xml.Linq;
using System.Security.Principal;
using System.Windows.Media.Media3D;
using System.Windows.Threading;

namespace PrinterExtensionDesktop
{
	public partial class DesktopPrintPreference : System.Windows.Window, System.ComponentModel.INotifyPropertyChanged

	{
        /// <summary>
        /// Sets the both-sides caption (manual or automatic) and which duplex-related controls are
        /// enabled, from three inputs: whether duplex hardware is installed, whether the queue is
        /// shared, and whether the printer's capabilities or the selected paper call for manual
        /// duplex. If no duplex unit is installed, no manual-both-sides feature exists, the
        /// capability is absent and the queue is not shared, no control is touched.
        /// </summary>
        void changeDuplexDisplay()
        {
            PrintSchemaFeatureHelper pshDuplexManuallyBothSides = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "JobHPPrintOnBothSidesManually");
            PrintSchemaFeatureHelper docMargins = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "DocumentMargins");
            // The capability is looked up in the printer capabilities XML, not in the schema
            // helper, so its presence alone pushes the uninstalled-duplex branch into forcing
            // one-sided output.
            XElement manualFeature = xlCaps.Elements(psf + "Feature")
                .FirstOrDefault(node => node.Attribute("name").Value == getQName("JobHPManualDuplexSupport", hp));

            // Set by substring match: noDuplexPaperSize and noDuplexPaperType are strings searched
            // for the selected item's Tag. An empty string means no restriction and leaves the
            // flag false. Size and type are OR-ed, so a match on either one chooses the manual
            // caption.
            bool showManualDuplex = false; // must have specific paper type/size
            bool shared = IsSharedPrinter(PrinterQueue);

            if (noDuplexPaperSize != "") {
                ComboBoxItem cboChoice = cboPageMediaSize.SelectedItem as ComboBoxItem;
                if (cboChoice != null) { showManualDuplex = noDuplexPaperSize.Contains(cboChoice.Tag.ToString()); }
            }
            if (noDuplexPaperType != "") {
                ComboBoxItem cboChoice = cboPageMediaType.SelectedItem as ComboBoxItem;
                if (cboChoice != null) { showManualDuplex |= noDuplexPaperType.Contains(cboChoice.Tag.ToString()); }
            }

            if (duplexInstalled == "Installed")
            {
                // On shared queues this only ever enables the shortcut duplex controls; the
                // uninstalled branch below disables them for shared queues.
                if (shared) { lblSCPrintOnBothSides.IsEnabled = cboSCPrintOnBothSides.IsEnabled = true; }
                if (showManualDuplex && pshDuplexManuallyBothSides != null) {
                    chkPrintOnBothSides.Content = GPDStrings.LoadString(true, "IDS_DUPLEX_MANUAL");
                    lblSCPrintOnBothSides.Content = GPDStrings.LoadString(true, "IDS_DUPLEX_MANUAL");
                } else {
                    chkPrintOnBothSides.Content = GPDStrings.LoadString(true, "IDS_DUPLEX_AUTO");
                    lblSCPrintOnBothSides.Content = GPDStrings.LoadString(true, "IDS_DUPLEX_AUTO");
                }

                // Flip pages only makes sense when two-sided is on and booklet is off (index 0).
                // In every other case Preserve Layout is put back to its first entry and locked,
                // so a leftover value can't stay in effect.
                if (chkPrintOnBothSides.IsChecked == true && cboBookletLayout.SelectedIndex == 0)
                {
                    chkFlipPagesUp.IsEnabled = true;
                    chkFlipPagesUp.Foreground = Brushes.Black;
                    if (docMargins != null) cboPreserveLayout.IsEnabled = true;
                }
                else
                {
                    chkFlipPagesUp.IsEnabled = false;
                    chkFlipPagesUp.Foreground = Brushes.Gray;
                    if (docMargins != null)
                    {
                        cboPreserveLayout.SelectedIndex = 0;
                        cboPreserveLayout.IsEnabled = false;
                    }
                }
            }
            else
            {
                // Manual duplex done through the driver's own feature: with no hardware, no
                // capability entry and a non-shared queue, the second option of that feature is
                // selected every time this runs.
                if (pshDuplexManuallyBothSides != null && manualFeature == null && duplexInstalled != "Installed" && !shared)
                {
                    chkPrintOnBothSides.Content = GPDStrings.LoadString(true, "IDS_DUPLEX_MANUAL");
                    lblSCPrintOnBothSides.Content = GPDStrings.LoadString(true, "IDS_DUPLEX_MANUAL");
                    pshDuplexManuallyBothSides.SelectedOption = pshDuplexManuallyBothSides.Options[1];
                    if (chkPrintOnBothSides.IsChecked == true && cboBookletLayout.SelectedIndex == 0)
                    {
                        chkFlipPagesUp.Foreground = Brushes.Black;
                        chkFlipPagesUp.IsEnabled = true;
                    }
                    else
                    {
                        chkFlipPagesUp.Foreground = Brushes.Gray;
                        chkFlipPagesUp.IsEnabled = false;
                    }
                    if (docMargins != null)
                    {
                        cboPreserveLayout.SelectedIndex = 0;
                        cboPreserveLayout.IsEnabled = false;
                    }
                }
                else if (manualFeature != null || shared)
                {
                    chkPrintOnBothSides.Content = GPDStrings.LoadString(true, "IDS_DUPLEX_MANUAL");
                    lblSCPrintOnBothSides.Content = GPDStrings.LoadString(true, "IDS_DUPLEX_MANUAL");
                    chkPrintOnBothSides.IsEnabled = false;
                    chkPrintOnBothSides.Foreground = Brushes.Gray;
                    cboSCPrintOnBothSides.IsEnabled = false;
                    cboSCPrintOnBothSides.SelectedIndex = cboPrintOnBothSides.SelectedIndex = 0;
                    chkPrintOnBothSides.IsChecked = false;
                    chkFlipPagesUp.IsEnabled = false;
                    chkFlipPagesUp.Foreground = Brushes.Gray;
                    if (docMargins != null)
                    {
                        cboPreserveLayout.SelectedIndex = 0;
                        cboPreserveLayout.IsEnabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// Maps the two checkboxes to an option index of the contiguous-duplex feature: both sides
        /// plus flip gives 2, both sides alone gives 1, anything else gives 0. For example, flip
        /// checked with both sides unchecked still gives 0. The shortcut combo is then set to the
        /// entry whose text matches the main combo item at that index, ignoring ampersand
        /// access-key markers.
        /// </summary>
        private void chkFlipPagesUp_CheckedUnchecked(object sender, RoutedEventArgs e)
        {
            PrintSchemaFeatureHelper PshJobDuplexAllDocumentsContiguously = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "JobDuplexAllDocumentsContiguously");
            int index = 0;

            if (PshJobDuplexAllDocumentsContiguously != null)
            {
                if (chkFlipPagesUp.IsChecked == true && chkPrintOnBothSides.IsChecked == true)
                    index = 2;
                else if (chkFlipPagesUp.IsChecked == false && chkPrintOnBothSides.IsChecked == true)
                    index = 1;
                else
                    index = 0;

                PshJobDuplexAllDocumentsContiguously.SelectedOption = PshJobDuplexAllDocumentsContiguously.Options[index];
                int i = 0;
                // If nothing matches, or the shortcut combo is empty, i stays 0, so the shortcut
                // tab falls back to its first entry.
                if (cboSCPrintOnBothSides.Items.Count > 0)
                {
                    for (int j = 0; j < cboSCPrintOnBothSides.Items.Count; j++)
                    {
                        if (((ComboBoxItem)cboSCPrintOnBothSides.Items[j]).Content.ToString() == removeAmpersand(false, ((ComboBoxItem)cboPrintOnBothSides.Items[index]).Content.ToString()))
                        {
                            i = j;
                            break;
                        }
                    }
                }
                cboSCPrintOnBothSides.SelectedIndex = i;
            }

            // Runs even when the feature is missing, so the summary text always reflects the
            // checkbox change.
            UpdateSummary();
        }

        /// <summary>
        /// Same index mapping as the flip handler. It then also pushes the choice into the main
        /// combo, refreshes the duplex display and controls, and sets Preserve Layout to its second
        /// entry when two-sided is on and to its first when it is off.
        /// </summary>
        private void chkPrintOnBothSides_CheckedUnchecked(object sender, RoutedEventArgs e)
        {
            PrintSchemaFeatureHelper PshJobDuplexAllDocumentsContiguously = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "JobDuplexAllDocumentsContiguously");
            int index = 0;
            if (PshJobDuplexAllDocumentsContiguously != null)
            {
                if ((chkFlipPagesUp.IsChecked == true) && (chkPrintOnBothSides.IsChecked == true))
                    index = 2;
                else if ((chkFlipPagesUp.IsChecked == false) && (chkPrintOnBothSides.IsChecked == true))
                    index = 1;
                else
                    index = 0;
                PshJobDuplexAllDocumentsContiguously.SelectedOption = PshJobDuplexAllDocumentsContiguously.Options[index];
                bool matched = false;
                int i = 0;
                if (cboSCPrintOnBothSides.Items.Count > 0)
                {
                    for (i = 0; i < cboSCPrintOnBothSides.Items.Count; i++)
                    {
                        if (((ComboBoxItem)cboSCPrintOnBothSides.Items[i]).Content.ToString() == removeAmpersand(false, ((ComboBoxItem)cboPrintOnBothSides.Items[index]).Content.ToString()))
                        {
                            matched = true;
                            break;
                        }
                    }
                }
                // When the shortcut tab has no entry with the same text, the main combo takes the
                // index and the shortcut list goes back to its first entry. On a match, the
                // shortcut combo is set to index (not to the matched position i).
                if (!matched)
                {
                    cboPrintOnBothSides.SelectedIndex = index;
                    listPrintingShortcuts.SelectedIndex = 0;
                }
                else { cboSCPrintOnBothSides.SelectedIndex = index; }
                // The order matters: enable_disable_PrintOnBothSides reads the shortcut combo's
                // selection set just above, and changeDuplexDisplay must have refreshed the
                // enabled states before Preserve Layout is finally set.
                changeDuplexDisplay();
                enable_disable_PrintOnBothSides();

                if (chkPrintOnBothSides.IsChecked == true)
                    cboPreserveLayout.SelectedIndex = 1;
                else if (chkPrintOnBothSides.IsChecked == false)  
                    cboPreserveLayout.SelectedIndex = 0;
            }

            UpdateSummary();
        }

        /// <summary>
        /// Works backward from the shortcut-tab duplex selection. It finds the main combo entry
        /// with the same text (ampersands removed) and applies that entry's position as 0 =
        /// one-sided, 1 = long edge, 2 = short edge to the checkboxes, booklet combo and main
        /// combo. With no shortcut items or no match, j stays 0 and one-sided settings are applied.
        /// Any position above 2 changes nothing before the grids are re-laid out.
        /// </summary>
        private void enable_disable_PrintOnBothSides()
        {
            int j = 0;

            if (cboSCPrintOnBothSides.Items.Count > 0)
            {
                for (int i = 0; i < cboPrintOnBothSides.Items.Count; i++)
                {
                    if (removeAmpersand(false, ((ComboBoxItem)cboPrintOnBothSides.Items[i]).Content.ToString()) == ((ComboBoxItem)cboSCPrintOnBothSides.Items[cboSCPrintOnBothSides.SelectedIndex]).Content.ToString())
                    {
                        j = i;
                        break;
                    }
                }
            }

            switch (j)
            {
                // One-sided: booklet needs duplex, so booklet is reset to Off and locked.
                case 0:     // none   
                    chkPrintOnBothSides.IsChecked = false;
                    chkFlipPagesUp.IsChecked = false;
                    lblBookletLayout.IsEnabled = false;
                    cboBookletLayout.IsEnabled = false;
                    cboBookletLayout.Foreground = Brushes.Gray;
                    cboBookletLayout.SelectedIndex = 0;
                    cboPrintOnBothSides.SelectedIndex = 0;
                    break;
                case 1:     // long-edge
                    chkPrintOnBothSides.IsChecked = true;
                    chkPrintOnBothSides.IsEnabled = true;
                    chkFlipPagesUp.IsChecked = false;
                    cboBookletLayout.IsEnabled = true;
                    cboBookletLayout.Foreground = Brushes.Black;
                    // When a booklet layout is chosen, flip pages stays locked; the booklet
                    // handler sets it from the orientation.
                    if (cboBookletLayout.SelectedIndex > 0)
                    {
                        chkFlipPagesUp.IsEnabled = false;
                        chkFlipPagesUp.Foreground = Brushes.Gray;
                    }
                    else
                    {
                        chkFlipPagesUp.IsEnabled = true;
                        chkFlipPagesUp.Foreground = Brushes.Black;
                    }
                    lblBookletLayout.IsEnabled = true;
                    cboPrintOnBothSides.SelectedIndex = 1;
                    break;
                case 2:     // short-edge
                    chkPrintOnBothSides.IsChecked = true;
                    chkFlipPagesUp.IsChecked = true;
                    chkPrintOnBothSides.IsEnabled = true;
                    cboBookletLayout.IsEnabled = true;
                    cboBookletLayout.Foreground = Brushes.Black;
                    if (cboBookletLayout.SelectedIndex > 0)
                    {
                        chkFlipPagesUp.IsEnabled = false;
                        chkFlipPagesUp.Foreground = Brushes.Gray;
                    }
                    else
                    {
                        chkFlipPagesUp.IsEnabled = true;
                        chkFlipPagesUp.Foreground = Brushes.Black;
                    }
                    lblBookletLayout.IsEnabled = true;
                    cboPrintOnBothSides.SelectedIndex = 2;
                    break;
            } // switch

            adjustLayoutGrids();
        }

        /// <summary>
        /// Sets the shortcut-tab duplex entry and both checkboxes from the main duplex combo's Tag.
        /// For some pairs of orientation and pages per sheet the edge is swapped. Pages per sheet
        /// defaults to 1 when the N-up combo is missing or has no selection.
        /// </summary>
        private void duplex_shortcuts_settings()
        {
            int nPagesPerSheet = 1;      

            if (cboDocumentNUp != null)
            {
                if (cboDocumentNUp.SelectedItem != null)
                {
                    IPrintSchemaNUpOption option = (IPrintSchemaNUpOption)cboDocumentNUp.SelectedItem;
                    nPagesPerSheet = (int)option.PagesPerSheet;
                }
            }

            ComboBoxItem cboSel = cboPrintOnBothSides.SelectedItem as ComboBoxItem;
            if (cboSel != null)
            {
                switch (cboSel.Tag.ToString())
                {
                    case "OneSided":
                        cboSCPrintOnBothSides.SelectedIndex = 0;
                        chkPrintOnBothSides.IsChecked = false;
                        chkFlipPagesUp.IsChecked = false;
                        break;
                    case "TwoSidedLongEdge":
                        // Portrait with 2, 6 or 8 pages per sheet, or landscape with 1, 4, 9 or
                        // 16, shows the other edge. For example, portrait 2-up with
                        // TwoSidedLongEdge selects shortcut entry 2 and checks flip. Portrait 4-up
                        // keeps entry 1 with flip unchecked.
                        if ((rdoPortrait.IsChecked == true && (nPagesPerSheet == 2 || nPagesPerSheet == 6 || nPagesPerSheet == 8)) ||
                            (rdoLandscape.IsChecked == true && (nPagesPerSheet == 1 || nPagesPerSheet == 4 || nPagesPerSheet == 9 || nPagesPerSheet == 16)))
                        {
                            cboSCPrintOnBothSides.SelectedIndex = 2;
                            chkPrintOnBothSides.IsChecked = true;
                            chkFlipPagesUp.IsChecked = true;
                        }
                        else
                        {
                            cboSCPrintOnBothSides.SelectedIndex = 1;
                            chkPrintOnBothSides.IsChecked = true;
                            chkFlipPagesUp.IsChecked = false;
                        }
                        break;

                    case "TwoSidedShortEdge":
                        // The mirror of the long-edge case: the same orientation and
                        // pages-per-sheet pairs map short edge to shortcut entry 1 with flip
                        // unchecked.
                        if ((rdoPortrait.IsChecked == true && (nPagesPerSheet == 2 || nPagesPerSheet == 6 || nPagesPerSheet == 8)) ||
                                    (rdoLandscape.IsChecked == true && (nPagesPerSheet == 1 || nPagesPerSheet == 4 || nPagesPerSheet == 9 || nPagesPerSheet == 16)))
                        {
                            cboSCPrintOnBothSides.SelectedIndex = 1;
                            chkPrintOnBothSides.IsChecked = true;
                            chkFlipPagesUp.IsChecked = false;
                        }
                        else
                        {
                            cboSCPrintOnBothSides.SelectedIndex = 2;
                            chkPrintOnBothSides.IsChecked = true;
                            chkFlipPagesUp.IsChecked = true;
                        }
                        break;

                    // Any Tag other than the three known names is treated as one-sided.
                    default:
                        cboSCPrintOnBothSides.SelectedIndex = 0;
                        chkPrintOnBothSides.IsChecked = false;
                        chkFlipPagesUp.IsChecked = false;
                        break;
                }// switch
            }

        }

        /// <summary>
        /// Fills both booklet combos from the DocumentBinding feature. It assumes options 0, 1 and
        /// 2 are off, left edge and right edge, so the feature needs at least three options. It
        /// then selects the feature's current option. With bFillCombo false, only that selection
        /// step runs, for re-syncing after feature values change.
        /// </summary>
        public void InitBinding(bool bFillCombo = true)
        {
            PrintSchemaFeatureHelper Binding = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "DocumentBinding");
            if (Binding == null) return;
            if (bFillCombo)
            {
                cboBookletLayout.Items.Clear();
                // The combo's Tag holds a caption built from a resource string plus a trailing
                // colon, not an option name.
                cboBookletLayout.Tag = GPDStrings.LoadString(true, "IDS_HPBOOKLET");
                cboBookletLayout.Tag += ":";

                ComboBoxItem cbItem = new ComboBoxItem();
                cbItem.Tag = Binding.Options[0].Name;
                cbItem.Content = GPDStrings.LoadString(false, "IDS_OFF");
                cboBookletLayout.Items.Add(cbItem);

                cbItem = new ComboBoxItem();
                cbItem.Tag = Binding.Options[1].Name;
                cbItem.Content = GPDStrings.LoadString(false, "IDS_BOOKLET_PRINTING_LEFT_EDGE");
                cboBookletLayout.Items.Add(cbItem);

                cbItem = new ComboBoxItem();
                cbItem.Tag = Binding.Options[2].Name;
                cbItem.Content = GPDStrings.LoadString(false, "IDS_BOOKLET_PRINTING_RIGHT_EDGE");
                cboBookletLayout.Items.Add(cbItem);

                cboSCBookletLayout.Items.Clear();
                cbItem = new ComboBoxItem();
                cbItem.Tag = Binding.Options[0].Name;
                cbItem.Content = GPDStrings.LoadString(false, "IDS_OFF");
                cboSCBookletLayout.Items.Add(cbItem);

                cbItem = new ComboBoxItem();
                cbItem.Tag = Binding.Options[1].Name;
                cbItem.Content = GPDStrings.LoadString(false, "IDS_BOOKLET_PRINTING_LEFT_EDGE");
                cboSCBookletLayout.Items.Add(cbItem);

                cbItem = new ComboBoxItem();
                cbItem.Tag = Binding.Options[2].Name;
                cbItem.Content = GPDStrings.LoadString(false, "IDS_BOOKLET_PRINTING_RIGHT_EDGE");
                cboSCBookletLayout.Items.Add(cbItem);

                // The handlers are attached only after both combos are filled, so adding items
                // doesn't run them. Each call with bFillCombo true attaches them again.
                cboBookletLayout.SelectionChanged += cboBookletLayout_SelectionChanged;
                cboSCBookletLayout.SelectionChanged += cboSCBookletLayout_SelectionChanged;
            }
            for (int i = 0; i < Binding.Options.Count(); i++)
            {
                if (Binding.Options[i].Selected)
                {
                    // Changing SelectedIndex raises SelectionChanged, which runs the handler. When
                    // the index already matches, no event would fire, so the handler is called
                    // directly with null arguments to still apply its side effects to the N-up and
                    // flip controls.
                    if (cboBookletLayout.SelectedIndex != i)
                    {
                        cboBookletLayout.SelectedIndex = i;
                        cboSCBookletLayout.SelectedIndex = i;
                    }
                    else
                    {
                        cboBookletLayout_SelectionChanged(null, null);
                    }
                }
            }
        }

        /// <summary>
        /// Copies the shortcut-tab choice to the main combo. The main handler copies its index
        /// back, and because that index is now equal, no further SelectionChanged fires and the
        /// round trip stops.
        /// </summary>
        private void cboSCBookletLayout_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            cboBookletLayout.SelectedIndex = cboSCBookletLayout.SelectedIndex;
        }

        /// <summary>
        /// Writes the booklet choice into DocumentBinding and locks or unlocks the controls that
        /// conflict with booklet printing. Any booklet layout forces the shortcut pages-per-sheet
        /// to its second entry. It also sets flip pages from orientation (unchecked for portrait,
        /// checked for landscape) and resets page order.
        /// </summary>
        private void cboBookletLayout_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            PrintSchemaFeatureHelper Binding = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "DocumentBinding");
            if (Binding != null)
            {
                if (cboBookletLayout.SelectedIndex > 0)
                {
                    Binding.SelectedOption = Binding.Options[cboBookletLayout.SelectedIndex];
                    // The N-up handler is detached around these changes so that changes to the
                    // pages-per-sheet and related controls here don't run it. It is attached again
                    // at the end of the block.
                    cboDocumentNUp.SelectionChanged -= cboDocumentNUp_SelectionChanged;
                    cboSCDocumentNUp.SelectedIndex = 1;
                    cboDocumentNUp.IsEnabled = false;
                    cboDocumentNUp.Foreground = Brushes.Gray;
                    lblPagesPerSheet.IsEnabled = false;
                    if (rdoPortrait.IsChecked == true)
                        chkFlipPagesUp.IsChecked = false;
                    else
                        chkFlipPagesUp.IsChecked = true;    // landscape
                    chkFlipPagesUp.IsEnabled = false;
                    chkFlipPagesUp.Foreground = Brushes.Gray;
                    chkNUpBorders.IsEnabled = true;
                    chkNUpBorders.Foreground = Brushes.Black;
                    txtNUpLayout.IsEnabled = false;
                    txtNUpLayout.Foreground = Brushes.Gray;
                    cboJobPresentationDirection.Foreground = Brushes.Gray;
                    cboJobPresentationDirection.IsEnabled = false;
                    cboJobPresentationDirection.SelectedIndex = 0;
                    cboDocumentNUp.SelectionChanged += cboDocumentNUp_SelectionChanged;
                }
                else
                {
                    // Reached for Off and also for no selection (-1). The feature and the shortcut
                    // pages-per-sheet are only reset when option 0 is not already selected, which
                    // avoids redundant writes.
                    if (!Binding.Options[0].Selected)
                    {
                        Binding.SelectedOption = Binding.Options[0];
                        cboSCDocumentNUp.SelectedIndex = 0;
                    }
                    // A null (indeterminate) IsChecked matches neither test and leaves the N-up
                    // controls as they are.
                    if (chkPrintOnBothSides.IsChecked == true)
                    {
                        chkFlipPagesUp.IsEnabled = true;
                        chkFlipPagesUp.Foreground = Brushes.Black;
                        cboDocumentNUp.IsEnabled = true;
                        lblPagesPerSheet.IsEnabled = true;
                        cboDocumentNUp.Foreground = Brushes.Black;
                    }
                    if (chkPrintOnBothSides.IsChecked == false)
                    {
                        cboDocumentNUp.IsEnabled = true;
                        lblPagesPerSheet.IsEnabled = true;
                        cboDocumentNUp.Foreground = Brushes.Black;
                    }
                }
            }
            UpdateSummary();
            adjustLayoutGrids();
            // Always mirrored back last, so the shortcut tab matches even when this method was
            // called directly.
            cboSCBookletLayout.SelectedIndex = cboBookletLayout.SelectedIndex;
        }

        /// <summary>
        /// Binds the pages-per-sheet, page-order and border controls to their schema features, in
        /// that order. Each missing feature returns early, which also skips the features after it.
        /// The main N-up and border handlers are attached after the initial selection is set, so
        /// startup doesn't run them. The page-order and 2-up handlers are attached before, so they
        /// do run once.
        /// </summary>
        public void InitNUp()
        {
            PrintSchemaFeatureHelper featHelper = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "DocumentNUp");
            if (featHelper == null) return;

            lblPagesPerSheet.Content = GPDStrings.LoadString(true, "IDS_PAGES_PER_SHEET_HK");
            // The combo holds the option objects themselves, which duplex_shortcuts_settings later
            // casts to IPrintSchemaNUpOption to read PagesPerSheet.
            cboDocumentNUp.ItemsSource = featHelper.Options;
            cboDocumentNUp.SelectedItem = featHelper.SelectedOption;
            // Runs before the handler is attached, and cboDummyNup copies the index only after the
            // initial selection is in place.
            InitInvisibleCombo();
            cboDocumentNUp.SelectionChanged += cboDocumentNUp_SelectionChanged;
            cboDummyNup.SelectedIndex = cboDocumentNUp.SelectedIndex;
            AddNupOnPS(cboSCDocumentNUp);

            // Index 0 is the first N-up option. Borders and page order are locked and reset for
            // it, and enabled for every other option.
            if (cboDocumentNUp.SelectedIndex == 0)
            {
                chkNUpBorders.IsEnabled = false;
                chkNUpBorders.Foreground = Brushes.Gray;
                cboJobPresentationDirection.SelectedIndex = 0;
                cboJobPresentationDirection.IsEnabled = false;
                cboJobPresentationDirection.Foreground = Brushes.Gray;
            }
            else
            {
                chkNUpBorders.IsEnabled = true;
                chkNUpBorders.Foreground = Brushes.Black;
                cboJobPresentationDirection.IsEnabled = true;
                cboJobPresentationDirection.Foreground = Brushes.Black;
                txtNUpLayout.Foreground = Brushes.Black;
            }

            featHelper = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "JobPresentationDirection");
            if (featHelper == null) return;

            txtNUpLayout.Content = GPDStrings.LoadString(true, "IDS_PAGESPERSHEET_LAYOUT");
            txtNUpLayout.Content += ":";
            cboJobPresentationDirection.ItemsSource = featHelper.Options;
            cboJobPresentationDirection.SelectionChanged += cboJobPresentationDirection_SelectionChanged;
            cboJobPresentationDirection.SelectedItem = featHelper.SelectedOption;

            cbo2UpLayout.Items.Add(GPDStrings.LoadString(false, "IDS_RIGHT_DOWN"));
            cbo2UpLayout.Items.Add(GPDStrings.LoadString(false, "IDS_LEFT_DOWN"));
            cbo2UpLayout.SelectionChanged += cbo2UpLayout_SelectionChanged;
            // The 2-up layout is taken from bit 1 of the page-order index: for example, page order
            // indexes 0 and 1 give 0, 2 and 3 give 1, 4 and 5 give 0 again.
            cbo2UpLayout.SelectedIndex = (cboJobPresentationDirection.SelectedIndex / 2) & 1;

            featHelper = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "JobNUpBorders");
            if (featHelper == null) return;

            chkNUpBorders.Content = removeAmpersand(true, featHelper.DisplayName);
            // Any option name other than "Off" counts as borders on. The Checked and Unchecked
            // handlers are attached afterwards, so this initial value doesn't fire them.
            chkNUpBorders.IsChecked = (featHelper.SelectedOption.Name != "Off");
            chkNUpBorders.Checked += chkNUpBorders_Checked;
            chkNUpBorders.Unchecked += chkNUpBorders_Unchecked;
        }
    }
}
