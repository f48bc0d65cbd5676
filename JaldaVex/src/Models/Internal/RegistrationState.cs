/*
 * Lifecycle states of a Registration, which starts at Idle.
 */
namespace JaldaVex.Models.Internal
{
	public enum RegistrationState
	{
		Idle, Working, Stopped
	}
}
