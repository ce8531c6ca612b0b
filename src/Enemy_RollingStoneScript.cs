/*
 * Drives a rolling stone enemy that moves across a grid map in straight runs and dies from damage,
 * from a bomb, or from falling behind the player. Init gathers scene references, places the stone
 * and calls Move. Move reads the map around the stone's rounded position, picks a direction and
 * starts an iTween run. When that run completes, iTween calls Move again, so runs chain until
 * Death deactivates the object. Update only spins the model. Damaged, OnCollisionEnter and
 * LaserGunParticle are how hits arrive; the first survivable hit creates an HP bar, which Death
 * removes.
 */
using UnityEngine;

public class Enemy_RollingStoneScript : MonoBehaviour {
    /// <summary>
    /// Fixed height of the stone. Init places it here and every run changes only x or z, so y stays
    /// at this value.
    /// </summary>
    private const float defaultYPos = 0.396f;
    private const float nextActionInterval = 2.0f;
    /// <summary>
    /// Height passed to SpawnHPbar for the bar shown above the stone.
    /// </summary>
    private const float hpBarHeight = 0.5f;

    private Transform transf_RollingStone;
    private Transform transf_Target;
    private ParticleSystem prtcl_Damage;
    private ParticleSystem prtcl_Death_Main;
    private ParticleSystem prtcl_Death;
    private HPbarScript sc_HPbarScript;   // 敵に付加するHPバー
    private MapGenerator sc_MapGenerator;
    private int currentXpos;
    private int currentZpos;
    private float lifePoint;
    /// <summary>
    /// True until an HP bar has been spawned; Death reads it to know whether a bar exists to
    /// delete.
    /// </summary>
    private bool firstDamaged;
    /// <summary>
    /// Counts runs along z taken outside the escape branch, both downward runs and upward fallback
    /// runs; an upward run that brings it to 2 sets anotherAction.
    /// </summary>
    private int backCheckNum = 0;
    /// <summary>
    /// When set, the next Move call tries left, right or forward before rolling backward, then
    /// clears this flag and backCheckNum.
    /// </summary>
    private bool anotherAction = false;
    /// <summary>
    /// Set by Death so that later Damaged calls return at once.
    /// </summary>
    private bool isDead;
	
    /// <summary>
    /// Resets every per-life field as well as position and active state, so a previously
    /// deactivated stone starts fresh. It must run before Update or any hit, because those use the
    /// references fetched here.
    /// </summary>
    public void Init(Vector3 pos, float life) {
        transf_RollingStone = GetComponent<Transform>();
        transf_Target = GameObject.FindWithTag("Player").GetComponent<Transform>();
        prtcl_Damage = GameObject.FindWithTag("Prtcl_Damage").GetComponent<ParticleSystem>();
        prtcl_Death_Main = GameObject.Find("Prtcl_Death_Main").GetComponent<ParticleSystem>();
        prtcl_Death = GameObject.Find("Prtcl_Death").GetComponent<ParticleSystem>();
        sc_MapGenerator = GameObject.FindWithTag("MapGenerator").GetComponent<MapGenerator>();
        transf_RollingStone.position = new Vector3(pos.x, defaultYPos, pos.z);
        lifePoint = life;
        firstDamaged = true;
        backCheckNum = 0;
        anotherAction = false;
        isDead = false;
        transf_RollingStone.gameObject.SetActive(true);
        // Starts the first run; every later run is started from the tween's oncomplete callback.
        Move();
    }
	
    /// <summary>
    /// Rotate works in the stone's local axes, so the spin follows the facing each Move* call sets
    /// through eulerAngles; at 360 degrees per second that is one full turn per second.
    /// </summary>
    void Update() {
        // 回転
        transf_RollingStone.Rotate(-Vector3.right * 360.0f * Time.deltaTime);
    }
	
