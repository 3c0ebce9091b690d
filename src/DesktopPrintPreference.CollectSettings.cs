/*
 * Copies the state of the print-preferences window's controls into print-schema feature
 * selections, then rewrites parts of the print-ticket XML held in xlTicket. CollectSettings finds
 * each feature by name in PrintSchemaHelperSource.Features and sets its SelectedOption from a
 * combo index or a checkbox state. A missing feature is skipped. It finishes by calling
 * ModifyPrintTicketXml. The private helpers edit xlTicket directly: they rebuild the cover and
 * insert sub-features, strip nested N-up sub-features, set the duplex mode from the printer
 * queue's properties and replace the JobVars property. UpdateSummary fills the summary text blocks
 * from the same controls, and saveSettings runs CollectSettings before writing xlTicket to a file.
 */
using System;
using System.Text;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using System.Windows.Markup;
using System.Windows.Controls;
using System.Collections.Generic;
using IXVEVO.PrinterExtension.Types;
using System.ComponentModel;
using IXVEVO.PrinterExtension.Helpers;


namespace PrinterExtensionDesktop
{
    /// <summary>
    /// Interaction logic for DesktopPrintPreference.xaml
    /// </summary>
    public partial class DesktopPrintPreference : Window, INotifyPropertyChanged, IComponentConnector 
    {
        /// <summary>
        /// Most features are set by position, so each combo's item order must match the order of
        /// its feature's Options. bSaveTicket is only passed on to ModifyPrintTicketXml at the end.
        /// Some features read the result of an earlier step: bookletMode, set by DocumentNUp,
        /// decides JobPresentationDirection, so the order of these blocks matters.
        /// </summary>
        public void CollectSettings(bool bSaveTicket)
        {
            PrintSchemaFeatureHelper f = PrintSchemaHelperSource.Features.Find(delegate(PrintSchemaFeatureHelper node)
            {
                return node.FeatureName == "PageOutputQuality";
            });
            if (null != f)
            {
                // When the resolution combo holds a single item, PageOutputQuality keeps its
                // current selection.
                if (cboResolution.Items.Count > 1)
                    f.SelectedOption = f.Options[cboResolution.SelectedIndex];
            }

            f = PrintSchemaHelperSource.Features.Find(delegate(PrintSchemaFeatureHelper node)
            {
                return node.FeatureName == "PageOutputColor";
            });
            if (null != f)
            {
                // The grayscale combo's index is used directly as the option position.
                f.SelectedOption = f.Options[cboPrintInGrayscale.SelectedIndex];
            }

            f = PrintSchemaHelperSource.Features.Find(delegate(PrintSchemaFeatureHelper node)
            {
                return node.FeatureName == "JobPageOrder";
            });
            if (null != f)
            {
                // The checkbox picks the "Reverse" option when checked and the "Standard" one
                // otherwise, whichever comes first. Any other first name leaves the feature
                // unchanged.
                if (f.Options[0].Name == "Standard")
                {
                    f.SelectedOption = f.Options[chkReverse.IsChecked == true ? 1 : 0];
                }
                else if (f.Options[0].Name == "Reverse")
                {
                    f.SelectedOption = f.Options[chkReverse.IsChecked == true ? 0 : 1];
                }
            }

            f = PrintSchemaHelperSource.Features.Find(delegate(PrintSchemaFeatureHelper node)
            {
                return node.FeatureName == "PageMediaSize";
            });
            if (null != f)
            {
                // The custom-size XML is re-parsed from sb, and adjustPageMediaSize runs before
                // the size combo's index is read, so the next line sees any change that call
                // makes.
                xlCustomSizes = XElement.Parse(sb.ToString());
                adjustPageMediaSize();
                f.SelectedOption = f.Options[cboPageMediaSize.SelectedIndex];
            }

            f = PrintSchemaHelperSource.Features.Find(delegate(PrintSchemaFeatureHelper node)
            {
                return node.FeatureName == "PageMediaType";
            });
            if (null != f)
            {
                f.SelectedOption = f.Options[cboPageMediaType.SelectedIndex];
            }

            f = PrintSchemaHelperSource.Features.Find(delegate(PrintSchemaFeatureHelper node)
            {
                return node.FeatureName == "JobInputBin";
            });
            if (null != f)
            {
                f.SelectedOption = f.Options[cboDocumentInputBin.SelectedIndex];
            }

            f = PrintSchemaHelperSource.Features.Find(delegate(PrintSchemaFeatureHelper node)
            {
                return node.FeatureName == "JobDuplexAllDocumentsContiguously";
            });
            if (null != f)
            {
                int nUpVal = 1;
                PrintSchemaFeatureHelper nUpSetting = PrintSchemaHelperSource.Features.Find(delegate(PrintSchemaFeatureHelper node)
                {
                    return node.FeatureName == "DocumentNUp";
                });
                if (null == nUpSetting)
                {
                    nUpVal = 1;
                }
                else
                {
                    IPrintSchemaNUpOption nup = (IPrintSchemaNUpOption)cboDocumentNUp.SelectedItem;
                    nUpVal = (int)nup.PagesPerSheet;
                }
                // Duplex mapping: both sides with flip-up gives option 2, both sides without
                // flip-up gives option 1, and anything else gives option 0. If chkFlipPagesUp is
                // indeterminate (null) while both sides is checked, neither "== true" nor "==
                // false" matches, so the job falls to one-sided.
                if (chkPrintOnBothSides.IsChecked == true && chkFlipPagesUp.IsChecked == true)
                {
                    f.SelectedOption = f.Options[2];
                }
                else if (chkPrintOnBothSides.IsChecked == true && chkFlipPagesUp.IsChecked == false)
                {
                    f.SelectedOption = f.Options[1];
                }
                else //one sided
                {
                    // On the one-sided path the manual-duplex feature, when present, is also reset
                    // to its first option, so it can't stay on while duplex is off.
                    f.SelectedOption = f.Options[0];
                    PrintSchemaFeatureHelper manualDuplexSetting =
                    PrintSchemaHelperSource.Features.Find(delegate(PrintSchemaFeatureHelper node)
                    {
                        return node.FeatureName == "JobHPPrintOnBothSidesManually";
                    });
                    if (manualDuplexSetting != null)
                        manualDuplexSetting.SelectedOption = manualDuplexSetting.Options[0];
                }
            }

            f = PrintSchemaHelperSource.Features.Find(delegate(PrintSchemaFeatureHelper node)
            {
                return node.FeatureName == "PageBlackText";
            });
            if (null != f)
            {
                // Only a checked box gives option 1. Unchecked and indeterminate both give option
                // 0.
                f.SelectedOption = f.Options[chkBlackText.IsChecked == true ? 1 : 0];
            }

            f = PrintSchemaHelperSource.Features.Find(delegate(PrintSchemaFeatureHelper node)
            {
                return node.FeatureName == "PageOrientation";
            });
            if (null != f)
            {
                // Portrait gives option 0. Any other state of the radio button, including null,
                // gives option 1.
                f.SelectedOption = f.Options[rdoPortrait.IsChecked == true ? 0 : 1];
            }

            // bookletMode becomes true only when DocumentNUp is written from combo index 1. The
            // JobPresentationDirection block below reads it.
            bool bookletMode = false;
            f = PrintSchemaHelperSource.Features.Find(delegate(PrintSchemaFeatureHelper node)
            {
                return node.FeatureName == "DocumentNUp";
            });
            if (f != null)
            {
                // DocumentNUp is written only when the booklet combo exists and its selection is a
                // ComboBoxItem. Otherwise both the feature and bookletMode stay unchanged.
                if ((cboBookletLayout != null) && (cboBookletLayout.SelectedItem is ComboBoxItem))
                {
                    f.SelectedOption = f.Options[cboDocumentNUp.SelectedIndex];
                    bookletMode = (cboDocumentNUp.SelectedIndex == 1);
                }
            }

            f = PrintSchemaHelperSource.Features.Find(delegate(PrintSchemaFeatureHelper node)
            {
                return node.FeatureName == "DocumentBinding";
            });
            if (f != null)
            {
                // The binding option follows the booklet-layout combo's index.
                f.SelectedOption = f.Options[cboBookletLayout.SelectedIndex];
            }

            f = PrintSchemaHelperSource.Features.Find(delegate(PrintSchemaFeatureHelper node)
            {
                return node.FeatureName == "JobPresentationDirection";
            });
            if (f != null)
            {
                // In booklet mode the direction comes from cbo2UpLayout: index 0 gives option 0
                // and any other index gives option 2, so option 1 is never chosen here. Outside
                // booklet mode the direction combo's index is used.
                if (bookletMode)
                {
                    f.SelectedOption = f.Options[(cbo2UpLayout.SelectedIndex == 0 ? 0 : 2)];
                }
                else
                    f.SelectedOption = f.Options[cboJobPresentationDirection.SelectedIndex];
            }

            f = PrintSchemaHelperSource.Features.Find(delegate(PrintSchemaFeatureHelper node)
            {
                return node.FeatureName == "JobNUpBorders";
            });
            if (f != null)
            {
                // The test is "== false", so an indeterminate checkbox (null) selects option 1,
                // the same as a checked one.
                f.SelectedOption = f.Options[chkNUpBorders.IsChecked == false ? 0 : 1];
            }
            f = PrintSchemaHelperSource.Features.Find(delegate(PrintSchemaFeatureHelper node)
            {
                return node.FeatureName == "JobFlipPageUp";
            });
            if (f != null)
            {
                // JobFlipPageUp is set from the same checkbox as the duplex choice above, even
                // when the job is one-sided.
                f.SelectedOption = f.Options[chkFlipPagesUp.IsChecked == true ? 1 : 0];
            }

            f = PrintSchemaHelperSource.Features.Find(delegate(PrintSchemaFeatureHelper node)
            {
                return node.FeatureName == "PageBorderless";
            });
            if (f != null)
            {
                f.SelectedOption = f.Options[cboBorderless.SelectedIndex];
            }

            f = PrintSchemaHelperSource.Features.Find(delegate(PrintSchemaFeatureHelper node)
            {
                return node.FeatureName == "DocumentPageRanges";
            });
            if (f != null)
            {
                f.SelectedOption = f.Options[cboPagestoprint.SelectedIndex];
            }

            f = PrintSchemaHelperSource.Features.Find(delegate(PrintSchemaFeatureHelper node)
            {
                return node.FeatureName == "DocumentHPEasyColor";
            });
            if (f != null)
            {
                f.SelectedOption = f.Options[chkRLT.IsChecked == true ? 1 : 0];
            }

            f = PrintSchemaHelperSource.Features.Find(delegate(PrintSchemaFeatureHelper node)
            {
                return node.FeatureName == "JobHPMaxDpi";
            });
            if (f != null)
            {
                f.SelectedOption = f.Options[chkMaxDPI.IsChecked == true ? 1 : 0];
            }


            f = PrintSchemaHelperSource.Features.Find(delegate(PrintSchemaFeatureHelper node)
            {
                return node.FeatureName == "DocumentMargins";
            });
            if (f != null)
            {
                f.SelectedOption = f.Options[cboPreserveLayout.SelectedIndex];
            }
            f = PrintSchemaHelperSource.Features.Find(delegate(PrintSchemaFeatureHelper node)
            {
                return node.FeatureName == "DocumentTintTesting";
            });
            // Only when tintTesting equals "auto" does the combo choose the option. Any other
            // value forces option 0.
            if(f != null && tintTesting == "auto")
            {
                f.SelectedOption = f.Options[cboTintTesting.SelectedIndex];
            }
            else if (f != null)
            {
                f.SelectedOption = f.Options[0];
            }

            f = PrintSchemaHelperSource.Features.Find(delegate(PrintSchemaFeatureHelper node)
            {
                return node.FeatureName == "PageResolution";
            });
            // PageResolution is touched only when it offers more than one option.
            if (f != null && f.Options.Count > 1)
            {
                // The cast needs the resolution combo's selected item to be a ComboBoxItem,
                // because its Content text is compared below.
                string resolStr = ((ComboBoxItem)cboResolution.SelectedItem).Content.ToString();
                // "Best" without max DPI always maps to option 1, whatever its position in the
                // combo. Max DPI checked always maps to option 2. Otherwise the combo index is
                // used. For example, "Best" at combo index 2 with max DPI unchecked gives option
                // 1, not 2.
                if (resolStr.Equals("Best") && chkMaxDPI.IsChecked != true)
                {
                    f.SelectedOption = f.Options[1];
                }
                else
                {
                    f.SelectedOption = f.Options[chkMaxDPI.IsChecked == true ? 2 : cboResolution.SelectedIndex];
                }
            }

            f = PrintSchemaHelperSource.Features.Find(delegate(PrintSchemaFeatureHelper node)
            {
                return node.FeatureName == "DocumentRasterCompression";
            });
            if (f != null)
            {
                f.SelectedOption = f.Options[cboRasterCompression.SelectedIndex];
            }


            // Runs last so that it sees every selection made above.
            ModifyPrintTicketXml(bSaveTicket);
        }

