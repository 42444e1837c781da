using System.Reflection;
using UnityEngine;

/// <summary>Loads the levels that example/ builds, as the start does, and holds typed input.</summary>
static class Play {

	public static PlayerScript Player { get { return GameManager.playerScript; } }

	public static void Level (int level) {
		Levels.Register();
		Levels.Hold("");
		Application.LoadLevel(level);
		Engine.Frame();
	}

	/// <summary>A level whose enemies are gone after their first frame, so nothing shoots or dies.</summary>
	public static void QuietLevel () {
		Level(0);
		foreach (GameManager.enemyObject e in GameManager.enemies)
			if (e.canUse) Object.Destroy(e.gObject);
	}

	/// <summary>An empty scene, for tests that build their own objects.</summary>
	public static void Empty () {
		Engine.levels.Clear();
		Engine.levels.Add(() => { });
		Application.LoadLevel(0);
	}

	public static void Hold (string line) {
		Engine.Frames(Levels.Hold(line));
		Levels.Hold("");
	}

	public static EnemyScript Enemy (int index) { return GameManager.enemies[index].script; }

	public static T Get<T> (object o, string field) {
		return (T)o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
	}

	public static void Set (object o, string field, object value) {
		o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(o, value);
	}
}
