/*
 * While the skinned mesh is visible, each frame sets the full-body IK weight to 1 and writes the
 * look-at IK weight back.
 */
using UnityEngine;
using RootMotion.FinalIK;

public class EnemyCPUCull : MonoBehaviour {

	public SkinnedMeshRenderer smRenderer;

	private FullBodyBipedIK bipedIK;
	private LookAtIK lookIK;
	private float normalLookIKWeight;

	// Use this for initialization
	void Start () {
		// Both IK components must be on this object, or Update throws.
		bipedIK = GetComponent<FullBodyBipedIK> ();
		lookIK = GetComponent<LookAtIK> ();
	}
	
	// Update is called once per frame
	void Update () {
		normalLookIKWeight = lookIK.solver.IKPositionWeight;
		if (smRenderer.isVisible) {
				lookIK.solver.IKPositionWeight = normalLookIKWeight;
				bipedIK.solver.IKPositionWeight = 1;
		}
	}
}
