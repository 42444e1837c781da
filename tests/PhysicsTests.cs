/*
 * Builds bare colliders in an empty scene and steps physics with Engine.Frame, checking the ground
 * flag that the foot sensor sets and the trigger messages the broadcaster passes on. Each test
 * destroys the objects it made.
 */
using System.Collections.Generic;
using RootMotion;
using UnityEngine;
using Xunit;

/// <summary>The foot sensor and RootMotion's TriggerEventBroadcaster, through the stand-in's physics step.</summary>
public class PhysicsTests {

	/// <summary>
	/// Records each trigger message it receives as a word plus the other collider's name, in order
	/// of arrival.
	/// </summary>
	class Recorder : MonoBehaviour {
		public List<string> seen = new List<string>();
		void OnTriggerEnter (Collider c) { seen.Add("enter " + c.name); }
		void OnTriggerStay (Collider c) { seen.Add("stay " + c.name); }
		void OnTriggerExit (Collider c) { seen.Add("exit " + c.name); }
	}

	static BoxCollider Box (string name, Vector3 position) {
		GameObject go = new GameObject(name);
		go.transform.position = position;
		return go.AddComponent<BoxCollider>();
	}

	[Fact]
	public void ColliderEnteringTheFootSensorSetsTheGroundFlag () {
		Play.Empty();
		BoxCollider sensor = Box("FootSensor", Vector3.zero);
		sensor.isTrigger = true;
		sensor.gameObject.AddComponent<PlayerFootSensorScript>();
		// The ground starts 5 below the sensor, too far to touch; moved to 0.8 below, it overlaps,
		// and the flag is set after one frame.
		BoxCollider ground = Box("Ground", new Vector3(0, -5, 0));
		GameManager.isPlayerTouchingGround = false;
		Engine.Frame();
		Assert.False(GameManager.isPlayerTouchingGround);

		ground.transform.position = new Vector3(0, -0.8f, 0);
		Engine.Frame();
		Assert.True(GameManager.isPlayerTouchingGround);
		Object.Destroy(sensor.gameObject);
		Object.Destroy(ground.gameObject);
	}

	[Fact]
	public void BroadcasterForwardsEnterStayAndExitToItsTarget () {
		Play.Empty();
		BoxCollider trigger = Box("Trigger", Vector3.zero);
		trigger.isTrigger = true;
		Recorder target = new GameObject("Target").AddComponent<Recorder>();
		trigger.gameObject.AddComponent<TriggerEventBroadcaster>().target = target.gameObject;
		BoxCollider other = Box("Other", new Vector3(0, 3, 0));
		Rigidbody body = other.gameObject.AddComponent<Rigidbody>();
		body.useGravity = false;
		body.velocity = new Vector3(0, -50, 0);
		// 1 unit a step: it enters at the second step, stays, and has left by the fourth.
		Engine.Frames(5);
		// Stay may repeat, so the messages are compared as a set, and the order is checked through
		// the first and last entries.
		Assert.Equal(new[] { "enter Other", "stay Other", "exit Other" }, new HashSet<string>(target.seen));
		Assert.Equal("enter Other", target.seen[0]);
		Assert.Equal("exit Other", target.seen[target.seen.Count - 1]);
		Object.Destroy(trigger.gameObject);
		Object.Destroy(target.gameObject);
		Object.Destroy(other.gameObject);
	}
}
