/*
 * Checks the Main scene's clouds, decorations, water, light, fog, sorting and camera, and the
 * FooCamera scene's orbit. Each test starts a scene through Main or Start, lets the Host advance
 * game time with Wait, then compares transforms, component fields and RenderSettings with expected
 * values, several of which are formulas of Time.time. Tests that start twice call Dispose in
 * between, which deletes the saved-data folder and checks for script errors before the next start
 * writes its own prefs.
 */
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Xunit;

namespace Game.Tests
{
	/// The Main scene's scenery and its camera, and the FooCamera scene (issue 13, jobs 3 and 4).
	public class SceneryTests : MainSession
	{
		[Fact]
		public void Scenery_CloudsDecorationsWaterLightFogAndSorting()
		{
			Main();
			host.Wait(5);
			// t is read straight after the wait so the water and light expectations below use the
			// same time; at t = 6 the light should be (30 - 6) / 30 * 4 = 3.2.
			float t = Time.time;
			var clouds = Shell.Find<CloudGenerator>();
			// On the grass stage only the 10 ground clouds may be active; all 20 sky clouds must
			// stay off.
			Assert.Equal((10, 20), (clouds.list_Clouds.Count, clouds.list_Cloud_forSky.Count));
			Assert.Contains(clouds.list_Clouds, c => c.gameObject.activeSelf);
			Assert.All(clouds.list_Clouds.Concat(Shell.Find<CloudsManager>().list_Clouds).Where(c => c.gameObject.activeSelf),
				c => Assert.Equal(3f, c.transform.position.y));
			Assert.All(Shell.Find<CloudsManager>().list_Clouds, c => Assert.True(c.gameObject.activeSelf));
			Assert.DoesNotContain(clouds.list_Cloud_forSky, c => c.gameObject.activeSelf);
			// Decorations stand on the ground tiles, within 0.3 of the cell's middle.
			var tiles = Live<FieldScript>();
			var decos = Live<DecorationScript>();
			Assert.NotEmpty(decos);
			Assert.All(decos, d =>
			{
				Vector3 p = d.transform.position;
				Assert.Equal(0.046f, p.y, 3);
				// A decoration passes if any tile is within 0.3 on both x and z, a square rather
				// than a circle.
				Assert.Contains(tiles, g => Mathf.Abs(g.transform.position.x - p.x) <= 0.3f && Mathf.Abs(g.transform.position.z - p.z) <= 0.3f);
			});
			// The water bobs 0.5 * sin(t / 4) around -1, so it stays between -1.5 and -0.5.
			Assert.Equal((Mathf.Sin(t / 4f) - 2f) * 0.5f, GameObject.Find("Water").transform.position.y, 4);
			Assert.Equal((30f - t) / 30f * 4f, GameObject.Find("StartLight").GetComponent<Light>().intensity, 3);
			Assert.True(RenderSettings.fog);
			Assert.Equal((10f, 14f), (RenderSettings.fogStartDistance, RenderSettings.fogEndDistance));
			Assert.Equal(Shell.Find<StageManager>().color_GrassFog, RenderSettings.fogColor);
			Assert.All(Live<ItemRailScript>(), r =>
			{
				var count = r.GetComponentInChildren<TextMesh>().GetComponent<Renderer>();
				Assert.Equal(("Front", 10), (count.sortingLayerName, count.sortingOrder));
			});
		}