    /// <summary>
    /// Priority order: first the escape to the sides or forward, when anotherAction is set and one
    /// of those cells is 1. Next a run backward in z. Last, a coin flip decides whether left or
    /// right is tried first, with forward as the final choice. If no neighbour cell is 1, no tween
    /// starts, Move is not called again, and the stone stays in place while still spinning.
    /// </summary>
    private void Move() {
        // A stone more than 5 units behind the player in z is retired, and plans no more rolls.
        if(transf_Target.position.z - transf_RollingStone.position.z > 5.0f) {
            Death();
            return;
        }

        // Each scan starts at 1 and counts up while the next cell is still 1, so num - 1 is the
        // length of the open run. Example: x-1 and x-2 are 1 and x-3 is not; num becomes 2, then
        // 3, the loop stops, and MoveLeft(2) is called.
        int num = 1;
        // Rounding maps the position where the tween ended back to integer grid indices;
        // GetMapListNum takes z first, then x.
        currentXpos = Mathf.RoundToInt(transf_RollingStone.position.x);
        currentZpos = Mathf.RoundToInt(transf_RollingStone.position.z);
        // 行き止まり時その1
        if(anotherAction && (sc_MapGenerator.GetMapListNum(currentZpos, currentXpos - 1) == 1 || sc_MapGenerator.GetMapListNum(currentZpos, currentXpos + 1) == 1 || sc_MapGenerator.GetMapListNum(currentZpos + 1, currentXpos) == 1)) {
            // With integer bounds Random.Range excludes the maximum, so this is an even choice
            // between trying left first and trying right first.
            if(Random.Range(0, 2) == 0) {
                if(sc_MapGenerator.GetMapListNum(currentZpos, currentXpos - 1) == 1) {
                    do {
                        num ++;
                    }
                    while(sc_MapGenerator.GetMapListNum(currentZpos, currentXpos - num) == 1);
                    MoveLeft(num - 1);
                }
                else if(sc_MapGenerator.GetMapListNum(currentZpos, currentXpos + 1) == 1) {
                    do {
                        num ++;
                    }
                    while(sc_MapGenerator.GetMapListNum(currentZpos, currentXpos + num) == 1);
                    MoveRight(num - 1);
                }
                else if(sc_MapGenerator.GetMapListNum(currentZpos + 1, currentXpos) == 1) {
                    do {
                        num ++;
                        // The break leaves num at 6, so the longest forward run is MoveUp(5).
                        // Sideways scans have no break, but every Move* method clamps its count to
                        // 5 anyway.
                        if(num > 5) break;
                    }
                    while(sc_MapGenerator.GetMapListNum(currentZpos + num, currentXpos) == 1);
                    MoveUp(num - 1);
                }
            }
            else {
                if(sc_MapGenerator.GetMapListNum(currentZpos, currentXpos + 1) == 1) {
                    do {
                        num ++;
                    }
                    while(sc_MapGenerator.GetMapListNum(currentZpos, currentXpos + num) == 1);
                    MoveRight(num - 1);
                }
                else if(sc_MapGenerator.GetMapListNum(currentZpos, currentXpos - 1) == 1) {
                    do {
                        num ++;
                    }
                    while(sc_MapGenerator.GetMapListNum(currentZpos, currentXpos - num) == 1);
                    MoveLeft(num - 1);
                }
                else if(sc_MapGenerator.GetMapListNum(currentZpos + 1, currentXpos) == 1) {
                    do {
                        num ++;
                        if(num > 5) break;
                    }
                    while(sc_MapGenerator.GetMapListNum(currentZpos + num, currentXpos) == 1);
                    MoveUp(num - 1);
                }
            }
            // The branch condition guarantees that one of the three runs above started, so both
            // counters can be reset here and the stone goes back to preferring backward runs.
            anotherAction = false;
            backCheckNum = 0;
        }
        else if(sc_MapGenerator.GetMapListNum(currentZpos - 1, currentXpos) == 1) {
            do {
                num ++;
                if(num > 5) break;
            }
            while(sc_MapGenerator.GetMapListNum(currentZpos - num, currentXpos) == 1);
            MoveDown(num - 1);
            backCheckNum ++;
        }
        else if(Random.Range(0, 2) == 0) {
            if(sc_MapGenerator.GetMapListNum(currentZpos, currentXpos - 1) == 1) {
                do {
                    num ++;
                }
                while(sc_MapGenerator.GetMapListNum(currentZpos, currentXpos - num) == 1);
                MoveLeft(num - 1);
            }
            else if(sc_MapGenerator.GetMapListNum(currentZpos, currentXpos + 1) == 1) {
                do {
                    num ++;
                }
                while(sc_MapGenerator.GetMapListNum(currentZpos, currentXpos + num) == 1);
                MoveRight(num - 1);
            }
            else if(sc_MapGenerator.GetMapListNum(currentZpos + 1, currentXpos) == 1) {
                do {
                    num ++;
                    if(num > 5) break;
                }
                while(sc_MapGenerator.GetMapListNum(currentZpos + num, currentXpos) == 1);
                MoveUp(num - 1);
                backCheckNum ++;
                // Example: a backward run makes backCheckNum 1 and a later forward run makes it 2.
                // The flag is then set, so the next Move call takes the escape branch instead of
                // rolling straight back down.
                if(backCheckNum >= 2) anotherAction = true;
            }
        }
        else {
            if(sc_MapGenerator.GetMapListNum(currentZpos, currentXpos + 1) == 1) {
                do {
                    num ++;
                }
                while(sc_MapGenerator.GetMapListNum(currentZpos, currentXpos + num) == 1);
                MoveRight(num - 1);
            }
            else if(sc_MapGenerator.GetMapListNum(currentZpos, currentXpos - 1) == 1) {
                do {
                    num ++;
                }
                while(sc_MapGenerator.GetMapListNum(currentZpos, currentXpos - num) == 1);
                MoveLeft(num - 1);
            }
            else if(sc_MapGenerator.GetMapListNum(currentZpos + 1, currentXpos) == 1) {
                do {
                    num ++;
                    if(num > 5) break;
                }
                while(sc_MapGenerator.GetMapListNum(currentZpos + num, currentXpos) == 1);
                MoveUp(num - 1);
                backCheckNum ++;
                if(backCheckNum >= 2) anotherAction = true;
            }
        }
    }

