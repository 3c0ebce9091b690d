/*
 * Provides context help, custom page-size limits, printing-shortcut storage and several helper
 * dialogs for the print preferences window. F1 or a right-click on a named control maps its name
 * to a help topic number and pops that topic up at the control's screen corner. The help comes
 * from a CHM that init_help extracts into a fresh temporary directory. Saving a shortcut adds an
 * element to xlShortcuts and a matching list item. It then writes printer properties through
 * PowerShell on a BackgroundWorker, while a modal wait dialog keeps the UI thread responsive.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Xml.Linq;
using System.IO;
using System.Management.Automation.Runspaces;


namespace PrinterExtensionDesktop
{
    /// <summary>
    /// Interaction logic for DesktopPrintPreference.xaml
    /// </summary>
    public partial class DesktopPrintPreference : System.Windows.Window, System.ComponentModel.INotifyPropertyChanged, System.Windows.Markup.IComponentConnector
    {

        /// <summary>
        /// Records the key path in KeyDownMouseUp for every key, but only F1 opens help, anchored
        /// at the sender's top-left corner in screen pixels. Other keys are left unhandled so they
        /// keep routing normally.
        /// </summary>
        private void HtmlHelp_F1KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            string str = null;

            DependencyObject testDependencyObj = sender as DependencyObject;
            KeyDownMouseUp = 1;

            if (testDependencyObj != null)
            {
                // Gets object name
                str = testDependencyObj.GetValue(FrameworkElement.NameProperty) as string;
                FrameworkElement fwk = sender as FrameworkElement;
                if (fwk != null)
                {
                    // Translating (0,0) from the element to itself gives (0,0), its top-left
                    // corner; PointToScreen turns that into screen pixels, and the int casts
                    // truncate any fraction.
                    Point fwkPt = fwk.TranslatePoint(new Point(0, 0), fwk);
                    Point fwkPt2 = fwk.PointToScreen(fwkPt);

                    if (e.Key == System.Windows.Input.Key.F1)
                    {
                        // Invokes MS HTML Help file
                        showPopupHtmlHelp(str, (int)fwkPt2.X, (int)fwkPt2.Y);
                        // Handling F1 stops the bubbling KeyDown here, so an enclosing element
                        // with this same handler does not open a second popup.
                        e.Handled = true;
                    }
                }
            }            
        }

        /// <summary>
        /// Same lookup as the F1 path, for a right-button release; it sets KeyDownMouseUp to 2 and
        /// leaves the event unhandled, so it keeps routing.
        /// </summary>
        private void HtmlHelp_MouseRightButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            string str = null;
            KeyDownMouseUp = 2;
            DependencyObject testDependencyObj = sender as DependencyObject;
            if (testDependencyObj != null)
            {
                // The element's name is the key showPopupHtmlHelp matches; an unnamed element
                // gives no case, so no topic and no popup.
                str = testDependencyObj.GetValue(FrameworkElement.NameProperty) as string;
                FrameworkElement fwk = sender as FrameworkElement;
                if (fwk != null)
                {
                    Point fwkPt = fwk.TranslatePoint(new Point(0, 0), fwk);
                    Point fwkPt2 = fwk.PointToScreen(fwkPt);
                    
                    // Invokes MS HTML Help file
                    showPopupHtmlHelp(str, (int)fwkPt2.X, (int)fwkPt2.Y);                    
                }
            }
        }

        /// <summary>
        /// Maps a control name to a help topic number in HtmlHelpID and shows that topic at (x, y).
        /// Most labels share the number of the control they describe, and controls with the SC
        /// prefix mostly share it with their main-tab twins; for example cboPageMediaSize and
        /// lblSCMediaSize both give 15284.
        /// </summary>
        private void showPopupHtmlHelp(string objectName, int x, int y)
        {
            // Reset first so that a name matching no case leaves 0, which the check at the end
            // treats as no topic.
            HtmlHelpID = 0;
            switch (objectName)
            {
                case "HelpButton":                  
                    HtmlHelpID = 15054;
                    break;

                case "pageGrid":
                    HtmlHelpID = 14060;
                    break;

                case "cboSCPageMediaSize":
                case "lblSCMediaSize":
                case "cboPageMediaSize":
                case "lblMediaSize":
                    HtmlHelpID = 15284;
                    break;
                case "listPrintingShortcuts":
                case "lblPrintingShortcuts":
                    HtmlHelpID = 15491;
                    break;
                case "cboSCBorderless":
                case "lblSCInputBin":
                case "cboDocumentInputBin":
                case "lblInputBin":
                    HtmlHelpID = 14025;
                    break;

                case "cboSCPageMediaType":
                case "lblSCPaperType":
                case "cboPageMediaType":
                case "lblPaperType":
                    HtmlHelpID = 14100;
                    break;

                case "cboSCPrintOnBothSides":
                case "lblSCPrintOnBothSides":
                    HtmlHelpID = 15292;
                    break;

                case "cboSCDocumentNUp":
                case "lblSCPagesPerSheet":
                    HtmlHelpID = 15480;
                    break;

                case "cboSCPrintInGrayscale":
                case "lblSCPrintInGrayScale":
                case "cboPrintInGrayscale":
                case "lblPrintInGrayScale":
                    HtmlHelpID = 14013;
                    break;

                case "cboSCBookletLayout":
                case "lblSCBookletLayout":
                case "cboBookletLayout":
                case "lblBookletLayout":
                    HtmlHelpID = 15252;
                    break;
                case "cboSCRGBColor":
                case "lblSCRGBColor":
                    HtmlHelpID = 15549;
                    break;
                case "btnSettingsSaveAs":
                    HtmlHelpID = 15639;
                    break;

                case "btnSettingsDelete":
                    HtmlHelpID = 15640;
                    break;

                case "btnSettingsReset":
                    HtmlHelpID = 15771;
                    break;

                case "boundingRect":
                    HtmlHelpID = 14060;
                    break;

                case "btnCustomSizes":
                    HtmlHelpID = 15473;
                    break;

                case "listSpecialPages":
                case "lblSpecialPages":
                    HtmlHelpID = 15666;
                    break;

                case "btnSetSpecialPages":
                    HtmlHelpID = 15667;
                    break;

                case "cboResolution":
                    HtmlHelpID = 15131;
                    break;

                case "chkEconoMode":
                    HtmlHelpID = 15211;
                    break;

                case "cboGlossLevel":
                case "lblGlossLevel":
                    HtmlHelpID = 15794;
                    break;

                case "rdoZoomNone":
                    HtmlHelpID = 15282;
                    break;

                case "rdoPrintDocumentOn":
                case "cboPrintDocumentOn":
                    HtmlHelpID = 14063;
                    break;

                case "chkScaleToFit":
                    HtmlHelpID = 15144;
                    break;

                case "rdoZoomPercentage":
                    HtmlHelpID = 15052;
                    break;

                case "edZoom":
                    HtmlHelpID = 14053;
                    break;
                case "sliderZoom":
                    HtmlHelpID = 15053;
                    break;
                case "groupPageWatermarkTextBlock":
                case "cboWatermarks":
                    HtmlHelpID = 14089;
                    break;

                case "chkFirstPageOnly":
                    HtmlHelpID = 14024;
                    break;
                case "btnEditWatermarks":
                    HtmlHelpID = 14091;
                    break;

                case "chkPrintOnBothSides":
                    // The duplex check box maps to one of two topics by its caption: when its
                    // Content equals the localized IDS_DUPLEX_MANUAL text it gets 15293, otherwise
                    // 15203.
                    if ((string)chkPrintOnBothSides.Content == GPDStrings.LoadString(true, "IDS_DUPLEX_MANUAL")) HtmlHelpID = 15293;
                    else HtmlHelpID = 15203;
                    break;

                case "chkFlipPagesUp":
                    HtmlHelpID = 15205;
                    break;

                case "cboDocumentNUp":
                case "lblPagesPerSheet":
                    HtmlHelpID = 14051;
                    break;
                case "chkNUpBorders":
                    HtmlHelpID = 14064;
                    break;

                case "cboJobPresentationDirection":
                case "txtNUpLayout":
                    HtmlHelpID = 14065;
                    break;

                case "groupOrientationTextBlock":
                    HtmlHelpID = 15200;
                    break;

                case "rdoPortrait":
                    HtmlHelpID = 15420;
                    break;

                case "rdoLandscape":
                    HtmlHelpID = 15421;
                    break;

                case "chkRotate180":
                    HtmlHelpID = 14067;
                    break;

                    case "cboStapling":
                case "lblStaple":
                    HtmlHelpID = 15106;
                    break;
 
                case "cboHolePunch":
                case "lblHolePunch":
                    HtmlHelpID = 15312;
                    break;

                case "cboFolder":
                case "lblFolder":
                    HtmlHelpID = 15313;
                    break;

                case "cboOutputBin":
                case "lblOutputBin":
                    HtmlHelpID = 15520;
                    break;

                case "rdoJobStorageOff":
                    HtmlHelpID = 15125;
                    break;

                case "rdoJobStorageProof":
                    HtmlHelpID = 15124;
                    break;

                case "rdoJobStoragePersonal":
                    HtmlHelpID = 15126;
                    break;

                case "rdoJobQuickCopy":
                    HtmlHelpID = 15127;
                    break;

                case "rdoStoredJob":
                    HtmlHelpID = 15128;
                    break;

                case "groupJobPrivateSecure":
                case "cboJobPrivateSecure":
                    HtmlHelpID = 15410;
                    break;

                case "rdoUserName":
                    HtmlHelpID = 15213;
                    break;

                case "rdoCustomUserName":
                    HtmlHelpID = 15214;
                    break;

                case "edUserName":
                    HtmlHelpID = 15215;
                    break;

                case "rdoAutomatic":
                    HtmlHelpID = 15216;
                    break;

                case "rdoCustomJobName":
                    HtmlHelpID = 15217;
                    break;

                case "edJobName":
                    HtmlHelpID = 15218;
                    break;

                case "cboJobNameExists":
                case "lbIfJobName":
                    HtmlHelpID = 15467;
                    break;
                case "cboColorSettings":
                    HtmlHelpID = 15135;
                    break;
                case "btnColorSmartSettings":
                    HtmlHelpID = 15119;
                    break;
                case "cboRGBColor":
                    HtmlHelpID = 15549;
                    break;

            }

            // A popup needs both a help file set by init_help and a matched topic; without either
            // the request is dropped without any message.
            if (!string.IsNullOrEmpty(HtmlHelpFileName) && HtmlHelpID != 0) popupHelp(HtmlHelpFileName, HtmlHelpID, x, y);

        }

        /// <summary>
        /// A click on the help button opens the fixed topic 15243 at the button's top-left screen
        /// corner, which differs from the 15054 that F1 or a right-click on HelpButton gives.
        /// </summary>
        private void HelpButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            FrameworkElement fwk = sender as FrameworkElement;
            if (fwk != null)
            {
                Point fwkPt = fwk.TranslatePoint(new Point(0, 0), fwk);
                Point fwkPt2 = fwk.PointToScreen(fwkPt);

                if (!string.IsNullOrEmpty(HtmlHelpFileName))
                    popupHelp(HtmlHelpFileName, 15243, (int)fwkPt2.X, (int)fwkPt2.Y);

            }          
        }


        /// <summary>
        /// Sets HtmlHelpFileName. It asks DriverInfo about the current queue's driver, treats the
        /// returned type-library path as a CAB file and expands it into a new temporary directory.
        /// It then names the help file &lt;dir&gt;\&lt;locale string&gt;.CHM. If any step fails the
        /// path stays empty, so the help handlers skip their popups.
        /// </summary>
        private void init_help()
        {
            StringBuilder szOEMDriverVer = new StringBuilder(1024);
            StringBuilder szPlugInVer = new StringBuilder(1024);
            StringBuilder szPlugInUIClsid = new StringBuilder(1024);
            StringBuilder szPlugInUITypeLib = new StringBuilder(1024);
            StringBuilder szHelpFilename = new StringBuilder(1024);

            // Cleared first so a repeated call that fails does not keep an older path.
            HtmlHelpFileName = "";
            bool gotDriverInfo = DriverInfo(PrinterQueue.Name, szOEMDriverVer, szPlugInVer, szPlugInUIClsid, szPlugInUITypeLib);

            if (gotDriverInfo)
            {
                string DestDir = GetTemporaryDirectory();
                string CabFile = szPlugInUITypeLib.ToString().Replace(@"\.\", @"\");

                if (ExpandCabFile(CabFile, DestDir))
                {
                    // LocaleToString writes the CHM's base name into the 1024-character buffer;
                    // the directory and the .CHM extension are added around it here.
                    LocaleToString(szHelpFilename, 1024);
                    HtmlHelpFileName = DestDir + "\\" + szHelpFilename + ".CHM";
                }

            }
        }

        /// <summary>
        /// GetTempFileName creates an empty, uniquely named file; deleting it and creating a
        /// directory at that path gives each call its own new folder for extracted files.
        /// </summary>
        private string GetTemporaryDirectory()
        {           
            string tempFolder = System.IO.Path.GetTempFileName();
            File.Delete(tempFolder);
            Directory.CreateDirectory(tempFolder);
            return tempFolder;
        }

        /// <summary>
        /// Uses the Shell to treat the CAB as a folder and copies every item out of it. It returns
        /// false when the destination is missing or the cabinet cannot be opened; it returns true
        /// even if the cabinet yields no items.
        /// </summary>
        private bool ExpandCabFile(string CabFile, string DestDir)
        {
            if (!(Directory.Exists(DestDir)))
            {
                return false;

            }

            Shell32.Folder objQryCab;

            //
            // Create Shell object
            //
            Shell32.Shell objShell = new Shell32.Shell();

            // Get volatile memory destination folder       
            Shell32.Folder objFolder = objShell.NameSpace(DestDir);

            // Get CAB file       
            objQryCab = objShell.NameSpace(CabFile);
            if (objQryCab == null)
            {
                return false;
            }

            // Copy files
            foreach (Shell32.FolderItem item in objQryCab.Items())

            {
                // Option 0 passes no copy flags, so the Shell's default copy behaviour applies and
                // each item lands directly in DestDir.
                objFolder.CopyHere(item, 0);
            }
            return true;
        }

        private void edPIN_PasswordChanged(object sender, System.Windows.RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Counts the enabled ComboBoxItem entries of a ComboBox passed as object; entries of other
        /// types are not counted, so items A, B (disabled) and C give 2. A featureBox that is not a
        /// ComboBox throws InvalidCastException.
        /// </summary>
        private int numofEnabledItems(object featureBox)
        {

            //Calculate Enabled options
            int totalitems = 0;

            for (int i = 0; i < ((ComboBox)featureBox).Items.Count; i++)
            {
                ComboBoxItem cbi = ((ComboBox)featureBox).Items[i] as ComboBoxItem;
                if (cbi != null)
                {
                    if (cbi.IsEnabled) totalitems += 1;
                }
            }
            return totalitems;
        }

        /// <summary>
        /// Computes the custom page-size range across all input bins. CustMinW and CustMinH become
        /// the smallest per-bin minimums, and CustMaxW and CustMaxH the largest per-bin maximums.
        /// Each bin's four limits are read from DriverPropertyBag under keys built from the item's
        /// Tag, such as custminxValue.JobInputBin.&lt;Tag&gt;.
        /// </summary>
        private void customSizeSupport()
        {
 
            int intxval, intyval, intx1val, inty1val;
            String xval = null;
            String x1val = null;
            String yval = null;
            String y1val = null;
            // Minimums start high and maximums at 0 so the first bin read replaces them; bins with
            // minimum widths 100 and 80 and maximum widths 500 and 600 end with CustMinW 80 and
            // CustMaxW 600.
            CustMinW = 9999999;
            CustMinH = 99999999;
            CustMaxW = 0;
            CustMaxH = 0;

            for (int i=0; i<cboDocumentInputBin.Items.Count; i++) 
            {
                ComboBoxItem cb2 = cboDocumentInputBin.Items[i] as ComboBoxItem;
                if (cb2 != null) xval = "custminxValue.JobInputBin." + cb2.Tag;

                ComboBoxItem cb3 = cboDocumentInputBin.Items[i] as ComboBoxItem;
                if (cb3 != null) x1val = "custmaxxValue.JobInputBin." + cb3.Tag;

                ComboBoxItem cb4 = cboDocumentInputBin.Items[i] as ComboBoxItem;
                if (cb4 != null) yval = "custminyValue.JobInputBin." + cb4.Tag;

                ComboBoxItem cb5 = cboDocumentInputBin.Items[i] as ComboBoxItem;
                if (cb5 != null) y1val = "custmaxyValue.JobInputBin." + cb5.Tag;
                
                // All four reads share one try, so a bin missing any one key is handled as a
                // whole.
                try
                {
                    intxval = DriverPropertyBag.GetInt(xval);
                    intx1val = DriverPropertyBag.GetInt(x1val);
                    intyval = DriverPropertyBag.GetInt(yval);
                    inty1val = DriverPropertyBag.GetInt(y1val);
                }
                catch
                {
                    // A failed bin gets minimums of 9999999 and maximums of 0, so it does not
                    // replace a smaller minimum or a larger maximum read from another bin.
                    intxval = intyval = 9999999;
                    intx1val = inty1val = 0;
                }

                if (intxval < CustMinW) CustMinW = intxval;
                if (intyval < CustMinH) CustMinH = intyval;
                if (intx1val > CustMaxW) CustMaxW = intx1val;
                if (inty1val > CustMaxH) CustMaxH = inty1val;
            }
        }

        /// <summary>
        /// These three PreviewKeyDown handlers swallow Space before it reaches the confirm,
        /// password or PIN field, so a space cannot be typed there; every other key passes.
        /// </summary>
        private void edConfirm_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Space) e.Handled = true;
        }
        private void edPassword_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Space) e.Handled = true;

        }

        private void edPIN_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Space) e.Handled = true;
        }

        /// <summary>
        /// Starts the save on a BackgroundWorker and stays here until it finishes. Controls that
        /// could change the shortcut list are disabled and the selection handler detached first,
        /// and saveShortcutBw_RunWorkerCompleted restores them. The name goes to DoWork as the
        /// property name for the current ticket.
        /// </summary>
        private void SaveShortcut(string name)
        {

            BackgroundWorker saveShortcutBw = new BackgroundWorker();
            listPrintingShortcuts.IsEnabled = false;
            btnSettingsDelete.IsEnabled = false;
            btnSettingsReset.IsEnabled = false;
            btnSettingsSaveAs.IsEnabled = false;
            listPrintingShortcuts.SelectionChanged -= new SelectionChangedEventHandler(listPrintingShortcuts_SelectionChanged);

            saveShortcutBw.DoWork += new DoWorkEventHandler(saveShortcutBw_DoWork);
            saveShortcutBw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(saveShortcutBw_RunWorkerCompleted);

            saveShortcutBw.RunWorkerAsync(name);
            // Each ShowDialog runs a nested message loop on the UI thread, which lets
            // RunWorkerCompleted run and close ps. The loop then re-checks IsBusy and only shows
            // another wait dialog if the worker is still running. With a null name no dialog is
            // shown and the method returns at once, leaving the controls disabled until
            // completion.
            while (saveShortcutBw.IsBusy && name != null)
            {
                ps = new PrintingShortcut();
                ps.Owner = this;
                ps.ShowDialog();
            }            
        }

        /// <summary>
        /// Runs on the UI thread after the save. It closes the wait dialog, which ends the
        /// ShowDialog loop in SaveShortcut, detaches and disposes the worker, and puts back the
        /// handler and controls turned off for the save. A failed save is reported.
        /// </summary>
        private void saveShortcutBw_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // ps is null when no wait dialog was shown, as happens for a null name.
            if (ps != null)
            {
                ps.Close();
                ps = null;
            }
            BackgroundWorker bw = sender as BackgroundWorker;
            if (bw != null)
            {
                bw.DoWork -= new DoWorkEventHandler(saveShortcutBw_DoWork);
                bw.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(saveShortcutBw_RunWorkerCompleted);
                bw.Dispose();
            }

            // Reattaches the selection handler SaveShortcut removed, so the selection changes made
            // while saving do not reload settings.
            listPrintingShortcuts.SelectionChanged += new SelectionChangedEventHandler(listPrintingShortcuts_SelectionChanged);
            listPrintingShortcuts.IsEnabled = true;
            btnSettingsReset.IsEnabled = true;
            if (IsUserAdministrator)
                btnSettingsSaveAs.IsEnabled = true;
            else btnSettingsSaveAs.IsEnabled = false;

            try
            {
                // Delete is enabled only when the child of xlShortcuts at the selected list index
                // is of type custom, which relies on the list and the XML sharing one order. A
                // selection of -1 or past the end throws; the catch then selects entry 0, which
                // now runs the reattached selection handler.
                btnSettingsDelete.IsEnabled = (xlShortcuts.Elements().ElementAt((listPrintingShortcuts.SelectedIndex)).Attribute("type").Value == "custom");
            }
            catch
            {
                listPrintingShortcuts.SelectedIndex = 0;
                btnSettingsDelete.IsEnabled = false;
            }
            // e.Error holds the exception DoWork threw, such as a failed PowerShell call; the
            // controls are already restored when the message appears.
            if (e.Error != null)
                CustomMessageBox.Show(this, e.Error.Message, GPDStrings.LoadString(false, "IDS_PRINTING_SHORTCUTS"), MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
        }

        /// <summary>
        /// Runs on the worker thread. When e.Argument holds a property name, it first stores the
        /// current ticket xlTicket under that name. It then always rewrites the Shortcuts property
        /// with the custom Shortcut elements. Each write opens its own runspace and closes it in
        /// finally, and any exception ends the work and reaches RunWorkerCompleted as e.Error.
        /// </summary>
        private void saveShortcutBw_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            if (e.Argument != null)
            {
                Runspace runspace = System.Management.Automation.Runspaces.RunspaceFactory.CreateRunspace();

                // open it
                try
                {
                    // UseCurrentThread makes the pipeline run on this worker thread instead of a
                    // thread the runspace creates.
                    runspace.ThreadOptions = PSThreadOptions.UseCurrentThread;
                    runspace.Open();
                    Command command = new Command("Set-PrinterProperty");
                    command.Parameters.Add("PrinterName", PrinterQueue.Name);
                    command.Parameters.Add("PropertyName", e.Argument.ToString());
                    // Double quotes are turned into &quot; so the XML text survives as one
                    // PowerShell argument value.
                    string escapedticket = xlTicket.ToString().Replace("\"", "&quot;");
                    command.Parameters.Add("Value", escapedticket);
                    System.Management.Automation.PowerShell pipeline = System.Management.Automation.PowerShell.Create();
                    pipeline.Runspace = runspace;
                    pipeline.Commands.AddCommand(command);
                    // Out-String renders the command's output as text; the result of Invoke is
                    // discarded.
                    pipeline.Commands.AddCommand("Out-String");
                    pipeline.Invoke();
                }
                finally
                {
                    runspace.Close();
                }
            }

            // Only elements of type custom are gathered, so factory default and preset entries are
            // never written. LINQ to XML clones an element that already has a parent, so
            // xlShortcuts keeps its own nodes.
            XElement custsettings = new XElement("Shortcuts");
            foreach (XElement el in xlShortcuts.Elements("Shortcut"))
            {
                if (el.Attribute("type").Value == "custom")
                    custsettings.Add(el);
            }

            Runspace runspace2 = System.Management.Automation.Runspaces.RunspaceFactory.CreateRunspace();

            // open it
            try
            {
                runspace2.ThreadOptions = PSThreadOptions.UseCurrentThread;
                runspace2.Open();
                Command command = new Command("Set-PrinterProperty");
                command.Parameters.Add("PrinterName", PrinterQueue.Name);
                command.Parameters.Add("PropertyName", "Shortcuts");
                command.Parameters.Add("Value", custsettings.ToString());
                System.Management.Automation.PowerShell pipeline = System.Management.Automation.PowerShell.Create();
                pipeline.Runspace = runspace2;
                pipeline.Commands.AddCommand(command);
                pipeline.Commands.AddCommand("Out-String");
                pipeline.Invoke();
            }
            finally
            {
                runspace2.Close();
            }            
        }

        /// <summary>
        /// The About dialog is owned by this window and shown modally, so input here waits until it
        /// closes.
        /// </summary>
        private void AboutButton_Click(object sender, RoutedEventArgs e)
        {
            About abt = new About();
            abt.Owner = this;
            abt.ShowDialog();
        }


        /// <summary>
        /// This handler, the touch-down handler and the mouse-down handler on the manual duplex
        /// text all open the same modal instruction dialog.
        /// </summary>
        private void txtManualDuplex_Click(object sender, System.Windows.Input.TouchEventArgs e)
        {

            ManualDuplexInstruction mdi = new ManualDuplexInstruction();
            mdi.Owner = this;
            mdi.ShowDialog();
        }

        private void txtManualDuplex_TouchDown(object sender, System.Windows.Input.TouchEventArgs e)
        {
            ManualDuplexInstruction mdi = new ManualDuplexInstruction();
            mdi.Owner = this;
            mdi.ShowDialog();
        }

        private void txtManualDuplex_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ManualDuplexInstruction mdi = new ManualDuplexInstruction();
            mdi.Owner = this;
            mdi.ShowDialog();
        }

        private void btnInkSettings_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            InkSettings inkwindow = new InkSettings();
            inkwindow.Owner = this;
            inkwindow.ShowDialog();

        }



        /// <summary>
        /// Handles copy, cut and paste in the preview phase, so the text box never executes them,
        /// whether they come from keyboard shortcuts or a context menu.
        /// </summary>
        private void textBox_PreviewExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Command == ApplicationCommands.Copy || e.Command == ApplicationCommands.Cut || e.Command == ApplicationCommands.Paste)
            {
                e.Handled = true;
            }

        }

        private void btnResolution_Click(object sender, RoutedEventArgs e)
        {
            Resolutions resolution = new Resolutions();
            resolution.Owner = this;
            resolution.ShowDialog();
        }

        /// <summary>
        /// CollectSettings runs only when the color dialog returns true; any other result skips it.
        /// </summary>
        private void btnColorSmartSettings_Click(object sender, RoutedEventArgs e)
        {
            ColorSettings colorSmart = new ColorSettings();
            colorSmart.Owner = this;
            colorSmart.ShowDialog();
            if (colorSmart.DialogResult == true)
                CollectSettings(false);

        }

        /// <summary>
        /// Keeps the shortcut-tab and main resolution boxes in step. CompareComboboxItems returns
        /// an index into cboSCResolution. A value equal to its Count, one past the last item,
        /// selects shortcut entry 0 instead, and any other value becomes its selection.
        /// cboDummyResolution then copies the main box's index.
        /// </summary>
        private void cboResolution_SelectionChanged(object sender, RoutedEventArgs e)
        {
            int index = CompareComboboxItems(cboSCResolution, cboResolution);
            if (index == cboSCResolution.Items.Count && cboSCResolution.Items.Count != 0)
            { listPrintingShortcuts.SelectedIndex = 0; }
            else
                cboSCResolution.SelectedIndex = index;

            cboDummyResolution.SelectedIndex = cboResolution.SelectedIndex;
        }

        /// <summary>
        /// cboDummyptop copies the index only, so both boxes are expected to list their items in
        /// the same order.
        /// </summary>
        private void cboPagestoprint_SelectionChanged(object sender, RoutedEventArgs e)
        {
            cboDummyptop.SelectedIndex = cboPagestoprint.SelectedIndex;
        }

        /// <summary>
        /// Reverse direction of the sync above: with items in both boxes the matching index is
        /// looked up, otherwise the raw index is copied, so -1 clears the main box's selection.
        /// </summary>
        private void cboSCResolution_SelectionChanged(object sender, RoutedEventArgs e)
        {
            if (cboResolution.Items.Count>0 && cboSCResolution.Items.Count >0 )
            {
                int index = CompareComboboxItems(cboResolution, cboSCResolution);
                cboResolution.SelectedIndex = index;
            }
            else
                cboResolution.SelectedIndex = cboSCResolution.SelectedIndex;

            cboDummyResolution.SelectedIndex = cboResolution.SelectedIndex;
        }
 

        /// <summary>
        /// Re-applies the selected shortcut by calling the list's selection handler directly, with
        /// null sender and arguments.
        /// </summary>
        private void btnSettingsReset_Click(object sender, RoutedEventArgs e)
        {

            listPrintingShortcuts_SelectionChanged(null, null);
       }

        /// <summary>
        /// Creates a custom Shortcut element under the first free Shortcut&lt;k&gt; name and links
        /// it to a parent. It inserts the element into xlShortcuts and into the list after the
        /// selected entry, or after entry 0 when nothing is selected. It then saves the element and
        /// returns the new selection index. Callers detach the selection handler first, so the
        /// selection change here does not reload settings.
        /// </summary>
        private int AddNewPrintingShortcut(string displayname)
        {
            XElement selected_ticket = null;
            System.Windows.Controls.ListBoxItem lbi;

            if (listPrintingShortcuts.SelectedIndex == -1)
            {
                lbi = listPrintingShortcuts.Items[0] as System.Windows.Controls.ListBoxItem;
                if (lbi != null)
                    selected_ticket = lbi.Tag as XElement;
            }
            else
            {
                lbi = listPrintingShortcuts.SelectedItem as ListBoxItem;
                if (lbi != null)
                    selected_ticket = lbi.Tag as XElement;
            }

            XElement newst = new XElement("Shortcut");
            newst.SetAttributeValue("type", "custom");
            newst.SetAttributeValue("displayname", displayname);

            if (IsUserAdministrator) newst.SetAttributeValue("IsAdmin", "true");
            else newst.SetAttributeValue("IsAdmin", "false");

            // parent records the base of the settings: _default for the factory default, the
            // preset's own name for a preset, and for a custom shortcut its existing parent, so
            // copies of copies point back to one base.
            if (selected_ticket != null)
            {
                if (selected_ticket.Attribute("type").Value == "factorydefault")
                    newst.SetAttributeValue("parent", "_default");
                else if (selected_ticket.Attribute("type").Value == "preset")
                    newst.SetAttributeValue("parent", selected_ticket.Attribute("name").Value);
                else newst.SetAttributeValue("parent", selected_ticket.Attribute("parent").Value);
            }

            string settingsFileName = "";
            int k = 0;
            // Picks the lowest k from 0 to 19 whose Shortcut<k> name is unused; with Shortcut0 and
            // Shortcut2 taken it stops at Shortcut1.
            while (k < 20)
            {
                settingsFileName = "Shortcut" + k.ToString();
                bool bShortcutNameExist = false;
                foreach (XElement el in xlShortcuts.Elements("Shortcut"))
                    if (settingsFileName == el.Attribute("name").Value) { bShortcutNameExist = true; break; }

                if (bShortcutNameExist == true) { k++; continue; }
                
                else break;
                

            }
            newst.SetAttributeValue("name", settingsFileName);

            // Placing the element right after the selected one keeps its position in xlShortcuts
            // matching the list position used below.
            selected_ticket.AddAfterSelf(newst);
            CollectSettings(false);
            settingsLBItem slbi = new settingsLBItem(newst);

            // Insert position and new selection follow one rule: selected index 2 puts the item at
            // 3 and selects it, and no selection puts it at 1.
            listPrintingShortcuts.Items.Insert(listPrintingShortcuts.SelectedIndex == -1 ? 1 : listPrintingShortcuts.SelectedIndex + 1, slbi.lbi);
            listPrintingShortcuts.SelectedIndex = listPrintingShortcuts.SelectedIndex == -1 ? 1 : listPrintingShortcuts.SelectedIndex + 1;
            // SaveShortcut returns only after the background save completes, so the index returned
            // is the selection after completion, which the completion handler may have reset to 0.
            SaveShortcut(settingsFileName);

            return listPrintingShortcuts.SelectedIndex;
        }

        private void btnSettingsSaveAs_Click(object sender, RoutedEventArgs e)
        {
            // The cap counts every Shortcut element, factory default and presets included, so the
            // room left for custom shortcuts is 20 minus those.
            int totalShortcuts = xlShortcuts.Elements("Shortcut").Count();
            // 20 shortcuts max
            if (totalShortcuts >= 20)
            {
                CustomMessageBox.Show(this, GPDStrings.LoadString(false, "IDS_PS_MSG_MAXLIMIT"), GPDStrings.LoadString(false, "IDS_PRINTING_SHORTCUTS"), MessageBoxButton.OK, MessageBoxImage.Exclamation, MessageBoxResult.OK);
                return;
            }
           
            SettingsSaveAs ssa = new SettingsSaveAs();
            ssa.Owner = this;
            // Cleared before the dialog so that an empty value afterwards means no name was given.
            newSettingsName = "";
            ssa.ShowDialog();

            if (ssa.DialogResult == true)
            {
                if (newSettingsName != "")
                {
                    bool bDisplayNameExist = false;
                    string name = "";
                    // Compares against the name each entry shows: the localized factory-default
                    // string, a preset's displayname looked up as a localized string ID, or a
                    // custom shortcut's displayname as stored.
                    foreach (XElement el in xlShortcuts.Elements("Shortcut"))
                    {
                        if (el.Attribute("type").Value == "factorydefault") { name = GPDStrings.LoadString(false, "IDS_FACTORY_DEFAULTS"); }
                        else if (el.Attribute("type").Value == "preset") { name = GPDStrings.LoadString(false, el.Attribute("displayname").Value); }
                        else name = el.Attribute("displayname").Value;
                        if (name == newSettingsName) { bDisplayNameExist = true; break; }
                    }

                    int index = -1;
                    if (bDisplayNameExist)
                    {
                        // The handler is removed so removing and inserting items does not apply
                        // settings partway through; the save's completion reattaches it.
                        listPrintingShortcuts.SelectionChanged -= new SelectionChangedEventHandler(listPrintingShortcuts_SelectionChanged);

                        // The list is searched by the raw displayname attribute of each item's Tag
                        // element.
                        for (int i = 0; i < listPrintingShortcuts.Items.Count; i++)
                        {
                            System.Xml.Linq.XElement selXelement = ((System.Windows.Controls.ListBoxItem)listPrintingShortcuts.Items[i]).Tag as System.Xml.Linq.XElement;
                            if (selXelement.Attribute("displayname").Value == newSettingsName)
                            {
                                index = i;
                                break;
                            }
                        }

                        if (index != -1)
                        {

                            // Remove item
                            System.Xml.Linq.XElement xeSel = ((System.Windows.Controls.ListBoxItem)listPrintingShortcuts.Items[index]).Tag as System.Xml.Linq.XElement;
                            string filename = xeSel.Attribute("name").Value;
                            // Every Shortcut element carrying the found item's file name is
                            // removed from xlShortcuts.
                            var customsettings1 = xlShortcuts.Elements("Shortcut").Where(node => node.Attribute("name").Value == filename);

                            if (customsettings1 != null)
                            {
                                customsettings1.Remove();

                            }

                            // When the replaced item is selected, the selection first moves up one
                            // (or stays at 0) so the replacement lands at the same spot; replacing
                            // selected item 3 selects 2, removes 3 and inserts the new item at 3.
                            if (listPrintingShortcuts.SelectedIndex == index)
                            {
                                listPrintingShortcuts.SelectedIndex = index - 1 >= 0 ? index - 1 : 0;
                                listPrintingShortcuts.Items.RemoveAt(index);
                            }
                            else
                                listPrintingShortcuts.Items.RemoveAt(index);
                        }


                        index = AddNewPrintingShortcut(newSettingsName);
                        listPrintingShortcuts.SelectedIndex = index;
                    }
                    else
                    {
                        // Detached here as well; completion of the save reattaches it.
                        listPrintingShortcuts.SelectionChanged -= new SelectionChangedEventHandler(listPrintingShortcuts_SelectionChanged);

                        index = AddNewPrintingShortcut(newSettingsName);
                        listPrintingShortcuts.SelectedIndex = index;
                    }
                }

            }
        }

        /// <summary>
        /// Clears a shortcut's stored ticket by setting the printer property named Shortcutname to
        /// a single space through Set-PrinterProperty. Unlike the shortcut save, this runs
        /// synchronously on the calling thread, and any exception reaches the caller after the
        /// runspace is closed.
        /// </summary>
        private void DeleteRegistryEntryForShortcut(string Shortcutname)
        {
            XElement customsettings = new XElement("Shortcuts");
            foreach (XElement el in xlShortcuts.Elements("Shortcut"))
            {
                if (el.Attribute("type").Value == "custom")
                    customsettings.Add(el);
            }

            Runspace runspace = System.Management.Automation.Runspaces.RunspaceFactory.CreateRunspace();

            // open it
            try
            {
                runspace.ThreadOptions = PSThreadOptions.UseCurrentThread;
                runspace.Open();
                Command command = new Command("Set-PrinterProperty");
                command.Parameters.Add("PrinterName", PrinterQueue.Name);
                command.Parameters.Add("PropertyName", Shortcutname);
                command.Parameters.Add("Value", " ");
                System.Management.Automation.PowerShell pipeline = System.Management.Automation.PowerShell.Create();
                pipeline.Runspace = runspace;
                pipeline.Commands.AddCommand(command);
                pipeline.Commands.AddCommand("Out-String");
                pipeline.Invoke();
            }
            finally
            {
                runspace.Close();
            }
        }
		
   }
}
