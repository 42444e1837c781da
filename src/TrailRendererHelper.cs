using UnityEngine;

/// <summary>
/// Sits on a bullet: TrailEnabled switches the bullet's TrailRenderer on and off and reads back whether it is on.
/// </summary>
public class TrailRendererHelper : MonoBehaviour {

	public bool TrailEnabled {
		get {
			return GetComponent<TrailRenderer>().enabled;
		}
		set {
			GetComponent<TrailRenderer>().enabled = value;
		}
	}
}
