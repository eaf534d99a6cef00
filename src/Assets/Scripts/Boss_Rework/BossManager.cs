/*
 * Builds procedural bosses from prefab parts. Awake clones the quadrant prefabs into a despawned
 * pool and loads cores, top and bottom pieces, and three turret groups from Resources folders.
 * CreateBoss then assembles one boss under a target transform in a fixed order: pick a core, place
 * special turrets, grow pieces outward through hardpoints, fill the remaining free turret points
 * with basic turrets, turn still-empty hardpoints into wings, then equip the side points.
 * BossHardpoint and BossHull call back into this singleton for pieces, wing meshes and quadrants,
 * so Awake has to have run before them.
 */
using UnityEngine;
using System.Collections.Generic;

public class BossManager : Singleton<BossManager>
{
	[SerializeField]
	private Mesh[] topWingMeshes;
	[SerializeField]
	private Mesh[] bottomWingMeshes;
	[SerializeField]
	private Mesh[] engineMeshes;
	[SerializeField]
	private Mesh[] frontUpperMeshes;
	[SerializeField]
	private Mesh[] rearUpperMeshes;
	[SerializeField]
	private Mesh[] frontLowerMeshes;
	[SerializeField]
	private Mesh[] rearLowerMeshes;
	[SerializeField]
	private Texture[] bossShipTextures;

	[SerializeField]
	private BossQuadrant[] bossShipQuadrants;
	/// <summary>
	/// Holds the clones made in Awake, one per entry of bossShipQuadrants; SetupBossPiece picks
	/// from these.
	/// </summary>
	private List<BossQuadrant> bossQuadrants;

	private BossCore[] bossCores;
	private BossTurret[] basicTurrets;
	private BossTurret[] specialTurrets;
	public BossTurret[] SpecialTurrets { get { return specialTurrets; } }
	private BossTurret[] fixedTurrets;
	private BossPiece[] topPieces;
	private BossPiece[] bottomPieces;
	
	
	/// <summary>
	/// A positive direction draws from the top wing set, while zero or negative draws from the
	/// bottom set. This differs from CreateBossPiece, where zero counts as top. Either branch
	/// returns null when Utility.IsNullOrEmpty holds for its set.
	/// </summary>
	public Mesh GetRandomWingMesh(float direction = 1)
	{
		if (direction > 0)
		{
			if (Utility.IsNullOrEmpty(topWingMeshes))
			{
				return null;
			}
			return topWingMeshes[Random.Range(0, topWingMeshes.Length)];
		}
		else
		{
			if (Utility.IsNullOrEmpty(bottomWingMeshes))
			{
				return null;
			}
			return bottomWingMeshes[Random.Range(0, bottomWingMeshes.Length)];
		}
	}
	
	/// <summary>
	/// Always draws from the top wing set, the same as GetRandomWingMesh with a positive direction.
	/// </summary>
	public Mesh RandomWingMesh
	{
		get
		{
			if (Utility.IsNullOrEmpty(topWingMeshes))
			{
				return null;
			}
			return topWingMeshes[Random.Range(0, topWingMeshes.Length)];
		}
	}
	
	public Mesh RandomEngineMesh
	{
		get
		{
			if (Utility.IsNullOrEmpty(engineMeshes))
			{
				return null;
			}
			return engineMeshes[Random.Range(0, engineMeshes.Length)];
		}
	}

	void Awake()
	{
		// Set up quadrant pool
		bossQuadrants = new List<BossQuadrant>();
		BossQuadrant clone;
		// Each quadrant prefab gets exactly one clone, on which Despawn is called at once so that
		// SetupBossPiece can later pick it from the pool.
		for (int i = 0; i < bossShipQuadrants.Length; i++)
		{
			clone = (Instantiate(bossShipQuadrants[i].gameObject) as GameObject).GetComponent<BossQuadrant>();
			bossQuadrants.Add(clone);
			clone.Despawn();
		}

		List<BossCore> cores = new List<BossCore>();
		// The foreach casts each loaded Object to GameObject, so every asset in these folders must
		// be a GameObject. A prefab lacking the expected component adds a null entry to the array.
		foreach (GameObject core in Resources.LoadAll("Bosses/Cores"))
		{
			cores.Add(core.GetComponent<BossCore>());
		}
		bossCores = cores.ToArray();

		List<BossPiece> pieces = new List<BossPiece>();
		foreach (GameObject piece in Resources.LoadAll("Bosses/Top Pieces"))
		{
			pieces.Add(piece.GetComponent<BossPiece>());
		}
		topPieces = pieces.ToArray();

		pieces = new List<BossPiece>();
		foreach (GameObject piece in Resources.LoadAll("Bosses/Bottom Pieces"))
		{
			pieces.Add(piece.GetComponent<BossPiece>());
		}
		bottomPieces = pieces.ToArray();

		List<BossTurret> turrets = new List<BossTurret>();
		foreach (GameObject turret in Resources.LoadAll("Bosses/Basic Turrets"))
		{
			turrets.Add(turret.GetComponent<BossTurret>());
		}
		basicTurrets = turrets.ToArray();

		turrets = new List<BossTurret>();
		foreach (GameObject turret in Resources.LoadAll("Bosses/Special Turrets"))
		{
			turrets.Add(turret.GetComponent<BossTurret>());
		}
		specialTurrets = turrets.ToArray();

		turrets = new List<BossTurret>();
		foreach (GameObject turret in Resources.LoadAll("Bosses/Fixed Turrets"))
		{
			turrets.Add(turret.GetComponent<BossTurret>());
		}
		fixedTurrets = turrets.ToArray();
	}

