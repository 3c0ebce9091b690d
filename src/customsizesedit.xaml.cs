using System;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Xml.Linq;

namespace PrinterExtensionDesktop
{
	/// <summary>
	/// Adds (iIndex == -1) or edits one custom paper size and saves it as a Windows form.
	/// Sizes are kept in micrometres and entered in mm or inches, as MetricLocale selects.
	/// </summary>
	public partial class CustomSizesEdit : Window
	{
		public XElement xlCustomSizes;
		public int iIndex;
		public XElement currentRecord;
		private CustomSizes owner;
		private double micronsPerUnit;
		// The CustMin*/CustMax* limits are taken to be thousandths of an inch.
		private const double MicronsPerLimitUnit = 25.4;

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		private struct FORM_INFO_1
		{
			public int Flags;
			public string pName;
			public int cx, cy, left, top, right, bottom;
		}
		[DllImport("winspool.drv", CharSet = CharSet.Unicode)]
		private static extern bool OpenPrinter(string pPrinterName, out IntPtr phPrinter, IntPtr pDefault);
		[DllImport("winspool.drv")]
		private static extern bool ClosePrinter(IntPtr hPrinter);
		[DllImport("winspool.drv", CharSet = CharSet.Unicode)]
		private static extern bool AddForm(IntPtr hPrinter, int Level, ref FORM_INFO_1 pForm);
		[DllImport("winspool.drv", CharSet = CharSet.Unicode)]
		private static extern bool SetForm(IntPtr hPrinter, string pFormName, int Level, ref FORM_INFO_1 pForm);

		public CustomSizesEdit()
		{
			InitializeComponent();
			string lang = CultureInfo.CurrentCulture.IetfLanguageTag;
			Language = XmlLanguage.GetLanguage(lang);
			FlowDirection = lang.ToLower().StartsWith("ar") || lang.ToLower().StartsWith("he") ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
		}

		private string ToUnit(double microns)
		{
			return (microns / micronsPerUnit).ToString("0.###", CultureInfo.CurrentCulture);
		}

		/// <summary>
		/// The entered size in whole micrometres, or 0 when it is no positive number or lies outside
		/// min..max (min > max: no limit data).
		/// </summary>
		private int ReadSize(TextBox box, int min, int max)
		{
			double value;
			if (!double.TryParse(box.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out value)) return 0;
			int microns = (int)Math.Round(value * micronsPerUnit);
			if (microns <= 0 || (min <= max && (microns < min * MicronsPerLimitUnit || microns > max * MicronsPerLimitUnit))) return 0;
			return microns;
		}

		/// <summary>
		/// Adds the form, or changes it when the name is kept; a renamed form replaces the old one.
		/// </summary>
		private static bool SaveForm(string name, int width, int height, string oldName)
		{
			FORM_INFO_1 form = new FORM_INFO_1 { pName = name, cx = width, cy = height, right = width, bottom = height };
			IntPtr server;
			// A null name opens the local print server, which holds the forms.
			if (!OpenPrinter(null, out server, IntPtr.Zero)) return false;
			bool keepName = string.Equals(oldName, name, StringComparison.OrdinalIgnoreCase);
			bool saved = keepName ? SetForm(server, oldName, 1, ref form) : AddForm(server, 1, ref form);
			ClosePrinter(server);
			if (saved && oldName != null && !keepName) CustomSizes.DeleteUserForm(oldName);
			return saved;
		}

		private void btnCustomSizesEditOK_Click(object sender, RoutedEventArgs e)
		{
			string name = txtCustomName.Text.Trim();
			int width = ReadSize(txtCustomWidth, owner.CustMinW, owner.CustMaxW);
			int height = ReadSize(txtCustomHeight, owner.CustMinH, owner.CustMaxH);
			bool used = xlCustomSizes.Elements().Where((x, i) => i != iIndex).Any(x => string.Equals((string)x.Attribute("name"), name, StringComparison.OrdinalIgnoreCase));
			string oldName = iIndex == -1 ? null : (string)xlCustomSizes.Elements().ElementAt(iIndex).Attribute("name");
			if (name == "" || used || width == 0 || height == 0 || !SaveForm(name, width, height, oldName))
			{
				CustomMessageBox.Show(this, GPDStrings.LoadString(false, "IDS_CUSTOM_PAPER_MSG_INVALID"), Title, MessageBoxButton.OK, MessageBoxImage.Exclamation, MessageBoxResult.OK);
				return;
			}
			// New sizes go back without a parent, since the caller adds them; edits change the element in place.
			currentRecord = iIndex == -1 ? new XElement("CustomSize") : xlCustomSizes.Elements().ElementAt(iIndex);
			currentRecord.SetAttributeValue("name", name);
			currentRecord.SetAttributeValue("width", width.ToString(CultureInfo.InvariantCulture));
			currentRecord.SetAttributeValue("height", height.ToString(CultureInfo.InvariantCulture));
			DialogResult = true;
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			owner = (CustomSizes)Owner;
			Title = owner.customSizesEditTitle;
			lblCustomName.Content = GPDStrings.LoadString(true, "IDS_CUSTOM_PAPER_NAME");
			lblCustomWidth.Content = GPDStrings.LoadString(true, "IDS_CUSTOM_PAPER_WIDTH");
			lblCustomHeight.Content = GPDStrings.LoadString(true, "IDS_CUSTOM_PAPER_HEIGHT");
			btnCustomSizesEditOK.Content = GPDStrings.LoadString(true, "IDS_OK");
			btnCustomSizesEditCancel.Content = GPDStrings.LoadString(true, "IDS_CANCEL");
			btnCustomSizesEditOK.Click += btnCustomSizesEditOK_Click;

			bool metric = CustomSizes.MetricLocale();
			micronsPerUnit = metric ? 1000.0 : 25400.0;
			string unit = GPDStrings.LoadString(false, metric ? "IDS_MM" : "IDS_INCHES");
			// The allowed range follows the unit when the limits are known.
			txtCustomWidthUnit.Text = unit + (owner.CustMinW <= owner.CustMaxW ? " (" + ToUnit(owner.CustMinW * MicronsPerLimitUnit) + " - " + ToUnit(owner.CustMaxW * MicronsPerLimitUnit) + ")" : "");
			txtCustomHeightUnit.Text = unit + (owner.CustMinH <= owner.CustMaxH ? " (" + ToUnit(owner.CustMinH * MicronsPerLimitUnit) + " - " + ToUnit(owner.CustMaxH * MicronsPerLimitUnit) + ")" : "");
			if (iIndex != -1)
			{
				XElement size = xlCustomSizes.Elements().ElementAt(iIndex);
				txtCustomName.Text = (string)size.Attribute("name");
				txtCustomWidth.Text = ToUnit(double.Parse(size.Attribute("width").Value));
				txtCustomHeight.Text = ToUnit(double.Parse(size.Attribute("height").Value));
			}
		}
	}
}
