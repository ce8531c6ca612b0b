/*
 * Tutorial rail piece with the same placement, fall animation and obstacle tint as the main rail,
 * but with no coroutine that hides it when it falls behind and no passed flag. Init places and
 * activates it, Update plays the drop and then enables the collider, and CheckObstacle polls the
 * map until the piece's cell is clear.
 */
using UnityEngine;
using System.Collections;

public class RailScript_Tutorial : MonoBehaviour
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

    /// <summary>
    /// Starts true so that Update does nothing before the first Init.
    /// </summary>
    bool finishedFallAnimation = true;

    // Use this for initialization
    void Start()
    {
    }

    public void Init(int xPos, int zPos, Vector3 fromRotation, Vector3 _toRotation, bool fallMotion, int type)
    {
        // Set reference for transforms
        transf_Rail = this.GetComponent<Transform>();
        railRenderer = this.GetComponent<MeshRenderer>();

        // Set rotation
        transf_Rail.eulerAngles = fromRotation;
        toRotation = _toRotation;
        finalRotationY = toRotation.y;

        // Set target for camera position base
        transf_Target = GameObject.FindWithTag("Player").GetComponent<Transform>();

        // Set reference for MapGenerator
        sc_MapGenerator = GameObject.FindWithTag("MapGenerator").GetComponent<MapGenerator>();

        // Fall: height 0.4 and timer 0. No fall: height 0.1 and timer 1, so the next Update snaps
        // the piece flat and turns the collider on.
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

        // Tag, material and collider are reset on every reuse from the pool.
        this.gameObject.tag = "Rail";
        railRenderer.material = mat_Normal;
        this.GetComponent<Collider>().enabled = false;

        finishedFallAnimation = false;

        railZpos = zPos;
        railXpos = xPos;

        // The object must be active before StartCoroutine below can run.
        this.gameObject.SetActive(true);

        // Check Obstacle
        if (zPos > 0 && sc_MapGenerator.GetMapListNum(zPos, xPos) == (int)SpawnItem.Obstacle)
        {
            // Only cells with z above 0 are checked, and GetMapListNum takes z before x.
            railRenderer.material = mat_Obstacle;
            StartCoroutine("CheckObstacle");
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (!finishedFallAnimation)
        {

            timer += Time.deltaTime;

            if (timer < 1)
            {
                // Lerp clamps, so the drop ends at 0.1 once timer reaches 0.4; at timer 0.1 the
                // height is 0.325.
                transf_Rail.position = new Vector3(transf_Rail.position.x, Mathf.Lerp(0.4f, 0.1f, timer*2.5f), transf_Rail.position.z);

                transf_Rail.eulerAngles = new Vector3(Mathf.LerpAngle(transf_Rail.eulerAngles.x, 0, timer), toRotation.y, 0);
            }
            else
            {
                // From timer 1 on, the pose is fixed at height 0.1 with no tilt and yaw
                // finalRotationY, and the collider is enabled.
                transf_Rail.position = new Vector3(transf_Rail.position.x, 0.1f, transf_Rail.position.z);
                transf_Rail.eulerAngles = new Vector3(0, finalRotationY, 0);
                this.GetComponent<Collider>().enabled = true;

                finishedFallAnimation = true;
            }

        }

    }

    IEnumerator CheckObstacle()
    {
        while (true)
        {
            // Checked every 0.2 seconds; once the cell is NoObstacle the normal material returns
            // and polling stops.
            if (sc_MapGenerator.GetMapListNum(railZpos, railXpos) == (int)SpawnItem.NoObstacle)
            {
                railRenderer.material = mat_Normal;
                StopCoroutine("CheckObstacle");
            }

            yield return new WaitForSeconds(0.2f);
        }

    }

    /// <summary>
    /// Called from outside to mark the piece as blocked and start polling until the cell clears.
    /// </summary>
    public void RailOnObstacle()
    {
        railRenderer.material = mat_Obstacle;
        StartCoroutine("CheckObstacle");
    }
}
