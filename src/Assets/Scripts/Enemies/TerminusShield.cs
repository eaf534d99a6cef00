using System.Collections;
using UnityEngine;

/// <summary>
/// A shield that soaks damage through its Indestructible until its shield points run out;
/// it then drops (its hitbox off) and raises ShieldDown until regenerated.
/// </summary>
[RequireComponent(typeof(Indestructible))]
public class TerminusShield : MonoBehaviour
{
    public event System.Action ShieldDown;

    private Indestructible indestructible;
    private float maxShields;
    private float shields;
    private float regenDuration;

    private void Awake()
    {
        indestructible = GetComponent<Indestructible>();
    }

    private void OnEnable()
    {
        indestructible.OnHealthUpdate += HandleOnHealthUpdate;
    }

    private void OnDisable()
    {
        indestructible.OnHealthUpdate -= HandleOnHealthUpdate;
    }

    public void Setup(float shields, float regenDuration)
    {
        StopAllCoroutines();
        maxShields = shields;
        this.shields = shields;
        this.regenDuration = regenDuration;
        indestructible.HitBox.enabled = true;
    }

    private void HandleOnHealthUpdate(float healthPercentage, Damage damage)
    {
        if (shields <= 0)
            return;

        shields -= damage.Amount;
        if (shields <= 0)
        {
            shields = 0;
            indestructible.HitBox.enabled = false;
            if (ShieldDown != null)
                ShieldDown();
        }
    }

    public void TriggerShieldRegen()
    {
        StartCoroutine(ShieldRegenRoutine());
    }

    private IEnumerator ShieldRegenRoutine()
    {
        float startTime = Time.time;
        while (Time.time - startTime < regenDuration)
        {
            shields = maxShields * (Time.time - startTime) / regenDuration;
            yield return null;
        }
        shields = maxShields;
        indestructible.HitBox.enabled = true;
    }
}
