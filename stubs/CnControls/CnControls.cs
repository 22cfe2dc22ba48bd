// Stand-in for CnControls: the game only imports the namespace.
namespace CnControls
{
	internal static class CnInputManager { }
}
