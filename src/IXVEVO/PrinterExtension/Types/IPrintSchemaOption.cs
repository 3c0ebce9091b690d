namespace IXVEVO.PrinterExtension.Types
{
	/// <summary>
	/// An option that reports whether it is selected and how it is constrained.
	/// </summary>
	public interface IPrintSchemaOption : IPrintSchemaDisplayableElement
	{
		bool Selected { get; }
		PrintSchemaConstrainedSetting Constrained { get; }
	}
}
