/*
 * Deactivates its own GameObject when HideText is called.
 */
using UnityEngine;
using DG.Tweening;

public class StageNameScript : MonoBehaviour {
	
    public void HideText(){
        gameObject.SetActive(false);
    }
}
