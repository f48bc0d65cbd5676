/*
 * Two-valued choice between automatic and manual mode.
 */
namespace JaldaVex.Models
{
	public enum ModeType
	{
		Auto, Manual
	}
}
