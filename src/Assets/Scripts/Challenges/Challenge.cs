/*
 * Inspector-editable settings for one challenge: availability, level, player limits, options
 * ruleset, loadout permission, resources and allowed mech classes.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class Challenge {
    public bool IsAvailable;
    public string ChallengeName;
    public GameLevel Level;
    public int MinPlayers;
    public int MaxPlayers;
    public CustomizableOptions CustomOptionsRuleset;
    public bool AllowLoadout;
    public int AvailableResources;
    public List<MechClass> AllowedMechs;
}
