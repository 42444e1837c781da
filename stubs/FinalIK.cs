// Stand-in for RootMotion.FinalIK, a paid asset that can't be had: the two IK behaviours hold what the
// project sets on them and solve nothing.
using UnityEngine;

namespace RootMotion.FinalIK {

	public class IKEffector {
		public Transform target;
		public float positionWeight, rotationWeight;
	}

	public class BipedReferences {
		public Transform[] spine = new Transform[0];
		public Transform rightHand;
	}

	public class IKSolverFullBodyBiped {
		public float IKPositionWeight = 1f;
		public IKEffector leftHandEffector = new IKEffector();
		public IKEffector rightHandEffector = new IKEffector();
	}

	public class IKSolverLookAt {
		public Transform target;
		public float IKPositionWeight = 1f;
	}

	public class FullBodyBipedIK : MonoBehaviour {
		public BipedReferences references = new BipedReferences();
		public IKSolverFullBodyBiped solver = new IKSolverFullBodyBiped();
	}

	public class LookAtIK : MonoBehaviour {
		public IKSolverLookAt solver = new IKSolverLookAt();
	}
}
