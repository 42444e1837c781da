// Stand-in for UnityStandardAssets.CrossPlatformInput: on a desktop it reads the input axes.
using UnityEngine;

namespace UnityStandardAssets.CrossPlatformInput {

	public static class CrossPlatformInputManager {
		public static float GetAxis (string name) { return Input.GetAxis(name); }
	}
}
