/*
 * Drives AudioManager and the Title scene's scenery through the Session host and checks what they
 * produce. The music test carries one AudioManager from the character-select scene through Title
 * and into Main, so fading, pausing and muting are all checked on the same sources. The effects
 * test reads the names that each source has recorded in oneShots. The scenery test samples the
 * Title scene once a second for twelve seconds.
 */
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// AudioManager's music and sound effects, and the title's scenery, through Host's scenes.
	public class SoundTests : Session
	{
		static AudioManager Audio => AudioManager.instance;

		[Fact]
		public void Music_FollowsTheScenes_FadesOut_PausesWithTheGame_MuteIsSaved()
		{
			Start("SelectCharacter");
			// The select scene has no music clip until the select button leads into Title.
			Assert.Null(Audio.source_BGM.clip);
			host.Click("SelectCharacterScript.OnSelectButton");
			host.Wait(0.6f);
			Assert.Equal("TitleBGM", Audio.source_BGM.clip.name);

			// Halfway through the fade (0.6 s) the volume is between 0.4 and 0.6. At 1.4 s the
			// music has stopped and the volume is reset to 0.9.
			host.Click("AudioManager.ControllBGM", "FadeOut");
			host.Wait(0.6f);
			Assert.InRange(Audio.source_BGM.volume, 0.4f, 0.6f);
			host.Wait(0.8f);
			Assert.False(Audio.source_BGM.isPlaying);
			Assert.Equal(0.9f, Audio.source_BGM.volume, 3);

			Start("Main");
			Assert.Equal("MainBGM", Audio.source_BGM.clip.name);
			Shell.Find<UIScript>().OnPause();
			Assert.False(Audio.source_BGM.isPlaying);
			Shell.Find<UIScript>().OnPause();
			Assert.True(Audio.source_BGM.isPlaying);
			// In Main, after a pause and a resume, the same fade request is expected to leave the
			// music playing 1.4 s later.
			host.Click("AudioManager.ControllBGM", "FadeOut");
			host.Wait(1.4f);
			Assert.True(Audio.source_BGM.isPlaying);

			host.Click("AudioManager.MuteSetting", "1");
			Assert.True(new[] { Audio.source_BGM, Audio.source_SE, Audio.source_Rail, Audio.source_Charge }.All(s => s.mute));
			Assert.Equal(1, PlayerPrefs.GetInt("MuteState"));
		}

		[Fact]
		public void SoundEffects_PlayByName_OnTheirSources()
		{
			Start("Title");
			var se = Audio.source_SE;
			host.Click("AudioManager.PlaySE", "Destroyed");
			// A repeat within the window plays at 0.36, which is 0.6 × 0.6. After 1.1 s a third
			// play is back at the full 0.6.
			Assert.Equal(0.6f, se.volume, 3);
			host.Click("AudioManager.PlaySE", "Destroyed");
			Assert.Equal(0.36f, se.volume, 3);
			host.Wait(1.1f);
			host.Click("AudioManager.PlaySE", "Destroyed");
			Assert.Equal(0.6f, se.volume, 3);
			host.Click("AudioManager.PlaySE_Volume", "Charged", "0.2");
			Assert.Equal(0.4f, se.volume, 3);
			host.Click("AudioManager.PlaySE", "LayRail");
			// LayRail is recorded on the rail source and not on the effect source.
			Assert.Equal(new[] { "Destroyed", "Destroyed", "Destroyed", "Charged" }, se.oneShots);
			Assert.Equal(new[] { "LayRail" }, Audio.source_Rail.oneShots);

			host.Click("AudioManager.SE_Charge", "true", "1.33");
			Assert.Equal(2f, Audio.source_Charge.pitch, 2);
			Assert.True(Audio.source_Charge.isPlaying);
			host.Click("AudioManager.SE_Charge", "false", "1.33");
			Assert.False(Audio.source_Charge.isPlaying);

			// An unknown name is logged as an error line that starts with that name.
			host.Click("AudioManager.PlaySE", "NoSuchSound");
			Assert.Contains(host.log, l => l.StartsWith("ERROR: NoSuchSound"));
		}

		[Fact]
		public void TitleScenery_RailStrip_BackgroundObjects_ColourPanel_TurningAndSliding()
		{
			Start("Title");
			var rails = Shell.Find<TitleScript>().list_Rail;
			var bg = Shell.Find<TitleBGObjects>().list_BGObjects;
			var panel = Shell.Find<TitleColorPanelScript>().GetComponent<SpriteRenderer>();
			var turn = Shell.Find<RotateObject>().transform;
			Color first = panel.material.color;
			var seen = new System.Collections.Generic.HashSet<GameObject>();
			int most = 0;
			for (int i = 0; i < 12; i++)
			{
				host.Wait(1f);
				most = Mathf.Max(most, bg.Count(g => g.activeSelf));
				seen.UnionWith(bg.Where(g => g.activeSelf));
				// Sorted by x, the rail strip must end at or before x = 3 and its pieces must be
				// exactly 1 apart.
				var xs = rails.Select(r => r.transform.position.x).OrderBy(x => x).ToList();
				Assert.True(xs.Last() <= 3f);
				Assert.All(xs.Skip(1).Zip(xs, (b, a) => b - a), d => Assert.Equal(1f, d, 3));
			}
			Assert.True(most >= 2);
			Assert.Contains(seen, g => !g.activeSelf);
			Assert.True(bg.Any(g => g.GetComponent<Rigidbody>().velocity.x > 0f));
			Assert.NotEqual(first, panel.material.color);
			// At about 12 s the turning object is near 84°, well below the 360° wrap of
			// eulerAngles. The sliding object ping-pongs in x from -7 to 7, so at t = 12
			// PingPong(24, 14) gives 4 and x is -3.
			Assert.Equal(7f * Time.time, turn.eulerAngles.y, 0);
			Assert.Equal(Mathf.PingPong(Time.time * 2, 14) - 7, Shell.Find<TranslateObject>().transform.position.x, 3);
		}
	}
}
