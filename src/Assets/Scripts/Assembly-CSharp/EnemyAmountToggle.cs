/*
 * Stores an enemy amount mode value on a scene object; it has no behaviour of its own.
 */
using UnityEngine;

public class EnemyAmountToggle : MonoBehaviour
{
    public EnemyAmountMode EnemyAmountOption;
}
