/*
 * Gives the attached sprite's material a random opaque colour, then waits 1 to 5 seconds and picks
 * again, for as long as the coroutine runs.
 */
using UnityEngine;
using System.Collections;

public class TitleColorPanelScript : MonoBehaviour {

    SpriteRenderer renderer_Panel;

	// Use this for initialization
	void Start () {
        renderer_Panel = GetComponent<SpriteRenderer>();
        StartCoroutine("ChangeColor");
	}
    
    IEnumerator ChangeColor() {
        while (true) {
            renderer_Panel.material.color = new Color(Random.Range(0f, 1f), Random.Range(0f, 1f), Random.Range(0f, 1f), 1.0f);
            yield return new WaitForSeconds(Random.Range(1.0f, 5f));
        }
    }
}
