/*
 * The print ticket: its XML root, feature lookup, the matching capabilities, and Commit for a
 * rewritten ticket element.
 */
namespace IXVEVO.PrinterExtension.Types
{
	using System.Xml.Linq;

	public interface IPrintSchemaTicket
	{
		XElement XmlNode { get; }
		IPrintSchemaFeature GetFeature(string name);
		IPrintSchemaFeature GetFeature(string name, string xmlNamespace);
		IPrintSchemaCapabilities GetCapabilities();
		void Commit(XElement printTicket);
	}
}
