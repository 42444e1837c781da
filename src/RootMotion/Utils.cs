using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace RootMotion {
	/// <summary>
	/// Static methods for Quaternion manipulation not available in UnityEngine.
	/// </summary>
	public static class QuaTools {

		/// <summary>
		/// Rotates 'fromDirection' to 'toDirection' around 'axis'
		/// </summary>
		public static Quaternion FromToAroundAxis(Vector3 fromDirection, Vector3 toDirection, Vector3 axis) {
			// Rotation of from to to
			Quaternion f2t = Quaternion.FromToRotation(fromDirection, toDirection);
			
			// Get angle and direction of the forwardDeviation caused by rotation
			float angle = 0f;
			Vector3 dir = Vector3.zero;
			f2t.ToAngleAxis(out angle, out dir);
			
			// Deviation will be the angle towards axis direction
			float dot = Vector3.Dot(dir, axis);
			// Flip the angle when the rotation axis points away from 'axis', so the result still
			// turns the right way around 'axis'.
			if (dot < 0f) angle = -angle;
			
			// Around the axis
			return Quaternion.AngleAxis(angle, axis);
		} // FromToAroundAxis

		/// <summary>
		/// Gets the space-relative rotation.
		/// </summary>
		public static Quaternion RotationToLocalSpace(Quaternion space, Quaternion rotation) {
			// By the inverse product rule, this equals Quaternion.Inverse(rotation) * space.
			return Quaternion.Inverse(Quaternion.Inverse(space) * rotation);
		}

		/// <summary>
		/// Returns a rotation that will rotate quaternion from into quaternion to.
		/// </summary>
		public static Quaternion FromToRotation(Quaternion from, Quaternion to) {
			// Unity's quaternion == is approximate, so nearly equal rotations also give identity.
			if (to == from) return Quaternion.identity;
			else return to * Quaternion.Inverse(from);
		}

		/**
		 *	Find the world axis (x, -x, y, -y, z, or -z) most aligned with the specified direction vector.
		 */
		public static Vector3 GetAxis(Vector3 v) {
			Vector3 addAxis = Vector3.right;
			bool negative = false;
			
			// Ties go to the earlier axis (x, then y, then z) because the checks use a strict >; a
			// zero vector returns Vector3.right.
			float dot = Vector3.Dot (v, Vector3.right);
			float maxDot = Mathf.Abs(dot);
			if (dot < 0f) negative = true;
			
			float dotUp = Vector3.Dot(v, Vector3.up);
			float dotUpAbs = Mathf.Abs(dotUp);
			if (dotUpAbs > maxDot) {
				maxDot = dotUpAbs;
				addAxis = Vector3.up;
				negative = dotUp < 0;
			}
			
			float dotForward = Vector3.Dot(v, Vector3.forward);
			dotUpAbs = Mathf.Abs(dotForward);
			// maxDot is not updated here because forward is the last axis tested.
			if (dotUpAbs > maxDot) {
				addAxis = Vector3.forward;
				negative = dotForward < 0;
			}
			
			if (negative) addAxis = -addAxis;
			
			return addAxis;
		}
	}

	/// <summary>
	/// Forwards trigger events to the target GameObject.
	/// </summary>
	public class TriggerEventBroadcaster : MonoBehaviour {

		public GameObject target;

		void OnTriggerEnter(Collider collider) {
			// SendMessage reaches every component on target that has a method by this name;
			// DontRequireReceiver keeps it silent when none does.
			if (target != null) target.SendMessage("OnTriggerEnter", collider, SendMessageOptions.DontRequireReceiver);
		}

		void OnTriggerStay(Collider collider) {
			if (target != null) target.SendMessage("OnTriggerStay", collider, SendMessageOptions.DontRequireReceiver);
		}

		void OnTriggerExit(Collider collider) {
			if (target != null) target.SendMessage("OnTriggerExit", collider, SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// Logs a warning only once.
	/// </summary>
	public static class Warning {

		/// <summary>
		/// One flag for every caller: after the first logged warning, all later Log calls do
		/// nothing until it is set back to false.
		/// </summary>
		public static bool logged;

		public delegate void Logger(string message);

		public static void Log(string message, Logger logger, bool logInEditMode = false) {
			// Edit-mode calls return before setting logged, so they don't use up the single
			// warning.
			if (!logInEditMode && !Application.isPlaying) return;
			if (logged) return;

			// A null logger still sets logged, so the warning is then never shown.
			if (logger != null) logger(message);
			logged = true;
		}

		public static void Log(string message, Transform context, bool logInEditMode = false) {
			if (!logInEditMode && !Application.isPlaying) return;
			if (logged) return;

			Debug.LogWarning(message, context);
			logged = true;
		}
	}
}
