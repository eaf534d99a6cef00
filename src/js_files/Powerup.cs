/*
 * Describes a pickup set up in the inspector: its effects, duration, looks and whether it reaches
 * every player. In ReplaceCurrent mode, Apply first clears the collector's temporary weapon
 * properties, stat bonuses, coroutines and behaviours. It then applies each effect to the
 * collector, or to every player, with the duration scaled by that player's mech multiplier. For
 * each of those players it starts EndPowerup on ItemManager, which plays particles until the time
 * runs out or the player becomes unavailable. EndPowerup then plays a burst and a sound and
 * removes this powerup from the player's active list. startTime and totalDuration live on this
 * shared instance and are overwritten by each Apply and countdown, and NormalizedValue reads them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Powerup
{
    public string name;
    public int id;
    public CollectibleType collectibleType;
    public PowerupEffect[] effects;
    public float duration = 5.0f;
    public float rotationSpeed = 90;
    public Color mainColor;
    public Color secondaryColor;
    public MeshType meshType;
    public GlowType glowType;
    public Vector3 rotationAxis;
    public Mesh mesh;
    public bool applyToAllPlayers;
    private float startTime;
    private float totalDuration;
    /// <summary>
    /// Rises from 0 toward 1 over the effect; 2.5 seconds into a 5-second effect gives 0.5.
    /// </summary>
    public float NormalizedValue { get { return (Time.time - startTime) / totalDuration; } }

    public enum MeshType { Capsule, Crate, Hexagonal, Octagonal, Sphere, Pyramid, Bundle }
    public enum GlowType { Round, Triangle, Hex, PentaStar, Cross, QuadStar }
	
	public void Apply (PlayerManager player) {
        // The clearing only touches the collecting player, even when applyToAllPlayers is set.
        if (Singleton<OptionsManager>.Instance.CurrentCustomOptions.PowerupMode == PowerupMode.ReplaceCurrent)
        {
            WeaponManager.ResetTemporaryWeaponProperties(player.GetComponent<Rigidbody2D>());
            player.StopAllCoroutines();
            player.MyPlayer.SelectedMech.ResetAllTemporaryStatBonuses();

            player.ActivePowerups.Clear();

            PowerupBehaviour[] behaviours = player.GetComponents<PowerupBehaviour>();
            foreach (PowerupBehaviour behaviour in behaviours)
            {
                behaviour.End();
            }
        }

        // Chooses which player indices to loop over: only the collector (index 2 gives start 2,
        // end 3), or 0 to PlayerCount - 1 for everyone.
        int start = (!applyToAllPlayers) ? player.GetComponent<PlayerManager>().MyPlayer.PlayerIndex : 0;
        int end = (!applyToAllPlayers) ? player.GetComponent<PlayerManager>().MyPlayer.PlayerIndex + 1 : GameManager.PlayerCount;
        for (int p = start; p < end; p++)
        {
            // A single-player powerup acts on the collector's own body; an all-player one uses
            // each player's in-game object.
            Rigidbody2D controller = (!applyToAllPlayers) ? player.GetComponent<Rigidbody2D>() : Singleton<GameManager>.Instance.Players[p].InGamePlayer.GetComponent<Rigidbody2D>();
            // With a base duration of 5 and a multiplier of 1.5, the effect lasts 7.5 seconds.
            totalDuration = (duration * Singleton<GameManager>.Instance.Players[p].SelectedMech.Stats[(int)MechStat.PowerupDurationMultiplier].Multiplier);
            // Hosted on ItemManager, so the collector's StopAllCoroutines above does not cancel
            // it, but ItemManager.Setup does.
            Singleton<ItemManager>.Instance.StartCoroutine(EndPowerup(Singleton<GameManager>.Instance.Players[p].InGamePlayer, totalDuration));
            foreach (PowerupEffect effect in effects)
            {
                if (effect.category == PowerupEffect.PowerupCategory.WeaponProperty && effect.weaponProperty != WeaponProperty.None)
                {
                    WeaponManager.ApplyTemporaryWeaponProperty(controller, effect.weaponProperty, effect.value, totalDuration);
                }
                else if (effect.category == PowerupEffect.PowerupCategory.StatBonus && effect.stat != MechStat.None)
                {
                    // The effect value is rounded to a whole number, so 1.6 adds 2.
                    Singleton<GameManager>.Instance.Players[p].SelectedMech.Stats[(int)effect.stat].AddTemporaryModifier(Mathf.RoundToInt(effect.value), totalDuration, player);
                }
                else if (effect.category == PowerupEffect.PowerupCategory.Behaviour && effect.powerupBehaviour != null)
                {
                    Type type = effect.powerupBehaviour.GetType();
                    // A behaviour the player already has is skipped, so it neither stacks nor
                    // restarts its duration.
                    if (controller.gameObject.GetComponent(type) != null)
                        continue;

                    var component = controller.gameObject.AddComponent(type);
                    PowerupBehaviour powerupBehaviour = component as PowerupBehaviour;
                    // The new component copies its settings from the template in the effect, then
                    // starts with the duration and the collecting player.
                    powerupBehaviour.CloneValues(effect.powerupBehaviour);
                    powerupBehaviour.Setup(totalDuration, player);
                }
                else if (effect.category == PowerupEffect.PowerupCategory.StringProperty && effect.property != null)
                {
                    WeaponManager.ApplyTemporaryWeaponProperty(controller, effect.property, effect.value, totalDuration);
                }
            }
        }

        // A powerup with an empty name shows no popup.
        if (name.Length > 0) {
			PopupManager.CreateTextPopup(name, player.transform.position, Vector3.one / 10, 2, mainColor, secondaryColor, 24, PopupAnimation.PopupGrowAndFadeOut);
		}
	}
	
	IEnumerator EndPowerup(PlayerManager player, float time) {
		// A zero or negative time skips the particles and the end effects and only removes the
		// powerup from the list.
		if (time > 0) {
            player.StartPowerupActiveSound();
            startTime = Time.time;
            // Counts down by the frame delta after each end of frame, and stops early if the
            // player is gone, inactive or unavailable.
            while (time >= 0) {
                if (player == null || !player.gameObject.activeSelf || !player.IsAvailable)
                    break;
                VisualManager.DoDirectionalVFX(player.rigManager.CenterPoint.position, Utility.RandomVector(15), UnityEngine.Random.Range(0.5f, 1f), Color.Lerp(mainColor, Color.white, UnityEngine.Random.Range(0.15f, 0.3f)), VisualManager.ID.TriStreak, UnityEngine.Random.Range(1.5f, 2.5f));
                yield return new WaitForEndOfFrame();
                time -= Time.deltaTime;
			}
			// Plays a burst of 32 streaks once the effect ends.
			for (int i = 0; i < 32; i++) {
                VisualManager.DoDirectionalVFX(player.rigManager.CenterPoint.position, Utility.RandomVector(15), UnityEngine.Random.Range(1f, 1.5f), Color.Lerp(mainColor, Color.white, UnityEngine.Random.Range(0.15f, 0.3f)), VisualManager.ID.TriStreak, UnityEngine.Random.Range(2f, 4f));
            }
            Utility.PlaySoundAt("player_powerup_end", player.rigManager.CenterPoint.position);
		}
        player.ActivePowerups.Remove(this);
        // The active sound stops only once no powerup is left on the player.
        if (Utility.IsNullOrEmpty(player.ActivePowerups))
            player.StopPowerupActiveSound();
	}
}
