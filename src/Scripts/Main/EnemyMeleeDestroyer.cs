/*
 * While a trigger is touched, starts the assigned weapon system firing and raises
 * OnEnemyMeleeZoneTrigger with the touching rigidbody at most once per eventTriggerInterval. A
 * polling coroutine started by SetupFiring stops the weapon every stopFiringInterval, so firing
 * continues only while contact keeps restarting it.
 */
using System.Collections;
using UnityEngine;

public class EnemyMeleeDestroyer : MonoBehaviour
{
    private WeaponSystem weaponSystem;
    private float previousTime = 0;

    [SerializeField]
    private float stopFiringInterval = 1.0f;

    [SerializeField]
    private float eventTriggerInterval = 1.0f;

    private bool firing = false;

    /// <summary>
    /// Must be called before any firing happens, since weaponSystem starts null and OnTriggerStay2D
    /// skips firing without it.
    /// </summary>
    public void SetupFiring(WeaponSystem meleeDestroyerWeaponSystem)
    {
        weaponSystem = meleeDestroyerWeaponSystem;
        StartCoroutine(StopFiring(stopFiringInterval, stopFiringInterval));
    }

    public delegate void MeleeTriggerAction(Rigidbody2D player);
    public event MeleeTriggerAction OnEnemyMeleeZoneTrigger;

    private IEnumerator StopFiring(float startDelay, float interval)
    {
        yield return new WaitForSeconds(startDelay);

        while (true)
        {
            if (firing && weaponSystem != null)
            {
                weaponSystem.StopFiring();
                firing = false;
            }
            yield return new WaitForSeconds(interval);
        }
    }

    private void OnDisable()
    {
        StopAllCoroutines();
    }

    /// <summary>
    /// Requires SetupFiring to have run, because weaponSystem is dereferenced directly here.
    /// </summary>
    public void StopRoutines()
    {
        weaponSystem.StopFiring();
        firing = false;
        StopAllCoroutines();
    }
    private void OnTriggerStay2D(Collider2D playerCollider)
    {
        if (!firing && weaponSystem != null)
        {
            weaponSystem.StartFiring();
            firing = true;
        }

        // previousTime starts at 0, so the first event waits until Time.time passes
        // eventTriggerInterval.
        if (Time.time > previousTime + eventTriggerInterval)
        {
            if (OnEnemyMeleeZoneTrigger != null)
            {
                OnEnemyMeleeZoneTrigger.Invoke(playerCollider.attachedRigidbody);
            }
            previousTime = Time.time;
        }
    }
}
