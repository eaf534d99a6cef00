using UnityEngine;

/// <summary>
/// Adds nothing to Bullet; only its type tells it apart.
/// </summary>
public class PiercingBullet : Bullet 
{
}
