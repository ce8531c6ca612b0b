/*
 * Handles one pooled rail piece. Init places it on a grid cell, either on the ground or raised and
 * tilted so that Update plays a drop to flat, and the collider is only enabled once the piece has
 * settled. When the map reports an obstacle at its cell, it shows an obstacle material until the
 * map reports the cell clear. A coroutine hides the piece once it is more than 10 units behind the
 * Player-tagged object.
 */
using UnityEngine;
using System.Collections;

public class RailScript : MonoBehaviour
{
    Transform transf_Rail;
    Transform transf_Target;

    MeshRenderer railRenderer;

    MapGenerator sc_MapGenerator;

    public Material mat_Normal;
    public Material mat_Obstacle;

    public int railType;	// 1 = default, 2 = LF, 3 = LB, 4 = RB, 5 = RF, 6 = filler,

    Vector3 toRotation;
    float finalRotationY;
    float timer;

    int railZpos;
    int railXpos;

    bool finishedFallAnimation;

    public bool isPassed;

    // Use this for initialization
    public void Init(int xPos, int zPos, Vector3 fromRotation, Vector3 _toRotation, bool fallMotion, int type)
    {
        // Set reference for transforms
        transf_Rail = this.GetComponent<Transform>();
        railRenderer = this.GetComponent<MeshRenderer>();

        // Set rotation
        transf_Rail.eulerAngles = fromRotation;
        // Yaw stays at toRotation.y during the fall; finalRotationY is the yaw it snaps to at the
        // end.
        toRotation = _toRotation;
        finalRotationY = toRotation.y;

        // Set target for camera position base
        transf_Target = GameObject.FindWithTag("Player").GetComponent<Transform>();

        // Set reference for MapGenerator
        sc_MapGenerator = GameObject.FindWithTag("MapGenerator").GetComponent<MapGenerator>();

        // With fallMotion the piece starts at height 0.4 and timer 0, so Update plays the drop.
        // Without it, timer 1 makes Update snap the piece flat and enable the collider on its next
        // frame.
        if (fallMotion)
        {
            timer = 0;

            // Set initial position for falling down animation
            transf_Rail.position = new Vector3(xPos, 0.4f, zPos);
        }
        else
        {
            timer = 1;

            // Set final position without falling down animation
            transf_Rail.position = new Vector3(xPos, 0.1f, zPos);
        }
        
        railType = type;

        // Tag, material, collider and flags are reset here because pieces are reused from the
        // pool.
        this.gameObject.tag = "Rail";
        railRenderer.material = mat_Normal;
        // The collider stays off until the fall finishes in Update.
        this.GetComponent<Collider>().enabled = false;

        finishedFallAnimation = false;

        isPassed = false;

        railZpos = zPos;
        railXpos = xPos;

        // Activated before the coroutines start, since Unity cannot start a coroutine on an
        // inactive object.
        this.gameObject.SetActive(true);

        // Check Obstacle
        if (zPos > 0 && sc_MapGenerator.GetMapListNum(zPos, xPos) == (int)SpawnItem.Obstacle)
        {
            // Only cells with z above 0 are looked up, and the map is indexed by z before x.
            railRenderer.material = mat_Obstacle;
            StartCoroutine("CheckObstacle");
        }

        StartCoroutine("CheckPos");
    }

    void Update()
    {
        if (!finishedFallAnimation)
        {

            timer += Time.deltaTime;

            if (timer < 1)
            {
                // Lerp clamps t*2.5 to 1, so the height reaches 0.1 at timer 0.4; timer 0.2 gives
                // 0.25. The tilt eases toward 0 from its current angle on each frame.
                transf_Rail.position = new Vector3(transf_Rail.position.x, Mathf.Lerp(0.4f, 0.1f, timer*2.5f), transf_Rail.position.z);
                transf_Rail.eulerAngles = new Vector3(Mathf.LerpAngle(transf_Rail.eulerAngles.x, 0, timer), toRotation.y, 0);
            }
            else
            {
                transf_Rail.position = new Vector3(transf_Rail.position.x, 0.1f, transf_Rail.position.z);
                transf_Rail.eulerAngles = new Vector3(0, finalRotationY, 0);
                this.GetComponent<Collider>().enabled = true;

                finishedFallAnimation = true;
            }
        }

    }

    IEnumerator CheckPos()
    {
        // Waits 5 seconds before the first check, then checks once a second.
        yield return new WaitForSeconds(5);

        while (true)
        {
            if (transf_Rail.position.z < transf_Target.position.z - 10)
            {
                // Deactivating the piece also stops its coroutines until Init runs again.
                this.gameObject.SetActive(false);
            }

            yield return new WaitForSeconds(1);
        }
    }

    IEnumerator CheckObstacle()
    {
        while (true)
        {
            // Polls every 0.2 seconds until the cell reads NoObstacle, then restores the normal
            // material and stops.
            if (sc_MapGenerator.GetMapListNum(railZpos, railXpos) == (int)SpawnItem.NoObstacle)
            {
                railRenderer.material = mat_Normal;
                StopCoroutine("CheckObstacle");
            }

            yield return new WaitForSeconds(0.2f);
        }

    }

    /// <summary>
    /// Lets other code mark the piece as blocked; polling restores the normal material when the
    /// cell clears.
    /// </summary>
    public void RailOnObstacle(){
        railRenderer.material = mat_Obstacle;
        StartCoroutine("CheckObstacle");
    }
}
