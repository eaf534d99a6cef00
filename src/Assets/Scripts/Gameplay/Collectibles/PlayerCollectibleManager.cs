/*
 * Requires a CircleCollider2D on the object and has no members of its own.
 */
using UnityEngine;

[RequireComponent(typeof(CircleCollider2D))]
public class PlayerCollectibleManager : MonoBehaviour {
}
