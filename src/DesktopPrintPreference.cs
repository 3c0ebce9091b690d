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
#endregion
namespace PrinterExtensionDesktop
{
    public partial class DesktopPrintPreference : Window, INotifyPropertyChanged
    {
        #region CustomPaperSize
        /// <summary>
        /// Builds the user's custom paper sizes as XML; returns an empty CustomSizes element if the
        /// call, the escaping or the parse throws.
        /// </summary>
        private XElement GetCustomSizeElements()
        {
            // Starts with room for 10240 characters, reallocated on every call.
            sb = new System.Text.StringBuilder(1024 * 10);
            XElement xeCustomSizes;
            try
            {
                DesktopPrintPreference.EnumUserForms(null, sb);
                RemoveSpclCharFrmCustPaperSize();
                if (this.xlPageMediaSizeOptions != null)
                {
                    foreach (XElement element in this.xlPageMediaSizeOptions)
                    {
                        var strValue = element.Attribute("name").Value;
                        if (strValue != null)
                        {
                            if (strValue.Contains("psk:CustomMediaSize"))
                            {
                                var xeCmptMediaSize = element.Elements(psf + "Property").FirstOrDefault(node => node.Attribute("name").Value == getQName("DisplayName", psk));
                                if (xeCmptMediaSize != null)
                                {
                                    var strVal = xeCmptMediaSize.Value;
                                    #region CustomSizes
                                    if (!string.IsNullOrEmpty(strVal))
                                    {
                                        // Names made only of ordinary characters match and are
                                        // left alone; an empty name never reaches here.
                                        var regex = new System.Text.RegularExpressions.Regex(@"^[^""&'<>]+$");
                                        var bntMatch = regex.IsMatch(strVal);
                                        if (!bntMatch)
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
                                            // Replaces every occurrence of the raw name anywhere
                                            // in the buffer, not only inside the name attribute,
                                            // so text elsewhere that equals the name is escaped
                                            // too.
                                            sb = sb.Replace(strVal, strCustXml);
                                        }
                                    }
                                    #endregion
                                }
                            }
                        }
                    }
                }
                // Parse throws if the buffer still holds an unescaped special character, which
                // lands in the catch.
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
