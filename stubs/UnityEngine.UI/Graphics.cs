// Stand-in for Unity UI: Graphic, Text and Image.
namespace UnityEngine.UI
{
	public abstract class Graphic : MonoBehaviour { }

	public class Text : Graphic
	{
		public string text = "";
	}

	public class Image : Graphic
	{
		public Sprite sprite;
	}
}
