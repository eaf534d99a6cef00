/*
 * Value-type record of levels played and completed per game mode plus total hours; every property
 * starts at zero.
 */
using UnityEngine;

public struct GameStats {

	public int LevelsPlayed {get; set;}

	public int CampaignLevelsPlayed {get; set;}

	public int GauntletLevelsPlayed {get; set;}

	public int ChallengeLevelsPlayed {get; set;}

	public int LevelsCompleted {get; set;}

	public int CampaignLevelsCompleted {get; set;}

	public int ChallengeLevelsCompleted {get; set;}

	public float HoursPlayed {get; set;}
}
