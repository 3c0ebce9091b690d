// Stand-in for the print system: the printer-extension host that hands the printing-preferences
// window its print ticket, capabilities, queue and driver properties. It reads them from a folder.
namespace PrintSystemStandIn
{
	using IXVEVO.PrinterExtension.Types;
	using System.IO;
	using System.Xml.Linq;

	public sealed class PrinterExtensionContext
	{
		public IPrintSchemaTicket Ticket { get; private set; }
		public IPrinterQueue Queue { get; private set; }
		public IPrinterPropertyBag DriverProperties { get; private set; }

		/// <summary>
		/// Reads PrintCapabilities.xml, PrintTicket.xml, DriverProperties.xml and
		/// QueueProperties.xml from the folder; a committed ticket goes to PrintTicket.out.xml there.
		/// </summary>
		public static PrinterExtensionContext Load(string printerFolder)
		{
			XElement ticket = XElement.Load(Path.Combine(printerFolder, "PrintTicket.xml"));
			PrintSchemaCapabilities capabilities = new PrintSchemaCapabilities(XElement.Load(Path.Combine(printerFolder, "PrintCapabilities.xml")), ticket);
			XElement queueProperties = XElement.Load(Path.Combine(printerFolder, "QueueProperties.xml"));
			return new PrinterExtensionContext
			{
				Ticket = new PrintSchemaTicket(ticket, capabilities, Path.Combine(printerFolder, "PrintTicket.out.xml")),
				Queue = new PrinterQueue((string)queueProperties.Attribute("name"), new PrinterPropertyBag(queueProperties)),
				DriverProperties = new PrinterPropertyBag(XElement.Load(Path.Combine(printerFolder, "DriverProperties.xml"))),
			};
		}
	}
}
