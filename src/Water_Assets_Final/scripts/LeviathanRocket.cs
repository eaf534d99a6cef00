/*
 * Empty behaviour whose only effect is requiring a Bullet on the same object.
 */
using UnityEngine;

[RequireComponent(typeof(Bullet))]
public class LeviathanRocket : MonoBehaviour {

}
