using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DarkTonic.MasterAudio;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Options: gameplay presets (choose, edit, save, rename, delete), display, audio and global preferences, each read back by a second run.
	public class OptionsTests
	{
		static OptionsManager Options { get { return Singleton<OptionsManager>.Instance; } }

		// A run whose saves (SavesDir beside the data folder) are its own; pass the folder again for a second run.
		static string Start(string folder = null)
		{
			return Play.Start(folder ?? Path.Combine(Path.GetTempPath(), "program-tests", Guid.NewGuid().ToString("N"), "Data"));
		}

		static string Saved(string folder, string file)
		{
			return Path.Combine(folder, "..", "SavesDir", file);
		}

		// From the title into the options' tab (0 gameplay, 1 display, 2 audio, 3 general), its first row selected.
		static string[] Tab(int index)
		{
			List<string> lines = new List<string> { "wait 2", "press Return", "wait 2", "click Options", "wait 1" };
			lines.AddRange(Enumerable.Repeat("press DownArrow", index));
			lines.AddRange(new[] { "press Return", "wait 1" });
			return lines.ToArray();
		}

		// From the preset row: the save (or rename) row, a typed name, Return.
		static string[] SaveAs(string name)
		{
			List<string> lines = new List<string> { "press DownArrow", "press Return", "wait 0.5" };
			lines.AddRange(name.Select(c => c == '\b' ? "press Backspace" : "press " + char.ToUpper(c)));
			lines.AddRange(new[] { "press Return", "wait 1" });
			return lines.ToArray();
		}

		// The message box shown now (its fade is not drawn, so read from the box).
		static string Box()
		{
			return MessageBox.IsVisible ? MessageBox.Instance.Title.text + ": " + MessageBox.Instance.Content.text : "";
		}

		static string Type(params IEnumerable<string>[] parts)
		{
			return Play.Type(parts.SelectMany(p => p).ToArray());
		}

		// A run that has saved the user preset "hero" and selected it.
		static string WithHero()
		{
			string folder = Start();
			Type(Tab(0), new[] { "press LeftArrow" }, SaveAs("hero"));
			Assert.StartsWith("PRESET SAVED", Box());
			Play.Type("press Return", "wait 1");
			return folder;
		}

		[Fact]
		public void NextPresetShowsItsValuesAndTheNextRunStartsOnIt()
		{
			string folder = Start();
			string first = Type(Tab(0));
			Assert.Contains("Rows/EnemyDurability/Value: 70 %", first);
			Assert.Contains("Rows/OnlySingleMechAllowed/Value: On", first);
			string screen = Play.Type("press RightArrow", "wait 0.2");
			Assert.Contains("Rows/Preset/Value: normal", screen);
			Assert.Contains("Rows/EnemyDurability/Value: 100 %", screen);
			Assert.Equal("Normal", Options.CurrentCustomOptions.Label);
			UnityPlayer.Quit();
			Start(folder);
			Play.Type("wait 1");
			Assert.Equal("Normal", Options.CurrentCustomOptions.Label);
		}

		[Fact]
		public void EditedTemporaryPresetSavedUnderATypedNameIsListedAndKept()
		{
			string folder = Start();
			string screen = Type(Tab(0), new[] { "press LeftArrow", "press DownArrow", "press DownArrow", "press DownArrow", "press DownArrow", "press RightArrow", "wait 0.2" });
			Assert.Contains("Rows/FriendlyFire/Value: Enemies", screen);
			screen = Type(new[] { "press UpArrow", "press UpArrow", "press UpArrow", "press UpArrow" }, SaveAs("hero"));
			Assert.Contains("Gameplay settings preset hero's save successful.", Box());
			Assert.Contains("Rows/Preset/Value: hero", screen);
			Assert.Contains("Rows/Save/Text: Rename preset", screen);
			Assert.True(File.Exists(Saved(folder, "custompresets.sav")));
			Play.Type("press Return", "wait 1");
			UnityPlayer.Quit();

			Start(folder);
			Assert.Contains("Rows/Preset/Value: hero", Type(Tab(0)));
			CustomizableOptions hero = Options.CustomOptionsList.Last();
			Assert.Equal("hero", hero.Label);
			Assert.Same(hero, Options.CurrentCustomOptions);
			Assert.Equal(FriendlyFireMode.Enemies, hero.FriendlyFire);
		}

		[Fact]
		public void TakenNameIsRefusedAndEmptyNameIsNumbered()
		{
			WithHero();
			string screen = Type(new[] { "press RightArrow" }, SaveAs("hero"));
			Assert.Equal("ERROR: A preset with that name already exists", Box());
			Assert.Single(Options.CustomOptionsList, o => o.Label == "hero");
			Assert.Equal(CustomizableOptions.TempCustomName, Options.CurrentCustomOptions.Label);

			screen = Type(new[] { "press Return", "wait 1" }, SaveAs("\b"));
			Assert.Contains("Rows/Preset/Value: User preset 1", screen);
			Assert.Equal("User preset 1", Options.CurrentCustomOptions.Label);

			// An emptied name takes a letter from the stick (EditableNameField's up and down).
			screen = Play.Type("press Return", "wait 1", "press RightArrow", "press DownArrow", "press Return", "wait 0.5", "press Backspace", "press DownArrow", "wait 0.5", "press Return", "wait 1");
			Assert.Contains("Rows/Preset/Value: +", screen);
			Assert.Equal("+", Options.CurrentCustomOptions.Label);
		}

		[Fact]
		public void RenamedPresetTakesItsHighScoresAlong()
		{
			string folder = WithHero();
			string key = GameManager.PlayerCount.ToString();
			HighScoreManager.HighScoreEntry entry = new HighScoreManager.HighScoreEntry(500, 2, new[] { "P1" }, "hero", new MechClass[1]);
			Singleton<HighScoreManager>.Instance.AllHighScores["hero" + key] = new List<HighScoreManager.HighScoreEntry> { entry };

			Assert.Contains("Rows/Preset/Value: heroic", Type(SaveAs("ic")));
			Assert.Equal("heroic", Options.CurrentCustomOptions.Label);
			Assert.False(Singleton<HighScoreManager>.Instance.AllHighScores.ContainsKey("hero" + key));
			Assert.Same(entry, Singleton<HighScoreManager>.Instance.AllHighScores["heroic" + key].Single());
			Assert.Equal("heroic", entry.OptionPreset);
			UnityPlayer.Quit();

			Start(folder);
			Play.Type("wait 1");
			Assert.Equal("heroic", Options.CustomOptionsList.Last().Label);
			Assert.Equal(500, Singleton<HighScoreManager>.Instance.AllHighScores["heroic" + key].Single().Score);
		}

		[Fact]
		public void DeletedPresetFallsBackToTheTemporaryOneAndLosesItsHighScores()
		{
			string folder = WithHero();
			string key = "hero" + GameManager.PlayerCount;
			Singleton<HighScoreManager>.Instance.AllHighScores[key] = new List<HighScoreManager.HighScoreEntry> { new HighScoreManager.HighScoreEntry(500, 2, new[] { "P1" }, "hero", new MechClass[1]) };

			Play.Type("press DownArrow", "press DownArrow", "press Return", "wait 1");
			Assert.Equal("DELETE PRESET: Are you sure you want to delete hero", Box());
			Play.Type("click Confirm", "wait 1");
			Assert.DoesNotContain(Options.CustomOptionsList, o => o.Label == "hero");
			Assert.Equal(0, Options.CurrentPresetIndex);
			Assert.False(Singleton<HighScoreManager>.Instance.AllHighScores.ContainsKey(key));
			Type(SaveAs("ze"), new[] { "press Return", "wait 1" });
			Assert.Contains(Options.CustomOptionsList, o => o.Label == "ze");
			UnityPlayer.Quit();

			Start(folder);
			Play.Type("wait 1");
			Assert.DoesNotContain(Options.CustomOptionsList, o => o.Label == "hero");
			Assert.False(Singleton<HighScoreManager>.Instance.AllHighScores.ContainsKey(key));
		}

		[Fact]
		public void DisplayPresetAndSingleOptionSetQualityAndAreKept()
		{
			string folder = Start();
			Play.Type(Tab(1));
			Assert.Contains("Rows/Preset/Value: High", Play.Type("press RightArrow"));
			Assert.Equal(4, QualitySettings.antiAliasing);
			string screen = Play.Type("press DownArrow", "press DownArrow", "press RightArrow");
			Assert.Contains("Rows/Preset/Value: Custom", screen);
			Assert.Contains("Rows/Antialiasing/Value: 8x", screen);
			Assert.Equal(8, QualitySettings.antiAliasing);
			Assert.Contains("Rows/Resolution/Value: 1600 x 900", Play.Type(Enumerable.Repeat("press DownArrow", 10).Concat(new[] { "press LeftArrow", "press Return" }).ToArray()));
			UnityPlayer.Quit();
			Assert.True(File.Exists(Saved(folder, "displayprefs.prf")));

			QualitySettings.antiAliasing = 0;
			Start(folder);
			Assert.Contains("1600x900 full screen", Play.Type("wait 1"));
			Assert.Equal(DisplayOptions.Preset.Custom, Options.CurrentDisplayOptions.GraphicsPreset);
			Assert.Equal(8, QualitySettings.antiAliasing);
		}

		[Fact]
		public void AudioSliderSetsTheLevelsAndIsKept()
		{
			string folder = Start();
			Play.Type(Tab(2));
			Assert.Contains("Rows/MasterVolume/Value: 90 %", Play.Type("press LeftArrow", "wait 0.5"));
			Assert.Equal(0.9f, Options.AudioOptions.MasterVolume, 3);
			Assert.Equal(0.9f, MasterAudio.MasterVolumeLevel, 3);
			Assert.Equal(0.9f, Singleton<AudioManager>.Instance.MusicController.PlaylistVolume, 3);
			UnityPlayer.Quit();
			Assert.True(File.Exists(Saved(folder, "audiooprefs.sav")));

			MasterAudio.MasterVolumeLevel = 1f;
			Start(folder);
			Play.Type("wait 1");
			Assert.Equal(0.9f, Options.AudioOptions.MasterVolume, 3);
			Assert.Equal(0.9f, MasterAudio.MasterVolumeLevel, 3);
		}

		[Fact]
		public void VibrationAndDamageNumbersAreKept()
		{
			string folder = Start();
			Play.Type(Tab(3));
			string screen = Play.Type("press RightArrow", "press DownArrow", "press RightArrow");
			Assert.Contains("Rows/ControllerVibration/Value: Off", screen);
			Assert.Contains("Rows/DamageNumbers/Value: Off", screen);
			UnityPlayer.Quit();
			Assert.True(File.Exists(Saved(folder, "preferences.prf")));

			Start(folder);
			Play.Type("wait 1");
			Assert.False(Options.GlobalPreferences.ControllerVibration);
			Assert.Equal(GlobalPrefs.DamageNumberType.Off, Options.GlobalPreferences.DamageNumbers);
		}
	}
}
