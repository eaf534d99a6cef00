using InControl;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The lobby: players join and quit in the Loadout view, pick mech and weapons, ready up and deploy.
	public class LobbyTests
	{
		const string Box1 = "Menu/Loadout/PlayerBox 1/Canvas/", Box2 = "Menu/Loadout/PlayerBox 2/Canvas/";

		static GameManager ToLoadout()
		{
			Play.Start();
			Play.Type("wait 2", "press Return", "wait 2", "press Return", "wait 1", "click Start", "wait 1");
			Assert.Equal(NewMenuManager.Menu.Loadout, NewMenuManager.Instance.CurrentMenuView);
			return GameManager.Instance;
		}

		[Fact]
		public void PadJoinsAndQuitsOnePlayerPerDevice()
		{
			GameManager gm = ToLoadout();
			Assert.Equal(InputManager.MasterDevice, gm.Players[0].PlayerInputSettings.Controller);
			Assert.DoesNotContain(Box2, Play.Type("screen"));
			string screen = Play.Type("pad 1 press Action1", "wait 0.5");
			Assert.Contains(Box2 + "LoadoutList/Mech/Label: SILVER WOLF", screen);
			Assert.Equal(InputManager.AttachPad(1), gm.Players[1].PlayerInputSettings.Controller);
			Play.Type("pad 1 press Action1", "press Return", "wait 1.5");
			Assert.Equal(2, gm.Info.CurrentPlayerAmount);
			Assert.Null(gm.Players[2]);
			Play.Type("pad 1 press Action2", "wait 0.5");
			Assert.NotNull(gm.Players[1]);
			screen = Play.Type("pad 1 press Action2", "wait 0.5");
			Assert.Null(gm.Players[1]);
			Assert.Equal(1, gm.Info.CurrentPlayerAmount);
			Assert.DoesNotContain(Box2, screen);
		}

		[Fact]
		public void MechAndWeaponsStepByStepWithDetails()
		{
			GameManager gm = ToLoadout();
			string screen = Play.Type("press RightArrow", "press E", "wait 0.5");
			Assert.Contains(Box1 + "LoadoutList/Mech/Label: BLUE FALCON", screen);
			Assert.Contains(Box1 + "DetailsPanel/DescOne/Title: Special move - Lance", screen);
			Play.Type("press Return", "wait 1.5", "press RightArrow", "press Return", "press RightArrow", "wait 0.5");
			Player player = gm.Players[0];
			Assert.Equal(MechClass.BlueFalcon, player.SelectedMech.MechClass);
			Assert.Equal(WeaponType.Primary_Chaingun, player.PrimaryWeapon.WeaponType);
			Assert.Equal(WeaponType.Secondary_GrenadeLauncher, player.SecondaryWeaponType);
			Assert.True(NewMenuManager.Instance.PlayerBoxes[0].Gun.activeSelf);
			screen = Play.Type("press Escape", "press RightArrow", "wait 0.5");
			Assert.Contains(Box1 + "LoadoutList/Primary/Label: SHOTGUN", screen);
			Assert.Contains(Box1 + "DetailsPanel/WeaponStats/Name: Shotgun", screen);
			Assert.Contains(Box1 + "LoadoutList/Secondary/Label: GRENADE LAUNCHER", screen);
		}

		[Fact]
		public void AllReadyCountsDownThenDeploysUnlessUnreadied()
		{
			GameManager gm = ToLoadout();
			string screen = Play.Type("press Return", "wait 1.5", "press Return", "press Return", "wait 1");
			Assert.Contains("Menu/Loadout/Countdown: DEPLOYING IN 4", screen);
			Assert.DoesNotContain(Box1 + "LoadoutList", screen);
			screen = Play.Type("press Escape", "wait 6");
			Assert.DoesNotContain("Countdown", screen);
			Assert.Equal((int)Scene.Menu, Application.loadedLevel);
			screen = Play.Type("press Return", "wait 5.5");
			Assert.Contains("Managers/GameManager/LoadingScreen/LoadingText: LOADING", screen);
			Assert.True(gm.LoadingScreen.gameObject.activeSelf);
			Play.Type("wait 1.5");
			Assert.Equal((int)Scene.InGame, Application.loadedLevel);
		}

		[Fact]
		public void NoMorePlayersThanTheCap()
		{
			GameManager gm = ToLoadout();
			Play.Type("pad 1 press Action1", "pad 2 press Action1", "pad 3 press Action1", "wait 0.5");
			Assert.Equal(4, gm.Info.CurrentPlayerAmount);
			Play.Type("pad 4 press Action1", "wait 0.5");
			Assert.Equal(4, gm.Info.CurrentPlayerAmount);
			Assert.DoesNotContain(InputManager.AttachPad(4), gm.PlayerDevices);
			Assert.Equal(InputManager.AttachPad(3), gm.Players[3].PlayerInputSettings.Controller);
		}

		[Fact]
		public void OnlySingleMechRefusesATakenMechUntilItIsFreed()
		{
			GameManager gm = ToLoadout();
			Assert.True(OptionsManager.Instance.CurrentCustomOptions.OnlySingleMechAllowed);
			Play.Type("pad 1 press Action1", "wait 0.5", "press Return", "wait 1.5", "pad 1 press Action1", "wait 1.5");
			string screen = Play.Type("pad 1 press DPadRight", "wait 0.5");
			Assert.Contains(Box2 + "LoadoutList/Mech/Label: BLUE FALCON", screen);
			Assert.Equal(new[] { MechClass.SilverWolf }, gm.SelectedMechs);
			Play.Type("press Escape", "pad 1 press DPadLeft", "pad 1 press Action1", "wait 1.5");
			Assert.Equal(new[] { MechClass.SilverWolf }, gm.SelectedMechs);
			screen = Play.Type("pad 1 press DPadRight", "wait 0.5");
			Assert.Contains(Box2 + "LoadoutList/Mech/Label: SILVER WOLF", screen);
			Assert.Contains(Box2 + "LoadoutList/Primary/Label: CHAINGUN", screen);
		}
	}
}
