/*
 * Builds and moves a segmented, snake-like enemy. A piece spawned as a head waits one frame, picks
 * a start direction and wave side, then spawns pieceCount body pieces, one per frame. Each body
 * piece is placed pieceDistance behind the previous piece and linked to it through SetParentPiece
 * with the head's direction, origin, speed and its index. Every piece derives a sine phase from
 * its distance travelled along the start direction: the head moves and steers along that wave,
 * while body pieces are positioned relative to their parent, and odd-indexed ones fire at wave
 * peaks. A piece whose parent is deactivated starts moving on its own.
 */
using UnityEngine;
using System.Collections;

public class ProioxisBehaviour : EnemyBehaviour
{
    private Coroutine pieceSpawnRoutine;

    [SerializeField] private GameObject piecePrefab;

    private Transform parentPiece;

    [SerializeField] private int pieceCount = 6;
    [SerializeField] private float pieceDistance = 8f;

    private float pieces;

    [SerializeField] private float waveMovementPeriod;
    [SerializeField] private float waveMovementAmplitude;
    private float yDir;

    [SerializeField] private bool randomizeYDirection = true;

    private float maxSpeed;
    private float speed;

    [SerializeField, Range(0f, 90f)] private float startDirectionAngleVariation;
    [Range(0f, 1f), SerializeField] private float speedVariance;

    [Range(-180f, 180f), SerializeField] private float rollAmount;
    [Range(-1f, 1f), SerializeField] private float jerkAmount;
    [Range(-180f, 180f), SerializeField] private float rollOffset;
    
    private Vector2 startDirection;
    private Vector2 startPosition;

	private int pieceIndex;

	[SerializeField] private bool hasWeapons;
	private bool canFire;

    /// <summary>
    /// The head sets this to false just before spawning a body piece; OnSpawn reads it and then
    /// resets it to true, so only that one spawn skips the piece spawner.
    /// </summary>
    private bool firstPiece = true;

    public bool FirstPiece
    {
        get
        {
            return firstPiece;
        }
        set
        {
            firstPiece = value;
        }
    }

    protected override void OnSpawn ()
    {
        base.OnSpawn ();

        parentPiece = null;

        StopAllCoroutines();

        pieceSpawnRoutine = firstPiece ? StartCoroutine(PieceSpawnRoutine()) : null;

        firstPiece = true;

        maxSpeed = 1f;

        if (speedVariance > 0f)
        {
            // E.g. a variance of 0.3 gives a speed factor between 0.7 and 1; during a boss fight
            // it is further multiplied by 0.6.
            maxSpeed = UnityEngine.Random.Range(1f - speedVariance, 1f);
        }

        if (CenterPieceBehaviour.BossFightActive)
        {
            maxSpeed *= 0.6f;
        }

        canFire = true;

        // Starts at -1 so Update ramps it to 1 over two seconds; it is clamped to 0 for the first
        // second, so the head begins at a quarter of maxSpeed.
        speed = -1f;
    }

    protected override void OnSetup ()
    {
        base.OnSetup ();
    }

    private void OnDisable ()
    {
        StopSpawning();
    }

    private IEnumerator PieceSpawnRoutine ()
    {
        yield return new WaitForEndOfFrame();

        // A head spawned above the camera heads down, one below heads up, otherwise it uses its
        // forward axis.
        if (myTrans.position.y > CameraManager.CameraBounds.top)
        {
            startDirection = -Vector2.up;
        }
        else if (myTrans.position.y < CameraManager.CameraBounds.bottom)
        {
            startDirection = Vector2.up;
        }
        else
        {
            startDirection = myTrans.forward;
        }

        startPosition = myTrans.position;

        pieceIndex = 0;

        if (startDirectionAngleVariation > 0f)
        {
            startDirection = Quaternion.AngleAxis(Utility.RandomValue * startDirectionAngleVariation, Vector3.forward) * startDirection;
        }

        // Each new piece is offset from the previous one, so the chain grows backwards from the
        // head.
        Transform previousPiece = myTrans;

		if (randomizeYDirection)
		{
			yDir = Utility.RandomSign;
		}
		else if (myTrans.position.y >= 0f)
		{
			yDir = -1f;
		}
		else
		{
			yDir = 1f;
		}

        for (int i = 0; i < pieceCount; i++)
        {
            ProioxisBehaviour currentPiece = Singleton<PoolManager>.Instance.Spawn(piecePrefab, previousPiece.position - (Vector3)startDirection * pieceDistance).GetComponent<ProioxisBehaviour>();

            currentPiece.FirstPiece = false;

            currentPiece.Spawn(previousPiece.position - (Vector3)startDirection * pieceDistance, false);

            currentPiece.SetParentPiece(previousPiece, yDir, maxSpeed, startDirection, startPosition, i + 1);

            previousPiece = currentPiece.transform;

            // Spawns one piece per frame.
            yield return new WaitForEndOfFrame();
        }
    }

