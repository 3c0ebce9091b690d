/*
 * A named printer queue that exposes its property bag.
 */
namespace IXVEVO.PrinterExtension.Types
{
	public interface IPrinterQueue
	{
		string Name { get; }
		IPrinterPropertyBag GetProperties();
	}
}
