/*
 * Drives a seagull enemy that flies forward at a fixed height while sliding sideways toward the
 * player's x. Init sets up references and state and starts CheckPos. After a 3 second delay,
 * CheckPos checks once a second whether the player has passed the seagull by more than 5 units in
 * z, and calls Death if so. Damage, HP bar, bomb and particle handling follow the same pattern as
 * the ground enemies, with the death burst placed just 0.1 above the bird.
 */
using UnityEngine;
using System.Collections;

public class Enemy_SeagullScript : MonoBehaviour {
    /// <summary>
    /// Forward speed in units per second, applied each frame in Update.
    /// </summary>
    private float speed = 3.5f;
	
    private Transform transf_Seagull;
    private Transform transf_Target;
    private ParticleSystem prtcl_Damage;
    private ParticleSystem prtcl_Death;
    private ParticleSystem prtcl_Death_Main;
    private HPbarScript sc_HPbarScript;
    private float lifePoint;
    private float targetXpos;
    /// <summary>
    /// SmoothDamp's current velocity, passed by ref.
    /// </summary>
    private float velocity;
    private bool firstDamaged;
    private bool isDead;
	
    public void Init(Vector3 pos, float life) {
        transf_Seagull = GetComponent<Transform>();
        transf_Target = GameObject.FindWithTag("Player").GetComponent<Transform>();
        prtcl_Damage = GameObject.FindWithTag("Prtcl_Damage").GetComponent<ParticleSystem>();
        prtcl_Death = GameObject.Find("Prtcl_Death").GetComponent<ParticleSystem>();
        prtcl_Death_Main = GameObject.Find("Prtcl_Death_Main").GetComponent<ParticleSystem>();
        transf_Seagull.position = new Vector3(pos.x, 0.6f, pos.z);
        lifePoint = life;
        firstDamaged = true;
        isDead = false;
        gameObject.SetActive(true);
        StartCoroutine("CheckPos");
    }
	
    void Update() {
        // SmoothDamp with a 2 second smooth time gives a lagging slide to the player's x; velocity
        // must persist between frames.
        targetXpos =  Mathf.SmoothDamp(transf_Seagull.position.x, transf_Target.position.x, ref velocity, 2.0f);
        // Height is forced to 0.6 every frame, so only x and z ever change.
        transf_Seagull.position = new Vector3(targetXpos, 0.6f, transf_Seagull.position.z);
        // Translate defaults to local space, so the seagull advances along its own forward axis;
        // this script never sets its rotation.
        transf_Seagull.Translate(Vector3.forward * speed * Time.deltaTime);
    }
    
    // プレイヤーを通過したかどうか
    private IEnumerator CheckPos() {
        // No retirement check runs during the first 3 seconds after Init.
        yield return new WaitForSeconds(3.0f);
        while(true){
            if(transf_Target.position.z - transf_Seagull.position.z > 5.0f) {
                Death();
            }
            yield return new WaitForSeconds(1.0f);
        }
    }
	
    /// <summary>
    /// Same rules as the other enemies: a bar with height 0.5 is spawned on the first surviving
    /// hit, a first hit that kills creates none, and isDead blocks hits after death.
    /// </summary>
    public void Damaged(float damage) {
        if(isDead) return;
        if(firstDamaged) {
            if(lifePoint - damage > 0) {
                sc_HPbarScript = GameObject.FindWithTag("HP").GetComponent<HPbarControllerScript>().SpawnHPbar(transf_Seagull, lifePoint, lifePoint - damage, 0.5f);
                firstDamaged = false;
            }
        }
        lifePoint -= damage;
        if(lifePoint <= 0) {
            GameObject.FindWithTag("Audio").GetComponent<AudioManager>().PlaySE("Destroyed");

            prtcl_Death.transform.position = transf_Seagull.position;
            prtcl_Death_Main.transform.position = transf_Seagull.position + new Vector3(0, 0.1f, 0);
            prtcl_Death.Emit(40);
            prtcl_Death_Main.Emit(30);

            Death();
        }
        else {
            sc_HPbarScript.UpdateHP(lifePoint);
        }
    }
    
    private void Death() {
        isDead = true;
        if(!firstDamaged) {
            sc_HPbarScript.Delete();
        }
        transf_Seagull.gameObject.SetActive(false);
    }
	
    /// <summary>
    /// A bullet only shows particles at the contact point; a bomb kills at once whatever life
    /// remains.
    /// </summary>
    void OnCollisionEnter(Collision col) {
        if(col.gameObject.tag == "Bullet") {	// チームの弾を受けたとき
            prtcl_Damage.transform.position = col.contacts[0].point;    // ヒットした場所を取得
            prtcl_Damage.Emit(10);  // ヒット位置にパーティクル生成
            
        }
        else if(col.gameObject.tag == "Bomb") {  // チームのボムを受けたとき
            prtcl_Death.transform.position = transf_Seagull.position;
            prtcl_Death_Main.transform.position = transf_Seagull.position + new Vector3(0, 0.1f, 0);
            prtcl_Death.Emit(40);
            prtcl_Death_Main.Emit(30);

            Death();
        }
    }
	
    // ガジェットのレーザーガンが敵にヒットしたときのパーティクル
    public void LaserGunParticle() {    
        prtcl_Damage.transform.position = transf_Seagull.position;
        prtcl_Damage.Emit(10);
    }
}
