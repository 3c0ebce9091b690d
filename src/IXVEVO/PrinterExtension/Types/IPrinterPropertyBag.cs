/*
 * Reads named printer properties as string, integer or boolean values.
 */
namespace IXVEVO.PrinterExtension.Types
{
	public interface IPrinterPropertyBag
	{
		string GetString(string name);
		int GetInt(string name);
		bool GetBool(string name);
	}
}
