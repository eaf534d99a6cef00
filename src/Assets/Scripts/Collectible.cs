using System;
using UnityEngine;

/// <summary>
/// A pickup dropped in a level. It drifts left, turning, until a player's powerup collector reaches it.
/// </summary>
[RequireComponent(typeof(PoolObject))]
public class Collectible : MonoBehaviour
{
    public static event Action<Collectible, PlayerManager> CollectibleCollected = delegate { };

    [SerializeField]
    private MeshFilter meshFilter;
    [SerializeField]
    private MeshFilter glowMeshFilter;
    [SerializeField]
    private float driftSpeed = 5f;

    private CollectibleType type;
    private Transform myTrans;

    public Powerup MyPowerup { get; private set; }

    void Awake()
    {
        myTrans = transform;
    }

    /// <summary>
    /// A booster carries the ItemManager powerup of the given index; the charges carry their own powerups' looks.
    /// </summary>
    public void Setup(CollectibleType collectibleType, int powerupIndex = -1)
    {
        type = collectibleType;

        switch (type)
        {
            case CollectibleType.Booster:
                MyPowerup = Singleton<ItemManager>.Instance.GetPowerup(powerupIndex);
                break;
            case CollectibleType.SuperWeaponCharge:
                MyPowerup = Singleton<ItemManager>.Instance.SuperRecharge;
                break;
            case CollectibleType.HealthCharge:
                MyPowerup = Singleton<ItemManager>.Instance.HealthSmall;
                break;
            case CollectibleType.FullHealth:
                MyPowerup = Singleton<ItemManager>.Instance.HealthRecharge;
                break;
        }

        CollectibleManager.SetPowerupMesh(ref meshFilter, MyPowerup.meshType, MyPowerup.secondaryColor, MyPowerup.mainColor);
        CollectibleManager.SetPowerupGlow(ref glowMeshFilter, MyPowerup.glowType, MyPowerup.mainColor);
    }

    void Update()
    {
        myTrans.position += Vector3.left * driftSpeed * Time.deltaTime;
        myTrans.Rotate(MyPowerup.rotationAxis, MyPowerup.rotationSpeed * Time.deltaTime);

        foreach (Player player in Singleton<GameManager>.Instance.Players)
        {
            if (player == null || player.InGamePlayer == null || !player.InGamePlayer.IsAvailable)
            {
                continue;
            }

            CircleCollider2D collector = player.InGamePlayer.PowerupCollector;

            if (Vector2.Distance(myTrans.position, collector.transform.position) <= collector.radius)
            {
                Collect(player.InGamePlayer);
                return;
            }
        }

        if (myTrans.position.x < CameraManager.CameraBounds.left - 10f)
        {
            Singleton<PoolManager>.Instance.Despawn(gameObject);
        }
    }

    private void Collect(PlayerManager player)
    {
        switch (type)
        {
            case CollectibleType.Booster:
                MyPowerup.Apply(player);
                player.ActivePowerups.Add(MyPowerup);
                break;
            case CollectibleType.SuperWeaponCharge:
                player.MyPlayer.SelectedMech.specialAbility.InstantFill();
                break;
            case CollectibleType.HealthCharge:
                player.healthManager.RegenHealth(player.healthManager.MaxHealth / 4f);
                break;
            case CollectibleType.FullHealth:
                player.healthManager.RegenHealth();
                break;
        }

        VisualManager.DoDirectionalVFX(myTrans.position, Vector3.forward, 1f, MyPowerup.mainColor, (int)VisualManager.DirectionalVFXType.MobileCollectResource);
        CollectibleCollected(this, player);
        Singleton<PoolManager>.Instance.Despawn(gameObject);
    }
}
