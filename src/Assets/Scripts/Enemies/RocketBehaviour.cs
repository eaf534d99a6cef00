/*
 * Makes a rocket that flies straight on with speed that grows each frame while it is not stunned,
 * and spins its model as it goes. Hitting a player deals the set collision damage to that player.
 * It then deals the rocket its own max health as damage. Speed is set back to the base value on
 * each setup.
 */
using UnityEngine;

public class RocketBehaviour : EnemyBehaviour
{
    [SerializeField] private float speedBase = 0.3f;
    [SerializeField] private float speedIncrease = 1.3f;
    [SerializeField] private float collisionDamage = 50f;

    private Transform myModel;
    private EnemyHealthManager myHealthManager;
    private float speed;

    private void Update()
    {
        if (!isActive)
            return;

        if (movementManager.IsStunned)
            return;

        movementManager.Move(speed, 0f);
        // The growth compounds per frame. For example, with the defaults at 60 fps each frame
        // multiplies speed by about 1.0217, so 0.3 grows to roughly 1.09 after one second.
        speed *= 1f + (speedIncrease * Time.deltaTime);

        // The spin is a fixed 3 degrees per frame, so it turns faster at higher frame rates.
        myModel.Rotate(Vector3.right, 3f, Space.Self);
    }

    private void Awake()
    {
        // The first MeshRenderer found among the children is taken as the model to spin.
        myModel = GetComponentInChildren<MeshRenderer>().transform;
        myHealthManager = GetComponent<EnemyHealthManager>();
    }

    protected override void OnSetup()
    {
        speed = speedBase;
        base.OnSetup();
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        // Only objects on the Players layer that also carry a PlayerHealthManager are hurt, and
        // other contacts are ignored.
        if (collision.gameObject.layer != LayerMask.NameToLayer("Players"))
            return;

        PlayerHealthManager playerManager = collision.gameObject.GetComponent<PlayerHealthManager>();

        if (playerManager == null)
            return;

        HealthManager.DealDamage(collision.rigidbody, new Damage(collisionDamage, PlayerType.Enemy));
        // Damage equal to the rocket's max health spends it on the same hit.
        HealthManager.DealDamage(GetComponent<Rigidbody2D>(), new Damage(myHealthManager.maxHealth, PlayerType.Enemy));
    }
}
