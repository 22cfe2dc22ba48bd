/*
 * None is the default; Free, Red and Blue come from getPlayerTeam.
 */
namespace OneShotMP
{
	public enum Team { None, Free, Red, Blue }
}
