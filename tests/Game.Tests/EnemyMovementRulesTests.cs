using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class EnemyMovementRulesTests
	{
		// Each test starts on an empty world, as a new scene would.
		public EnemyMovementRulesTests()
		{
			Engine.Reset();
		}

		static AnimationCurve Linear()
		{
			return new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f));
		}

		static void Frames(int count)
		{
			for (int i = 0; i < count; i++) Engine.Step();
		}

		public class TestEnemy : EnemyBehaviour
		{
			public int setups;
			protected override void OnSetup() { setups++; }
		}

		[Fact]
		public void PulseWithoutCurveFallsOffOverItsDurationInUnscaledTimeByDefault()
		{
			Pulse unscaled = new Pulse(1f, 2f);
			Pulse scaled = new Pulse(1f, 2f, false);
			Time.timeScale = 0f;
			try { Frames(30); }
			finally { Time.timeScale = 1f; }
			Assert.InRange(unscaled.Value, 0.95f, 1.05f);
			Assert.InRange(scaled.Value, 1.99f, 2f);
			Frames(31);
			Assert.True(unscaled.IsDone);
			Assert.Equal(0f, unscaled.Value, 3);
			Assert.False(scaled.IsDone);
		}

		[Fact]
		public void PulseFollowsItsCurveAndAddedTimeHoldsItBack()
		{
			Pulse pulse = new Pulse(1f, Linear(), 3f);
			Frames(30);
			Assert.InRange(pulse.Value, 1.45f, 1.55f);
			pulse.Pause();
			for (int i = 0; i < 60; i++) { Engine.Step(); pulse.AddTime(Time.unscaledDeltaTime); }
			Assert.InRange(pulse.Value, 1.45f, 1.55f);
			pulse.Restart();
			Assert.Equal(0f, pulse.Value, 3);
		}

		[Fact]
		public void MovementPulseMovesAlongItsCurve()
		{
			MovementPulse pulse = new MovementPulse(Vector3.zero, new Vector3(10f, -4f, 0f), 1f, Linear());
			Frames(15);
			Assert.InRange(pulse.Position.x, 2.4f, 2.6f);
			Assert.InRange(pulse.Position.y, -1.05f, -0.95f);
		}

		[Fact]
		public void RangeKeepsItsLengthWhenMovedAndScalesAroundItsMidpoint()
		{
			Range range = new Range(0f, 1f);
			range.Scale(0.5f);
			Assert.Equal(0.25f, range.minimum, 4);
			Assert.Equal(0.75f, range.maximum, 4);
			Range copy = range;
			copy.midpoint = 0.6f;
			Assert.Equal(0.5f, copy.length, 4);
			Assert.Equal(0.35f, copy.minimum, 4);
			Assert.Equal(0.5f, range.midpoint, 4);
			Assert.True(copy.Contains(0.8f));
			Assert.False(copy.Contains(0.9f));
			Assert.Equal(0.6f, copy.Evaluate(0.5f), 4);
		}

		[Fact]
		public void WaypointMovesItsOwnerOnceAFrameAndIgnoresOrdersUntilInterrupted()
		{
			Transform owner = new GameObject("owner").transform;
			Waypoint waypoint = new GameObject("waypoint").AddComponent<Waypoint>();
			waypoint.Setup(owner);
			int arrived = 0;
			waypoint.MoveTo(new Vector3(10f, 0f, 0f), 1f, Linear(), false, () => arrived++);
			waypoint.MoveTo(new Vector3(-10f, 0f, 0f), 1f, Linear());
			for (int i = 0; i < 30; i++) { Engine.Step(); waypoint.HandleWaypointMovement(); waypoint.HandleWaypointMovement(); }
			Assert.True(waypoint.IsMoving);
			Assert.InRange(owner.position.x, 4.9f, 5.1f);
			for (int i = 0; i < 31; i++) { Engine.Step(); waypoint.HandleWaypointMovement(); }
			Assert.False(waypoint.IsMoving);
			Assert.Equal(1, arrived);
			Assert.InRange(owner.position.x, 9.99f, 10.01f);
			waypoint.MoveTo(Vector3.zero, 0.5f, Linear(), false);
			waypoint.MoveTo(new Vector3(10f, 6f, 0f), 0.5f, Linear(), true);
			for (int i = 0; i < 31; i++) { Engine.Step(); waypoint.HandleWaypointMovement(); }
			Assert.InRange(owner.position.y, 5.99f, 6.01f);
		}

		[Fact]
		public void WaypointTurnsItsOwnerToLookAtATarget()
		{
			Transform owner = new GameObject("owner").transform;
			owner.rotation = Quaternion.LookRotation(Vector3.left);
			Waypoint waypoint = new GameObject("waypoint").AddComponent<Waypoint>();
			waypoint.Setup(owner);
			waypoint.LookAt(new Vector3(0f, -10f, 0f), 0.5f, Linear());
			for (int i = 0; i < 31; i++) { Engine.Step(); waypoint.HandleWaypointMovement(); }
			Assert.InRange(Vector3.Dot(owner.forward, Vector3.down), 0.999f, 1.001f);
			waypoint.StopWaypointMovement(Waypoint.StopStyle.FullReset);
			Assert.InRange(Vector3.Dot(owner.forward, Vector3.left), 0.999f, 1.001f);
		}

		[Fact]
		public void EnemySpawnedWithoutWarpIsActiveAndSetUpAtOnce()
		{
			TestEnemy enemy = new GameObject("enemy").AddComponent<TestEnemy>();
			enemy.Spawn(Vector3.left, true);
			Assert.True(enemy.isActive);
			Assert.Equal(1, enemy.setups);
			Assert.Equal(Vector3.zero, enemy.myTrans.position);
		}

		[Fact]
		public void CircleFormationPlacesItsSlotsOnACircle()
		{
			CircleFormation formation = new GameObject("formation").AddComponent<CircleFormation>();
			Assert.Equal(8, formation.Slots.Count);
			Assert.Equal(8, formation.OpenSlots);
			foreach (FormationSlot slot in formation.Slots)
				Assert.InRange(slot.WorldPosition.magnitude, 9.99f, 10.01f);
		}
	}
}
