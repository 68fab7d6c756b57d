/*
 * Drops a shaken piece straight down under constant gravity until it reaches a height found by a
 * downward raycast, then stops updating. A piece that lands on the table joins the Shaker's table
 * pool, or fades out if that pool is full. A finished fade returns the piece to its pool and
 * removes its count from the cake, unless it was a table drop.
 */
using UnityEngine;

[RequireComponent(typeof(PoolObject))]
public class SprinkleMover : MonoBehaviour 
{
	private float vel;
	float targetHeight;
	const float gravity = -2.0f;

	bool fadingOut = false;

	bool onTable = false;

	public int sprinkle = 0;

	private int layerMask;

	// Use this for initialization
	void Awake () 
	{
		layerMask = LayerMask.GetMask(new string[] {"Dough", "Chunks", "Table"});
	}

	public void SetTargetRay(Vector3 testPos, float offset, Vector3 normal, bool newOnTable)
	{
		// The ray starts 1000 units above the point and reaches 10000, so it finds the top surface
		// below on the Dough, Chunks or Table layers.
		Ray r = new Ray(new Vector3(testPos.x, testPos.y + 1000, testPos.z), Vector3.down);
		RaycastHit hit;

		if (Physics.Raycast(r, out hit, 10000, layerMask))
		{
			SetTarget(hit.point.y + offset, hit.normal, newOnTable);
		}
		else
		{
			// On a miss the hit normal is zero, so SetTarget leaves the rotation unchanged.
			SetTarget(testPos.y + offset, hit.normal, newOnTable);
		}

			
		Global.DebugLog("SHAKE Target: " + targetHeight);
	}

	public void SetTarget(float targetY, Vector3 normal, bool newOnTable)
	{
		// Kludge
		if (normal.sqrMagnitude > 0)
		{
			transform.rotation = Quaternion.LookRotation(normal) * Quaternion.Euler(0, 0, ((GetInstanceID()*1421) % 360));
		}

		targetHeight = targetY;
		// Re-enabling restarts Update, and velocity starts again from zero.
		enabled = true;

		onTable = newOnTable;

		vel = 0.0f;
	}

	void Update()
	{
		// Only has meaning while not fading out
		if (!fadingOut)
		{
			// Velocity changes by gravity before each move; after 0.5 s it is -1 unit per second.
			vel += gravity* Time.deltaTime;

			Vector3 temp = transform.position;
			temp.y += vel*Time.deltaTime;
			if (temp.y <= targetHeight)
			{
				temp.y = targetHeight;

				if (onTable)
				{
					if (!Shaker.sInst.SetOnTable(gameObject))
					{
						fadingOut = true;
						GetComponent<ObjectFader>().d_onFadeOut = OnFadedOut;
						GetComponent<ObjectFader>().Fade(false, true);
					}
					else
					{
						enabled = false;
					}
				}
				else
				{
					enabled = false;
				}
			}

			transform.position = temp;
		}
	}

	public void FadeOut()
	{
		fadingOut = true;
		GetComponent<ObjectFader>().d_onFadeOut = OnFadedOut;
		GetComponent<ObjectFader>().Fade(false, true);
	}

	void OnFadedOut()
	{
		// Return to pool
		GetComponent<PoolObject>().Return();

		// No longer counts towards cake (a table drop never did)
		if (!onTable)
			GameManager.sInst.activeDough.totalNumShook--;

		GetComponent<SprinkleMover>().fadingOut = false;

		// Remove callback!
		GetComponent<ObjectFader>().d_onFadeOut = null;
	}

	void OnDestroy()
	{
		GetComponent<ObjectFader>().d_onFadeOut = null;
	}
}
