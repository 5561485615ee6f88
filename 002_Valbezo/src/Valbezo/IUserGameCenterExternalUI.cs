/*
 * A game-centre driver that can open its service's own game-centre screen.
 */
namespace Valbezo
{
	public interface IUserGameCenterExternalUI
	{
		void ShowGameCenterUI();
	}
}
