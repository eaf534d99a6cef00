/*
 * A menu version of the player animation manager: its Update does nothing, its IK turns the head
 * toward the main camera, and AnimationSine gives a sine of the current animation loop.
 */
using UnityEngine;

	public class PlayerMenuAnimationManager : PlayerAnimationManager
	{
		private Quaternion weaponStartRot;
		private Vector3 weaponStartPos;

		#region Setup

		protected override void Awake()
		{
			base.Awake();
		}

		protected override void OnEnable()
		{

			base.OnEnable();
		}

		#endregion

        override protected void Update()
        {
        }

		protected override void OnAnimatorIK()
		{
			base.OnAnimatorIK();
			myAnimator.SetLookAtPosition(Camera.main.transform.position);
			myAnimator.SetLookAtWeight(1f);
		}
		
		public float AnimationSine()
		{
			// Example: normalizedTime 2.25 wraps to 0.25, and sin(0.25 × 2π) = 1.
			float normalisedTime = myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime % 1;

			return Mathf.Sin(normalisedTime * Mathf.PI * 2f);
		}
	}
