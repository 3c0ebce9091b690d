/*
 * A dialog that shows the printer driver's version, its name and two statement lines, read from
 * the owning DesktopPrintPreference window's driver property bag. All text is filled in by the
 * Loaded handler; the constructor only sets the culture-dependent language and text direction.
 * Statements that name a resource id are swapped for localized text through GPDStrings.
 */
using System;
using System.CodeDom.Compiler;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Markup;
using System.Windows.Media.Animation;

namespace PrinterExtensionDesktop
{
	/// <summary>
	/// Interaction logic for About.xaml
	/// </summary>
	public partial class About : Window
	{
		/// <summary>
		/// Set from Owner in the Loaded handler, so it is null until the window has loaded.
		/// </summary>
		private DesktopPrintPreference owner;
		[DllImport("userfors.dll", CharSet = CharSet.Unicode)]
		public static extern void GetAVersion(StringBuilder CopyYears, StringBuilder CoreDriverVersion);

		public About()
		{
			InitializeComponent();

			string ietfLanguageTag = CultureInfo.CurrentCulture.IetfLanguageTag;
			// Tying the WPF language to the current culture makes culture-aware rendering of text
			// and numbers follow the user's locale.
			Language = XmlLanguage.GetLanguage(ietfLanguageTag);

			// set FlowDirection
			if (ietfLanguageTag.ToLower().StartsWith("ar") || ietfLanguageTag.ToLower().StartsWith("he"))
			{
				// Any tag starting with "ar" or "he" turns on right-to-left layout: "he-IL" gives
				// RightToLeft, while "en-US" gives LeftToRight.
				FlowDirection = FlowDirection.RightToLeft;
			}
			else
			{
				FlowDirection = FlowDirection.LeftToRight;
			}
		}

		private void btnAboutOK_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = true;
			Close();
		}

		private void Window_About_Loaded(object sender, RoutedEventArgs e)
		{
			// The cast throws if Owner is some other window type. If Owner is null, every property
			// read below throws inside its try and falls back to its default.
			owner = (DesktopPrintPreference)Owner;
			this.Title = GPDStrings.LoadString(false, "IDS_ABOUTTAB_NAME");

			this.btnAboutOK.Click += btnAboutOK_Click;
			this.btnAboutOK.Content = GPDStrings.LoadString(true, "IDS_OK");

			// Each buffer has room for 256 characters, which the native call fills in.
			StringBuilder copyRight = new StringBuilder(256);
			StringBuilder driverVersion = new StringBuilder(256);
			GetAVersion(copyRight, driverVersion);

			string driverName;
			try
			{
				driverName = owner.DriverPropertyBag.GetString("AboutStatement.1");
			}
			catch
			{
				driverName = "";
			}
			string copyrightStatement;
			try
			{
				copyrightStatement = owner.DriverPropertyBag.GetString("AboutStatement.2");
			}
			catch
			{
				copyrightStatement = "";
			}
			string otherStatement;
			try
			{
				otherStatement = owner.DriverPropertyBag.GetString("AboutStatement.3");
			}
			catch
			{
				otherStatement = "";
			}
			string fileVersion;
			try
			{
				fileVersion = owner.DriverPropertyBag.GetString("FileVersion");
			}
			catch
			{
				fileVersion = "1.0.0.0";
			}
			string modelName = "";
			try
			{
				modelName = owner.DriverPropertyBag.GetString("ocmdata.modelName");
			}
			catch
			{
				modelName = "";
			}
			string ProductName = "";
			try
			{
				ProductName = owner.DriverPropertyBag.GetString("ocmdata.ProductName");
			}
			catch
			{
				ProductName = "";
			}
			lblDriverVersion.Text = GPDStrings.LoadString(false, "IDS_ABT_VERSION") + " " + fileVersion;
			txtDriverName.Text = driverName;
			// A statement containing "IDS_" anywhere is taken as a resource id and replaced by its
			// localized string. The driver name is never looked up this way.
			if (copyrightStatement.Contains("IDS_")) copyrightStatement = GPDStrings.LoadString(false, copyrightStatement);
			if (otherStatement.Contains("IDS_")) otherStatement = GPDStrings.LoadString(false, otherStatement);
			txtCopyright1.Text = copyrightStatement;
			txtCopyright2.Text = otherStatement;
		}
	}
}
