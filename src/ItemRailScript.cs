/*
 * Runs a pooled rail pickup that spins in place and shows how many rails it grants. ItemGenerator
 * calls Init, which activates the pickup, rolls its count and returns it. Touching the player, or
 * falling more than eight units behind, ends in Delete, which writes 1 to the map cell and
 * deactivates the object back into the pool.
 */
using UnityEngine;
using System.Collections;

public class ItemRailScript : MonoBehaviour {
    private Transform transf_ItemRail;
    private TextMesh txmesh_RailCount;
    private Transform transf_Target;
    private int railCount;
    private float rotateTimer;
    private int[] array_rails = new int[12]{10,15,15,15,20,20,20,20,20,25,25,30};
    private float rotateSpeed = 90;

    public int Init(Vector3 pos, int fixCount){
        transf_ItemRail = GetComponent<Transform>();
        transf_ItemRail.position = new Vector3(pos.x, 0.5f, pos.z); 
        transf_Target = GameObject.FindWithTag ("Player").GetComponent<Transform>();

        gameObject.SetActive(true);//こいつで発生させてる(map Generator)
        txmesh_RailCount = GetComponentInChildren<TextMesh> ();
        // Draws 10 to 30, with 20 the most likely at 5 of 12 entries; fixCount is ItemGenerator's
        // railFix, which is 0 or 10.
        railCount = array_rails [Random.Range (0, array_rails.Length)];
        railCount += fixCount;
        txmesh_RailCount.text = railCount.ToString ();
        rotateTimer = 0;
        StartCoroutine("CheckPos");

        return railCount;
    }

    void Update() {
        rotateTimer += Time.deltaTime;
        // The angle is recomputed from elapsed time rather than added to, which keeps x at 270
        // while spinning 90 degrees per second about y.
        transf_ItemRail.eulerAngles = new Vector3(270, rotateTimer * rotateSpeed, 0);
    }

    IEnumerator CheckPos(){
        yield return new WaitForSeconds (5.0f);

        while (true) {
            // Checked once per second after a five-second delay.
            if (transf_Target.position.z - 8 > transf_ItemRail.position.z) {
                Delete ();
            }
            yield return new WaitForSeconds (1.0f);
        }
    }

    void OnTriggerEnter (Collider col) {
        if (col.tag == "Player") {
            GameObject.FindWithTag("Audio").GetComponent<AudioManager> ().PlaySE ("GetItem");
            GameObject.FindWithTag ("RailCounter").GetComponent<RailCounterScript>().UpdateRail_UI (railCount);

            // The map cell is addressed by the rounded z and x of the pickup.
            GameObject.FindWithTag ("MapGenerator").GetComponent<MapGenerator> ().SetMapListNum (Mathf.RoundToInt (transf_ItemRail.position.z),Mathf.RoundToInt (transf_ItemRail.position.x), 1);
            Delete ();
        }
    }

    private void Delete(){
        GameObject.FindWithTag ("MapGenerator").GetComponent<MapGenerator> ().SetMapListNum (Mathf.RoundToInt (transf_ItemRail.position.z),Mathf.RoundToInt (transf_ItemRail.position.x), 1);
        gameObject.SetActive (false);
    }
}
