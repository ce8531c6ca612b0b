/*
 * Recycles a fixed pool of background objects. After a 3 to 6 second delay, one inactive object is
 * launched from near this spawner every 0.5 to 5 seconds and deactivated 5 seconds later, so it
 * can be picked again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TitleBGObjects : MonoBehaviour {

    public List<GameObject> list_BGObjects;

    Transform transf_Spawner;
    GameObject obj;

	// Use this for initialization
	void Start () {
        transf_Spawner = GetComponent<Transform>();
        StartCoroutine("SpawnBGObject");
    }
    
    IEnumerator SpawnBGObject() {
        yield return new WaitForSeconds(Random.Range(3f, 6f));
        
        while (true) {
            Spawn();
            yield return new WaitForSeconds(Random.Range(0.5f, 5f));
        }
    }

    void Spawn() {
        // Random draws repeat until an inactive object comes up.
        do {
            obj = list_BGObjects[Random.Range(0, list_BGObjects.Count)];
        } while (obj.activeSelf);

        obj.transform.position = transf_Spawner.position + new Vector3(0f, Random.Range(-8.0f, 3.5f), Random.Range(-1.2f, 0.5f));
        obj.transform.rotation = Random.rotation;
        obj.SetActive(true);
        // The force along +x ranges from 100 to 300.
        obj.GetComponent<Rigidbody>().AddForce(Vector3.right * 10f * Random.Range(10f, 30f));

        StartCoroutine("HideObject", obj);
    }

    IEnumerator HideObject(GameObject targetObj) {
        yield return new WaitForSeconds(5);
        targetObj.SetActive(false);
    }
}
