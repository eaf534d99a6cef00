using System.Collections;
using UnityEngine;

/// <summary>
/// Base of the components a powerup adds to a player for its duration. Subclasses copy their settings in CloneValues.
/// </summary>
public class PowerupBehaviour : MonoBehaviour
{
    public virtual void CloneValues(PowerupBehaviour cloneFrom)
    {
    }

    public virtual void Setup(float duration, PlayerManager player)
    {
        StartCoroutine(EndRoutine(duration));
    }

    public virtual void End()
    {
        Destroy(this);
    }

    private IEnumerator EndRoutine(float duration)
    {
        yield return new WaitForSeconds(duration);
        End();
    }
}
