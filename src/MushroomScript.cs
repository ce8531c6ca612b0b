using UnityEngine;
using System.Collections;

/// <summary>
/// A pooled mushroom obstacle (RedMush, PurpleMush, DirtMush), run like PropScript: Init must come
/// before any damage or collision. A destroyed RedMush scatters spores and grows new red mushrooms
/// on free cells next to it. A PurpleMush gives off poison spores, and its PoisonArea child (tagged
/// Mushroom, from the prefab) is the area CartController treats as poison. A DirtMush is only an
/// obstacle.
/// </summary>
public class MushroomScript : MonoBehaviour {

	private const float MUSH_LIFE = 3.0f;
	private const float HEIGHT_HPBAR = 0.9f;

	Transform transf_Mush, transf_Target;
	ParticleSystem prtcl_Damage, prtcl_Spore;
	HPbarScript sc_HPbarScript;
	MapGenerator sc_MapGenerator;

	string mushName;
	float lifePoint;
	bool firstDamaged, isDead, isGrowing, canSpread;

	// プレハブの大きさ（生えるアニメーションの最後の大きさ）
	Vector3 defaultScale;
	bool hasDefaultScale = false;

	/// <summary>
	/// animation true grows the mushroom from small over about 2.5 s, as MapGenerator.SpawnMushroom
	/// asks for the ones that sprout from spores. Those do not spread again, so a red patch cannot
	/// grow without end.
	/// </summary>
	public void Init(string name, Vector3 pos, bool animation)
	{
		transf_Mush = GetComponent<Transform>();
		if(!hasDefaultScale)
		{
			defaultScale = transf_Mush.localScale;
			hasDefaultScale = true;
		}
		transf_Mush.position = pos;
		transf_Target = GameObject.FindWithTag("Player").GetComponent<Transform>();
		sc_MapGenerator = GameObject.FindWithTag("MapGenerator").GetComponent<MapGenerator>();
		// Particle
		prtcl_Damage = GameObject.FindWithTag("Prtcl_Damage").GetComponent<ParticleSystem>();
		if(name == "RedMush")
		{
			prtcl_Spore = FindSpore("Prtcl_RedMushSpore");
		}
		else if(name == "PurpleMush")
		{
			prtcl_Spore = FindSpore("Prtcl_PurpleMushSpore");
		}
		else
		{
			prtcl_Spore = null;
		}

		mushName = name;
		lifePoint = MUSH_LIFE;
		firstDamaged = true;
		isDead = false;
		canSpread = !animation;
		sc_HPbarScript = null;

		gameObject.SetActive(true);

		if(animation)
		{
			StartCoroutine("GrowingUp");
		}
		else
		{
			isGrowing = false;
			transf_Mush.localScale = defaultScale;
			gameObject.tag = "Props";
		}

		// 紫キノコは毒の胞子を出し続ける
		if(mushName == "PurpleMush" && prtcl_Spore != null)
		{
			prtcl_Spore.transform.position = transf_Mush.position;
			prtcl_Spore.Play();
		}

		// Like PropScript: 5 s to come into view before the distance check starts.
		StartCoroutine("CheckPos");
	}

	// 胞子のパーティクル（チュートリアルと同じく Particles の子）
	ParticleSystem FindSpore(string sporeName)
	{
		GameObject go_Particles = GameObject.FindWithTag("Particles");
		if(go_Particles == null)
		{
			return null;
		}
		Transform transf_Spore = go_Particles.transform.FindChild(sporeName);
		if(transf_Spore == null)
		{
			return null;
		}
		return transf_Spore.GetComponentInChildren<ParticleSystem>();
	}

	/// <summary>
	/// Same steps as the tutorial's red mushroom children, as fractions of the prefab's scale.
	/// Tagged Mushroom while growing, so bullets (which look for Props) and the cart pass it by,
	/// and Props from the fourth step on.
	/// </summary>
	IEnumerator GrowingUp()
	{
		isGrowing = true;
		gameObject.tag = "Mushroom";
		transf_Mush.localScale = defaultScale * (1f / 6f);
		yield return new WaitForSeconds(0.5f);
		transf_Mush.localScale = defaultScale * (2f / 6f);
		yield return new WaitForSeconds(0.5f);
		transf_Mush.localScale = defaultScale * (3f / 6f);
		yield return new WaitForSeconds(1.0f);
		transf_Mush.localScale = defaultScale * (5f / 6f);
		gameObject.tag = "Props";
		isGrowing = false;
		yield return new WaitForSeconds(0.5f);
		transf_Mush.localScale = defaultScale;
	}

