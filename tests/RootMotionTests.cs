/*
 * Checks RootMotion's quaternion helpers and its one-time warning with plain values. The assembly
 * attribute below turns off parallel runs for every test class, since they all share static
 * engine, GameManager, screen and console state.
 */
using System.Collections.Generic;
using RootMotion;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class RootMotionTests {

	/// <summary>
	/// Compares vectors within 0.001, so float rounding in the rotations does not fail the check.
	/// </summary>
	static void Near (Vector3 expected, Vector3 actual) {
		Assert.True((expected - actual).magnitude < 1e-3f, "expected " + expected + " got " + actual);
	}

	[Fact]
	public void QuaToolsRotateAroundAnAxisAndIntoLocalSpace () {
		Quaternion q = QuaTools.FromToAroundAxis(Vector3.forward, Vector3.right, Vector3.up);
		Near(Vector3.right, q * Vector3.forward);
		// The same turn about the opposite axis flips the angle, so it still turns forward to right.
		Near(Vector3.right, QuaTools.FromToAroundAxis(Vector3.forward, Vector3.right, Vector3.down) * Vector3.forward);

		Quaternion space = Quaternion.Euler(0, 90, 0), local = Quaternion.Euler(30, 0, 0);
		Quaternion r = QuaTools.RotationToLocalSpace(space, space * local);
		// The result turns up as the inverse of the local rotation does.
		Near(Quaternion.Inverse(local) * Vector3.up, r * Vector3.up);

		Quaternion from = Quaternion.Euler(10, 20, 30), to = Quaternion.Euler(-40, 5, 60);
		Near(to * Vector3.forward, QuaTools.FromToRotation(from, to) * from * Vector3.forward);
		Assert.True(QuaTools.FromToRotation(from, from) == Quaternion.identity);
	}

	[Fact]
	public void GetAxisFindsTheMostAlignedAxisAndBreaksTiesTowardX () {
		// GetAxis picks the component largest in size and keeps its sign; a tie between x and y
		// gives x, and the zero vector gives right.
		Assert.Equal(Vector3.down, QuaTools.GetAxis(new Vector3(0.2f, -0.9f, 0.1f)));
		Assert.Equal(Vector3.back, QuaTools.GetAxis(new Vector3(0.5f, 0.6f, -0.7f)));
		Assert.Equal(Vector3.left, QuaTools.GetAxis(new Vector3(-1f, 1f, 0f)));
		Assert.Equal(Vector3.right, QuaTools.GetAxis(Vector3.zero));
	}

	[Fact]
	public void WarningLogsOnlyOnceWhilePlaying () {
		Engine.Frame();
		// Warning.logged is static, so it is cleared here and again at the end, and other tests
		// start with the warning unused.
		Warning.logged = false;
		List<string> seen = new List<string>();
		Warning.Log("first", m => seen.Add(m));
		Warning.Log("second", m => seen.Add(m));
		Assert.Equal(new[] { "first" }, seen);

		// A null logger still uses up the single warning.
		Warning.logged = false;
		Warning.Log("lost", (Warning.Logger)null);
		Warning.Log("after", m => seen.Add(m));
		Assert.Equal(new[] { "first" }, seen);
		Warning.logged = false;
	}
}
