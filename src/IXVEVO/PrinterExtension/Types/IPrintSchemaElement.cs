/*
 * Identifies a print-schema element by local name and XML namespace.
 */
namespace IXVEVO.PrinterExtension.Types
{
	public interface IPrintSchemaElement
	{
		string Name { get; }
		string XmlNamespace { get; }
	}
}
