/*
 * Projectile subclass with no members; Unity adds a BulletMovementManager to the same object.
 */
using UnityEngine;

[RequireComponent(typeof(BulletMovementManager))]
public class AoEBullet : Projectile {

}
