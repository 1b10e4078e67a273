/*
 * Fault severity values numbered 0 to 3, so Unknown is the default.
 */
namespace Velmezo.SD7.App.Maui.Features.Dashboard.Models.Faults
{
	public enum Level
	{
		Unknown,
		Ok,
		Minor,
		Critical
	}
}
