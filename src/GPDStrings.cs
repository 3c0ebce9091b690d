/*
 * Holds localized display strings taken from the printer's capabilities XML, looked up by resource
 * name. Init must run before LoadString. It collects the Option elements of every top-level
 * element whose name contains JobStringsCluster. LoadString returns the first match with its &
 * accelerator marks either removed or turned into WPF underscores.
 */
using System;
using System.Windows;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;


namespace PrinterExtensionDesktop
{
    internal class GPDStringItem
    {
        public string Name;
        public string DisplayName;

        public GPDStringItem(string optionname, string displayname)
        {
            // Drops everything up to the first colon, so "ns0000:IDS_OK" is stored as "IDS_OK"; a
            // name with no colon is kept whole.
            Name = optionname.Substring(optionname.IndexOf(':') + 1);
            DisplayName = displayname;
        }
    }

    internal static class GPDStrings
    {
        private static List<GPDStringItem> _names;

        internal static List<GPDStringItem> names
        {

            get
            {
                // Created on first use, so a lookup before Init finds nothing instead of failing.
                if (_names == null) _names = new List<GPDStringItem>();
                return _names;
            }
        }

        /// <summary>
        /// Each call appends to the list; a repeated Init adds duplicates, and lookups still return
        /// the first one.
        /// </summary>
        public static void Init(XElement xlCaps)
        {
            var jobStringsCluster = xlCaps.Elements().Where(node => node.Attribute("name").Value.Contains("JobStringsCluster")).ToList();
            foreach (XElement cluster in jobStringsCluster)
            {
                var options = cluster.Elements().Where(node => node.Name.LocalName == "Option").ToList();
                foreach (XElement option in options)
                {
                    names.Add(new GPDStringItem(option.Attribute("name").Value, option.Value));
                }
            }
        }

        public static string LoadString(bool underline, string strName)
        {
            GPDStringItem item = names.Find(node => node.Name == strName);
            if (item != null)
            {

                if (!underline)//remove accelerator char
                {
                    // Each & and the character after it become that character alone: "&Cancel"
                    // gives "Cancel", and "&&" gives "&".
                    return Regex.Replace(item.DisplayName, @"&(.?)", "$1");
                }
                else//replace accelerator char with underline char and patch && -> &
                {
                    // "&Cancel" becomes "_Cancel", a WPF access key; "A && B" first becomes "A _&
                    // B", and the second replace gives back "A & B".
                    var d = Regex.Replace(item.DisplayName, @"&(.?)", "_$1");
                    return Regex.Replace(d, @"_&", "&");
                }
            }
            else return "+Unknown";
        }
    }
}