    private void Update ()
    {
        if (!isActive || movementManager.UsePathToMove || healthManager.IsDeadOrDying || movementManager.IsStunned)
        {
            return;
        }

        if (speed < 1)
        {
            speed = Mathf.Min(speed + Time.deltaTime, 1f);
        }

        float distSpeed = Mathf.Clamp01(speed);
        // Distance covered along the start direction from the shared start position; e.g. 25 units
        // with a period of 10 gives 0.5, then signed by yDir.
        float wavePos = Vector3.Project(myTrans.position - (Vector3)startPosition, (Vector3)startDirection).magnitude;

        wavePos = wavePos % waveMovementPeriod / waveMovementPeriod * yDir;

        // A phase 0.75 of a turn ahead, so t2 = -cos of the wave angle and peaks where the wave
        // crosses zero.
        float t2 = wavePos + 0.75f;

        wavePos = Mathf.Sin(wavePos * Mathf.PI * 2f);
        t2 = Mathf.Sin(t2 * Mathf.PI * 2f);
        
        // The wave's effect is full at start and shrinks to 0.2 once speed reaches 1.
        float waveFactor = Mathf.Lerp(1f, 0.2f, distSpeed);

        // A parent returned to the pool is dropped, and this piece then moves by itself in the
        // else branch.
        if (parentPiece != null && !parentPiece.gameObject.activeSelf)
        {
            parentPiece = null;
        }

        if (parentPiece != null)
        {
            // Parent position plus the backward offset, rotated by up to 45° × amplitude ×
            // waveFactor, stretched by 1.2 + waveFactor / 5 and shortened by up to jerkAmount
            // where |t2| peaks.
            myTrans.position = parentPiece.position + Quaternion.AngleAxis(-wavePos * 45f * waveMovementAmplitude * waveFactor, Vector3.forward) * -(Vector3)startDirection * pieceDistance * (1.2f + waveFactor / 5f) * Mathf.Lerp(1f, 1f - jerkAmount, Mathf.Abs(t2));
            
            myTrans.LookAt(parentPiece);

			// Only odd-indexed pieces fire, and only near a t2 peak; ShootDelay blocks further
			// shots for 0.05 s.
			if (canFire && Mathf.Abs(t2) >= 0.99f && hasWeapons && pieceIndex % 2f > 0f)
			{
				StartCoroutine(ShootDelay(0.05f));

				FireWeapon(0);
			}
        }
        else
        {
            if (waveMovementPeriod > 0f && waveMovementAmplitude > 0f)
            {
                myTrans.LookAt(myTrans.position + (Quaternion.AngleAxis(-wavePos * 45f * waveMovementAmplitude * waveFactor, Vector3.forward) * startDirection));
            }

            // Input is (distSpeed^1.5 × 0.75 + 0.25) × maxSpeed; e.g. distSpeed 0.5 gives about
            // 0.515 × maxSpeed.
            movementManager.Move((Mathf.Pow(distSpeed, 1.5f) * 0.75f + 0.25f) * maxSpeed, 0f);
        }

        if (!Mathf.Approximately(rollAmount, 0f))
        {
            // Roll swings with t2, and each piece is offset by its index times rollOffset.
            Pivot.Roll = (t2 * rollAmount) + (pieceIndex * rollOffset);
        }
    }

	private IEnumerator ShootDelay (float delay)
	{
		canFire = false;

		yield return new WaitForSeconds(delay);

		canFire = true;
	}

    private void StopSpawning()
    {
        if (pieceSpawnRoutine != null)
        {
            StopCoroutine(pieceSpawnRoutine);

            pieceSpawnRoutine = null;
        }
    }

    public void SetParentPiece (Transform parentPiece, float yDir, float maxSpeed, Vector2 dir, Vector2 pos, int pieceIndex)
    {
        this.parentPiece = parentPiece;
        this.yDir = yDir;
        startDirection = dir;
        startPosition = pos;
        this.maxSpeed = maxSpeed;
        this.rollOffset = rollOffset;
        this.pieceIndex = pieceIndex;

        // A piece that becomes a follower cancels any piece spawning of its own.
        StopSpawning();
    }
}