    /// <summary>
    /// Each Move* clamps the run to 5 cells and sets the facing, which also discards the spin
    /// Update has accumulated. It then tweens one axis linearly with time equal to count, a speed
    /// of one unit per second. iTween calls the method named by oncomplete, Move, on this object
    /// when the run ends.
    /// </summary>
    private void MoveDown(int count) {
        if(count > 5) count = 5;
        transf_RollingStone.eulerAngles = Vector3.zero;
        
        iTween.MoveTo(gameObject, iTween.Hash(
            "z", transf_RollingStone.position.z - count,
            "time", count,
            "easetype", "linear",
            "oncomplete", "Move"
        ));
    }
	
    /// <summary>
    /// Facing of 180 degrees about y is used for runs toward +z.
    /// </summary>
    private void MoveUp(int count) {
        if(count > 5) count = 5;
        transf_RollingStone.eulerAngles = new Vector3(0.0f, 180.0f, 0.0f);

        iTween.MoveTo(gameObject, iTween.Hash(
            "z", transf_RollingStone.position.z + count,
            "time", count,
            "easetype", "linear",
            "oncomplete", "Move"
        ));
    }
	
    private void MoveRight(int count) {
        if(count > 5) count = 5;
        transf_RollingStone.eulerAngles = new Vector3(0.0f, 270.0f, 0.0f);
        
        iTween.MoveTo(gameObject, iTween.Hash(
            "x", transf_RollingStone.position.x + count,
            "time", count,
            "easetype", "linear",
            "oncomplete", "Move"
        ));
    }
	
    private void MoveLeft(int count) {
        if(count > 5) count = 5;
        transf_RollingStone.eulerAngles = new Vector3(0.0f, 90.0f, 0.0f);
        
        iTween.MoveTo(gameObject, iTween.Hash(
            "x", transf_RollingStone.position.x - count,
            "time", count,
            "easetype", "linear",
            "oncomplete", "Move"
        ));
    }
	
    /// <summary>
    /// Hits after death are ignored. On the first hit that leaves life above zero, the object
    /// tagged HP is asked to spawn a bar with the old and new values. A first hit that kills
    /// outright never creates a bar. Example: life 10 and a hit of 4 spawn a bar going from 10 to
    /// 6; later hits call UpdateHP.
    /// </summary>
    public void Damaged(float damage) {
        if(isDead) return;
        if(firstDamaged) {
            if(lifePoint - damage > 0) {
                sc_HPbarScript = GameObject.FindWithTag("HP").GetComponent<HPbarControllerScript>().SpawnHPbar(transf_RollingStone, lifePoint, lifePoint - damage, hpBarHeight);
                firstDamaged = false;
            }
        }
        lifePoint -= damage;
		
        if(lifePoint <= 0) {	// 体力減少で敵が破壊される
            GameObject.FindWithTag("Audio").GetComponent<AudioManager>().PlaySE("Destroyed");

            prtcl_Death.transform.position = transf_RollingStone.position;
            prtcl_Death_Main.transform.position = transf_RollingStone.position + new Vector3(0, 0.5f, 0);
            prtcl_Death.Emit(40);
            prtcl_Death_Main.Emit(30);

            Death();
        }
        else {
            // This branch runs only while life is above zero, and by then a bar exists, because
            // the first surviving hit created it.
            sc_HPbarScript.UpdateHP(lifePoint);
        }
    }

    /// <summary>
    /// Called from Move, from Damaged and from the bomb collision. The bar is deleted only if it
    /// was ever spawned.
    /// </summary>
    private void Death() {
        isDead = true;
        if(!firstDamaged) {
            sc_HPbarScript.Delete();
        }
        transf_RollingStone.gameObject.SetActive(false);
    }
	
    /// <summary>
    /// A bullet contact only shows hit particles and leaves lifePoint unchanged. A bomb kills at
    /// once whatever life remains, without the destroyed sound that Damaged plays.
    /// </summary>
    void OnCollisionEnter(Collision col) {
        if(col.gameObject.tag == "Bullet") {	// チームの弾を受けたとき
            prtcl_Damage.transform.position = col.contacts[0].point;    // ヒットした場所を取得
            prtcl_Damage.Emit(10);  // ヒット位置にパーティクル生成
            
        }
        else if(col.gameObject.tag == "Bomb") {  // チームのボムを受けたとき
            prtcl_Death.transform.position = transf_RollingStone.position;
            prtcl_Death_Main.transform.position = transf_RollingStone.position + new Vector3(0, 0.5f, 0);
            prtcl_Death.Emit(40);
            prtcl_Death_Main.Emit(30);

            Death();
        }
    }
	
    // ガジェットのレーザーガンが敵にヒットしたときのパーティクル
    public void LaserGunParticle() {    
        // This call carries no contact point, so the particles are placed at the stone's centre.
        prtcl_Damage.transform.position = transf_RollingStone.position;
        prtcl_Damage.Emit(10);
    }
}
