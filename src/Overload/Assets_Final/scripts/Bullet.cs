/*
 * Bullet projectile with no members of its own; several bullet behaviours require it on their
 * object.
 */
using UnityEngine;

public class Bullet : Projectile {

}
