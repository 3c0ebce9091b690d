/*
 * The ways an option reports being restricted; None is zero, the enum's default value.
 */
namespace IXVEVO.PrinterExtension.Types
{
	public enum PrintSchemaConstrainedSetting
	{
		None = 0,
		Locked = 1,
		ReadOnly = 2,
		Device = 3,
	}
}
