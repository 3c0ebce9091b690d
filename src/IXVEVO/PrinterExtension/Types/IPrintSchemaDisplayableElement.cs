/*
 * Adds a user-facing display name to a print-schema element.
 */
namespace IXVEVO.PrinterExtension.Types
{
	public interface IPrintSchemaDisplayableElement : IPrintSchemaElement
	{
		string DisplayName { get; }
	}
}
