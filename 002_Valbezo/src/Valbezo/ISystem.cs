/*
 * A framework system with its own singleton and start-up (SystemPushNotification,
 * SystemPhoneUtils); nothing is called through this interface.
 */
namespace Valbezo
{
	public interface ISystem
	{
	}
}