	/// <summary>
	/// Spawns a random pooled top piece when yDirection is zero or more, or a bottom piece
	/// otherwise, at the parent's position. It then parents the piece there and runs its Setup.
	/// Because the piece is spawned at the parent's position before parenting, its local position
	/// ends up zero. The chosen piece array must be non-empty.
	/// </summary>
	public BossPiece CreateBossPiece(Transform targetParent, float yDirection = 1)
	{
		GameObject bossPieceGO;
		if (yDirection >= 0)
		{
			bossPieceGO = PoolManager.Instance.Spawn(topPieces[Random.Range(0, topPieces.Length)].gameObject, targetParent.position);
		}
		else
		{
			bossPieceGO = PoolManager.Instance.Spawn(bottomPieces[Random.Range(0, bottomPieces.Length)].gameObject, targetParent.position);
		}
		Transform bossPieceTrans = bossPieceGO.transform;
		bossPieceTrans.parent = targetParent;

		BossPiece bossPiece = bossPieceGO.GetComponent<BossPiece>();
		bossPiece.Setup();
		return bossPiece;
	}

	/// <summary>
	/// Mathf.Lerp clamps its t, so the lerped counts stop growing past difficulty 1, while the core
	/// hardpoint bounds keep scaling. The first count is passed as pieceCount and the second as
	/// basicTurretCount. At difficulty 0.5 this gives 3, RoundToInt(2.25)=2, 2 special turrets, and
	/// a core range of 2..4. At difficulty 0 it gives 2, 1, 1 and 0..0.
	/// </summary>
	public void CreateBoss(Transform targetTrans, float difficulty = 0)
	{
		int basicTurretCount = Mathf.RoundToInt(Mathf.Lerp(2f, 4f, difficulty));
		CreateBoss(
			targetTrans, 
			basicTurretCount,
			Mathf.RoundToInt(Mathf.Lerp(basicTurretCount / 2f, (float)basicTurretCount, difficulty)),
			Mathf.RoundToInt(Mathf.Lerp(1f, 3f, difficulty)),
			Mathf.RoundToInt(difficulty * 4f),
			Mathf.RoundToInt(difficulty * 8f));
	}

