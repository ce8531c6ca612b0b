/*
 * Shows a countdown of whole seconds: CountStart sets the number and activates the object, and
 * Update ticks it down on unscaled time, so a time scale of zero does not stop it, and finally
 * calls OnPause on whichever UI script is assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITimerScript : MonoBehaviour
{
	public Image im_TimerImage;
	public Text tx_TimerCount;
	public UIScript sc_UIScript;
	public TutorialUIScript sc_TutorialUIScript;

	private int countNum;
	private bool countStart;

	private float timer;

	public void CountStart( int count )
	{
		this.countNum = count;
		tx_TimerCount.text = countNum.ToString ();
		timer = 0;
		gameObject.SetActive (true);
		countStart = true;

		AudioManager.instance.PlaySE ("Timer");
	}
	
	// Update is called once per frame
	void Update ()
	{
		if ( countStart )
		{
			timer += Time.unscaledDeltaTime;
			im_TimerImage.fillAmount = timer;

			if ( timer >= 1)
			{
				// Starting from 3, the first two ticks show 2 and 1, and the third reaches 0 and
				// ends the countdown.
				if( ( --countNum ) > 0 )
				{
					AudioManager.instance.PlaySE ("Timer");
					tx_TimerCount.text = countNum.ToString ();
					timer = 0;
				}
				else
				{
					if( sc_UIScript != null )
					{
						sc_UIScript.OnPause ();
					}
					else
					{
						sc_TutorialUIScript.OnPause ();
					}

					countStart = false;
					gameObject.SetActive(false);
				}
			}
		}
	}
}
