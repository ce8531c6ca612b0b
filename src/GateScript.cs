using UnityEngine;

/// <summary>
/// The gate particles at the end of each stage's bridge (MapGenerator's prtcl_Gate). SetGate tints
/// the gate's renderers with the colour of the stage named, and MapGenerator plays it afterwards.
/// </summary>
public class GateScript : MonoBehaviour {

	// ステージごとのゲートの色
	public Color color_Grass = new Color (0.4f, 1.0f, 0.4f, 1.0f);
	public Color color_Sand = new Color (1.0f, 0.9f, 0.5f, 1.0f);
	public Color color_Snow = new Color (0.8f, 0.95f, 1.0f, 1.0f);
	public Color color_Swamp = new Color (0.7f, 0.4f, 0.9f, 1.0f);
	public Color color_Lava = new Color (1.0f, 0.4f, 0.2f, 1.0f);
	public Color color_Sky = new Color (0.5f, 0.8f, 1.0f, 1.0f);

	/// <summary>
	/// Takes one of MapGenerator's stage names. An unknown name leaves the colour as it was.
	/// </summary>
	public void SetGate (string stageName) {
		Color color;
		switch (stageName) {
		case "Grass":
			color = color_Grass;
			break;
		case "Sand":
			color = color_Sand;
			break;
		case "Snow":
			color = color_Snow;
			break;
		case "Swamp":
			color = color_Swamp;
			break;
		case "Lava":
			color = color_Lava;
			break;
		case "Sky":
			color = color_Sky;
			break;
		default:
			return;
		}

		foreach (Renderer r in GetComponentsInChildren<Renderer> ()) {
			r.material.color = color;
		}
	}

	/// <summary>
	/// The cart reaching the gate starts the next stage (nothing else calls GenerateNextStage); the
	/// gate carries a trigger collider for it.
	/// </summary>
	void OnTriggerEnter (Collider col) {
		if (col.tag == "Player") {
			GameObject.FindWithTag ("MapGenerator").GetComponent<MapGenerator> ().GenerateNextStage ();
		}
	}
}
