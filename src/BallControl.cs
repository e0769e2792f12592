/*
 * Moves a ball each unpaused frame along direct at vanToc units per second and bounces it off
 * tagged objects. Collisions only push the ball back, record the touched object in chams and set
 * coVc. The next Update then calls chuyenHuong, which picks a new direction from how many objects
 * were touched and where, asks GameManager to remove a hit brick, plays a sound and clears the
 * list. Paddle hits tagged T or N set direct at once from the paddle's y rotation and mark vcP, so
 * the following resolution only clears state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class BallControl : MonoBehaviour
{
	/// <summary>
	/// Only its direction matters, since movement and push-back both normalize it; every direction
	/// this class writes has y = 0.
	/// </summary>
	public Vector3 direct;
	public float vanToc;
	/// <summary>
	/// Counts Wall and Ob2 contacts since the last paddle hit; see couVc.
	/// </summary>
	private int vaChamVs;
	public bool ao;
	public int gachCount;
	/// <summary>
	/// Set when a contact awaits resolution in the next Update.
	/// </summary>
	private bool coVc;
	private bool vcP;
	public SpriteRenderer hinh;
	public int unEf;
	public int efCo;
	/// <summary>
	/// Objects touched since the last resolution, in collision order; the first entry decides the
	/// bounce and which brick is removed.
	/// </summary>
	private List<GameObject> chams = new List<GameObject>();

	void Start()
	{
		coVc = false;
		vaChamVs = 0;
		gachCount = 0;
	}

	void Update()
	{
		if (GameManager.instance.pause)
		{
			return;
		}
		if (coVc)
		{
			chuyenHuong();
		}
		transform.position += direct.normalized * vanToc * Time.deltaTime;
		// vtCoDown zeroes unEf straight away, so each nonzero request starts only one coroutine,
		// and the countdown of an earlier request is stopped first.
		if (unEf != 0)
		{
			StopAllCoroutines();
			StartCoroutine(vtCoDown());
		}
	}

	/// <summary>
	/// Counts efCo down once per second, skipping seconds that end while paused; at zero it
	/// restores speed 8 and sprite 0, and if efCo starts at zero or below nothing is reset.
	/// </summary>
	public IEnumerator vtCoDown()
	{
		unEf = 0;
		while (efCo > 0)
		{
			yield return new WaitForSeconds(1f);
			if (!GameManager.instance.pause)
			{
				efCo--;
				if (efCo == 0)
				{
					vanToc = 8f;
					setImg(0);
				}
			}
		}
	}

	float chuyenTan(float a)
	{
		float b = a;
		if (a < 0f)
		{
			b = 180f + a;
		}
		return b;
	}

	/// <summary>
	/// Values other than 0, 1 and 2 leave the sprite unchanged.
	/// </summary>
	public void setImg(int e)
	{
		if (e == 0)
		{
			hinh.sprite = GameManager.instance.sprites[7];
		}
		else if (e == 1)
		{
			hinh.sprite = GameManager.instance.sprites[6];
		}
		else if (e == 2)
		{
			hinh.sprite = GameManager.instance.sprites[8];
		}
	}

	/// <summary>
	/// Unsigned angle between direct and +x, from 0 to 180, so it cannot tell +z travel from -z
	/// travel.
	/// </summary>
	public float xacDinhGoc()
	{
		return Vector3.Angle(direct, new Vector3(1f, 0f, 0f));
	}

	/// <summary>
	/// Turns degrees into a unit vector (-cos, 0, ±sin) with amZ choosing the z sign; for example
	/// 90 gives (0, 0, 1), or (0, 0, -1) with amZ.
	/// </summary>
	Vector3 huongTheoGoc(float goc, bool amZ)
	{
		float rad = calAngle(goc) * Mathf.PI / 180f;
		float z = Mathf.Sin(rad);
		return new Vector3(-Mathf.Cos(rad), 0f, amZ ? -z : z);
	}

	void OnCollisionEnter(Collision other)
	{
		string tag = other.gameObject.tag;
		if (tag == "T")
		{
			vcP = true;
			coVc = true;
			vaChamVs = 0;
			GameManager.instance.PlayMusic(2);
			GameManager.instance.diemThem = -1;
			// Mirrors the travel angle about the paddle's rotation; direct (0, 0, -1) at rotation
			// 0 gives 180 - 90 + 0 = 90, so the ball leaves along (0, 0, 1).
			float a = 180f - xacDinhGoc() + 2f * other.transform.eulerAngles.y;
			direct = huongTheoGoc(a, false);
		}
		if (tag == "N")
		{
			vcP = true;
			coVc = true;
			vaChamVs = 0;
			GameManager.instance.PlayMusic(2);
			GameManager.instance.diemThem = -1;
			// Same mirror with the rotation term negated and z flipped, so a straight hit at
			// rotation 0 leaves along (0, 0, -1).
			float b = 180f - xacDinhGoc() - 2f * other.transform.eulerAngles.y;
			direct = huongTheoGoc(b, true);
		}
		else if (tag == "Doc")
		{
			lui1Lai(other.transform.position, false);
			coVc = true;
			chams.Add(other.gameObject);
		}
		else if (tag == "Ngang")
		{
			lui1Lai(other.transform.position, true);
			coVc = true;
			chams.Add(other.gameObject);
		}
		else if (tag == "Brick")
		{
			luiLai(other.transform.position);
			coVc = true;
			chams.Add(other.gameObject);
		}
		else if (tag == "B2")
		{
			coVc = true;
			chams.Add(other.gameObject);
		}
		else if (tag == "Ob2")
		{
			coVc = true;
			chams.Add(other.gameObject);
			// May cancel the pending resolution at once; see couVc.
			couVc();
		}
		else if (tag == "Wall")
		{
			luiLai(other.transform.position);
			coVc = true;
			chams.Add(other.gameObject);
			couVc();
		}
	}

	void huong()
	{
		GameObject dau = chams[0];
		if (dau.tag == "Doc")
		{
			direct = new Vector3(-direct.x, 0f, direct.z);
			GameManager.instance.diemThem = -1;
		}
		else if (dau.tag == "Ngang")
		{
			direct = new Vector3(direct.x, 0f, -direct.z);
			GameManager.instance.diemThem = -1;
		}
		else if (dau.tag == "B2" || dau.tag == "Ob2")
		{
			// The quadrant around the rotated obstacle selects which face's mirror formula
			// applies.
			int a = xdViTriN(dau);
			float y = dau.transform.rotation.eulerAngles.y;
			float b = 0f;
			if (a == 4)
			{
				b = 180f - xacDinhGoc() - 2f * (270f + y);
				direct = huongTheoGoc(b, true);
			}
			else if (a == 3)
			{
				b = 180f - xacDinhGoc() - 2f * y;
				direct = huongTheoGoc(b, true);
			}
			else if (a == 2)
			{
				b = 180f - xacDinhGoc() + 2f * (270f + y);
				direct = huongTheoGoc(b, false);
			}
			else if (a == 1)
			{
				b = 180f - xacDinhGoc() + 2f * y;
				direct = huongTheoGoc(b, false);
			}
		}
		else
		{
			// Picks the axis to flip from the ball's offset to the obstacle centre; within 45
			// degrees of the x axis flips x, so an offset of (1, 0, 0.3), about 17 degrees, flips
			// x.
			Vector3 lech = new Vector3(transform.position.x, 0f, transform.position.z) - new Vector3(dau.transform.position.x, 0f, dau.transform.position.z);
			float d = Vector3.Angle(lech, new Vector3(1f, 0f));
			if (d < 45f || d > 135f)
			{
				direct = new Vector3(-direct.x, 0f, direct.z);
			}
			else
			{
				direct = new Vector3(direct.x, 0f, -direct.z);
			}
		}
	}

	/// <summary>
	/// True when the ball lies within 0.9 of the object on x or on z.
	/// </summary>
	bool ganBong(GameObject x)
	{
		return Mathf.Abs(transform.position.x - x.transform.position.x) * 100f < 90f
			|| Mathf.Abs(transform.position.z - x.transform.position.z) * 100f < 90f;
	}

	void chuyenHuong()
	{
		if (vcP)
		{
			// A paddle hit has already set direct in OnCollisionEnter, so this frame only clears
			// the flags and drops the other contacts.
			vcP = false;
			coVc = false;
			chams = new List<GameObject>();
			return;
		}

		// Two contacts sharing z flip z, sharing x flip x, otherwise both components flip.
		if (chams.Count == 2)
		{
			if (chams[0].transform.position.z == chams[1].transform.position.z)
			{
				direct = new Vector3(direct.x, 0f, -direct.z);
			}
			else if (chams[0].transform.position.x == chams[1].transform.position.x)
			{
				direct = new Vector3(-direct.x, 0f, direct.z);
			}
			else
			{
				direct = new Vector3(-direct.x, 0f, -direct.z);
			}
		}
		else if (chams.Count == 3)
		{
			direct = new Vector3(-direct.x, 0f, -direct.z);
		}
		else
		{
			// Drops contacts not near the ball, keeping all of them when none are, before huong
			// reads the first.
			if (chams.Where(ganBong).Count() > 0)
			{
				chams = chams.Where(ganBong).ToList();
			}
			huong();
		}

		// After filtering, the first contact may not be the first hit; a Brick or B2 there is
		// removed through its gach component.
		if (chams[0].tag == "Brick" || chams[0].tag == "B2")
		{
			GameManager.instance.xoaGach(chams[0].GetComponent<gach>());
			GameManager.instance.PlayMusic(0);
		}
		else
		{
			GameManager.instance.PlayMusic(1);
		}
		chams = new List<GameObject>();
		coVc = false;
	}

	/// <summary>
	/// Backs out along -direct in 0.01 steps until 0.9 away on either axis, snapping an axis past
	/// 0.85 to exactly 1 from the centre; with a brick at x = 5, a ball reaching x = 4.14 snaps to
	/// 4.
	/// </summary>
	void luiLai(Vector3 vt)
	{
		while (Mathf.Abs(transform.position.x - vt.x) * 100f < 90f && Mathf.Abs(transform.position.z - vt.z) * 100f < 90f)
		{
			transform.position -= direct.normalized * 0.01f;
			Vector3 p = transform.position;
			if (Mathf.Abs(p.x - vt.x) * 100f > 85f)
			{
				float x = vt.x > p.x ? vt.x - 1f : vt.x + 1f;
				transform.position = new Vector3(x, p.y, p.z);
				break;
			}
			if (Mathf.Abs(p.z - vt.z) * 100f > 85f)
			{
				float z = vt.z > p.z ? vt.z - 1f : vt.z + 1f;
				transform.position = new Vector3(p.x, p.y, z);
				break;
			}
		}
	}

	/// <summary>
	/// Backs out in 0.03 steps until 0.9 away on x when l is false, or on z when l is true.
	/// </summary>
	void lui1Lai(Vector3 vt, bool l)
	{
		if (!l)
		{
			while (Mathf.Abs(transform.position.x - vt.x) * 100f < 90f)
			{
				transform.position -= direct.normalized * 0.03f;
			}
		}
		else
		{
			while (Mathf.Abs(transform.position.z - vt.z) * 100f < 90f)
			{
				transform.position -= direct.normalized * 0.03f;
			}
		}
	}

	/// <summary>
	/// DU reports true to vcVsDeath; DA adds one to life before reporting false.
	/// </summary>
	void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.tag == "DU")
		{
			GameManager.instance.vcVsDeath(true);
		}
		if (other.gameObject.tag == "DA")
		{
			GameManager.instance.life++;
			GameManager.instance.vcVsDeath(false);
		}
	}

	/// <summary>
	/// On the 121st call without a paddle hit, reports false to vcVsDeath and drops pending
	/// contacts so no bounce is resolved.
	/// </summary>
	void couVc()
	{
		vaChamVs++;
		if (vaChamVs > 120)
		{
			GameManager.instance.vcVsDeath(false);
			chams = new List<GameObject>();
			coVc = false;
		}
	}

	/// <summary>
	/// Splits the plane with two perpendicular lines through the obstacle, tilted by its y
	/// rotation, and returns 1 to 4; at rotation 0 (e = 1) a ball offset +z gives 1, -x gives 2, -z
	/// gives 3, +x gives 4.
	/// </summary>
	int xdViTriN(GameObject o)
	{
		int a = 0;
		bool b = false;
		bool d = false;
		float e = Mathf.Tan((45f - o.transform.rotation.eulerAngles.y) * Mathf.PI / 180f);
		Vector3 p = transform.position;
		Vector3 q = o.transform.position;
		if (p.z > e * p.x + q.z - e * q.x)
		{
			b = true;
		}
		if (p.x > -e * p.z + q.x + e * q.z)
		{
			d = true;
		}
		if (b && d)
		{
			a = 1;
		}
		else if (b && !d)
		{
			a = 2;
		}
		else if (!b && !d)
		{
			a = 3;
		}
		else if (!b && d)
		{
			a = 4;
		}
		return a;
	}

	/// <summary>
	/// Removes one or two full turns beyond ±360, so 450 becomes 90 and 800 becomes 80.
	/// </summary>
	float calAngle(float a)
	{
		float b = a;
		if (a > 720f)
		{
			b = a - 720f;
		}
		else if (a > 360f)
		{
			b = a - 360f;
		}
		else if (a < -720f)
		{
			b = a + 720f;
		}
		else if (a < -360f)
		{
			b = a + 360f;
		}
		return b;
	}
}
