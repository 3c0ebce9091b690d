/*
 * An N-up option giving how many pages go on each sheet.
 */
namespace IXVEVO.PrinterExtension.Types
{
	public interface IPrintSchemaNUpOption : IPrintSchemaOption
	{
		uint PagesPerSheet { get; }
	}
}
