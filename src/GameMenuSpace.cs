/*
 * In-match menu pages; the local player's registration opens SpawnMenu.
 */
namespace GameMenuSpace
{
	public enum Pages { SpawnMenu, GamePlayMenu, GameOver }
}