	IEnumerator CheckPos()
	{
		yield return new WaitForSeconds(5.0f);
		while(true)
		{
			// Removed once the player is more than 5 units past it along z, checked once a second.
			if(transf_Target.position.z - transf_Mush.position.z > 5.0f)
			{
				Delete();
			}
			yield return new WaitForSeconds(1.0f);
		}
	}

	public void Damaged(float damage)
	{
		if(isDead)
		{
			return;
		}

		// The bar is made on the first hit that leaves the mushroom alive, as in PropScript.
		if(firstDamaged && lifePoint-damage>0)
		{
			sc_HPbarScript = GameObject.FindWithTag("HP").GetComponent<HPbarControllerScript>().SpawnHPbarObj(transf_Mush, lifePoint, lifePoint-damage, HEIGHT_HPBAR);
			firstDamaged = false;
		}

		lifePoint -= damage;
		if(lifePoint <= 0)
		{
			Destroyed();
		}
		else if(sc_HPbarScript)
		{
			// A zero-damage first hit makes no bar, hence the check.
			sc_HPbarScript.UpdateHP(lifePoint);
		}
	}

	// 破壊された時
	void Destroyed()
	{
		if(isDead)
		{
			return;
		}
		isDead = true;

		GameObject.FindWithTag("Audio").GetComponent<AudioManager>().PlaySE("Mushroom");

		if(mushName == "RedMush")
		{
			if(prtcl_Spore != null)
			{
				prtcl_Spore.transform.position = transf_Mush.position;
				prtcl_Spore.Play();
			}
		}
		else if(mushName != "PurpleMush")
		{
			prtcl_Damage.transform.position = transf_Mush.position;
			prtcl_Damage.Emit(20);
		}

		Delete();

		// Spread after Delete, so this mushroom's own pool slot is already free.
		if(mushName == "RedMush" && canSpread)
		{
			SpreadMushroom();
		}
	}

	/// <summary>
	/// Grows 1 to 3 red mushrooms on the free field cells (map value 1) left, right, ahead of and
	/// behind this one, starting from a random side. It stops when the red pool has no free
	/// mushroom, because MapGenerator.SpawnMushroom marks the cell even when nothing spawns.
	/// </summary>
	void SpreadMushroom()
	{
		int xPos = Mathf.RoundToInt(transf_Mush.position.x);
		int zPos = Mathf.RoundToInt(transf_Mush.position.z);
		int[] aroundX = new int[] { -1, 1, 0, 0 };
		int[] aroundZ = new int[] { 0, 0, 1, -1 };

		int count = Random.Range(1, 4);
		int start = Random.Range(0, 4);

		for(int i = 0; i < 4 && count > 0; i++)
		{
			int x = xPos + aroundX[(start + i) % 4];
			int z = zPos + aroundZ[(start + i) % 4];

			// MapList は X が -4..3、Z が 0 以上
			if(x < -4 || x > 3 || z <= 0)
			{
				continue;
			}
			if(sc_MapGenerator.GetMapListNum(z, x) != 1)
			{
				continue;
			}
			if(!sc_MapGenerator.sc_PropGenerator.list_RedMush.Exists(m => !m.gameObject.activeSelf))
			{
				return;
			}

			sc_MapGenerator.SpawnMushroom(x, z);
			count--;
		}
	}

	void Delete()
	{
		// firstDamaged is false only after a bar was spawned.
		if(!firstDamaged && sc_HPbarScript)
		{
			sc_HPbarScript.Delete();
		}
		// 紫キノコの胞子を止める
		if(mushName == "PurpleMush" && prtcl_Spore != null)
		{
			prtcl_Spore.Stop();
		}
		isDead = true;
		// Frees the map cell again, as PropScript does.
		sc_MapGenerator.SetMapListNum(Mathf.RoundToInt(transf_Mush.position.z), Mathf.RoundToInt(transf_Mush.position.x), 1);
		gameObject.SetActive(false);
	}

	void OnCollisionEnter(Collision col)
	{
		// Main bullet effect
		if(col.gameObject.tag == "Bullet")
		{
			prtcl_Damage.transform.position = col.contacts[0].point;
			prtcl_Damage.Emit(10);
		}
		else if(col.gameObject.tag == "Bomb")
		{
			Destroyed();
		}
		else if(col.gameObject.tag == "Player" && isGrowing)
		{
			// まだ育っていないキノコは、カートに踏まれると消える
			GameObject.FindWithTag("Audio").GetComponent<AudioManager>().PlaySE("Mushroom");
			Delete();
		}
	}

	public void LaserGunParticle()
	{
		// Main bullet effect
		prtcl_Damage.transform.position = transf_Mush.position;
		prtcl_Damage.Emit(10);
	}
}
