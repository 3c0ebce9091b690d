/*
 * Shows a dialog listing the owner's custom paper sizes and lets the user add, edit or delete
 * them. When the window loads, it takes the owner's XML element collection and fills the list from
 * it, one entry per element, in the same order. That order is the link between the two: a list
 * index is used directly as an index into the owner's elements. Sizes are stored as whole numbers
 * and shown in millimetres or inches, depending on what the native MetricLocale reports.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Xml.Linq;

namespace PrinterExtensionDesktop
{
	/// <summary>
	/// Interaction logic for customsizes.xaml
	/// </summary>
	public partial class CustomSizes : Window
	{
		/// <summary>
		/// Set from Owner when the window loads, so every handler that uses it runs after that
		/// point.
		/// </summary>
		DesktopPrintPreference owner;
		[DllImport("userfors.dll", CharSet = CharSet.Unicode)]
		public static extern void DeleteUserForm([MarshalAs(UnmanagedType.LPTStr)] string FormName);
		/// <summary>
		/// Both this and newOREdit are set before the editor dialog is opened, with this window as
		/// its Owner.
		/// </summary>
		public string customSizesEditTitle;
		[DllImport("userfors.dll", CharSet = CharSet.Unicode)]
		public static extern bool MetricLocale();
		/// <summary>
		/// Copied from the owner at load time, after the list has been filled.
		/// </summary>
		public int CustMinW;
		public int CustMaxW;
		public int CustMinH;
		public int CustMaxH;

		public CustomSizes()
		{
			this.InitializeComponent();

			// The window's Language follows the current culture, and tags starting with "ar" or
			// "he" switch the layout to right-to-left.
			string ietfLanguage = System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag;
			this.Language = System.Windows.Markup.XmlLanguage.GetLanguage(ietfLanguage);
			if (ietfLanguage.ToLower().StartsWith("ar") || ietfLanguage.ToLower().StartsWith("he"))
				this.FlowDirection = System.Windows.FlowDirection.RightToLeft;
			else
				this.FlowDirection = System.Windows.FlowDirection.LeftToRight;
		}

		private void btnCustomSizesOK_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = true;
			ComboBoxItem item;

			// With no selection the index is -1, so the dialog just closes with a true result.
			int lci = this.listCustomSizes.SelectedIndex;

			if (lci != -1)
			{
				item = new ComboBoxItem();
				item.Foreground = Brushes.Black;
				item.IsEnabled = true;
				string lbval = this.listCustomSizes.SelectedItem.ToString();
			}
			this.Close();
		}

		private void btnCustomSizesCancel_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = false;
			this.Close();
		}

		private void btnCustomSizesDelete_Click(object sender, RoutedEventArgs e)
		{
			// The list index doubles as the index into the owner's elements, so both must still be
			// in step here.
			int lci = this.listCustomSizes.SelectedIndex;

			if (lci != -1)
			{
				// The name is read and passed to the native call before the element is removed,
				// while the element still exists.
				DeleteUserForm(owner.xlCustomSizes.Elements().ToArray()[lci].Attribute("name").Value);
				owner.xlCustomSizes.Elements().ToArray()[lci].Remove();
				listCustomSizes.Items.RemoveAt(lci);
				// Deleting the last entry leaves lci equal to Count, so it steps back one.
				// Deleting the only entry gives -1, which leaves nothing selected.
				if (lci >= listCustomSizes.Items.Count)
					--lci;
				if (lci != -1)
					listCustomSizes.SelectedIndex = lci;
			}
			if (listCustomSizes.Items.Count == 0)
			{
				btnCustomSizesEdit.IsEnabled = false;
				btnCustomSizesDelete.IsEnabled = false;
			}
		}

		public string newOREdit = "";

		private void btnCustomSizesEdit_Click(object sender, RoutedEventArgs e)
		{
			// If nothing is selected, only the title and mode are set and no editor opens.
			int si = this.listCustomSizes.SelectedIndex;
			this.customSizesEditTitle = GPDStrings.LoadString(false, "IDS_CUSTOM_PAPER_SIZE");
			this.newOREdit = "Edit";
			if (si != -1)
			{
				CustomSizesEdit cs = new CustomSizesEdit();
				cs.Owner = this;
				cs.xlCustomSizes = this.owner.xlCustomSizes;
				// Passing the selected index tells the editor which existing element to work on.
				cs.iIndex = this.listCustomSizes.SelectedIndex;
				cs.ShowDialog();
				if (cs.DialogResult == true)
				{
					// The text is rebuilt from the edited record and replaces the list entry at
					// the same index, so the list order does not change.
					string name = cs.currentRecord.Attribute("name").Value;
					double width;
					double height;
					string measureStr;
					string size;
					if (MetricLocale())
					{
						measureStr = GPDStrings.LoadString(true, "IDS_MM");
						// Stored values are thousandths of a millimetre. For example, 215900 /
						// 1000 gives 215.9, shown with one decimal place.
						width = double.Parse(cs.currentRecord.Attribute("width").Value) / 1000.0;
						height = double.Parse(cs.currentRecord.Attribute("height").Value) / 1000.0;
						size = " (" + String.Format("{0:0.0}", width) + " x " + String.Format("{0:0.0}", height) + " " + measureStr + ")";
					}
					else
					{
						measureStr = GPDStrings.LoadString(true, "IDS_INCHES").Replace("_", "");
						// 25400 stored units make one inch. For example, 210000 / 25400 = 8.2677.
						// Truncating at 826 hundredths shows "8.26", not the rounded 8.27.
						width = double.Parse(cs.currentRecord.Attribute("width").Value) / 25400.0;
						height = double.Parse(cs.currentRecord.Attribute("height").Value) / 25400.0;
						size = " (" + String.Format("{0:0.00}", (Math.Truncate(width * 100) / 100)) + " x " + String.Format("{0:0.00}", (Math.Truncate(height * 100)) / 100) + " " + measureStr + ")";
					}
					listCustomSizes.Items[si] = name + size;
					listCustomSizes.SelectedIndex = si;
				}
			}
		}

		private void btnCustomSizesNew_Click(object sender, RoutedEventArgs e)
		{
			this.customSizesEditTitle = GPDStrings.LoadString(false, "IDS_ADD_CUSTOM_PAPER");
			this.newOREdit = "New";
			CustomSizesEdit cs = new CustomSizesEdit();
			cs.Owner = this;
			cs.xlCustomSizes = this.owner.xlCustomSizes;
			// An index of -1 asks the editor for a new record rather than an existing one.
			cs.iIndex = -1;
			cs.ShowDialog();
			if (cs.DialogResult == true)
			{
				string name = cs.currentRecord.Attribute("name").Value;
				double width;
				double height;
				string measureStr;
				string size;
				if (MetricLocale())
				{
					measureStr = GPDStrings.LoadString(true, "IDS_MM");
					width = double.Parse(cs.currentRecord.Attribute("width").Value) / 1000.0;
					height = double.Parse(cs.currentRecord.Attribute("height").Value) / 1000.0;
					size = " (" + String.Format("{0:0.0}", width) + " x " + String.Format("{0:0.0}", height) + " " + measureStr + ")";
				}
				else
				{
					measureStr = GPDStrings.LoadString(true, "IDS_INCHES").Replace("_", "");
					width = double.Parse(cs.currentRecord.Attribute("width").Value) / 25400.0;
					height = double.Parse(cs.currentRecord.Attribute("height").Value) / 25400.0;
					size = " (" + String.Format("{0:0.00}", (Math.Truncate(width * 100) / 100)) + " x " + String.Format("{0:0.00}", (Math.Truncate(height * 100)) / 100) + " " + measureStr + ")";
				}
				// Add returns the new entry's index, so the new size is selected. The record is
				// appended to the owner's elements in the same order, which keeps list indexes
				// lined up with element indexes.
				listCustomSizes.SelectedIndex = listCustomSizes.Items.Add(name + size);
				owner.xlCustomSizes.Add(cs.currentRecord);
				// These buttons are turned back on because an empty list disables them.
				btnCustomSizesEdit.IsEnabled = true;
				btnCustomSizesDelete.IsEnabled = true;
				btnCustomSizesOK.IsEnabled = true;
			}
		}

		private void initCustomSizesList()
		{
			// fill up the list with the known custom sizes.
			List<XElement> xl = owner.xlCustomSizes.Elements().ToList();

			// With no stored sizes, Edit, Delete and OK start disabled, and the loop below adds
			// nothing.
			if (xl.Count == 0)
			{
				btnCustomSizesEdit.IsEnabled = false;
				btnCustomSizesDelete.IsEnabled = false;
				btnCustomSizesOK.IsEnabled = false;
			}
			for (int i = 0; i < xl.Count; i++)
			{
				string name = xl[i].Attribute("name").Value;
				double width;
				double height;
				string measureStr;
				string size;
				// The locale is checked again for every element, and each element's label uses the
				// same formatting as Edit and New.
				if (MetricLocale())
				{
					measureStr = GPDStrings.LoadString(true, "IDS_MM");
					width = double.Parse(xl[i].Attribute("width").Value) / 1000.0;
					height = double.Parse(xl[i].Attribute("height").Value) / 1000.0;
					size = " (" + String.Format("{0:0.0}", width) + " x " + String.Format("{0:0.0}", height) + " " + measureStr + ")";
				}
				else
				{
					measureStr = GPDStrings.LoadString(true, "IDS_INCHES").Replace("_", "");
					width = double.Parse(xl[i].Attribute("width").Value) / 25400.0;
					height = double.Parse(xl[i].Attribute("height").Value) / 25400.0;
					size = " (" + String.Format("{0:0.00}", (Math.Truncate(width * 100) / 100)) + " x " + String.Format("{0:0.00}", (Math.Truncate(height * 100)) / 100) + " " + measureStr + ")";
				}
				listCustomSizes.Items.Add(name + size);
			}
			if (listCustomSizes.Items.Count > 0)
			{
				listCustomSizes.SelectedIndex = 0;
			}
		}
		private void Window_Loaded_CustomSizes(object sender, RoutedEventArgs e)
		{
			// The cast throws if Owner is not a DesktopPrintPreference. A null Owner gives null,
			// and then only Cancel and OK are wired up.
			this.owner = (DesktopPrintPreference) this.Owner;
			this.Title = GPDStrings.LoadString(false, "IDS_CUSTOM_PAPER_SIZE");
			this.btnCustomSizesCancel.Click += new RoutedEventHandler(btnCustomSizesCancel_Click);
			this.btnCustomSizesOK.Click += new RoutedEventHandler(btnCustomSizesOK_Click);
			if (this.owner != null)
			{
				this.btnCustomSizesCancel.Content = GPDStrings.LoadString(true, "IDS_CANCEL");
				this.btnCustomSizesOK.Content = GPDStrings.LoadString(true, "IDS_OK");
				this.btnCustomSizesNew.Content = GPDStrings.LoadString(true, "IDS_WM_NEW");
				this.btnCustomSizesEdit.Content = GPDStrings.LoadString(true, "IDS_WM_EDIT");
				this.btnCustomSizesDelete.Content = GPDStrings.LoadString(true, "IDS_WM_DELETE");
				this.btnCustomSizesNew.Click += new RoutedEventHandler(btnCustomSizesNew_Click);
				this.btnCustomSizesEdit.Click += new RoutedEventHandler(btnCustomSizesEdit_Click);
				this.btnCustomSizesDelete.Click += new RoutedEventHandler(btnCustomSizesDelete_Click);

				// The list is built only when there is an owner, because it reads the owner's
				// element collection.
				this.initCustomSizesList();
				this.CustMaxH = this.owner.CustMaxH;
				this.CustMaxW = this.owner.CustMaxW;
				this.CustMinW = this.owner.CustMinW;
				this.CustMinH = this.owner.CustMinH;
			}

		}

	}
}
