/*
 * Drives one pooled enemy bullet through two phases. While charging, Init grows it from scale 0.01
 * to 0.3 over two seconds, and Update pins it to the charge point. Fire starts flight: the bullet
 * moves forward until it hits a prop or chest, then falls. It deactivates on hitting the player or
 * after three seconds of flight.
 */
using UnityEngine;

public class EnemyBulletScript : MonoBehaviour
{
    private Transform transf_EnemyBullet;
    private Transform transf_ChargePos;

    private LayerMask defaulLayer;
    private LayerMask usedLayer;

    private float bulletLife = 3f;
    private float bulletSpeed = 4f;

    public bool shoot;
    private bool move;

    /// <summary>
    /// Resets every per-shot field, so a pooled bullet can be reused. The collider is switched off
    /// here; Fire turns it on when charging ends.
    /// </summary>
    public GameObject Init(Transform _ChargePos)
    {
        transf_EnemyBullet = GetComponent<Transform>();
        transf_ChargePos = _ChargePos;

        defaulLayer = LayerMask.NameToLayer("EnemyBullet");
        usedLayer = LayerMask.NameToLayer("UsedBullet");

        transf_EnemyBullet.localScale = new Vector3(0.01f, 0.01f, 0.01f);

        bulletLife = 3f;
        shoot = false;
        move = true;

        gameObject.layer = defaulLayer;
        transf_EnemyBullet.GetComponent<Collider>().enabled = false;
        GetComponent<Rigidbody>().velocity = Vector3.zero;
        gameObject.SetActive(true);

        iTween.ValueTo(gameObject,
            iTween.Hash(
                "from", 0.01f,
                "to", 0.3f,
                "time", 2f,
                "onupdate", "ChargeBullet",
                "oncomplete", "Fire"
                ));

        return gameObject;
    }

    /// <summary>
    /// iTween calls ChargeBullet and Fire by the string names given in Init, so renaming either
    /// method means changing that hash too.
    /// </summary>
    void ChargeBullet(float scale)
    {
        transf_EnemyBullet.localScale = new Vector3(scale, scale, scale);
    }

    void Fire()
    {
        transf_EnemyBullet.parent = null;
        transf_EnemyBullet.GetComponent<Collider>().enabled = true;

        shoot = true;
    }

    void Update()
    {
        if (shoot)
        {
            if (move)
            {
                // Translate works on the bullet's own axes by default, so it flies along its
                // facing at 4 units per second.
                transf_EnemyBullet.Translate(Vector3.forward * bulletSpeed * Time.deltaTime);
            }

            else
            {
                // Adds 9.8 × deltaTime of downward speed each frame, which gives roughly 9.8
                // units/s² of gravity applied by hand.
                GetComponent<Rigidbody>().AddForce(Vector3.up * -9.8f * Time.deltaTime, ForceMode.VelocityChange);
            }
            // The countdown runs only after firing, so the two charge seconds don't use up the
            // three-second life.
            bulletLife -= Time.deltaTime;

            if (bulletLife < 0)
            {
                gameObject.SetActive(false);
            }
        }

        else
        {
            transf_EnemyBullet.position = transf_ChargePos.position;
            transf_EnemyBullet.eulerAngles = transf_ChargePos.eulerAngles;
        }
    }

    void OnCollisionEnter(Collision col)
    {
        if (col.gameObject.tag == "Player")
        {
            gameObject.SetActive(false);
        }

        else if (col.gameObject.tag == "Props" || col.gameObject.tag == "Chest")
        {
            gameObject.layer = usedLayer;
            move = false;
        }
    }

    public void SetFalse()
    {
        // Only a bullet that is still charging is cancelled. Removing the iTween component stops
        // Fire from ever running; a bullet already fired is left to expire on its own.
        if (!shoot)
        {
            if (gameObject.GetComponent<iTween>() != null)
            {
                Destroy(gameObject.GetComponent<iTween>());
            }

            gameObject.SetActive(false);
        }
    }
}
