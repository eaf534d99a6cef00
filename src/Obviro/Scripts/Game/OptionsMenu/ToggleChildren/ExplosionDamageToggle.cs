/*
 * Stores one ExplosionDamageMode value on a GameObject; no other logic.
 */
using UnityEngine;

public class ExplosionDamageToggle : MonoBehaviour
{

    #region Fields

    public ExplosionDamageMode ExplosionDamageOption;

    #endregion

}
