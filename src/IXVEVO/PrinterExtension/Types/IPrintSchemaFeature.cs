/*
 * A displayable feature whose selected option can only be set here.
 */
namespace IXVEVO.PrinterExtension.Types
{
	public interface IPrintSchemaFeature : IPrintSchemaDisplayableElement
	{
		IPrintSchemaOption SelectedOption { set; }
	}
}
