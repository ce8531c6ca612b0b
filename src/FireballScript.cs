/*
 * Moves a pooled fireball straight along its own forward axis at 2 units per second, stopping and
 * deactivating it after five seconds or on touching a Player, Props or Chest object; Init resets
 * position, rotation and timer for each reuse.
 */
using UnityEngine;

public class FireballScript : MonoBehaviour
{
    Transform transf_Firebal;
    ParticleSystem prtcl_Fireball;

    float speed = 2.0f;
    float lifeTime = 5.0f;

    public void Init(Vector3 pos, Quaternion rotation)
    {
        transf_Firebal = GetComponent<Transform>();
        prtcl_Fireball = GetComponent<ParticleSystem>();

        transf_Firebal.position = pos;
        transf_Firebal.rotation = rotation;

        lifeTime = 5.0f;

        gameObject.SetActive(true);
        prtcl_Fireball.Play();
    }

    void Update()
    {
        lifeTime -= Time.deltaTime;

        if (lifeTime < 0.0f)
        {
            prtcl_Fireball.Stop();
            gameObject.SetActive(false);
        }

        // Translate works in local space by default, so the direction comes from the rotation
        // given to Init.
        transf_Firebal.Translate(Vector3.forward * speed * Time.deltaTime);

    }

    void OnCollisionEnter(Collision col)
    {
        if(col.gameObject.tag == "Player" || col.gameObject.tag == "Props" || col.gameObject.tag == "Chest")
        {
            prtcl_Fireball.Stop();
            gameObject.SetActive(false);
        }
    }
}
