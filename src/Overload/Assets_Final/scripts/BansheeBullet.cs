/*
 * Projectile subclass that adds no fields or behaviour of its own.
 */
using UnityEngine;

public class BansheeBullet : Projectile 
{






}
