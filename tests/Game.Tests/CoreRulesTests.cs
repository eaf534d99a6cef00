using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Rules of the core classes: score bookkeeping, pool reuse, camera bounds.
	public class CoreRulesTests
	{
		// Each test starts on an empty world, as a new scene would.
		public CoreRulesTests()
		{
			Engine.Reset();
		}

		static void Run(int frames)
		{
			for (int i = 0; i < frames; i++)
				Engine.Step();
		}

		static PoolManager MakePools(string name, GameObject prefab, int amount)
		{
			PoolManager pools = new GameObject("Pools").AddComponent<PoolManager>();
			typeof(PoolManager).GetField("pools", BindingFlags.NonPublic | BindingFlags.Instance)
				.SetValue(pools, new List<PoolManager.Pool> { new PoolManager.Pool { name = name, prefab = prefab, amount = amount } });
			return pools;
		}

		[Fact]
		public void ScoresAddUpPerPlayerPerStageAndReset()
		{
			GameManager.CurrentGameMode = GameMode.None;
			ScoreManager scores = new GameObject("Scores").AddComponent<ScoreManager>();

			scores.AddScore(0, 100, RoundStats.ScoreOrigin.ReviveTap);
			scores.AddScore(1, 50, RoundStats.ScoreOrigin.ReviveTap);
			scores.AddScore(0, -20, RoundStats.ScoreOrigin.Death);

			Assert.Equal(80, scores.GetIndividualScore(0));
			Assert.Equal(50, scores.GetIndividualScore(1));
			Assert.Equal(130, scores.CurrentScore);
			Assert.Equal(80, scores.GetIndividualStageScore(0, 0));
			Assert.Equal(0, scores.GetIndividualStageScore(0, 2));

			scores.ResetScores();
			Assert.Equal(0, scores.CurrentScore);
			Assert.Equal(0, scores.GetIndividualScore(0));
			Assert.Equal(0, scores.GetIndividualStageScore(0, 0));
		}

		[Fact]
		public void PoolReusesDespawnedObjectsAndTellsWhenReady()
		{
			GameObject prefab = Engine.Prefab("Shot");
			PoolManager pools = MakePools("Shot", prefab, 2);
			bool ready = false;
			Action onReady = () => ready = true;
			PoolManager.PoolsInitialized += onReady;
			Run(2);
			PoolManager.PoolsInitialized -= onReady;
			Assert.True(ready);

			GameObject shot = pools.Spawn("Shot", new Vector3(1f, 2f, 0f));
			Assert.True(shot.activeSelf);
			Assert.Equal(1f, shot.transform.position.x);
			Assert.Equal(2f, shot.transform.position.y);

			int despawns = 0;
			shot.GetComponent<PoolObject>().ObjectDespawned += po => despawns++;
			pools.Despawn(shot);
			pools.Despawn(shot);
			Assert.False(shot.activeSelf);
			Assert.Equal(1, despawns);

			Assert.Same(shot, pools.Spawn(prefab, Vector3.zero));
			GameObject second = pools.Spawn("Shot", Vector3.zero);
			GameObject third = pools.Spawn("Shot", Vector3.zero);
			Assert.NotSame(shot, second);
			Assert.NotSame(second, third);
			Assert.Null(pools.Spawn("Nothing", Vector3.zero));
		}

		[Fact]
		public void DespawnTimerReturnsObjectToPool()
		{
			GameObject prefab = Engine.Prefab("Missile");
			PoolManager pools = MakePools("Missile", prefab, 1);
			Run(2);

			GameObject missile = pools.Spawn("Missile", Vector3.zero);
			missile.GetComponent<PoolObject>().StartDespawnTimer(0.5f);
			Run(20);
			Assert.True(missile.activeSelf);
			Run(20);
			Assert.False(missile.activeSelf);
		}

		[Fact]
		public void CameraBoundsCoverTheZeroPlaneAndSurviveShake()
		{
			CameraManager.Rumble = 0f;
			GameObject cameraObject = new GameObject("Main Camera");
			cameraObject.tag = "MainCamera";
			cameraObject.transform.position = new Vector3(0f, 0f, -50f);
			cameraObject.AddComponent<Camera>();
			CameraManager cameraManager = cameraObject.AddComponent<CameraManager>();

			CameraManager.Bounds bounds = CameraManager.CameraBounds;
			Assert.Same(bounds, cameraManager.bounds);
			Assert.Equal(50f, CameraManager.Distance, 3);
			Assert.True(bounds.width > 0f && bounds.height > 0f);
			Assert.Equal(-bounds.left, bounds.right, 3);
			Assert.Equal(-bounds.bottom, bounds.top, 3);
			Assert.Equal(bounds.right - bounds.left, bounds.width, 3);
			Assert.Equal(Mathf.Sqrt(bounds.width * bounds.width + bounds.height * bounds.height), bounds.divider, 3);
			Assert.Equal(bounds.right, CameraManager.ZeroPlane.x, 3);
			Assert.Equal(bounds.top, CameraManager.ZeroPlane.y, 3);

			Assert.True(CameraManager.PointIsOnScreen(new Vector3(bounds.right - 1f, bounds.bottom + 1f, 0f)));
			Assert.False(CameraManager.PointIsOnScreen(new Vector3(bounds.right + 1f, 0f, 0f)));
			Assert.True(CameraManager.IsPointInCameraView(Vector3.zero));
			Assert.False(CameraManager.IsPointInCameraView(new Vector3(0f, bounds.top + 1f, 0f)));
			Assert.False(CameraManager.IsPointInCameraView(new Vector3(0f, 0f, -60f)));

			CameraManager.ScreenShake(Vector3.zero, 5f, 0.25f);
			bool moved = false;
			for (int i = 0; i < 10; i++)
			{
				Engine.Step();
				moved |= cameraObject.transform.position.x != 0f || cameraObject.transform.position.y != 0f;
			}
			Assert.True(moved);
			Run(10);
			Assert.Equal(0f, cameraObject.transform.position.x);
			Assert.Equal(0f, cameraObject.transform.position.y);
			Assert.Same(bounds, CameraManager.CameraBounds);
		}
	}
}
