/*
 * Moves a rail cart along a square grid and handles everything that can hurt or stop it.
 * FixedUpdate pushes the rigidbody forward at `speed`. Update slides the cart sideways onto the
 * rounded lane coordinate and turns it toward `moveAngle`. Rail triggers mark each rail as passed,
 * add score and, on corner rails, turn the cart 90 degrees through ChangeMoveAngle while
 * `cartRotation` tracks the new heading. Collisions and triggers check the barrier and
 * invisibility flags first, then send damage through Damaged or go straight to Death. Death sets
 * `stopCart`, which both update loops check, and speed items, character passives and beginner mode
 * adjust `speed` and `DEFAULT_SPEED`.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CartController : MonoBehaviour {

	/// <summary>
	/// rotateSpeed returns to this value after every speed effect; at 1 the LerpAngle factor in
	/// Update reaches 1 one second after a turn starts.
	/// </summary>
	private const float DEFAULT_ROTATE_SPEED = 1f;	// デフォルトの回転スピード

	// 最初から表示しておくゲーム中のオブジェクト一覧
	public List<GameObject> list_Gun;			// 最初から表示させておく銃一覧

	// このゲーム中に保管しておくパブリック変数
	[System.NonSerialized] public int Life_Point = 6;	// 現在のプレイヤーHP

	// 必要なコンポーネント
	private Transform transf_Cart;	// トロッコとして機能させるために、Transform情報を保存しておく変数
	private Rigidbody rb_Cart;		// 物理演算を強制するために、ボディ情報を保存しておく変数
	private Collider col_Cart;		// コリジョン情報を保存しておく変数
	private MeshRenderer mesh_Cart;			// モデルのデザインを取得するために、トロッコのメッシュ情報を保存しておく変数
	private MeshRenderer mesh_Chara;		// モデルのデザインを取得するために、キャラクターのメッシュ情報を保存しておく変数
	private Transform transf_PrtclPos;		// パーティクルの放出位置を取得するために、Transform情報を保存しておく変数
	private ParticleSystem prtcl_Invisible;	// 無敵パーティクルをコントロールするために、パーティクルのインスタンスを保存しておく変数
	/// <summary>
	/// Found as the child named "Barrier" in Start and hidden again by DisableBarrier.
	/// </summary>
	private GameObject go_Barrier;							// バリア状態をコントロールするために、ゲームオブジェクトのインスタンスを保存しておく変数
	/// <summary>
	/// Stays kinematic during play; Death makes it non-kinematic and launches it with an impulse.
	/// </summary>
	public Rigidbody rb_Chara;				// モデルに自然な照準を合わせるために、モデルのボディ情報を保存しておく変数
	public Transform transf_Invisible;		// 無敵パーティクルを出す為に、Transform情報を保存しておく変数
	public ScoreScript sc_ScoreScript;		// プレイヤーの現在スコアを取得するために、インスタンスを保存しておく変数
	public LifeScript sc_LifeScript;		// プレイヤーの現在HPを取得するために、インスタンスを保存しておく変数
	public BarrierScript sc_BarrierScript;	// 無敵状態を終わらせるために、インスタンスを保存しておく変数
	
	// パーティクルエフェクト
	public ParticleSystem prtcl_MoveSmoke;			// 移動煙用パーティクルのゲームオブジェクトを格納する変数
	public ParticleSystem prtcl_StatusUp;			// バリア獲得用パーティクルのゲームオブジェクトを格納する変数
	public ParticleSystem prtcl_DamagePlayer;		// プレイヤーダメージ用パーティクルのゲームオブジェクトを格納する変数
	public ParticleSystem prtcl_DeathPlayer_1;		// プレイヤー死亡用パーティクルのゲームオブジェクトを格納する変数
	public ParticleSystem prtcl_DeathPlayer_2;		// プレイヤー死亡用パーティクルのゲームオブジェクトを格納する変数
	public ParticleSystem prtcl_SpeedUp;			// スピードアップパーティクルのゲームオブジェクトを格納する変数
	public ParticleSystem prtcl_SpeedDown;			// スピードダウンパーティクルのゲームオブジェクトを格納する変数

	// モデルのメッシュマテリアル
	public Material mat_Default;			// システム上必要なマテリアル情報を格納する変数
	public Material mat_Damaged;			// システム上必要なマテリアル情報を格納する変数

	/// <summary>
	/// ItemInvisible uses this to spawn the bar that counts down the item invisibility time.
	/// </summary>
	public HPbarControllerScript sc_HPbarControllerScript;

	// システム上必要なTransform情報
	private Transform transf_MoveSmoke;		// 移動時の煙を、好きなタイミングで出すために用意したTransform情報を格納する変数
	private Transform transf_StatusUp;		// バリア獲得時の状態を、好きなタイミングで出すために用意したTransform情報を格納する変数
	/// <summary>
	/// Points at whichever speed particle ChangeSpeed last started; Update only reads it while
	/// changeingSpeed is true, so it is unset before the first ChangeSpeed call.
	/// </summary>
	private Transform transf_ChangeSpeed;	// スピードアップかダウンかを、Rayを出す場所を指定する変数
	
	// システム上必要なレイヤーマスク情報
	private LayerMask layer_Player;			// プレイヤーのレイヤー情報を格納する変数
	/// <summary>
	/// Holds the index of the "Dead" layer, used during invincibility, barrier, death and game
	/// clear.
	/// </summary>
	private LayerMask layer_Invicible;		// ダメージを受けた時のプレイヤーレイヤー情報を格納する変数
	
	// 地面判定用のRay情報
	private GameObject runRail;					// 走っているレール情報を格納する変数
	private Ray cartRay;						// トロッコが、地面に当たっていない時に使用するRay情報を格納する変数
	private RaycastHit hit;						// Rayが当たっているものの情報を格納する変数
	public LayerMask mask_Rail;				// レール判定用のレイヤー情報を格納する変数

	// 銃の切り替えを行う場合に使用する状態を表すゲームオブジェクト
	private GameObject defaultGun;			// 初期の銃を格納する変数

	// システムのループで走らせる予定の各種処理のためのVector3値を格納した変数
	private Vector3 moveDir;					// 向かう方向を格納する変数(移動の固定値を格納しておく)
	/// <summary>
	/// A local-space offset that Update turns into world space with TransformDirection, so the
	/// particle keeps its place relative to the cart whatever its heading.
	/// </summary>
	private Vector3 changeSpeedFixPos;			// スピードアップかダウンかを、Rayを出す場所を指定する変数

	// フラグ
	private bool stopCart;						// ゲームの状態が、終了状態かどうかを判定する変数
	private bool onInvisible;					// 無敵状態かどうかを判定する変数
	private bool onBarrier;						// バリア状態かどうかを判定する変数
	private bool changeingSpeed;				// スピードが変化しているかどうかを判別する変数
	private bool statusUp;						// 特殊状態かどうかを判別する変数
	/// <summary>
	/// When true, Death skips the character launch, because the cart is already below the water
	/// line.
	/// </summary>
	private bool isFellinWater;					// 川に落ちたかどうかを判別する変数
	private bool isGameClear;					// ゲームが終了したかどうかを判別する変数
	private bool isTutorial;					// ゲームがチュートリアルかどうかを判別する変数
	private bool beginnerMode;					// 初心者モードかどうかを判別する変数
	/// <summary>
	/// Set once the cart drops below y -0.1. FixedUpdate then adds downward acceleration, and
	/// OnCollisionEnter ignores every contact.
	/// </summary>
	private bool isFalling;						// 落ちているかどうかを判別する変数

	// 整数値を保存する変数群
	private int moveAngle;						// 移動時に使用する角度変数
	private int destroyedEnemies;				// レール1本ごとに獲得するスコアの値を計算するために使用する変数
	/// <summary>
	/// The number of 0.15 s blink steps in ItemInvisible; level 1 gives 32 steps, which is 4.8 s.
	/// </summary>
	private int emissionCount;					// パーティクルの処理に応じたタイミングを求めるために使用する変数
	/// <summary>
	/// The lane coordinate, rounded to a whole number, that Update slides the cart onto after each
	/// turn; for example x 3.4 becomes 3.
	/// </summary>
	private int gridPosition;					// トロッコの位置を決定するために、現在の位置を格納しておく変数
	/// <summary>
	/// Mirrors the heading that ChangeMoveAngle produces; the corner-rail cases read it to decide
	/// which way to turn.
	/// </summary>
	private int cartRotation;					// トロッコの角度を決定するために、現在の角度を格納しておく変数

	// 速度を設定する変数群(ユーザーが設定可能)
	private float DEFAULT_SPEED = 1.4f;			// システム上必要なデフォルトスピードを格納しておく変数(実態はスピード変化スキルで上下する値)
	private float speedPlus = 0.4f;				// スピード増減時の、増減値を格納するための変数
	/// <summary>
	/// Starts at 1.5 and counts down in Update. Poison damage is only taken while it is below 0,
	/// and each hit resets it to 2.
	/// </summary>
	private float poisonTimer = 1.5f;			// 毒キノコ衝突時のダメージを判定するまでの実装を用意するために利用するタイマー変数
	private float changeSpeedTime = 5f;			// スピード増減時の、持続時間を格納するための変数

	// システム上の要因により、ユーザーが設定できない変数(調整時に必要)
	private float rotateVelocity;				// 回転スピードを保存しておく変数
	/// <summary>
	/// World units per second in FixedUpdate; it also scales how fast the lane snap in Update
	/// progresses.
	/// </summary>
	private float speed;						// 現在の移動スピードを格納しておく変数
	private float rotateSpeed;					// 現在の回転スピードを格納しておく変数
	private float nowPosition;					// 現在の位置を格納しておく変数
	private float nowAngle;						// 現在の角度を格納しておく変数
	/// <summary>
	/// Grows by deltaTime × speed × 0.5; at speed 1.4 it reaches 1 after about 1.43 s, and after
	/// that the lane position stops being interpolated.
	/// </summary>
	private float timer;						// 移動に使用するタイマー変数
	private float rotateTimer;					// 回転に使用するタイマー変数
	/// <summary>
	/// An X-axis Euler offset that Update adds to the active speed particle's rotation.
	/// </summary>
	private float changeSpeedXNum;				// スピード増減時の、回転量を格納するための変数
	private float fixMoveSpeed = 0.5f;			// システム上必要な各スピードの調整値を格納しておく変数
	private float slow_rotateSpeed = 0.5f;		// システム上必要な各スピードの調整値を格納しておく変数
	private float fast_rotateSpeed = 2f;		// システム上必要な各スピードの調整値を格納しておく変数

	// 移動に使用する変数
	private int gravityPower = 50;				// 落下スピードを格納しておく変数(サラマンダーの炎を受けた際にのみ使用する)
	/// <summary>
	/// When true, the next Update captures a new gridPosition; EndRotation and ChangeMoveAngle set
	/// it.
	/// </summary>
	private bool endSwipe = true;				// 移動中かどうか判定するための変数

	// 主に衝突判定を行った際に使用する変数
	private string colTagName;					// 衝突したものが特殊な建物かどうか判定するための変数
	/// <summary>
	/// Passed to UIScript.SetDeathReason; Death replaces "Enemy" or "Obstacle" with "Boss" when an
	/// object tagged Boss exists.
	/// </summary>
	private string deathReason;					// 死亡した理由を格納するための変数

	// Use this for initialization
	void Start () {
		// 必要なコンポーネントの取得
		transf_Cart = GetComponent<Transform>();
		rb_Cart = GetComponent<Rigidbody>();
		col_Cart = GetComponent<Collider>();
		mesh_Cart = GetComponent<MeshRenderer>();
		mesh_Chara = GameObject.FindWithTag ("Character").GetComponent<MeshRenderer> ();
		prtcl_Invisible = transf_Invisible.GetComponent<ParticleSystem> ();
		go_Barrier = transf_Cart.FindChild ("Barrier").gameObject;
		// NameToLayer returns a layer index; the field's implicit int conversion lets it be
		// assigned straight to gameObject.layer later.
		layer_Player = LayerMask.NameToLayer("Player");
		layer_Invicible = LayerMask.NameToLayer("Dead");
		
		// トランスフォームの取得
		transf_PrtclPos = transf_Cart.FindChild("Prtcl_position").GetComponent<Transform>();
		transf_MoveSmoke = prtcl_MoveSmoke.GetComponent<Transform>();
		transf_StatusUp = prtcl_StatusUp.GetComponent<Transform>();

		// プレイヤーの装備情報を取得
		SetGun();

		// モード別のパラメーター
		if (beginnerMode) {
			DEFAULT_SPEED -= 0.1f;
		}
		// Character 0 starts at 0.9 and is put in beginner mode, so UpdateCartSpeed ramps its
		// speed up; every other character runs at 1.4 from the start.
		if (CharacterManager.instance.UsingCharacterNum == 0) {
			beginnerMode = true;
			DEFAULT_SPEED = 0.9f;
		} else {
			beginnerMode = false;
			DEFAULT_SPEED = 1.4f;
		}
		// Whatever the character, speed starts equal to DEFAULT_SPEED and rotation at the default
		// factor.
		speed = DEFAULT_SPEED;
		rotateSpeed = DEFAULT_ROTATE_SPEED;

		// 無敵時間の持続時間を設定する
		int level = WeaponLevelManager.instance.LoadWeaponLevel (9);
		// Levels 1 to 5 map to 32 through 72 steps, in steps of 10. Any other value leaves
		// emissionCount at 0, apart from the bonus below.
		switch (level) {
		case 1:
			emissionCount = 32;
			break;
		case 2:
			emissionCount = 42;
			break;
		case 3:
			emissionCount = 52;
			break;
		case 4:
			emissionCount = 62;
			break;
		case 5:
			emissionCount = 72;
			break;
		}

		// ゲンマのパッシブで、効果を増やす
		if (CharacterManager.instance.UsingCharacterNum == 3) {
			// Character 3 gets 8 extra blink steps (1.2 s) and speed effects that last 8 s instead
			// of 5 s.
			emissionCount += 8;
			changeSpeedTime = 8.0f;
		} else {
			changeSpeedTime = 5.0f;
		}
	}
	
	void Update () {
		// カートストップフラグがONならReturn
		if (stopCart) {
			// Freezes lane snapping, turning and the fall check; Death, GameClear_StopCart and
			// TutorialMovement set this flag.
			return;
		}

		// 無敵時間やスピード増減、バリア獲得の際に利用するゲームオブジェクトのPosition/Rotation、計算値情報をアップデートし続ける
		// ステータスや無敵状態になっていない場合は、updateループ自体はかかっているが、処理は入らない
		if (onInvisible) {
			transf_Invisible.position = transf_Cart.position;
		}
		if (statusUp) {
			transf_StatusUp.position = transf_Cart.position;
		}
		if (changeingSpeed) {
			// The offset is rotated with the cart so the particle stays ahead of and above it on
			// any heading.
			transf_ChangeSpeed.position = transf_Cart.position + transf_Cart.TransformDirection(changeSpeedFixPos);
			transf_ChangeSpeed.eulerAngles = transf_Cart.eulerAngles + new Vector3(changeSpeedXNum, 0, 0);
		}

		// 移動煙用ゲームオブジェクトのPosition情報を、このトロッコの情報に合わせてアップデート
		transf_MoveSmoke.position = transf_PrtclPos.position;
		// Points the smoke backwards (yaw + 180) with a 340-degree tilt on X.
		transf_MoveSmoke.eulerAngles = new Vector3(340, this.transf_Cart.eulerAngles.y + 180, 0);

		// Top Off
		transf_StatusUp.position = transf_Cart.position;

		// 毒キノコエリアに入った際に利用する特殊実装用タイマー変数情報を、計算して格納
		if (poisonTimer > -1) {
			// Stops at -1 so the timer does not keep shrinking without bound.
			poisonTimer -= Time.deltaTime;
		}

		// 移動タイマー変数情報を、計算して格納
		timer += Time.deltaTime * (speed * fixMoveSpeed);

		// 移動方向毎の次した判定
		switch(moveAngle){
		// At heading 0 or 180 the cart travels along z, so x is the lateral axis that gets
		// snapped. Lerp starts from the current position each frame while timer grows, so the cart
		// closes on the lane faster than a straight linear move; at timer 1 it lands exactly on
		// the lane.
		case 0:
			
			if(endSwipe){
				gridPosition = Mathf.RoundToInt(transf_Cart.position.x);
				endSwipe = false;
			}
			if(timer <= 1f){
				nowPosition = Mathf.Lerp(transf_Cart.position.x, gridPosition, timer);
			}
			transf_Cart.position = new Vector3(nowPosition, transf_Cart.position.y, transf_Cart.position.z);
			
			break;
		// At heading 90 or 270 the cart travels along x, so z is the lateral axis that gets
		// snapped.
		case 90:

			if(endSwipe){
				gridPosition = Mathf.RoundToInt(transf_Cart.position.z);
				endSwipe = false;
			}
			if(timer <= 1f){
				nowPosition = Mathf.Lerp(transf_Cart.position.z, gridPosition, timer);
			}
			transf_Cart.position = new Vector3(transf_Cart.position.x, transf_Cart.position.y, nowPosition);
			
			break;
		case 180:

			if(endSwipe){
				gridPosition = Mathf.RoundToInt(transf_Cart.position.x);
				endSwipe = false;
			}
			if(timer <= 1f){
				nowPosition = Mathf.Lerp(transf_Cart.position.x, gridPosition, timer);
			}
			transf_Cart.position = new Vector3(nowPosition, transf_Cart.position.y, transf_Cart.position.z);
			
			break;
		// Heading 270 is reached from 0 through ChangeMoveAngle(-90). The LerpAngle step below
		// takes the short way, turning -90 degrees rather than +270.
		case 270:
			
			if(endSwipe){
				gridPosition = Mathf.RoundToInt(transf_Cart.position.z);
				endSwipe = false;
			}
			if(timer <= 1f){
				nowPosition = Mathf.Lerp(transf_Cart.position.z, gridPosition, timer);
			}
			transf_Cart.position = new Vector3(transf_Cart.position.x, transf_Cart.position.y, nowPosition);
			
			break;
		}
		
		// 回転タイマー変数情報を、回転スピード情報をもとに演算して計算を行う
		rotateTimer += Time.deltaTime * rotateSpeed;
		// 移動方向情報、回転タイマー情報などから線形補完を行い、現在の角度を求める
		nowAngle = Mathf.LerpAngle(nowAngle, moveAngle, rotateTimer);
		// 演算によって求められた角度情報を自信に反映する
		transf_Cart.eulerAngles = new Vector3(0, nowAngle, 0);

		// プレイヤーが水場に落下した際、強制的にLifeを0にし、死亡フラグを建てる
		if (transf_Cart.position.y < -5) {
			// A drop below -5 counts as falling into water: the life drain ends the run, and
			// isFellinWater makes Death skip the character launch.
			sc_LifeScript.LifePoint(-100);
			isFellinWater = true;
			deathReason = "Water";
			Death();
		} else if (transf_Cart.position.y < -0.1f) {
			// A smaller drop only marks the cart as falling, which turns on the extra downward
			// force and makes collisions ignored.
			isFalling = true;
		}
	}
	
	// 軌道変更時に受け取るイベント情報
	public void EndRotation () {
		// 各種方式情報を初期化
		Debug.Log("Check");
		// Resets the same timers as ChangeMoveAngle without changing the heading, so the lane snap
		// and the turning interpolation both start again.
		timer = 0;
		rotateTimer = 0;
		endSwipe = true;
	}

	// システムタイマーにより発動するUpdate処理
	void FixedUpdate () {
		// Moves the cart speed units per second along its forward axis; for example speed 1.4 with
		// a 0.02 s fixed step moves it 0.028 per step.
		if (!stopCart) {
			// 移動方向を求める(実態処理)
			moveDir = transf_Cart.forward;
			
			// Translateではなく、MovePositionで移動させる
			rb_Cart.MovePosition(transf_Cart.position + moveDir * speed * Time.fixedDeltaTime);

			// サラマンダーの火を受けた際に使用する落下処理
			if (isFalling) {
				rb_Cart.AddForce (-Vector3.up * gravityPower, ForceMode.Acceleration);
			}
		}
	}

	// 所持している銃の情報を取得
	private void SetGun () {
		// Turns on only the gun at UsingGunNumer and turns off every other one, keeping the active
		// gun as defaultGun for ChangeGun to restore.
		int usingNum = WeaponLevelManager.instance.UsingGunNumer;
		for (int i = 0; i < list_Gun.Count; i++) {
			if (i == usingNum) {
				defaultGun = list_Gun[i];
				defaultGun.SetActive (true);
			} else {
				list_Gun[i].SetActive (false);
			}
		}
	}

	// 受け取った値から次に進むべき軌道を演算する
	private int FixAngle(float angle)
	{
		// Snaps an angle to a heading when it lies within 20 degrees of it; for example 95 gives
		// 90 and 45 gives -1.
		if (angle > 340 || angle < 20)
		{
			return 0;
		}
		else if (angle > 70 && angle < 110)
		{
			return 90;
		}
		else if (angle > 160 && angle < 200)
		{
			return 180;
		}
		else if (angle > 250 && angle < 290)
		{
			return 270;
		}
		// 上記四条件にマッチしなかったものについては、指定範囲外の角度であると判別できる
		return -1;
	}

	// 移動軌道を変更する際に使用する変数(入力された値によって、軌道を変更する)
	private void ChangeMoveAngle (int num) {
		// 各種変数を初期化
		timer = 0;
		rotateTimer = 0;
		endSwipe = true;

		// 現在の軌道情報を上書きする(演算)
		moveAngle += num;

		// 現在の軌道情報によって場合分けを行う
		if(moveAngle == -90){	// -90度をとっている場合、270に直す
			moveAngle = 270;
		}else if(moveAngle == 360){	// 360度をとっている場合、0に直す
			moveAngle = 0;
		}
	}

	// オブジェクトに衝突した場合に発動するイベント
	void OnCollisionEnter(Collision col){
		// While falling, every contact is ignored, derailment included.
		if (isFalling) {
			return;
		}

		// 衝突したオブジェクトの、タグ情報を保存しておく
		colTagName = col.gameObject.tag;
		
		// タグ情報が指定の"Ground_Nothing"(なにもない地面タグ)と一致すれば、Playerのライフ情報を0にして、死亡フラグを建てる
		if (colTagName == "Ground_Nothing") {
			// ライフ情報を保存「sc_LifeScript」し、その上で該当箇所を0に
			sc_LifeScript.LifePoint (-999);

			// 死亡理由により理由を切り分けする
			deathReason = "Derailment";
			// This check comes before the barrier check, so a barrier does not protect against
			// derailment.
			Death();
		}

		// バリア状態の場合、各種ダメージ処理をSkipして無敵状態にできる
		if (onBarrier) {
			// A barrier skips every obstacle and enemy branch below.
			return;
		}

		// 障害物衝突時、タグ情報が"Props"(障害物)もしくは、"Chest"(宝箱)の場合
		if (colTagName == "Props" || colTagName == "Chest") {
			// 無敵状態の場合は障害物を壊すだけに止める(タグによって場合分けしてそれぞれ演算をおこなう)
			if (onInvisible) {
				// While invisible, the cart breaks obstacles instead of being hurt. A Props object
				// without PropScript falls back to MushroomScript.
				if (colTagName == "Props") {
					if (col.gameObject.GetComponent<PropScript>()) {
						col.gameObject.GetComponent<PropScript>().Damaged(999);
					}else{
						col.gameObject.GetComponent<MushroomScript>().Damaged(999);
					}
				} else {
					col.gameObject.GetComponent<ChestScript>().Damaged(999);
				}
				return;
			}

			// プレイヤーにダメージを調整して、プレイヤー自信に死亡フラグを建然る
			sc_LifeScript.LifePoint (-100);
			
			// 画面揺れ
			Camera.main.GetComponent<CameraController>().ShakeScreen(0.1f);
			// An obstacle hit without invisibility drains 100 life and ends the run.
			deathReason = "Obstacle";
			Death();
		} else if (colTagName.Contains ("Enemy") || colTagName.Contains ("Boss")) {	// 敵攻撃衝突時、タグ情報が"Enemy"(ゾンビ)もしくは、"Boss"(ボス)の場合
			// 無敵状態の場合は待つだけに止める(タグによって場合分けしてそれぞれ演算をおこなう)
			if (onInvisible) {
				return;
			}

			// The enemy branch above matches any tag containing "Enemy" or "Boss", this name
			// included.
			if (colTagName == "BossSpecialWeapon") {
				// 無敵状態でない場合、ダメージをうけるための処理を走らせる(パーティクル出力/衝突時のダメージ処理/タグ処理)
				prtcl_DamagePlayer.transform.position = col.contacts [0].point;
				prtcl_DamagePlayer.Emit (20);
				Damaged (1);
			} else {
				// 無敵状態でない場合、ダメージをうけるための処理を走らせる(パーティクル出力/衝突時のダメージ処理/タグ処理)
				prtcl_DamagePlayer.transform.position = col.contacts [0].point;
				prtcl_DamagePlayer.Emit (20);
				Damaged (1);
			}
		}
	}

	// 超出力的でぶつかる判定オブジェクトに衝突した場合に発動するイベント
	void OnTriggerStay(Collider col){
		// バリア状態の場合、各種ダメージ処理をSkipして無敵状態にできる
		if (onBarrier) {
			// OnTriggerStay fires every physics step, so poisonTimer is what limits poison hits to
			// one every 2 s; the first hit can happen 1.5 s after Start at the earliest.
			return;
		}

		// 毒のダメージを受けつけるためのタイマー変数が0以上になり、かつ、タグ情報が"Mushroom"(毒キノコ)や、オブジェクト情報が"PoisonArea"(毒キノコの毒エリア)場合の処理
		if (poisonTimer < 0 && col.gameObject.tag == "Mushroom" && col.gameObject.name == "PoisonArea") {
			// 無敵状態の場合はSkipして待つだけに止める
			if (onInvisible) {
				// Returning here leaves poisonTimer below 0, so damage can apply as soon as
				// invisibility ends.
				return;
			}

			// 毒の頭蓋骨エフェクトを発動する
			Camera.main.transform.FindChild ("Prtcl_Skull").GetComponent<ParticleSystem>().Play();
			
			// 次の侵入までどれくらいの秒数待たせるかを定義する(現在は2s/Global:poisonTimer)
			poisonTimer = 2;
			
			// 衝突したもの次第でヒットエフェクトのPositionを変更する
			prtcl_DamagePlayer.transform.position = transf_Cart.position + new Vector3 (0, 0.5f, 0);
			
			// ダメージパーティクルエフェクトを規定分出力する
			prtcl_DamagePlayer.Emit (20);
			
			// Playerにダメージを与える
			Damaged (1);
			
		}
	}

	// オブジェクトに衝突した場合に発動するイベント(情報交換的な役割がある)
	void OnTriggerEnter (Collider col) {
		// 軌道変更が必要な箇所で、衝突したものが軌道変更必要情報である場合
		if(col.tag == "Rail"){
			
			// Entering a rail that is already marked as passed counts as derailment; otherwise the
			// rail is marked as passed and scores 1.
			RailScript rs;
			// どのレールに衝突したのか格納しておく
			rs = col.gameObject.GetComponent<RailScript>();
			
			// すでに衝突してるレールに再スイッチ入った場合
			if(rs.isPassed){
				// ライフ情報を保存「sc_LifeScript」し、その上で該当箇所を0に
				sc_LifeScript.LifePoint (-999);

				// 死亡理由により理由を切り分けする
				deathReason = "Derailment";
				Death();
			}else{
				
				// 正常な軌道の場合、現在の通ったレールのところ情報をUpdate(つまり、通過済みになる)
				rs.isPassed = true;
				
				// スコアを加算する
				sc_ScoreScript.UpdateScore(1);
				
				// 衝突オブジェクトがレールの場合、各種レール情報にによって分岐する
				switch(col.GetComponent<RailScript>().railType){
				// Type 0 is straight and needs no turn. Types 3 to 6 are corners, and each accepts
				// two entry headings; any other heading leaves the cart unturned.
				case 0:
					
					break;
				// For example, heading 270 turns +90: moveAngle goes 270 to 360, which wraps to 0.
				// Heading 180 turns -90 to 90.
				case 3:
					
					if(cartRotation == 270){
						ChangeMoveAngle(90);
						cartRotation = 0;
					}else if(cartRotation == 180){
						ChangeMoveAngle(-90);
						cartRotation = 90;
					}
					break;
				// Heading 0 turns +90 to 90; heading 270 turns -90 to 180.
				case 4:
					
					if(cartRotation == 0){
						ChangeMoveAngle(90);
						cartRotation = 90;
					}else if(cartRotation == 270){
						ChangeMoveAngle(-90);
						cartRotation = 180;
					}
					break;
				// Heading 0 turns -90 to 270; heading 90 turns +90 to 180.
				case 5:
					
					if(cartRotation == 0){
						ChangeMoveAngle(-90);
						cartRotation  = 270;
					}else if(cartRotation == 90){
						ChangeMoveAngle(90);
						cartRotation = 180;
					}
					break;
				// Heading 90 turns -90 to 0; heading 180 turns +90 to 270.
				case 6:
					
					if(cartRotation == 90){
						ChangeMoveAngle(-90);
						cartRotation = 0;
					}else if(cartRotation == 180){
						ChangeMoveAngle(90);
						cartRotation = 270;
					}
					break;
				}
			}
		}
		
		// バリア状態の場合、各種ダメージ処理をSkipする
		if (onBarrier) {
			// Rails are handled above this check, so turning still works while the barrier is up.
			return;
		}


		
		// 人形が出した爆弾に衝突した場合の処理
		if(col.tag == "EnemyBomb") {
			// 無敵状態の場合はSkipして待つだけに止める
			if (onInvisible) {
				return;
			}

			// The hit effect is lifted 0.5 above the cart because a trigger has no contact point.
			prtcl_DamagePlayer.transform.position = transf_Cart.position + new Vector3 (0, 0.5f, 0);
			prtcl_DamagePlayer.Emit (20);
			Damaged (1);

			deathReason = "Poison";
		}
	}

	// 無敵時間用のタイマーコルーチンを用意
	private IEnumerator InvicibleTime () {
		// レイヤー情報を差し替えて、無敵状態にする
		gameObject.layer = layer_Invicible;

		// 次の出現エミッション感覚をとる
		float emissionInterval = 0.15f;
		
		// 穴が開いた際に出現するモデルの透明化を行うループ
		for(int i = 0; i < 14; i ++){
			// Even steps show the damaged material and odd steps the default one. Fourteen steps
			// of 0.15 s give 2.1 s, and the last step (13) ends on the default material.
			if(i == 0 || i % 2 == 0){
				mesh_Cart.material = mat_Damaged;
				mesh_Chara.material = mat_Damaged;
			}else{
				mesh_Cart.material = mat_Default;
				mesh_Chara.material = mat_Default;
			}
			yield return new WaitForSeconds(emissionInterval);
		}
		// 上記をループしおえたら、通常のレイヤーに戻し、無敵状態をはずれるように条件分岐にかける
		if(!onInvisible && !onBarrier){
			// The Dead layer stays while item invisibility or a barrier is active, since both of
			// those need it.
			ReturnDefaultLayer();
		}
	}

	// アイテムゲット時かつ、スコアが規定数を超えた際に発動する無敵時間タイマー
	private IEnumerator ItemInvisible () {
		// レイヤー情報を差し替えて、無敵状態にする
		gameObject.layer = layer_Invicible;
		
		// 次の出現エミッション感覚をとる
		float emissionInterval = 0.15f;

		// The bar's duration equals the full blink time; for example 32 steps × 0.15 s = 4.8 s.
		HPbarScript uiHPbarInvicible = sc_HPbarControllerScript.SpawnHPbarInvisible (transf_Cart, emissionInterval * emissionCount, emissionInterval * emissionCount, 1);
		
		// 穴が開いた際に出現するモデルの透明化を行うループ
		for(int i = 0; i < emissionCount; i ++){
			if(i == 0 || i % 2 == 0){
				mesh_Cart.material = mat_Damaged;
				mesh_Chara.material = mat_Damaged;
			}else{
				mesh_Cart.material = mat_Default;
				mesh_Chara.material = mat_Default;
			}
			yield return new WaitForSeconds(emissionInterval);

			// Shows the remaining time; after step i it is 0.15 × (emissionCount − i).
			uiHPbarInvicible.UpdateHP (emissionInterval * (emissionCount - i));

			// Ends the effect early once the cart has stopped, whether from death or game clear.
			if (stopCart) {
				break;
			}
		}

		// HPバーをDelete
		if (uiHPbarInvicible) {
			// The Unity object check above skips the delete if the bar no longer exists.
			uiHPbarInvicible.Delete ();
		}

		// 上記をループしおえたら、パーティクルを停止し、再利用できるようにリフレッシュする。
		prtcl_Invisible.Stop ();
		// Clearing removes the particles that are still alive, so the next Play starts clean.
		prtcl_Invisible.Clear ();
		
		// 無敵状態を解除する
		onInvisible = false;
		ReturnDefaultLayer();

		// 無敵状態が終了したことをユーザーに認識させるために、音を鳴らす
		GameObject.FindWithTag ("Audio").GetComponent<AudioManager> ().PlaySE ("DisableItem");
	}

	// 無敵状態になるための条件を分岐させる(イベント受け取り)
	public void EnableInvisible () {
		// パーティクルを発動させて、無敵モードにする
		prtcl_Invisible.Play ();
		// The coroutine is started by its name string, which is the form StopCoroutine needs if it
		// is ever stopped by name.
		onInvisible = true;

		// 無敵時間を計算するコルーチンをスタートさせる
		StartCoroutine ("ItemInvisible");
	}

	// 無敵状態を解除する処理
	private void ReturnDefaultLayer () {
		// すでに死亡フラグが立てられている(クリア状態)でないか条件分岐させる
		if (!isGameClear) {
			// プレイヤー状態のレイヤー情報に差し替える
			gameObject.layer = layer_Player;
		}
	}

	// ダメージを受けた際に発動する条件分岐
	public void Damaged(int damage)	{
		// ダメージ計算をライフ情報をスクリプトから呼び出して情報をアップデートする
		if (sc_LifeScript.LifePoint (-damage)) {
			deathReason = "Enemy";
			Death();
		} else {
			// 死亡フラグが立っていない場合、無敵時間のコルーチンを発生させる
			StartCoroutine("InvicibleTime");
			
			// 被ダメージ時の、画面の揺れを発生させる
			Camera.main.GetComponent<CameraController>().ShakeScreen(0.1f);
			
			// 被ダメージ時の、音を発生させる
			GameObject.FindWithTag("Audio").GetComponent<AudioManager>().PlaySE("PlayerDamaged");

			// ムニョムニョが自分で使用しているスキルの除外判定
			if (sc_LifeScript.CurrentLifePoint () == 1 && CharacterManager.instance.UsingCharacterNum == 5) {
				// Character 5 drops to DEFAULT_SPEED − 0.25 once exactly 1 life is left.
				ChangeSpeed_MunyoPower (true);
			}
		}
	}

	// 死亡した際に発動するイベント
	private void Death()
	{
		// バリア状態の場合は、解除する
		if (onBarrier) {
			// Removes an active barrier so it does not outlast the run.
			sc_BarrierScript.Delete ();
		}

		// スピード増減状態の場合は、解除する
		if (changeingSpeed) {
			prtcl_SpeedUp.Stop ();
			prtcl_SpeedDown.Stop ();
		}
		
		// 死亡時の、画面の揺れを発生させる
		Camera.main.GetComponent<CameraController>().ShakeScreen(0.2f);
		
		// 煙パーティクルのゲームオブジェクトを非表示にして、カメラの動きを止め、現在のスピードをリセットしてゲーム終了状態にする
		prtcl_MoveSmoke.gameObject.SetActive(false);
		Camera.main.GetComponent<CameraController>().StopCamera (true);

		// トロッコの判定をなくし、物理演算もなくする
		gameObject.layer = layer_Invicible;
		// Turning off the collider and zeroing all motion stops any further collisions or drift
		// after death.
		col_Cart.enabled = false;
		rb_Cart.useGravity = false;
		rb_Cart.velocity = Vector3.zero;
		rb_Cart.angularVelocity = Vector3.zero;
		
		// 川に落ちたかどらかの条件分岐
		if (!isFellinWater) {
			// 何かしらの処理が走っているかもしれないので、ストップを最初にかける
			StopCoroutine ("InvicibleTime");

			// トロッコの透明化解除
			mesh_Cart.material = mat_Default;
			mesh_Chara.material = mat_Default;

			// 現在地を取得
			float addPosition_X = -1 * transf_Cart.position.x / 8;
			
			// キャラクターモデルを物理演算させて、ダンスモーションを行うように仕向ける
			rb_Chara.isKinematic = false;
			rb_Chara.transform.eulerAngles = new Vector3 (Random.Range (-45f, -65f), 180, Random.Range (-35f, 35f));
			// addPosition_X is −x / 8, so for x = 4 the impulse is (−0.5, 1, −0.2) × 13 = (−6.5,
			// 13, −2.6), throwing the character up and toward x = 0.
			rb_Chara.AddForce (new Vector3 (addPosition_X, 1, -0.2f) * 13, ForceMode.Impulse);
		}
		
		// 音の再生
		GameObject.FindWithTag ("Audio").GetComponent<AudioManager> ().PlaySE ("PlayerDeath");

		// 死亡時パーティクル発動開始
		prtcl_DeathPlayer_1.transform.position = transf_Cart.position;
		prtcl_DeathPlayer_2.transform.position = transf_Cart.position;
		prtcl_DeathPlayer_1.Emit (100);
		prtcl_DeathPlayer_2.Emit (120);
		
		// 敵がボスかどうか判定し、ボスだったらHPを保存する
		if (GameObject.FindWithTag ("Boss")) {
			// Saves the boss's HP and reports the death as caused by the boss.
			GameObject.FindWithTag ("Boss").GetComponent<BossController> ().SaveBossHP ();

			if (deathReason == "Enemy" || deathReason == "Obstacle") {
				deathReason = "Boss";
			}
		}
		
		// Set after the effects so that Update and FixedUpdate stop moving the cart from the next
		// frame on.
		stopCart = true;
		
		// シーン名でゲーム種別を分けて、リザルト画面もしくはチュートリアルの表示
		if (Application.loadedLevelName.Contains ("Tutorial")) {
			GameObject.Find ("TutorialManager").GetComponent<TutorialManager> ().DeathPlayer ();
		} else {
			// Outside tutorial scenes, the game over is reported, the UI gets the death reason,
			// and FadeOut disables this component.
			GameManager.instance.GameOver ();
			GameObject.FindWithTag ("Canvas").GetComponent<UIScript> ().SetDeathReason (deathReason);
			
			FadeOut ();
		}
	}

	// 広告用の暗転演出を見た際に利用するメソッド
	private void FadeOut () {
		// Disabling the component stops Unity from calling Update and FixedUpdate on it at all.
		this.enabled = false;
	}

	// プレイヤーのライフ情報を更新する
	public void UpdatePlayerLife (int num) {
		// ライフ情報を受け、死亡フラグの建然るかどうかを条件分岐で求める
		if (sc_LifeScript.LifePoint (num)) {
			// num can be positive or negative; Death runs whenever LifePoint reports that the
			// player is dead.
			Death ();
		}

		// ムニョムニョのスキル状態を解除する
		if (CharacterManager.instance.UsingCharacterNum == 5) {
			// For character 5, any life change sets speed back to DEFAULT_SPEED, which also ends
			// an active speed item.
			ChangeSpeed_MunyoPower (false);
		}
	}

	// プレイヤーの現在のライフ情報を格納する
	public int CheckPlayerLife () {
		return sc_LifeScript.CurrentLifePoint ();
	}

	// プレイヤーの特殊状態をOnにする
	public void StatusUp () {
		// 特殊状態の際の、パーティクル情報を呼び出し、現在地に表示させる
		prtcl_StatusUp.transform.position = transf_Cart.position;
		prtcl_StatusUp.Play ();
		
		// 特殊状態の条件分岐により、GlobalフラグをONにして、2秒間の侵入成功を認識させる
		statusUp = true;
		// For 2 s, statusUp makes Update keep the status particle on the cart.
		Invoke("EndStatusUp", 2);
	}

	// 上記の効果が終了したことを認識させるための処理
	private void EndStatusUp () {
		statusUp = false;
	}

	// バリアダメージを受け取ることができる状態にする
	public void EnableBarrier () {
		// レイヤー情報を差し替えて、バリア状態にする
		gameObject.layer = layer_Invicible;
		// The layer change and the flag together block collisions and every damage branch in the
		// handlers.
		onBarrier = true;

		// 外面的条件を認識させるための処理を呼び出す
		sc_BarrierScript.EnableBarrier ();
	}

	// バリアダメージを受け取ることができる状態を解除する
	public void DisableBarrier () {
		// バリアが消失したことを認識しやすくするために、解除用の音を追加する
		GameObject.FindWithTag ("Audio").GetComponent<AudioManager> ().PlaySE ("DisableItem");
		
		// 内部的条件を認識させるための処理を呼び出す
		onBarrier = false;
		// Restores the Player layer unless the game has been cleared.
		ReturnDefaultLayer ();

		// 外面的条件を認識させるためのゲームオブジェクトSetActiveをもとに戻すためにはずす
		go_Barrier.SetActive (false);
	}

	// スピード変化アイテム取得時に利用するスピード演算スキーム
	public void ChangeSpeed (float num) {
		// スピード増減フラグをOnにして
		changeingSpeed = true;

		// Num情報に正負の値(1/-1)が格納されているため、分岐することができ、同時に増減演算を行う
		if (num > 0) {
			// A positive num adds 0.4 and sets the turn factor to 2, for example 1.4 becomes 1.8.
			// Otherwise the cart slows by 0.4 with a turn factor of 0.5, for example 1.4 becomes
			// 1.0.
			changeSpeedXNum = 180;
			changeSpeedFixPos = new Vector3 (0, 0.4f, 0.4f);
			transf_ChangeSpeed = prtcl_SpeedUp.GetComponent<Transform> ();
			prtcl_SpeedUp.Play ();

			// スピードを格納する(増減値は指定した秒数)
			speed += speedPlus;
			rotateSpeed = fast_rotateSpeed;
		} else {
			changeSpeedXNum = 90;
			changeSpeedFixPos = Vector3.up;
			transf_ChangeSpeed = prtcl_SpeedDown.GetComponent<Transform> ();
			prtcl_SpeedDown.Play ();

			// スピードを格納する
			speed -= speedPlus;
			// The Invoke below ends the effect after changeSpeedTime, which is 5 s, or 8 s for
			// character 3.
			rotateSpeed = slow_rotateSpeed;
		}

		// 効果演算条件の有効時間を認識させるため、指定した秒数を経過させるまでEndSpeedChangeメソッドを呼び出さないように仕向ける
		Invoke ("EndSpeedChange", changeSpeedTime);
	}

	// ムニョムニョスキルの効果分岐
	public void ChangeSpeed_MunyoPower (bool state) {
		// スピード増減アイテムの取得状況を認識して、取得中の場合は、それを解除する
		if (changeingSpeed) {
			// Ends any active speed item first so its particles stop and its speed change does not
			// stack.
			EndSpeedChange ();
		}
		
		// 状態に応じた演算をする
		if (state) {
			// For example 1.4 − 0.25 = 1.15.
			speed = DEFAULT_SPEED - 0.25f;
		} else {
			speed = DEFAULT_SPEED;
		}
	}

	// スピード増減効果を終了するための処理。Invokeにより呼び出される。
	public void EndSpeedChange () {
		// スピード増減フラグのパーティクル発動を認識して、解除する
		if (prtcl_SpeedUp.isPlaying) {
			// Only one speed particle runs at a time, so the one that is playing shows which
			// effect to stop.
			prtcl_SpeedUp.Stop ();
		} else {
			prtcl_SpeedDown.Stop ();
		}
		
		// スピード増減処理フラグを解除して、スピードと回転スピードを通常の値に戻す
		changeingSpeed = false;
		// Restores the current DEFAULT_SPEED, which already includes any beginner-mode ramp.
		speed = DEFAULT_SPEED;
		rotateSpeed = DEFAULT_ROTATE_SPEED;
	}

	// レール1個に対応するトロッコのスピード演算スキーム(beginnerModeであり、DEFAULT_SPEEDが1.4f以下の際に、上限までスピードを格納する)
	public void UpdateCartSpeed () {
		// "初心者モード(ビギナーモード)"フラグを判定して、
		if (beginnerMode) {
			// 元もとのスピードに対して、スピードの上昇値を計上
			DEFAULT_SPEED += 0.05f;

			// 上限値の臨界点を定義しておき、元もとのスピードの値が上限値を超えたら、上限値に戻す
			if (DEFAULT_SPEED > 1.4f) {
				// Each call adds 0.05 up to 1.4, so a start at 0.9 reaches the cap after 10 calls.
				DEFAULT_SPEED = 1.4f;
			}
		}

		// スピードの変革が有効でない場合は、現在のスピードを更新する
		if (!changeingSpeed) {
			// While a speed item is active, speed is left alone; EndSpeedChange applies the new
			// default when the item ends.
			speed = DEFAULT_SPEED;
		}
	}

	// 銃の種類を切り替える処理を分岐させる
	public void ChangeGun (string name) {
		// 文字情報ごとに場合分けを行う
		switch(name){
		// Indices 5 to 7 hold the switchable guns, so these cases need at least 8 entries in
		// list_Gun. Names not listed here change nothing.
		case "Power":
			defaultGun.SetActive(false);
			list_Gun[6].SetActive(false);
			list_Gun[7].SetActive(false);
			list_Gun[5].SetActive(true);

			break;
		case "Speed":
			defaultGun.SetActive(false);
			list_Gun[5].SetActive(false);
			list_Gun[7].SetActive(false);
			list_Gun[6].SetActive(true);
			break;
		case "Laser":
			defaultGun.SetActive(false);
			list_Gun[5].SetActive(false);
			list_Gun[6].SetActive(false);
			list_Gun[7].SetActive(true);
			break;
		case "Default":
			// Turns off index 5 and everything after it, then turns defaultGun back on.
			for(int i = 5; i < list_Gun.Count; i ++){
				list_Gun[i].SetActive(false);
			}

			defaultGun.SetActive(true);
			break;
		}
	}

	// ゲーム終了時に発動するイベント
	public void GameClear_StopCart () {
		// 現在のステータスをトロッコを使えない状態として、Playerのレイヤーをイベント仕様に差し替える
		stopCart = true;
		// isGameClear keeps ReturnDefaultLayer from putting the cart back on the Player layer once
		// the game is over.
		isGameClear = true;
		gameObject.layer = layer_Invicible;
		
		// 煙パーティクルを削除して、ゲーム異常感を演出する
		transf_MoveSmoke.GetComponent<ParticleSystem> ().Stop ();
	}

	// ゲーム終了後のイベント
	public void GameClear_ShowWindow () {
		// クリアUIを表示するように仕向けて、自信は機能するのをストップする
		GameManager.instance.GameClear ();
		// Disabling the component stops its Update and FixedUpdate loops after the clear window is
		// shown.
		this.enabled = false;
	}

	// 操作を一時的に解除するようにするための演算メソッド(チュートリアル時に使用する)
	public void TutorialMovement (bool state) {
		// true freezes the cart's movement and turning, and false lets it run again.
		stopCart = state;
	}
}
