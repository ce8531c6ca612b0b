/*
 * Drives the tutorial cart along rail tiles. FixedUpdate pushes the rigidbody along its facing,
 * while Update raycasts down to find the rail underneath, changes the target heading on corner
 * tiles, slides the cart onto the grid line across its path and eases its yaw toward that heading.
 * Collisions, poison areas and falls reach the life script either through Damaged or straight
 * through Death, which halts the cart and notifies the tutorial manager. stopCart gates all of
 * this and starts true, so the cart waits for TutorialMovement(false) or Revive. Two blinking
 * coroutines swap the layer and materials during hit invulnerability and the invisibility item.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using System.Linq;

public class CartController_Tutorial : MonoBehaviour
{
	/// <summary>
	/// Used as the smooth time, in seconds, that SmoothDampAngle takes to turn the cart toward
	/// moveAngle.
	/// </summary>
	private const float DEFAULT_ROTATE_SPEED = 0.1f;

	// Cart
	private Transform transf_Cart;
	private Rigidbody rb_Cart;
	private Collider col_Cart;
	private MeshRenderer mesh_Cart;

	// Chara
	private MeshRenderer mesh_Chara;

	private Transform transf_PrtclPos;
	private ParticleSystem prtcl_Invisible;
	private GameObject go_Barrier;

	// Chara
	private Rigidbody rb_Chara;

	private Transform transf_Invisible;

	// ProgressBar
	[System.NonSerialized]
	public int Life_Point = 6;
	private ScoreScript sc_ScoreScript;
	private LifeScript sc_LifeScript;

	private ParticleSystem prtcl_MoveSmoke;
	private ParticleSystem prtcl_StatusUp;
	private ParticleSystem prtcl_DamagePlayer;
	private ParticleSystem prtcl_DeathPlayer_1, prtcl_DeathPlayer_2;

	// MaterialStore
	public Material mat_Default;
	public Material mat_Damaged;

	// ItemPrtcl
	private HPbarControllerScript sc_HPbarControllerScript;

	private Transform transf_MoveSmoke;
	private Transform transf_StatusUp;
    
	private LayerMask layer_Player;		// Player
	private LayerMask layer_Invicible;
	/// <summary>
	/// Last rail tile scored; the ray hits the same tile on many frames, so this keeps each tile to
	/// one point.
	/// </summary>
	private GameObject runRail;

	private Vector3 moveDir;

	/// <summary>
	/// True when a new heading still needs its grid line captured; ChangeMoveAngle sets it and
	/// Update clears it after rounding.
	/// </summary>
	private bool endSwipe = true;
	private bool stopCart = true;		// カートの停止
	private bool onInvisible = false;	// 無敵アイテム使用中
	private bool onBarrier = false;		// バリアアイテム使用中

	/// <summary>
	/// Target yaw in degrees; ChangeMoveAngle wraps it to 0, 90, 180 or 270, the only values the
	/// movement switch handles.
	/// </summary>
	public int moveAngle;

	private float DEFAULT_SPEED = 1.0f, fixMoveSpeed = 0.5f;
	private float rotateVelocity = 0.0f;
	/// <summary>
	/// Counts down in Update; poison hurts only once it is below zero, then it is reset to 2
	/// seconds.
	/// </summary>
	private float poisonTimer = 1.5f;

	private float speed;		// 速度
	private float rotateSpeed;	// 回転速度
	private int gridPosition;	// グリッドの座標
	private float nowPosition;	// 現在位置
	private float nowAngle;

	/// <summary>
	/// Reset to zero on every turn, so the sideways snap starts soft after a corner and tightens
	/// over time.
	/// </summary>
	private float timer = 0.0f;	// 経過時間
	private float totalTime = 0.0f;

	private bool statusUp = false;
	private bool isFellinWater = false;
	/// <summary>
	/// Number of item blinks; at 0.15 s each, 34 blinks give 5.1 seconds of invisibility.
	/// </summary>
	private int emissionCount;	// 無敵時間中の回数

	private bool isGameClear = false;

	void Start()
	{
		// Every lookup here expects its tagged or named object to be present in the scene.
		transf_Cart = this.GetComponent<Transform>();
		rb_Cart = this.GetComponent<Rigidbody>();
		rb_Chara = GameObject.FindWithTag("Character").GetComponent<Rigidbody>();
		col_Cart = this.GetComponent<Collider>();
		mesh_Cart = this.GetComponent<MeshRenderer>();
		mesh_Chara = GameObject.FindWithTag("Character").GetComponent<MeshRenderer>();
		transf_Invisible = GameObject	.Find("Prtcl_Invisible")
										.GetComponent<Transform>();
		prtcl_Invisible = transf_Invisible.GetComponent<ParticleSystem>();
		go_Barrier = transf_Cart.FindChild("Barrier").gameObject;
		layer_Player = LayerMask.NameToLayer("Player");
		// Both invulnerability and death move the cart onto the layer named "Dead".
		layer_Invicible = LayerMask.NameToLayer("Dead");

		// ProgressBar
		sc_ScoreScript = GameObject	.FindWithTag("Score")
									.GetComponent<ScoreScript>();
		sc_LifeScript = GameObject	.Find("LifeGage")
									.GetComponent<LifeScript>();
		sc_HPbarControllerScript = GameObject.FindWithTag("HP").GetComponent<HPbarControllerScript>();

		// ParticleSystem
		prtcl_MoveSmoke = GameObject.Find("Prtcl_CartMove").GetComponent<ParticleSystem>();
		prtcl_DamagePlayer = GameObject.Find("Prtcl_DamagePlayer").GetComponent<ParticleSystem>();
		prtcl_DeathPlayer_1 = GameObject.Find("Prtcl_DeathPlayer_1").GetComponent<ParticleSystem>();
		prtcl_DeathPlayer_2 = GameObject.Find("Prtcl_DeathPlayer_2").GetComponent<ParticleSystem>();
		transf_PrtclPos = transf_Cart.FindChild("Prtcl_position").GetComponent<Transform>();
		transf_MoveSmoke = prtcl_MoveSmoke.GetComponent<Transform>();

		speed = DEFAULT_SPEED;
		rotateSpeed = DEFAULT_ROTATE_SPEED;
		emissionCount = 34;

		// The cart stays still until TutorialMovement(false) or Revive clears this.
		stopCart = true;
	}

	void Update()
	{
		// While stopped, none of the timers advance either.
		if (stopCart)
			return;

		if (onInvisible)
			transf_Invisible.position = transf_Cart.position;

		if (statusUp)
			transf_StatusUp.position = transf_Cart.position;

		transf_MoveSmoke.position = transf_PrtclPos.position;
		// Tilted to 340 and turned 180 degrees from the cart so the smoke trails behind it.
		transf_MoveSmoke.eulerAngles = new Vector3(340,transf_Cart.eulerAngles.y + 180f,0f);
		timer += Time.deltaTime;
		totalTime += Time.deltaTime;
		poisonTimer -= Time.deltaTime;

		// With a 0.02 reach, only a surface right under the cart's pivot counts.
		Ray ray = new Ray(transf_Cart.position, -Vector3.up);
		RaycastHit hit;
		if(Physics.Raycast(ray,out hit,0.02f))
		{
			if(hit.collider.tag == "Rail" && hit.collider.gameObject != runRail)
			{
                sc_ScoreScript.UpdateScore(1);
				runRail = hit.collider.gameObject;
				// A rail without the tutorial rail script still scores, but this return ends
				// Update for the frame, skipping movement and rotation.
				if (runRail.GetComponent<RailScript_Tutorial>() == null)
					return;
				// Corner tiles turn the cart only when it enters from one of two headings. For
				// example, type 3 at 270 adds 90, which wraps from 360 to 0, and at 180 it
				// subtracts 90, giving 90. Any other heading passes straight through.
				switch(runRail.GetComponent<RailScript_Tutorial>().railType)
				{
					case 0:	//Straight
					break;

					case 3: //⌐
					if(FixAngle(transf_Cart.eulerAngles.y) == 270)
						ChangeMoveAngle(90);
					else if(FixAngle(transf_Cart.eulerAngles.y) == 180)
						ChangeMoveAngle(-90);
					break;

					case 4: //¬
					if(FixAngle(transf_Cart.eulerAngles.y) == 0)
						ChangeMoveAngle(90);
					else if(FixAngle(transf_Cart.eulerAngles.y) == 270)
						ChangeMoveAngle(-90);
					break;

					case 5: //F
					if(FixAngle(transf_Cart.eulerAngles.y) == 0)
						ChangeMoveAngle(-90);
					else if(FixAngle(transf_Cart.eulerAngles.y) == 90)
						ChangeMoveAngle(90);
					break;

					case 6: //J
					if(FixAngle(transf_Cart.eulerAngles.y) == 90)
						ChangeMoveAngle(-90);
					else if(FixAngle(transf_Cart.eulerAngles.y) == 180)
						ChangeMoveAngle(90);
					break;
				}
			}
			else if(hit.collider.tag == "Ground_Nothing")
			{
				// 死
				sc_LifeScript.LifePoint(-999);
				// Landing on empty ground sends -999 to the life script and kills the cart,
				// whether or not an item is active.
				Death();
			}
		}

		// 移動
		switch(moveAngle)
		{
			case 0:	// ZtoX

			if(endSwipe)
			{
				gridPosition = Mathf.RoundToInt(transf_Cart.position.x);
				endSwipe = false;
			}
			nowPosition = Mathf.Lerp(transf_Cart.position.x,gridPosition, (timer * (speed * fixMoveSpeed)) );
			transf_Cart.position = new Vector3(nowPosition, transf_Cart.position.y, transf_Cart.position.z);

			break;
            
			case 90:	// XtoZ

			if(endSwipe)
			{
				gridPosition = Mathf.RoundToInt(transf_Cart.position.z);
				endSwipe = false;
			}
			nowPosition = Mathf.Lerp(transf_Cart.position.z, gridPosition, (timer * (speed * fixMoveSpeed)) );
			transf_Cart.position = new Vector3(transf_Cart.position.x, transf_Cart.position.y, nowPosition);

			break;

			case 180:	// ZtoX

			if(endSwipe)
			{
				gridPosition = Mathf.RoundToInt(transf_Cart.position.x);
				endSwipe = false;
			}
			nowPosition = Mathf.Lerp(transf_Cart.position.x,gridPosition, (timer * (speed * fixMoveSpeed)) );
			transf_Cart.position = new Vector3(nowPosition, transf_Cart.position.y, transf_Cart.position.z);

			break;

			case 270:	// XtoZ

			if(endSwipe)
			{
				gridPosition = Mathf.RoundToInt(transf_Cart.position.z);
				endSwipe = false;
			}
			nowPosition = Mathf.Lerp(transf_Cart.position.z, gridPosition, (timer * (speed * fixMoveSpeed)) );
			transf_Cart.position = new Vector3(transf_Cart.position.x, transf_Cart.position.y, nowPosition);

			break;
		}

		// 回転
		nowAngle = Mathf.SmoothDampAngle(transf_Cart.eulerAngles.y, moveAngle, ref rotateVelocity, rotateSpeed);
		// SmoothDampAngle wraps across 360, so a target of 0 from 270 turns the short way;
		// rotateVelocity carries the damping state between frames.
		transf_Cart.rotation = Quaternion.Euler(new Vector3(0f, nowAngle, 0f));

		// A fall below y = -5 counts as water; the flag makes Death skip launching the character.
		if (transf_Cart.position.y < -5f)
		{
			// 死
			sc_LifeScript.LifePoint(-100);
			isFellinWater = true;
			Death();
		}	
	}

	// 移動
	void FixedUpdate()
	{
		// Moves by MovePosition at speed units per second along the current facing, and adds a
		// downward acceleration of 50 to keep the cart pressed to the rails.
		if( ! stopCart)
		{
			moveDir = transf_Cart.forward;
			rb_Cart.MovePosition(transf_Cart.position + moveDir * speed * Time.fixedDeltaTime);
			rb_Cart.AddForce(-Vector3.up * 50, ForceMode.Acceleration);
		}
	}

	/// <summary>
	/// Snaps a yaw to a cardinal angle within ±20 degrees; for example, 355 gives 0 and 45 gives
	/// -1. Since -1 matches no corner check, a cart that is still mid-turn is not turned again.
	/// </summary>
	private int FixAngle(float angle)
	{
		if(angle  > 340f || angle < 20f)
			return 0;
		else if(angle > 70f && angle < 110f)
			return 90;
		else if(angle > 160f && angle < 200f)
			return 180;
		else if(angle > 250f && angle < 290f)
			return 270;

		return -1;
	}

	/// <summary>
	/// Wraps the result into 0–270, so 0 − 90 becomes 270. Resetting timer and endSwipe makes
	/// Update capture the new grid line and restart the sideways lerp.
	/// </summary>
	private void ChangeMoveAngle(int num)
	{
		timer = 0.0f;
		endSwipe = true;
		moveAngle += num;
		if(moveAngle == -90)
			moveAngle = 270;
		else if(moveAngle == 360)
			moveAngle = 0;
	}

	/// <summary>
	/// An active barrier ignores every collision. Props and chests kill the cart outright unless
	/// the invisibility item is active; in that case props are destroyed and chests are ignored.
	/// Tags containing Enemy or Boss cost one life unless invisible.
	/// </summary>
	void OnCollisionEnter(Collision col)
	{
		if (onBarrier)
			return;

		string str = col.gameObject.tag;

		// 吹っ飛び
		if (str == "Props" || str == "Chest")
		{
			if (onInvisible)
			{
				if (str == "Props")
					col.gameObject.GetComponent<TutorialPropScript>().Damaged(999f);
			}
			else
			{
				// 死
				sc_LifeScript.LifePoint(-100);
				Camera.main.GetComponent<CameraController>().ShakeScreen(0.1f);
				Death();
			}
		}
		// 挟まれ
		else if (str.Contains("Enemy") || str.Contains("Boss"))
		{
			if (onInvisible)
				return;
					
			// The damage burst is placed at the first contact point.
			prtcl_DamagePlayer.transform.position = col.contacts[0].point;
			prtcl_DamagePlayer.Emit(20);
			Damaged(1);
		}
	}

	void OnTriggerStay(Collider col)
	{
		// Damage lands at most once every 2 s inside a poison area. The timer resets only when
		// damage lands, so while invisible it stays below zero and damage resumes as soon as the
		// item ends.
		if (poisonTimer < 0)
		{
			if (col.gameObject.tag == "Mushroom" && col.gameObject.name == "PoisonArea")
			{
				if (onInvisible)
					return;

				Camera.main.transform.FindChild("Prtcl_Skull").GetComponent<ParticleSystem>().Play();
				poisonTimer = 2f;
				prtcl_DamagePlayer.transform.position = transf_Cart.position + new Vector3(0f, 0.5f, 0f);
				prtcl_DamagePlayer.Emit(20);
				Damaged(1);
			}
		}
	}
	
	// 無敵時間
	IEnumerator InvicibleTime()
	{
		//レイヤーを無効にさせる
		this.gameObject.layer = layer_Invicible;
		
		// Runs 14 steps of 0.15 s, about 2.1 s, showing the damaged material on even steps. The
		// layer is restored only if no item is active, so it cannot cut an item's protection
		// short.
		float emissionInterval = 0.15f;
		
		int i = 0;
		while (i < 14)
		{
			if (i == 0 || i % 2 == 0)
			{
				mesh_Cart.material = mat_Damaged;
				mesh_Chara.material = mat_Damaged;
			}
			else
			{
				mesh_Cart.material = mat_Default;
				mesh_Chara.material = mat_Default;
			}
			
			yield return new WaitForSeconds(emissionInterval);
			i++;
		}
		
		// レイヤーを元に戻す
		if( ! onInvisible && ! onBarrier)
			ReturnDefaultLayer();
	}

	// 敵無視コルーチン
	IEnumerator ItemInvisible()
	{
		//レイヤーを無効にさせる
		this.gameObject.layer = layer_Invicible;

		float emissionInterval = 0.15f;
		// Passes 0.15 × emissionCount, 5.1 s at the default count, and after each wait updates the
		// bar with 0.15 × (emissionCount − i).
		var invisibleHPbar = sc_HPbarControllerScript.SpawnHPbarInvisible(transf_Cart, emissionInterval * emissionCount, emissionInterval * emissionCount, 1f);
		
		int i = 0;
		while (i < emissionCount)
		{
			// エフェクトと点滅
			if (i == 0 || i % 2 == 0)
			{
				mesh_Cart.material = mat_Damaged;
				mesh_Chara.material = mat_Damaged;
			}
			else
			{
				mesh_Cart.material = mat_Default;
				mesh_Chara.material = mat_Default;
			}
			
			yield return new WaitForSeconds(emissionInterval);
			invisibleHPbar.UpdateHP(emissionInterval * (emissionCount - i));
			// Checked only after the wait, so a death can be noticed up to one interval late.
			if (stopCart) break;
			i++;
		}
		
		// Unity's object test is false for a destroyed bar, so Delete runs only on a live one.
		if (invisibleHPbar)
			invisibleHPbar.Delete();
		
		// レイヤーを元に戻す
		prtcl_Invisible.Stop();
		prtcl_Invisible.Clear();
		// Restores the Player layer even if a hit's blinking is still running.
		onInvisible = false;
		ReturnDefaultLayer();
		GameObject.FindWithTag("Audio").GetComponent<AudioManager>().PlaySE("DisableItem");
	}

	// アイテム：敵無視の実行
	public void EnableInvisible()
	{
		prtcl_Invisible.Play();
		onInvisible = true;
		// Started by name, the form that StopCoroutine with a string can stop.
		StartCoroutine("ItemInvisible");
	}
	
	// レイヤーを元に戻す
	void ReturnDefaultLayer()
	{
        this.gameObject.layer = layer_Player;
	}
	
	// 被ダメージ
	public void Damaged(int damage)
	{
		// When LifePoint returns true the cart dies; otherwise the hit starts the 2.1 s
		// invulnerable blink, shakes the camera and plays the damage sound.
		if (sc_LifeScript.LifePoint(-damage))
			Death();
		else
		{
			StartCoroutine("InvicibleTime");
			Camera.main.GetComponent<CameraController>().ShakeScreen(0.1f);
			GameObject.FindWithTag("Audio").GetComponent<AudioManager>().PlaySE("PlayerDamaged");
		}
	}

	// 死亡
	void Death()
	{
		// Switching off the collider and gravity and zeroing velocities leaves the cart hanging
		// where it died, on the Dead layer.
		Camera.main.GetComponent<CameraController>().ShakeScreen(0.2f);
		prtcl_MoveSmoke.Stop();
		Camera.main.GetComponent<CameraController>().StopCamera(true);

		// 吹っ飛ばし
		this.gameObject.layer = layer_Invicible;
		
		col_Cart.enabled = false;
		rb_Cart.useGravity = false;
		rb_Cart.velocity = Vector3.zero;
		rb_Cart.angularVelocity = Vector3.zero;

		// Only non-water deaths stop the damage blinking and launch the character as a physics
		// body; the launch pushes it back toward x = 0. The item's blinking ends itself once the
		// cart stops, so its cleanup runs.
		if ( ! isFellinWater)
		{
			StopCoroutine("InvicibleTime");
			
			mesh_Cart.material = mat_Default;
			mesh_Chara.material = mat_Default;
			
			float xValue = -1f * transf_Cart.position.x / 8f;
			rb_Chara.isKinematic = false;
			rb_Chara.transform.eulerAngles = new Vector3(Random.Range(-45f, -65f), 180f, Random.Range(-35f, 35f));
			rb_Chara.AddForce(new Vector3(xValue, 1f, -0.2f) * 13f, ForceMode.Impulse);
		}
		
		GameObject.FindWithTag("Audio").GetComponent<AudioManager>().PlaySE("PlayerDeath");
		
		// エフェクト
		prtcl_DeathPlayer_1.transform.position = transf_Cart.position;
		prtcl_DeathPlayer_2.transform.position = transf_Cart.position;
		prtcl_DeathPlayer_1.Emit(100);
		prtcl_DeathPlayer_2.Emit(120);
		
		// Halts Update and FixedUpdate before the tutorial manager is told of the death.
		stopCart = true;
		GameObject.Find("TutorialManager").GetComponent<TutorialManager>().DeathPlayer();
	}
	
	// Continue
	public void Revive()
	{
		// Undoes Death's collider, gravity, layer and water flag; position and the character's
		// rigidbody are left as they are.
		stopCart = false;
		isFellinWater = false;
		
		col_Cart.enabled = true;
		rb_Cart.useGravity = true;
		
        ReturnDefaultLayer();
		
		prtcl_MoveSmoke.Play();
	}

	private void FadeOut()
	{
		// Disabling the component stops Update from running.
		this.enabled = false;
	}
    
    /// <summary>
    /// num is a signed change to life; death follows when LifePoint returns true.
    /// </summary>
    public void UpdatePlayerLife(int num)
    {
        if (sc_LifeScript.LifePoint(num))
            Death();
    }
    
    public int CheckPlayerLife()
    {
        return sc_LifeScript.CurrentLifePoint();
    }
    
    public void TutorialMovement(bool state)
    {
        // True freezes the cart and false lets it run.
        stopCart = state;
    }
}
