/*
 * An enemy that moves forward while carrying an energy wall whose Indestructible hit box absorbs
 * hits. Damage arrives through the Indestructible's OnHealthUpdate event, subscribed while
 * enabled, and adds up in accumulatedDamage. Reaching wallStrength fades the wall out, keeps it
 * off for wallRechargeDuration and brings it back. The total resets on setup and on each break.
 */
using UnityEngine;
using System.Collections;

public class EnergyWallBehaviour : EnemyBehaviour
{
    [SerializeField] private string hitSoundBank = null;

    [SerializeField] private Transform weakpoint = null;
    [SerializeField] private Transform wall = null;
    [SerializeField] private Transform topCorners = null;
    [SerializeField] private Transform bottomCorners = null;

    [SerializeField] private int wallStrength = 10000;
    [SerializeField] private float wallRechargeDuration = 10;

    private Indestructible indestructible = null;
    private float accumulatedDamage = 0;
    private float originalYSize;
    private Animation wallAnimation = null;

    private void Awake()
    {
        originalYSize = topCorners.localPosition.y * 2;

        indestructible = wall.GetComponentInChildren<Indestructible>();
        wallAnimation = wall.GetComponent<Animation>();
    }

    protected override void OnSpawn()
    {
        base.OnSpawn();

        wall.localScale = Vector3.one;

        // Hit box is 2 wide and twice the top corner's height; a top corner at y = 3 gives 2 × 6.
        Vector2 desiredSize = new Vector2(2,
            Mathf.Abs(topCorners.localPosition.y) * 2);

        (indestructible.HitBox as BoxCollider2D).size = desiredSize;

        // Hidden until OnSetup calls EnableWall.
        wall.gameObject.SetActive(false);
    }

    protected override void OnSetup()
    {
        base.OnSetup();
        accumulatedDamage = 0;
        movementManager.SetupWaypoint();
        indestructible.HitBox.transform.localRotation = Quaternion.Euler(Vector3.up * 90);
        EnableWall();
    }

    private void OnDisable()
    {
        // Cancels any recharge in progress, leaving the wall off until the next OnSetup turns it
        // back on.
        this.StopAllCoroutines();
        indestructible.OnHealthUpdate -= HandleOnHealthUpdate;
    }

    private void OnEnable()
    {
        indestructible.OnHealthUpdate += HandleOnHealthUpdate;
    }

    private void HandleOnHealthUpdate(float healthPercentage, Damage damage)
    {
        accumulatedDamage += damage.Amount;

        // With the default 10000, hits of 6000 and 5000 break the wall. The extra 1000 is
        // discarded because the total restarts at 0.
        if (accumulatedDamage >= wallStrength)
        {
            accumulatedDamage = 0;
            StartCoroutine(WallRechargeRoutine());
        }
    }

    private void Update()
    {
        // While following a path, movement is driven elsewhere.
        if (!isActive || movementManager.UsePathToMove)
            return;

        movementManager.Move(1, 0);
    }

    IEnumerator WallRechargeRoutine()
    {
        wallAnimation.clip = wallAnimation.GetClip("energywall_fadeout");
        wallAnimation.Play();

        // Hit box stays on during the fade-out clip. Downtime after a break is the clip length
        // plus wallRechargeDuration.
        yield return new WaitForSeconds(wallAnimation.clip.length);
        indestructible.HitBox.enabled = false;
        wall.gameObject.SetActive(false);
        yield return new WaitForSeconds(wallRechargeDuration);
        EnableWall();
    }

    void EnableWall()
    {
        indestructible.HitBox.enabled = true;
        wall.gameObject.SetActive(true);
        wallAnimation.clip = wallAnimation.GetClip("energywall_fadein");
        wallAnimation.Play();
        wall.GetComponentInChildren<UVScroll>().StartAnimation();
    }
}
