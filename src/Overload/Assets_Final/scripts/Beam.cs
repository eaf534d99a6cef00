/*
 * Projectile subclass with no members; Unity adds LineRenderer and PoolObject components alongside
 * it.
 */
using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
[RequireComponent(typeof(PoolObject))]
public class Beam : Projectile {



}
