/*
 * Bobs the object up and down around its starting position with a random material, speed and
 * height, and lets other code park it to one side and bring it back. Awake records the start
 * position, and Start and ShowArrowBalloon pick the random values. Update applies the sine offset
 * only while showArrowBallon is true. HideArrowBalloon clears that flag, and it is set again only
 * when ShowArrowBalloon's return tween calls StartMove.
 */
using UnityEngine;
using System.Collections.Generic;

public class ArrowBalloonScript : MonoBehaviour {

	//検知用バルーンのメッシュレンダラ
	private Transform transf_Balloon;
	private MeshRenderer mesh_Balloon;

	public List<Material> list_BalloonColors;

	private float defaultYPos;
	private float defaultXPos;
	private float defaultZPos;

	private float moveSpeed;
	private float moveAmount;
	private float moveTimer;

	bool showArrowBallon=true;

	void Awake () {
		//各コンポーネント
		transf_Balloon = GetComponent<Transform>();
		mesh_Balloon = GetComponent<MeshRenderer>();

		//各初期位置
		defaultYPos = transf_Balloon.position.y;
		defaultXPos = transf_Balloon.position.x;
		defaultZPos = transf_Balloon.position.z;

	}

	void Start () {
		// 色をランダムにして、スクリプトの処理の値もランダムにする
		mesh_Balloon.material = list_BalloonColors[Random.Range(0,list_BalloonColors.Count)];

		moveSpeed = Random.Range(0.5f,2f);
		moveAmount = Random.Range(0.05f,0.2f);
	}

	void Update () {

		// 表示されてたら更新
		if(showArrowBallon==true){
			//入れたスピードだけ移動
			moveTimer += Time.deltaTime;

			// Example: with speed 1 and amount 0.1, after 1.57 s the offset is sin(1.57)*0.1 ≈
			// +0.1, the top of the bob.
			transf_Balloon.position = new Vector3(defaultXPos, defaultYPos+(Mathf.Sin(moveSpeed * moveTimer)*moveAmount), defaultZPos);
		}
	}

	// バルーンを位置を指定
	public void HideArrowBalloon(){
		showArrowBallon = false;
		// The object goes to x = -2.5 or 2.5, on the side it started from, and keeps its current
		// height.
		if(defaultXPos<0){
			iTween.MoveTo(this.gameObject, new Vector3(-2.5f, transf_Balloon.position.y, defaultZPos), 0.5f);
		}else{
			iTween.MoveTo(this.gameObject, new Vector3(2.5f, transf_Balloon.position.y, defaultZPos), 0.5f);
		}
	}

	// バルーンを表示して、上下に動かすのを再開
	public void ShowArrowBalloon(){
		// 色とスピードの処理をランダムにしなおし
		mesh_Balloon.material = list_BalloonColors[Random.Range(0,list_BalloonColors.Count)];
		moveSpeed = Random.Range(0.5f,2f);
		moveAmount = Random.Range(0.05f,0.2f);

		//すぐにバルーンの判定がオンになってしまうので、ちょっとまって元の位置にバルーンを戻す
		iTween.MoveTo(this.gameObject, iTween.Hash("x",defaultXPos,"y",defaultYPos,"time", 0.5f,"oncomplete","StartMove","oncompletetarget",this.gameObject));
	}

	//座標を戻したあと上下に動くのを再開
	void StartMove(){
		moveTimer = 0f;
		showArrowBallon = true;
	}
}
