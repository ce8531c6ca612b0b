/*
 * Places a pooled ground tile and retires it once the player has moved on. Init tags tiles at z 0
 * or less as Ground_Occupied and farther ones as Ground_Nothing. CheckPos waits five seconds, then
 * checks each second and deactivates the tile once it lies more than 10 units behind the player in
 * z.
 */
using UnityEngine;
using System.Collections;

public class FieldScript : MonoBehaviour {

    Transform transf_Field;
    Transform transf_Target;

    public void Init(Vector3 pos)
    {
        transf_Field = GetComponent<Transform>();
        transf_Target = GameObject.FindWithTag("Player").GetComponent<Transform>();

        transf_Field.position = pos;

        if(pos.z <= 0.0f)
        {
            gameObject.tag = "Ground_Occupied";
        }
        else
        {
            gameObject.tag = "Ground_Nothing";
        }
        
        gameObject.SetActive(true);

        StartCoroutine("CheckPos");
    }

    IEnumerator CheckPos()
    {
        yield return new WaitForSeconds(5.0f);

        for(;;)
        {
            if(transf_Field.position.z < transf_Target.position.z - 10.0f)
            {
                gameObject.SetActive(false);
            }

            yield return new WaitForSeconds(1.0f);

        }
    }
}