        /// <summary>
        /// Finds the DocumentBinding feature in xlTicket by its qualified name and reads the name
        /// of its first Option.
        /// </summary>
        private void ModifyDocumentBinding()
        {
            // Every Feature child of xlTicket must carry a name attribute, because .Value is read
            // without a null check. The same lookup pattern is used in the methods below.
            XElement xePageBinding = xlTicket.Elements(psf + "Feature").
                FirstOrDefault(node => node.Attribute("name").Value == getQName("DocumentBinding", psk));
            if (xePageBinding != null)
            {
                if (xePageBinding.Element(psf + "Option") != null)
                {
                    XElement xe = xePageBinding.Element(psf + "Option");
                    if (xe != null)
                    {
                        switch (xe.Attribute("name").Value)
                        {
                            case "psk:Booklet":
                            case "ns0000:JapaneseBooklet":
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets the DuplexMode scored property of the selected duplex option from the printer's
        /// installed-duplex-unit configuration. Nothing runs unless PrinterWithSameNameExist is
        /// true, so the queue is queried only in that case.
        /// </summary>
        private void ModifyDuplex()
        {
            XElement xePageDuplex = xlTicket.Elements(psf + "Feature").
                FirstOrDefault(node => node.Attribute("name").Value == getQName("JobDuplexAllDocumentsContiguously", psk));
            if (!PrinterWithSameNameExist)
            {
                return;
            }
            IPrinterPropertyBag ipp = PrinterQueue.GetProperties();
            string DuplexUnit = "";
            string tintTesting = "";
            try
            {
                // Any exception reading Config:DuplexUnit is treated as "Installed", so automatic
                // duplex is the default.
                DuplexUnit = ipp.GetString("Config:DuplexUnit");
            }
            catch
            {
                DuplexUnit = "Installed";
            }
            try
            {
                tintTesting = ipp.GetString("Config:TintTesting");
            }
            catch
            {
            }
            if (xePageDuplex != null)
            {
                if (xePageDuplex.Element(psf + "Option") != null)
                {
                    XElement xe = xePageDuplex.Element(psf + "Option");
                    if (xe != null)
                    {
                        string strPageDuplexSelected = xe.Attribute("name").Value;
                        // Only options other than "OneSided" are considered.
                        if (strPageDuplexSelected != "OneSided")
                        {
                            XElement xeDuplexMode = xe.Elements(psf + "ScoredProperty").FirstOrDefault(node => node.Attribute("name").Value == getQName("DuplexMode", psk));

                            // DuplexMode is rewritten only when the option already has that scored
                            // property. "Installed" gives Automatic and any other value gives
                            // Manual.
                            if (xeDuplexMode != null)
                            {
                                if (DuplexUnit == "Installed")
                                {
                                    addQNameScoredProperty(xe, getQName("DuplexMode", psk), "Automatic");
                                }
                                else
                                {
                                    addQNameScoredProperty(xe, getQName("DuplexMode", psk), "Manual");
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes the nested PresentationDirection and NUpBorders sub-features from the
        /// DocumentNUp feature. Only the first match of each is removed.
        /// </summary>
        private void ModifyNUp()
        {
            XElement xeParent = xlTicket.Elements(psf + "Feature").
                FirstOrDefault(node => node.Attribute("name").Value == getQName("DocumentNUp", psk));

            if (xeParent != null)
            {
                XElement el = xeParent.Elements(psf + "Feature").FirstOrDefault(node => node.Attribute("name").Value == "psk:PresentationDirection");
                if (el != null)
                {
                    el.Remove();
                }

                el = xeParent.Elements(psf + "Feature").FirstOrDefault(node => node.Attribute("name").Value == getQName("NUpBorders", hp));
                if (el != null)
                {
                    el.Remove();
                }
            }
        }

        /// <summary>
        /// Rebuilds the sub-features of the front and back cover features with the same steps. Any
        /// existing child Features are cleared first, then MediaSize, MediaType and InputBin are
        /// added from the matching front or back cover fields.
        /// </summary>
        private void ModifyCovers()
        {
            string strMediaSize;
            string strMediaType;
            string strInputBin;
            uint iWidth;
            uint iHeight;

            XElement xeParent = xlTicket.Elements(psf + "Feature").
                FirstOrDefault(node => node.Attribute("name").Value == getQName("DocumentCoverFront", hp));
            if (xeParent != null)
            {
                // The children are copied with ToList before removal, because removing elements
                // while lazily enumerating Elements() can end the loop early.
                IEnumerable<XElement> children = xeParent.Elements(psf + "Feature").ToList();
                foreach (var el in children)
                {
                    el.Remove();
                }

                // Check attribute value of parent, so that client side print ticket for cover pages is set only when "Front cover page" is selected in Print Driver UI.  Otherwise, skip setting elements since parent attribute value is "NoCover" in that case.
                XElement xOption = xeParent.Element(psf + "Option");
                if (xOption!=null)
                {
                    if (xOption.Attribute("name").Value != getQName("NoCover", hp))
                    {
                        strMediaSize = FrontCoverMediaSize;
                        // "Use page media size" sets width and height to 0, which skips the
                        // explicit size properties below.
                        if (FrontCoverMediaSize == getQName("UsePageMediaSize", hp))
                        {
                            iWidth = 0;
                            iHeight = 0;
                        }
                        else
                        {
                            // The text up to and including the first ':' is stripped before the
                            // size lookup, so "abc:Name" becomes "Name". A value with no colon
                            // gives IndexOf -1, and the whole string is used.
                            iWidth = getMediaWidth(strMediaSize.Substring(strMediaSize.IndexOf(':') + 1));
                            iHeight = getMediaHeight(strMediaSize.Substring(strMediaSize.IndexOf(':') + 1));
                        }
                        strMediaType = FrontCoverMediaType;
                        strInputBin = FrontCoverInputBin;

                        XElement xeFeature = addFeature(xeParent, getQName("MediaSize", hp), strMediaSize);
                        // Width and height are added only when both are non-zero. If either lookup
                        // returns 0, MediaSize is written without dimensions.
                        if (xeFeature != null && iWidth != 0 && iHeight != 0)
                        {
                            XElement xeOp = xeFeature.Element(psf + "Option");
                            addScoredProperty(xeOp, getQName("MediaSizeWidth", hp), iWidth);
                            addScoredProperty(xeOp, getQName("MediaSizeHeight", hp), iHeight);                            
                        }
                        addFeature(xeParent, getQName("MediaType", hp), strMediaType);
                        addFeature(xeParent, getQName("InputBin", hp), strInputBin);
                    }
                }
            }

            // The back cover repeats the front cover's steps using the BackCover fields.
            xeParent = xlTicket.Elements(psf + "Feature").
                FirstOrDefault(node => node.Attribute("name").Value == getQName("DocumentCoverBack", hp));
            if (xeParent != null)
            {
                IEnumerable<XElement> children = xeParent.Elements(psf + "Feature").ToList();
                foreach (var el in children)
                {
                    el.Remove();
                }

                // Check attribute value of parent, so that client side print ticket for cover pages is set only when "Back cover page" is selected in Print Driver UI.  Otherwise, skip setting elements since parent attribute value is "NoCover" in that case.
                XElement xOption = xeParent.Element(psf + "Option");
                if (xOption!=null)
                {
                    if (xOption.Attribute("name").Value != getQName("NoCover", hp))
                    {
                        strMediaSize = BackCoverMediaSize;
                        if (BackCoverMediaSize == getQName("UsePageMediaSize", hp))
                        {
                            iWidth = 0;
                            iHeight = 0;
                        }
                        else
                        {
                            iWidth = getMediaWidth(strMediaSize.Substring(strMediaSize.IndexOf(':') + 1));
                            iHeight = getMediaHeight(strMediaSize.Substring(strMediaSize.IndexOf(':') + 1));
                        }
                        strMediaType = BackCoverMediaType;
                        strInputBin = BackCoverInputBin;

                        XElement xeFeature = addFeature(xeParent, getQName("MediaSize", hp), strMediaSize);
                        if (xeFeature != null && iWidth != 0 && iHeight != 0)
                        {
                            XElement xeOp = xeFeature.Element(psf + "Option");
                            addScoredProperty(xeOp, getQName("MediaSizeWidth", hp), iWidth);
                            addScoredProperty(xeOp, getQName("MediaSizeHeight", hp), iHeight);  
                                              
                        }
                        addFeature(xeParent, getQName("MediaType", hp), strMediaType);
                        addFeature(xeParent, getQName("InputBin", hp), strInputBin);
                    }
                }
            }
        }


        /// <summary>
        /// Rebuilds the two insert exception features. The blank-sheet exception uses the
        /// InsertsEmpty fields and the print exception uses the InsertsPrint fields. Unlike the
        /// covers, there is no NoCover-style check, so the sub-features are added whenever the
        /// parent feature exists.
        /// </summary>
        private void ModifyInserts()
        {
            string strMediaSize;
            string strMediaType;
            string strInputBin;
            string strExceptionUsage;
            uint iWidth;
            uint iHeight;

            XElement xeParent = xlTicket.Elements(psf + "Feature").
                FirstOrDefault(node => node.Attribute("name").Value == getQName("DocumentBlankSheetException1", hp));
            if (xeParent != null)
            {
                // The children are copied with ToList first so that removing them doesn't disturb
                // the enumeration.
                IEnumerable<XElement> children = xeParent.Elements(psf + "Feature").ToList();
                foreach (var el in children)
                {
                    el.Remove();
                }

                strMediaSize = InsertsEmptyMediaSize;
                if (InsertsEmptyMediaSize == getQName("UsePageMediaSize", hp))
                {
                    iWidth = 0;
                    iHeight = 0;
                }
                else
                {
                    // The prefix is stripped and the size is looked up as for covers. A zero width
                    // or height skips the size properties below.
                    iWidth = getMediaWidth(strMediaSize.Substring(strMediaSize.IndexOf(':') + 1));
                    iHeight = getMediaHeight(strMediaSize.Substring(strMediaSize.IndexOf(':') + 1));
                }
                strMediaType = InsertsEmptyMediaType;
                strInputBin = InsertsEmptyInputBin;
                strExceptionUsage = InsertsEmptyExceptionUsage;

                XElement xeFeature = addFeature(xeParent, getQName("MediaSize", hp), strMediaSize);
                if (xeFeature != null && iWidth != 0 && iHeight != 0)
                {
                    XElement xeOp = xeFeature.Element(psf + "Option");
                    addScoredProperty(xeOp, getQName("MediaSizeWidth", hp), iWidth);
                    addScoredProperty(xeOp, getQName("MediaSizeHeight", hp), iHeight);                    
                }
                addFeature(xeParent, getQName("MediaType", hp), strMediaType);
                addFeature(xeParent, getQName("InputBin", hp), strInputBin);
                addFeature(xeParent, getQName("ExceptionUsage", hp), strExceptionUsage);

                // The page list for blank-sheet inserts goes into the DocumentExceptionPages1
                // parameter.
                AddParameterInit(getQName("DocumentExceptionPages1", hp), InsertEmptyPagesList);
            }

            xeParent = xlTicket.Elements(psf + "Feature").
                FirstOrDefault(node => node.Attribute("name").Value == getQName("DocumentMediaException1", hp));
            if (xeParent != null)
            {
                IEnumerable<XElement> children = xeParent.Elements(psf + "Feature").ToList();
                foreach (var el in children)
                {
                    el.Remove();
                }

                strMediaSize = InsertsPrintMediaSize;
                if (InsertsPrintMediaSize == getQName("UsePageMediaSize", hp))
                {
                    iWidth = 0;
                    iHeight = 0;
                }
                else
                {
                    iWidth = getMediaWidth(strMediaSize.Substring(strMediaSize.IndexOf(':') + 1));
                    iHeight = getMediaHeight(strMediaSize.Substring(strMediaSize.IndexOf(':') + 1));
                }
                strMediaType = InsertsPrintMediaType;
                strInputBin = InsertsPrintInputBin;
                strExceptionUsage = InsertsPrintExceptionUsage;

                XElement xeFeature = addFeature(xeParent, getQName("MediaSize", hp), strMediaSize);
                if (xeFeature != null && iWidth != 0 && iHeight != 0)
                {
                    XElement xeOp = xeFeature.Element(psf + "Option");
                    addScoredProperty(xeOp, getQName("MediaSizeWidth", hp), iWidth);
                    addScoredProperty(xeOp, getQName("MediaSizeHeight", hp), iHeight);                    
                }
                addFeature(xeParent, getQName("MediaType", hp), strMediaType);
                addFeature(xeParent, getQName("InputBin", hp), strInputBin);
                addFeature(xeParent, getQName("ExceptionUsage", hp), strExceptionUsage);

                // The page list for printed inserts goes into DocumentExceptionPages2, which pairs
                // it with the second exception feature.
                AddParameterInit(getQName("DocumentExceptionPages2", hp), InsertPrintPagesList);
            }
        }

        /// <summary>
        /// Replaces the JobVars property with a fresh one that holds a DataType of String and a
        /// ShortcutName taken from the selected printing shortcut.
        /// </summary>
        private void AddJobVars()
        {
            //remove existing node first
            XElement ePropJV = xlTicket.Elements(psf + "Property").
                FirstOrDefault(node => node.Attribute("name").Value == getQName("JobVars", hp));
            // Only the first existing JobVars property is removed before the new one is created.
            if (ePropJV != null)
            {
                ePropJV.Remove();
            }

            XElement eprop = createProperty(xlTicket, getQName("JobVars", hp), null);
            createProperty(eprop, getQName("DataType", hp), "String");

            ListBoxItem lbItem = listPrintingShortcuts.SelectedItem as ListBoxItem;
            XElement tagNode = lbItem == null ? null : lbItem.Tag as XElement;
            // Because && binds tighter than ||, this reads as "nothing selected" OR ("photo
            // shortcut" AND Check). With no selection, _FactoryDefaults is written whatever Check
            // is. A photo-border shortcut, or a custom shortcut derived from one, gives
            // _FactoryDefaults only when Check is true.
            if (listPrintingShortcuts.SelectedIndex < 0 ||
               ((tagNode.Attribute("name").Value == "_PhotoWhiteBorders" ||
               tagNode.Attribute("name").Value == "_PhotoPrintingBorderless") ||
                (tagNode.Attribute("type").Value == "custom" && 
                (tagNode.Attribute("parent").Value == "_PhotoPrintingBorderless" || tagNode.Attribute("parent").Value == "_PhotoWhiteBorders"))) 
                && Check)
            {
                createProperty(eprop, getQName("ShortcutName", hp), "_FactoryDefaults");
            }
            else
                createProperty(eprop, getQName("ShortcutName", hp), ((XElement)((ListBoxItem)listPrintingShortcuts.SelectedItem).Tag).Attribute("name").Value);
        }

        /// <summary>
        /// Clears descStr2 and every TextBlock in descPane from child 1 onward, leaving child 0
        /// untouched. It then writes one summary line per active setting into consecutive children
        /// starting at 1. At most three lines are written, so descPane needs at least four
        /// children.
        /// </summary>
        private void UpdateSummary()
        {
            descStr2.Text = "";
            int i = 0;
            for (i = 1; i < descPane.Children.Count; i++)
            {
                TextBlock textBlock = descPane.Children[i] as TextBlock;
                if (textBlock != null)
                {
                    textBlock.Text = "";
                }
            }
            i = 1;
            // Slots are filled in order of the checks. For example, reverse order plus booklet
            // fills child 1 with the reverse text and child 2 with the booklet text.
            if (this.chkReverse.IsChecked == true)
            {
                TextBlock textBlock = descPane.Children[i++] as TextBlock;
                if (textBlock != null)
                {
                    textBlock.Text = GPDStrings.LoadString(false, "IDS_SUMMARY_REVERSE");
                }
            }
            if (cboBookletLayout != null)
            {
                if (this.cboBookletLayout.SelectedItem != null)
                {
                    // Booklet layout indices 1 and 2 both produce the booklet line.
                    if (this.cboBookletLayout.SelectedIndex == 1 ||
                        this.cboBookletLayout.SelectedIndex == 2)
                    {
                        TextBlock textBlock = descPane.Children[i++] as TextBlock;
                        if (textBlock != null)
                        {
                            textBlock.Text = GPDStrings.LoadString(false, "IDS_SUMMARY_BOOKLET");
                        }
                    }
                }
            }
            // Short edge and long edge need opposite flip-up states, so at most one duplex line is
            // written. Indeterminate flip-up writes neither.
            if (this.chkPrintOnBothSides.IsChecked == true && this.chkFlipPagesUp.IsChecked == true)
            {
                TextBlock textBlock = descPane.Children[i++] as TextBlock;
                if (textBlock != null)
                {
                    textBlock.Text = GPDStrings.LoadString(false, "IDS_SUMMARY_SHORT_EDGE");
                }
            }
            if (this.chkPrintOnBothSides.IsChecked == true && this.chkFlipPagesUp.IsChecked == false)
            {
                TextBlock textBlock = descPane.Children[i++] as TextBlock;
                if (textBlock != null)
                {
                    textBlock.Text = GPDStrings.LoadString(false, "IDS_SUMMARY_LONG_EDGE");
                }
            }
        }

        /// <summary>
        /// CollectSettings(false) runs first so that the selections are applied before xlTicket is
        /// written to the given path.
        /// </summary>
        private void saveSettings(string saveFileName)
        {
            CollectSettings(false);
            xlTicket.Save(saveFileName);
        }
    }
}