		[Fact]
		public void StageManager_SetsFogWeatherWaveAndSkyClouds()
		{
			Main();
			var sm = Shell.Find<StageManager>();
			host.Run("click StageManager.SetNextStage Lava 35");
			Assert.Equal(sm.color_LavaFog, RenderSettings.fogColor);
			Assert.True(sm.prtcl_Spark.isPlaying);
			Assert.True(sm.wave_Lava.activeSelf);
			Assert.Equal(new Vector3(0, -0.5f, 18), sm.wave_Lava.transform.position);
			// Each SetNextStage call replaces the previous weather, so switching to Sky must stop
			// the lava sparks and hide the lava wave.
			host.Run("click StageManager.SetNextStage Sky 55");
			Assert.False(sm.prtcl_Spark.isPlaying);
			Assert.False(sm.wave_Lava.activeSelf);
			Assert.Equal(sm.color_SkyFog, RenderSettings.fogColor);
			Assert.Equal((9f, 12f), (RenderSettings.fogStartDistance, RenderSettings.fogEndDistance));
			Assert.True(sm.prtcl_Fog.isPlaying);
			// The sky's flat clouds pass by, in the fog, below the track.
			host.Wait(4);
			var sky = Shell.Find<CloudGenerator>().list_Cloud_forSky.Where(c => c.gameObject.activeSelf).ToList();
			Assert.NotEmpty(sky);
			Assert.All(sky, c => Assert.InRange(c.transform.position.y, -1.5f, 1f));
			// The second Main must start from the lowBatteryState pref alone.
			Dispose();
			// Low-battery mode: no shadow, bloom or fog, and no weather.
			Main("lowBatteryState=1");
			Assert.Equal(LightShadows.None, GameObject.Find("Directional Light").GetComponent<Light>().shadows);
			Assert.False(Camera.main.GetComponent<Bloom>().enabled);
			Assert.False(RenderSettings.fog);
			host.Run("click StageManager.SetNextStage Swamp 35");
			// In low-battery mode the swamp's fog colour is still set, but its rain must not play.
			Assert.False(Shell.Find<StageManager>().prtcl_Rain.isPlaying);
			Assert.Equal(Shell.Find<StageManager>().color_SwampFog, RenderSettings.fogColor);
		}

		[Fact]
		public void Camera_FollowsTheCartAndShakes()
		{
			Main();
			var cam = Camera.main.transform;
			// Until the cart passes z 0 the camera keeps its place.
			Assert.Equal(new Vector3(0, 5, -1.75f), cam.position);
			new Driver(host).Ride(8);
			Vector3 cart = Cart.transform.position;
			// The camera follows the cart at a fifth of its sideways offset, so a cart at x 1 puts
			// it near 0.2. On z it sits 1.75 behind, with 0.2 of lag allowed.
			Assert.InRange(cam.position.x, cart.x / 5f - 0.1f, cart.x / 5f + 0.1f);
			Assert.Equal(5f, cam.position.y, 3);
			Assert.InRange(cam.position.z, cart.z - 1.75f - 0.2f, cart.z - 1.75f + 0.05f);
			// A dead cart stops the camera; a shake moves it about and puts it back.
			for (int i = 0; i < 100 && Cart.enabled; i++) host.Wait(0.1f);
			host.Wait(0.5f);
			Vector3 rest = cam.position;
			host.Run("click CameraController.ShakeScreen 0.3");
			host.Wait(0.1f);
			float off = Vector3.Distance(rest, cam.position);
			// A shake of 0.3 may move the camera by up to 1.8 times that strength, and after 0.5 s
			// it must be back within 1e-4.
			Assert.InRange(off, 0.01f, 0.3f * 1.8f);
			host.Wait(0.4f);
			Assert.True(Vector3.Distance(rest, cam.position) < 1e-4f);
		}

		[Fact]
		public void FooCamera_OrbitsItsTargetAndShowsItsWiggleSettings()
		{
			Start("FooCamera");
			var foo = Shell.Find<FooCamera>();
			foo.targetTransform.position = new Vector3(4, 0.5f, -2);
			host.Wait(3);
			Assert.Equal(new[] { 0.5f, 10f, 1f, 1f, 1f }, new[] { foo.InputWiggleDuration, foo.InputWiggleCount, foo.InputWiggleRangeX, foo.InputWiggleRangeY, foo.InputWiggleRangeZ }.Select(s => s.value));
			float t = Time.time;
			Vector3 p = foo.transform.position - foo.targetTransform.position;
			// The camera circles at a flat radius of 10, with height 3 * sin(0.5t), turning 30° a
			// second; at t = 3 the angle is 90°.
			Assert.Equal(10f, new Vector3(p.x, 0, p.z).magnitude, 3);
			Assert.Equal(3f * Mathf.Sin(0.5f * t), p.y, 3);
			// Both angles are wrapped into 0 to 360 so that a completed turn still compares equal.
			Assert.Equal(Mathf.Repeat(30f * t, 360f), Mathf.Repeat(Mathf.Atan2(p.x, p.z) * Mathf.Rad2Deg, 360f), 1);
			Vector3 look = (-p).normalized;
			Assert.True(Vector3.Distance(look, foo.transform.forward) < 1e-3f);
		}
	}
}
