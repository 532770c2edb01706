/*
 * Drives a remote shooter's aim from values received over the network instead of local input.
 * PlayerShooterNetwork writes the latest aim vector and shooting points into it through
 * aimToVector and SetValues. Each Update then smooths the aim position and the pitch angle toward
 * those values before applying them to the character's face direction and the shooter's pitch.
 */
using UnityEngine;
using UnityEngine.Events;
using GameCreator.Characters;
using GameCreator.Core;
using GameCreator.Shooter;

namespace MELNEDOR.PUN.Shooter
{ 
	public class AimingNetwork : AimingBase
	{
		/// <summary>
		/// Smoothing time for the SmoothDamp calls below. A new aim target is eased in over about
		/// this long instead of snapping at each network update.
		/// </summary>
		const float DEFAULT_SMOOTH = 0.1f;
		const float ANGLE_SMOOTH = 0.1f;

		float angle;
		TargetPosition targetPosition;
		Vector3 aimVelocity = Vector3.zero;
		float angleVelocity = 0;
		float prevAngle;

		public AimingNetwork(CharacterShooter shooter) : base(shooter)
		{
			this.aimTo = AimTo.Character;
			SetShooter(shooter);
		}

		public void SetShooter(CharacterShooter shooter)
		{
			this.shooter = shooter;
			this.character = this.shooter.GetComponent<Character>();

			if (this.character != null)
			{
				Animator animator = this.character.GetCharacterAnimator().animator;
				shootingAnchor = animator.GetBoneTransform(HumanBodyBones.Chest);
				Debug.Log("Aim Is Character");
			}
			else
			{
				this.turret = this.shooter.gameObject;
				this.shootingAnchor = this.turret.transform;
				Debug.Log("Aim Is Turret");
			}
		}
		//Update position of aimIK target
		public override void Update()
		{
			if (this.character)
			{
				// The target is built once, on the first update that has a character. Its kind
				// follows whether the character is a PlayerCharacter.
				if (this.targetPosition == null)
				{
					this.targetPosition = new TargetPosition(TargetPosition.Target.Player);
					this.targetPosition.target = this.character is PlayerCharacter ? TargetPosition.Target.Player : TargetPosition.Target.Character;
				}
				this.character.characterLocomotion.overrideFaceDirection = CharacterLocomotion.OVERRIDE_FACE_DIRECTION.AimPosition;
				this.targetPosition.offset = Vector3.SmoothDamp(this.targetPosition.offset, this.aimToVector, ref this.aimVelocity, DEFAULT_SMOOTH);
				this.targetPosition.targetPosition = this.targetPosition.offset;
				this.character.characterLocomotion.overrideFaceDirectionTarget = this.targetPosition;
			}
			// prevAngle carries the smoothed pitch from frame to frame. It sits outside the
			// character check, so turrets get their pitch smoothed too.
			prevAngle = Mathf.SmoothDampAngle(prevAngle, angle, ref angleVelocity, ANGLE_SMOOTH);
			shooter.SetPitch(prevAngle);
		}

		internal void SetValues(Vector3 pointShootingRaycast, Vector3 pointShootingWeapon, float angle, AimTo aimTo)
		{
			this.aimTo = aimTo;
			this.angle = angle;
			this.pointShootingRaycast = pointShootingRaycast;
			this.pointShootingWeapon = pointShootingWeapon;
		}
	}
}