	/// <param name="pieceCount">Works outwards from the core. Wings will add to this number at the end.</param>
	public void CreateBoss(Transform targetTrans, int pieceCount, int basicTurretCount, int specialTurretCount, int minimumCoreHardpoints = 0, int maximumCoreHardpoints = 10)
	{
		// Spawn core
		GameObject coreGO;
		List<BossCore> appropriateCores = new List<BossCore>();
		// bossCores must be non-empty. The scan tracks the cores with the most and the fewest
		// hardpoints for the fallback, with the first one seen winning ties. It also collects
		// every core whose count lies in the inclusive min..max range.
		BossCore largestCore = bossCores[0];
		BossCore smallestCore = bossCores[0];
		int largestCoreHardpointCount = largestCore.hardpointCount;
		int smallestCoreHardpointCount = smallestCore.hardpointCount;
		foreach (BossCore core in bossCores)
		{
			if (core.hardpointCount > largestCoreHardpointCount)
			{
				largestCore = core;
				largestCoreHardpointCount = largestCore.hardpointCount;
			}
			if (core.hardpointCount < smallestCoreHardpointCount)
			{
				smallestCore = core;
				smallestCoreHardpointCount = smallestCore.hardpointCount;
			}
			if (core.hardpointCount >= minimumCoreHardpoints && core.hardpointCount <= maximumCoreHardpoints)
			{
				appropriateCores.Add(core);
			}
		}

		BossCore bossCore = null;
		// Unable to find a core that fits the criteria given; spawn the best fit.
		if (appropriateCores.Count == 0)
		{
			// Compares how far the smallest core falls below the minimum with how far the largest
			// exceeds the maximum, and prefers the smallest on a tie. With cores of 2 and 12
			// hardpoints and a range of 4..8, the distances are |2-4|=2 and |12-8|=4, so the
			// 2-hardpoint core spawns.
			if (Mathf.Abs(smallestCoreHardpointCount - minimumCoreHardpoints) <= Mathf.Abs(largestCoreHardpointCount - maximumCoreHardpoints))
			{
				coreGO = PoolManager.Instance.Spawn(smallestCore.gameObject, targetTrans.position);
			}
			else
			{
				coreGO = PoolManager.Instance.Spawn(largestCore.gameObject, targetTrans.position);
			}
			coreGO.transform.parent = targetTrans;
			bossCore = coreGO.GetComponent<BossCore>();
		}
		// Spawn a random core including the criteria given
		else
		{
			coreGO = PoolManager.Instance.Spawn(appropriateCores[Random.Range(0, appropriateCores.Count)].gameObject, targetTrans.position);
			coreGO.transform.parent = targetTrans;
			bossCore = coreGO.GetComponent<BossCore>();
		}

		// Add each piece for every *two* hardpoints, to allow for some wiggle room later
		// (have to make sure the top hardpoints spawn the top pieces and the bottom hardpoints the bottom pieces)
		pieceCount *= bossCore.hardpointCount / 2;
		// Like pieceCount just above, this is scaled by half the core's hardpoints using integer
		// division. A 6-hardpoint core triples both counts, and a 1-hardpoint core zeroes both.
		// Setup then adds 0.05 per scaled piece, so 3 pieces on a 6-hardpoint core make 9 and add
		// 0.45.
		basicTurretCount *= bossCore.hardpointCount / 2;

		// Set up the boss core.
		bossCore.Setup(pieceCount);

		// Create turret points, in order to know which are free when laying down hardpoints.
		List<BossTurretPoint> turretPoints = new List<BossTurretPoint>();
		// Collects the core's own turret points before any pieces exist, so special turrets only
		// ever sit on the core itself.
		foreach (BossTurretPoint point in bossCore.GetComponentsInChildren<BossTurretPoint>())
		{
			turretPoints.Add(point);
		}

		// The count is capped by the number of turret points. Each pick removes its point from the
		// list, so no point receives two special turrets. specialTurrets must be non-empty
		// whenever the count is above zero.
		specialTurretCount = Mathf.Min(specialTurretCount, turretPoints.Count);
		for (int i = 0; i < specialTurretCount; i++)
		{
			BossTurretPoint point = turretPoints[Random.Range(0, turretPoints.Count)];
			GameObject specialTurretGO = PoolManager.Instance.Spawn(specialTurrets[Random.Range(0, specialTurrets.Length)].gameObject, point.transform.position);
			Transform specialTurretTrans = specialTurretGO.transform;
			specialTurretTrans.parent = point.transform;
			BossTurret specialTurret = specialTurretGO.GetComponent<BossTurret>();
			specialTurret.Setup();
			// The basic-turret pass re-scans the hierarchy instead of reusing this list, so this
			// flag is what makes it skip the point.
			point.isFilled = true;
			turretPoints.Remove(point);
		}

		List<BossHardpoint> hardpoints = new List<BossHardpoint>();
		foreach(BossHardpoint hardpoint in bossCore.GetComponentsInChildren<BossHardpoint>())
		{
			hardpoints.Add(hardpoint);
		}
		// Grows the boss outward: each pick removes the used hardpoint and adds the new piece's
		// own hardpoints, so later pieces can attach to earlier ones. Mathf.Sign returns 1 for
		// zero, so a hardpoint level with the core counts as top.
		for (int i = 0; i < pieceCount; i++)
		{
			BossHardpoint hardpoint = hardpoints[Random.Range(0, hardpoints.Count)];
			float yDirection = Mathf.Sign(hardpoint.transform.position.y - bossCore.transform.position.y);
			BossPiece piece = hardpoint.SetupAsPiece(yDirection);

			hardpoints.Remove(hardpoint);
			foreach (BossHardpoint point in piece.GetComponentsInChildren<BossHardpoint>())
			{
				hardpoints.Add(point);
			}
		}

		// Go through and fill in all the gaps with turrets.
		List<BossTurretPoint> freeTurretPoints = new List<BossTurretPoint>();
		// Re-scans the whole hierarchy so that turret points on the newly attached pieces are
		// included. Points already taken by special turrets are left out.
		foreach (BossTurretPoint point in bossCore.GetComponentsInChildren<BossTurretPoint>())
		{
			if (!point.isFilled)
			{
				freeTurretPoints.Add(point);
			}
		}
		basicTurretCount = Mathf.Min(basicTurretCount, freeTurretPoints.Count);
		for (int i = 0; i < basicTurretCount; i++)
		{
			BossTurretPoint point = freeTurretPoints[Random.Range(0, freeTurretPoints.Count)];
			GameObject basicTurretGO = PoolManager.Instance.Spawn(basicTurrets[Random.Range(0, basicTurrets.Length)].gameObject, point.transform.position);
			Transform basicTurretTrans = basicTurretGO.transform;
			basicTurretTrans.parent = point.transform;
			BossTurret basicTurret = basicTurretGO.GetComponent<BossTurret>();
			basicTurret.Setup();
			point.isFilled = true;
			freeTurretPoints.Remove(point);
		}

		// Add decorations to the piece.
		foreach (BossHardpoint hardpoint in bossCore.GetComponentsInChildren<BossHardpoint>())
		{
			// Visits every hardpoint, but SetupAsDecoration ignores slots that already hold a
			// piece, so only leftover empty slots become wings. The same Sign rule chooses between
			// top and bottom wings.
			float yDirection = Mathf.Sign(hardpoint.transform.position.y - bossCore.transform.position.y);
			hardpoint.SetupAsDecoration(yDirection);
		}

		// Setup engines
		foreach (BossSidePoint sidePoint in bossCore.GetComponentsInChildren<BossSidePoint>())
		{
			// Engine side points set themselves up. Gun side points get a random pooled fixed
			// turret parented at the point. Any other type is left untouched.
			switch (sidePoint.type)
			{
			case BossSidePoint.Type.Engine:
				sidePoint.SetupAsEngine();
				break;
			case BossSidePoint.Type.Gun:
				GameObject fixedTurretGO = PoolManager.Instance.Spawn(fixedTurrets[Random.Range(0, fixedTurrets.Length)].gameObject, sidePoint.transform.position);
				Transform fixedTurretTrans = fixedTurretGO.transform;
				fixedTurretTrans.parent = sidePoint.transform;
				BossTurret fixedTurret = fixedTurretGO.GetComponent<BossTurret>();
				fixedTurret.Setup();
				break;
			}
		}
	}

