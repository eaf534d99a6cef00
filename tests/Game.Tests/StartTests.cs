using System;
using System.IO;
using InControl;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The start: title, main menu, its views and back, exit, master controller, high-score view.
	public class StartTests
	{
		static string ToMenu()
		{
			string folder = Play.Start();
			Assert.Contains("ENTER to start", Play.Type("wait 2"));
			Play.Type("press Return", "wait 2");
			return folder;
		}

		[Fact]
		public void TitleOpensTheMainMenu()
		{
			Play.Start();
			Assert.Contains("Title/StartPrompt: Press", Play.Type("wait 2"));
			string screen = Play.Type("press Return", "wait 2");
			Assert.Contains("scene 2 (Menu), state InMenu", screen);
			Assert.Contains("Menu/Main/High Scores/Text: HIGH SCORES", screen);
			Assert.Equal(GameState.InMenu, GameManager.Instance.CurrentGameState);
		}

		[Fact]
		public void MainMenuButtonOpensItsViewAndBackReturns()
		{
			ToMenu();
			Assert.Contains("Menu/HighScores/Header: HIGH SCORES", Play.Type("press DownArrow", "press DownArrow", "press DownArrow", "press Return", "wait 1"));
			Assert.Equal(NewMenuManager.Menu.HighScores, NewMenuManager.Instance.CurrentMenuView);
			string screen = Play.Type("press Escape", "wait 1");
			Assert.Equal(NewMenuManager.Menu.Main, NewMenuManager.Instance.CurrentMenuView);
			Assert.DoesNotContain("Menu/HighScores", screen);
		}

		[Fact]
		public void ExitAsksThenQuitsAndSaves()
		{
			string folder = ToMenu();
			Assert.Contains("Managers/MessageBox/Title: EXIT GAME?", Play.Type("press Escape", "wait 1"));
			Play.Type("press Escape", "wait 1");
			Assert.False(MessageBox.IsVisible);
			Assert.False(Engine.QuitRequested);
			Assert.Equal(NewMenuManager.Menu.Main, NewMenuManager.Instance.CurrentMenuView);
			Play.Type("press Escape", "wait 1", "press LeftArrow", "press Return");
			Assert.True(Engine.QuitRequested);
			UnityPlayer.Quit();
			foreach (string file in new[] { "custompresets.sav", "audiooprefs.sav", "displayprefs.prf", "preferences.prf", "highscores.sav" })
				Assert.True(File.Exists(Path.Combine(folder, "..", "SavesDir", file)), file);
		}

		[Fact]
		public void PadButtonAfterChangeControllerBecomesMaster()
		{
			ToMenu();
			InputDevice keyboard = InputManager.MasterDevice;
			Play.Type("click Change Controller", "wait 1", "click Ok", "wait 1");
			Assert.Same(keyboard, InputManager.MasterDevice);
			Play.Type("click Change Controller", "wait 1", "pad 1 press Action1", "wait 1");
			Assert.Equal(InputManager.AttachPad(1), InputManager.MasterDevice);
			Play.Type("pad 1 press DPadUp", "pad 1 press Action1", "wait 1", "press Escape", "wait 1");
			Assert.Equal(NewMenuManager.Menu.HighScores, NewMenuManager.Instance.CurrentMenuView);
			Play.Type("pad 1 press Action2", "wait 1");
			Assert.Equal(NewMenuManager.Menu.Main, NewMenuManager.Instance.CurrentMenuView);
		}

		[Fact]
		public void HighScoreViewListsOnlyTheCurrentPresetsRows()
		{
			ToMenu();
			string screen = Play.Type("click High Scores", "wait 1");
			Assert.Contains("Settings: " + OptionsManager.Instance.CurrentCustomOptions.Label, screen);
			Assert.DoesNotContain("1st", screen);
			Play.Type("press Escape", "wait 1");
			string label = OptionsManager.Instance.CurrentCustomOptions.Label;
			HighScoreManager.Instance.HighScores.Add(new HighScoreManager.HighScoreEntry(1500, 3, new string[4], label, new[] { MechClass.RedTiger }));
			HighScoreManager.Instance.HighScores.Add(new HighScoreManager.HighScoreEntry(900, 2, new string[4], "Other", new[] { MechClass.BlackBear }));
			screen = Play.Type("click High Scores", "wait 1");
			Assert.Contains("1st   -   1500", screen);
			Assert.Contains("Stage 3", screen);
			Assert.DoesNotContain("900", screen);
		}
	}
}
