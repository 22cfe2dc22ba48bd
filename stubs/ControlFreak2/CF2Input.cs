// Stand-in for ControlFreak2: CF2Input passes every query on to UnityEngine.Input.
using UnityEngine;

namespace ControlFreak2
{
	public static class CF2Input
	{
		/// <summary>
		/// Unity axes only; ControlFreak2 also mixes in its touch controls.
		/// </summary>
		public static float GetAxis(string axisName) { return Input.GetAxis(axisName); }
		public static bool GetButton(string buttonName) { return Input.GetButton(buttonName); }
		public static bool GetButtonDown(string buttonName) { return Input.GetButtonDown(buttonName); }
		public static bool GetKey(KeyCode key) { return Input.GetKey(key); }
		public static bool GetKeyDown(KeyCode key) { return Input.GetKeyDown(key); }
		public static bool GetKeyUp(KeyCode key) { return Input.GetKeyUp(key); }
	}
}