	/// <summary>
	/// index must be valid for the chosen position's array. Positions outside the four listed
	/// return null.
	/// </summary>
	private Mesh GetBossQuadrantMesh(BossPosition quadrant, int index)
	{
		switch (quadrant)
		{
		case BossPosition.FrontUpper:
			return frontUpperMeshes[index];
		case BossPosition.RearUpper:
			return rearUpperMeshes[index];
		case BossPosition.FrontLower:
			return frontLowerMeshes[index];
		case BossPosition.RearLower:
			return rearLowerMeshes[index];
		default:
			return null;
		}
	}

	/// <summary>
	/// Random.Range with ints excludes the maximum, so index is 0 or 1. The same index selects both
	/// the mesh and the texture, which keeps each mesh paired with its texture. Writing to
	/// sharedMaterial changes the material for every renderer that shares it.
	/// </summary>
	public void SetupBossPiece(ref MeshFilter meshFilter, ref Renderer renderer, BossPosition quadrant)
	{
		int index = Random.Range(0, 2);
		Utility.SetMesh(ref meshFilter, GetBossQuadrantMesh(quadrant, index));
		renderer.sharedMaterial.SetTexture("_MainTex", bossShipTextures[index]);
	}
	
	/// <summary>
	/// Filters the pool by position and spawns one match, chosen at random, under the target. The
	/// filtered list must contain at least one match.
	/// </summary>
	public void SetupBossPiece(BossPosition quadrant, Transform targetTransform)
	{
		List<BossQuadrant> matchingQuadrants = bossQuadrants.FindAll(delegate(BossQuadrant bq)
		{
			return bq.position == quadrant;
		});

		BossQuadrant quad = matchingQuadrants[Random.Range(0, matchingQuadrants.Count)];
		quad.Spawn(targetTransform);
	}
}
