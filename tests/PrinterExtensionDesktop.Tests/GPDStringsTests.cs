/*
 * Checks GPDStrings.LoadString against a small capabilities document. Keys are read only from the
 * options of the JobStringsCluster feature. A single ampersand marks an accelerator, which is
 * dropped or turned into a WPF underscore, and a doubled ampersand stays as one literal ampersand.
 * A key found in any other feature comes back as "+Unknown".
 */
using System.Xml.Linq;
using PrinterExtensionDesktop;
using Xunit;

public class GPDStringsTests
{
	// GPDStrings keeps one static list and Init appends to it, so it is filled once.
	static GPDStringsTests()
	{
		GPDStrings.Init(XElement.Parse(
			@"<psf:PrintCapabilities xmlns:psf='http://schemas.microsoft.com/windows/2003/08/printing/printschemaframework' xmlns:ns0000='urn:driver'>
				<psf:Feature name='ns0000:JobStringsCluster'>
					<psf:Option name='ns0000:IDS_FILE'>&amp;File</psf:Option>
					<psf:Option name='ns0000:IDS_PRINT_SAVE'>Print &amp;&amp; Save</psf:Option>
				</psf:Feature>
				<psf:Feature name='ns0000:PageMediaSize'><psf:Option name='ns0000:IDS_NOT_A_STRING'>x</psf:Option></psf:Feature>
			</psf:PrintCapabilities>"));
	}

	[Theory]
	[InlineData(false, "IDS_FILE", "File")]
	[InlineData(true, "IDS_FILE", "_File")]
	[InlineData(false, "IDS_PRINT_SAVE", "Print & Save")]
	[InlineData(true, "IDS_PRINT_SAVE", "Print & Save")]
	public void LoadString_RemovesOrUnderlinesAccelerators(bool underline, string key, string expected)
	{
		Assert.Equal(expected, GPDStrings.LoadString(underline, key));
	}

	[Fact]
	public void LoadString_KeyOutsideTheStringsCluster_IsUnknown()
	{
		Assert.Equal("+Unknown", GPDStrings.LoadString(false, "IDS_NOT_A_STRING"));
	}
}
