/*
 * Read side of the capabilities document: its XML root, feature lookup by name, and a feature's
 * options.
 */
namespace IXVEVO.PrinterExtension.Types
{
	using System.Collections.Generic;
	using System.Xml.Linq;

	public interface IPrintSchemaCapabilities
	{
		XElement XmlNode { get; }
		IEnumerable<IPrintSchemaOption> GetOptions(IPrintSchemaFeature feature);
		IPrintSchemaFeature GetFeature(string name);
		IPrintSchemaFeature GetFeature(string name, string xmlNamespace);
	}
}
