/*
 * Changes the scene's environment when the stage switches. The outgoing stage's weather particles
 * and wave object are turned off, then fog colour, weather and a repositioned wave are set up for
 * the incoming stage. stageName holds the current stage, starting at "Grass", and fixWavePos
 * accumulates every stageChangePos passed in, so each new wave sits further along z. Start sets
 * the default fog range and, in low-battery mode, drops shadows, bloom and fog; weather particles
 * are then not started either.
 */
using UnityEngine;

using UnityStandardAssets.ImageEffects;

public class StageManager : MonoBehaviour {
	
	public Light dLight;
	public CloudGenerator sc_CloudGenerator;
	
	public GameObject wave_Water;
	public GameObject wave_Lava;
	public GameObject wave_Swamp;
	public GameObject wave_Snow;
	public GameObject wave_Sand;
	
	public Color color_GrassFog;
	public Color color_LavaFog;
	public Color color_SwampFog;
	public Color color_SnowFog;
	public Color color_SandFog;
	public Color color_SkyFog;
	
	public ParticleSystem prtcl_Rain;
    public ParticleSystem prtcl_Spark;
    public ParticleSystem prtcl_Snow;
    public ParticleSystem prtcl_Fog;
    
    string stageName = "Grass";
	private int fixWavePos;
    bool isLowBatteryMode;
	
	void Start () {
		RenderSettings.fogStartDistance = 10;
		RenderSettings.fogEndDistance = 14;
        
        // Any nonzero lowBatteryState counts as low-battery mode.
        isLowBatteryMode = (GameManager.instance.lowBatteryState == 0) ? false : true;
        if (isLowBatteryMode) {
            dLight.shadows = LightShadows.None;
            Camera.main.GetComponent<Bloom>().enabled = false;
            RenderSettings.fog = false;
        }
    }
	
	public void SetNextStage(string new_StageName, int stageChangePos){
		// Clear removes particles already emitted, so the old weather vanishes at once instead of
		// fading out.
		if (stageName == "Lava") {
            prtcl_Spark.Stop();
            prtcl_Spark.Clear();
        }else if (stageName == "Snow") {
            prtcl_Snow.Stop();
            prtcl_Snow.Clear();
        }else if (stageName == "Swamp") {
            prtcl_Rain.Stop();
            prtcl_Rain.Clear();
        }
        
        switch (stageName)
		{
			case "Grass":
				wave_Water.SetActive(false);
				break;
			case "Lava":
				wave_Lava.SetActive(false);
				break;
			case "Swamp":
				wave_Swamp.SetActive(false);
				break;
			case "Snow":
				wave_Snow.SetActive(false);
				break;
			case "Sand":
				wave_Sand.SetActive(false);
				break;
		}
		
		stageName = new_StageName;
		switch (stageName)
		{
			case "Grass":
				RenderSettings.fogColor = color_GrassFog;
				break;
			case "Lava":
				RenderSettings.fogColor = color_LavaFog;
				if (!isLowBatteryMode) prtcl_Spark.Play();
                break;
			case "Swamp":
				RenderSettings.fogColor = color_SwampFog;
				if (!isLowBatteryMode) prtcl_Rain.Play();
                break;
			case "Snow":
				RenderSettings.fogColor = color_SnowFog;
				if (!isLowBatteryMode) prtcl_Snow.Play();
                break;
			case "Sand":
				RenderSettings.fogColor = color_SandFog;
				break;
			// Sky changes the cloud mode and uses a closer fog range than Start's 10 to 14; it has
			// no wave object in either wave switch.
			case "Sky":
				sc_CloudGenerator.ChangeCloudMode();
				
				RenderSettings.fogStartDistance = 9;
				RenderSettings.fogEndDistance = 12;
				RenderSettings.fogColor = color_SkyFog;
				
				prtcl_Fog.Play();
				break;
		};
		switch (stageName)
		{
			case "Grass":
				// Integer division sets z to fixWavePos plus the upper half of stageChangePos:
				// with 21 and a fixWavePos of 40, this gives 21 - 10 + 40 = 51.
				wave_Water.transform.position = new Vector3(0, -0.5f, (stageChangePos - stageChangePos/2) + fixWavePos);
				wave_Water.SetActive(true);
				break;
			case "Lava":
				wave_Lava.transform.position = new Vector3(0, -0.5f, (stageChangePos - stageChangePos/2) + fixWavePos);
				wave_Lava.SetActive(true);
				break;
			case "Swamp":
				wave_Swamp.transform.position = new Vector3(0, -0.5f, (stageChangePos - stageChangePos/2) + fixWavePos);
				wave_Swamp.SetActive(true);
				break;
			case "Snow":
				wave_Snow.transform.position = new Vector3(0, -0.5f, (stageChangePos - stageChangePos/2) + fixWavePos);
				wave_Snow.SetActive(true);
				break;
			case "Sand":
				wave_Sand.transform.position = new Vector3(0, -0.5f, (stageChangePos - stageChangePos/2) + fixWavePos);
				wave_Sand.SetActive(true);
				break;
		}
		// Runs for every stage, including Sky, so the offset keeps growing.
		fixWavePos += stageChangePos;
	}
}
