/*
 * Holds inspector-set colours for shields, healing, crits and damage, shared through the
 * singleton.
 */
using UnityEngine;

public class Colours : Singleton<Colours>
{
    public Color shieldColour;
    public Color shieldCritColour;
    public Color healingColour;
    public Color critColour;
    public Color damageNumberColour;
    public Color paleRed;
}
