/*
 * Shows a score of up to four digits, with one prepared object for each digit value in each place.
 * It turns on the object for each current digit and turns off the one shown before. UpdateScore
 * adds to the total and redraws, and the score object follows the camera's movement since Start.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScoreScript : MonoBehaviour
{
    Transform transf_Score;
    Transform transf_Camera;

    public List<GameObject> list_One;
    public List<GameObject> list_Ten;
    public List<GameObject> list_Hundred;
    public List<GameObject> list_Thousand;

    GameObject preNum_One;
    GameObject preNum_Ten;
    GameObject preNum_Hundred;
    GameObject preNum_Thousand;

    int one;
    int ten;
    int hundred;
    int thousand;

    int score;

    Vector3 cameraDefaultPos;

    void Awake()
    {
        // The digit objects for 0 start hidden, so leading zeros and a display with no score yet
        // show nothing.
        list_One[0].SetActive(false);
        list_Ten[0].SetActive(false);
        list_Hundred[0].SetActive(false);
        list_Thousand[0].SetActive(false);
    }

    void Start()
    {
        transf_Score = this.GetComponent<Transform>();
        transf_Camera = Camera.main.GetComponent<Transform>();
        cameraDefaultPos = transf_Camera.position;
    }

    void Update()
    {
        // Places the score at the camera's offset from its starting position, so it moves in step
        // with the camera.
        transf_Score.position = transf_Camera.position - cameraDefaultPos;
    }

    public void UpdateScore(int num)
    {
        score += num;

        // Caps the total at 9999, the most that four places can show.
        if (score > 9999)
        {
            score = 9999;
        }
        
        // Digits come from integer division. Example: 305 gives one 5, ten 0, hundred 3 and
        // thousand 0.
        one = score % 10;
        ten = Mathf.FloorToInt(score / 10) % 10;
        hundred = Mathf.FloorToInt(score / 100) % 10;
        thousand = Mathf.FloorToInt(score / 1000) % 10;

        if (preNum_One != null)
        {
            preNum_One.SetActive(false);
        }

        preNum_One = list_One[one];
        preNum_One.SetActive(true);
        
        if (preNum_Ten != null)
        {
            preNum_Ten.SetActive(false);
        }

        // A higher place is drawn only when some digit at or above it is nonzero. A score of 7
        // shows only the ones digit, while 305 still shows its tens 0.
        if (ten == 0 && hundred == 0 && thousand == 0)
        {
            return;
        }
        preNum_Ten = list_Ten[ten];
        preNum_Ten.SetActive(true);

        if (preNum_Hundred != null)
        {
            preNum_Hundred.SetActive(false);
        }

        if (hundred == 0 && thousand == 0)
        {
            return;
        }
        preNum_Hundred = list_Hundred[hundred];
        preNum_Hundred.SetActive(true);

        if (preNum_Thousand != null)
        {
            preNum_Thousand.SetActive(false);
        }

        if (thousand != 0)
        {
            preNum_Thousand = list_Thousand[thousand];
            preNum_Thousand.SetActive(true);
        }
    }

    /// <summary>
    /// Returns the capped total.
    /// </summary>
    public int GetNowScore()
    {
        return score;
    }
}
