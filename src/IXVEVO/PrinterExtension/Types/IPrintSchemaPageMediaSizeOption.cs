namespace IXVEVO.PrinterExtension.Types
{
	/// <summary>
	/// A paper-size option giving the sheet's width and height in microns.
	/// </summary>
	public interface IPrintSchemaPageMediaSizeOption : IPrintSchemaOption
	{
		uint WidthInMicrons { get; }
		uint HeightInMicrons { get; }
	}
}
