/*
 * Puts decorations on the active dough in two ways, chosen by currentSprinkle. Shaken types are
 * spawned over time from pools while shaking is set between ShakeStart and ShakeStop, then fall
 * under SprinkleMover. Placed types are created or picked up by ApplyFinger, moved on each later
 * call and settled by ApplyFingerUp. Pieces on the cake count in activeDough.totalNumShook against
 * maxTotalSprinkles, while pieces resting on the table live in tableChunkPool. Touch data cached
 * by ApplyFinger is read by FixedUpdateLocal and ApplyFingerUp. FinishShaker and ShakeStop share
 * the finishing flag so the tool fades only once a press has produced something.
 */
using UnityEngine;
using com.draritec.lib;

public class Shaker : MonoBehaviour 
{
	/// <summary>
	/// Fraction of the remaining distance a dragged piece covers per call after the first press,
	/// which snaps with 1.0; with 0.2, a piece 10 units away moves 2, then 1.6, then 1.28.
	/// </summary>
	private const float moveLerp = 0.2f;
	/// <summary>
	/// The same per-call fraction, used for turning the dragged piece toward its surface
	/// orientation.
	/// </summary>
	private const float rotateLerp = 0.2f;
	/// <summary>
	/// Upper limit on a dragged piece's local y, applied by PlaceChunkOnDough after each move.
	/// </summary>
	public const float CHUNK_MAX_HEIGHT = 0.08f;

	/// <summary>
	/// Assigned in Awake; a second Shaker trips the assert.
	/// </summary>
	public static Shaker sInst = null;

	/// <summary>
	/// True only between ShakeStart and ShakeStop for shaken types; FixedUpdateLocal spawns nothing
	/// while it is false.
	/// </summary>
	private bool shaking = false;

	public GameObject[] sprinklePoints;
	/// <summary>
	/// Next spawn point, cycled round-robin through sprinklePoints.
	/// </summary>
	private int sprinklePointIndex = 0;

	/// <summary>
	/// IsCurrentPlaced treats the first four values as shaken and all others as placed by finger.
	/// SetShaker adds an index to ES_HEALTHY_01, ES_SPRINKLES01 or ES_SWEET_01, so each group must
	/// stay contiguous, and ES_NUM sizes the per-type pool array.
	/// </summary>
	public enum eSprinkles
	{
		ES_SPRINKLES01,
		ES_SPRINKLES02,
		ES_SPRINKLES03,
		ES_SPRINKLES04,

		ES_HEALTHY_01,
		ES_HEALTHY_02,
		ES_HEALTHY_03,
		ES_HEALTHY_04,

		ES_SWEET_01,
		ES_SWEET_02,
		ES_SWEET_03,
		ES_SWEET_04,
		ES_SWEET_05,

		ES_NUM
	};
	public eSprinkles currentSprinkle = eSprinkles.ES_SPRINKLES01;

	public GameObject[] chocChipPrefabs;
	public GameObject[] whiteChocChipPrefabs;

	public GameObject[] chocButtonPrefabs;
	public GameObject[] whiteButtonPrefabs;
	public GameObject[] cherryPrefabs;

	public GameObject[] hundredsPrefabs;
	public GameObject[] hundredsPrefabsChoc;
	public GameObject[] ballsSilverPrefabs;
	public GameObject[] ballsMultiPrefabsChoc;

	public GameObject[] raisinsPrefabs;
	public GameObject[] blueberriesPrefabs;
	public GameObject[] strawberryPrefabs;
	public GameObject[] carrotChunksPrefabs;

	public ParticleSystem hundredsFX;
	public ParticleSystem hundredsFXChoc;

	/// <summary>
	/// Height added along the surface normal for each type, indexed by currentSprinkle; it is used
	/// for a shaken piece's landing height and for placed pieces that are not over another chunk.
	/// </summary>
	private float[] chunkOffset = {0.0015f, 0.0015f, -0.001f, -0.001f, 0.004f, 0.004f, 0.004f, 0.004f, 0.004f, 0.004f, 0.004f, 0.004f, 0.004f, 0.004f};

	public GameObject table;
	/// <summary>
	/// Holds pieces resting on the table; IsOnTable tests membership of this pool, and SetOnTable
	/// caps its size at maxTotalSprinkles.
	/// </summary>
	public PoolManager tableChunkPool = new PoolManager();

	/// <summary>
	/// One pool per type, built in Awake from the prefab arrays; both shaken and placed pieces are
	/// drawn from it.
	/// </summary>
	public PoolManager[] sprinkles;
	/// <summary>
	/// Pieces per second while shaking, indexed by currentSprinkle.
	/// </summary>
	public float[] sprinkleRate;
	/// <summary>
	/// Caps the cake's totalNumShook and the table pool size; OutOfSprinkles uses 70% of it.
	/// </summary>
	public int maxTotalSprinkles = 100;
	public GameObject shakerPool;

	/// <summary>
	/// Items handled so far this shake, counting both spawns and empty plays, so the rate keeps
	/// pace even when nothing can be spawned.
	/// </summary>
	int numShook = 0;
	/// <summary>
	/// Spawns since the last first press; FinishShaker and ShakeStop read it to learn whether the
	/// press produced anything.
	/// </summary>
	int numShookOnPress = 0;

	float shakeTime = 0.0f;
	/// <summary>
	/// The piece held between a first press and ApplyFingerUp; null when nothing is held.
	/// </summary>
	GameObject activeChunk = null;
	Vector3 activeChunkOffset = new Vector3();
	Vector3 lastTouchPoint = new Vector3();
	Vector3 lastTouchNormal = new Vector3();
	GameObject lastTouchedObject = null;

	/// <summary>
	/// Set when a finish is requested mid-shake or a shake starts with no supply; ShakeStop then
	/// fades the tool once there is a result.
	/// </summary>
	bool finishing = false;

	/// <summary>
	/// True when the current drag created a new piece rather than picking one up; ApplyFingerUp
	/// then notifies the conversation.
	/// </summary>
	bool newSprinkle = false;

	void Awake()
	{
		Global.Assert(sInst == null, "Singleton fail. Instance already exists: " + sInst);
		sInst = this;

		// Every value below ES_NUM gets its own pool, so currentSprinkle can index this array
		// directly.
		sprinkles = new PoolManager[(int)eSprinkles.ES_NUM];
		sprinkles[(int)eSprinkles.ES_SWEET_01] = new PoolManager(chocChipPrefabs, shakerPool);
		sprinkles[(int)eSprinkles.ES_SWEET_02] = new PoolManager(whiteChocChipPrefabs, shakerPool);
		sprinkles[(int)eSprinkles.ES_SWEET_03] = new PoolManager(chocButtonPrefabs, shakerPool);
		sprinkles[(int)eSprinkles.ES_SWEET_04] = new PoolManager(whiteButtonPrefabs, shakerPool);
		sprinkles[(int)eSprinkles.ES_SWEET_05] = new PoolManager(cherryPrefabs, shakerPool);
		sprinkles[(int)eSprinkles.ES_SPRINKLES01] = new PoolManager(hundredsPrefabs, shakerPool);
		sprinkles[(int)eSprinkles.ES_SPRINKLES02] = new PoolManager(hundredsPrefabsChoc, shakerPool);
		sprinkles[(int)eSprinkles.ES_SPRINKLES03] = new PoolManager(ballsSilverPrefabs, shakerPool);
		sprinkles[(int)eSprinkles.ES_SPRINKLES04] = new PoolManager(ballsMultiPrefabsChoc, shakerPool);
		sprinkles[(int)eSprinkles.ES_HEALTHY_01] = new PoolManager(strawberryPrefabs, shakerPool);
		sprinkles[(int)eSprinkles.ES_HEALTHY_02] = new PoolManager(raisinsPrefabs, shakerPool);
		sprinkles[(int)eSprinkles.ES_HEALTHY_03] = new PoolManager(blueberriesPrefabs, shakerPool);
		sprinkles[(int)eSprinkles.ES_HEALTHY_04] = new PoolManager(carrotChunksPrefabs, shakerPool);

		tableChunkPool.poolParent = table;
	}

	/// <summary>
	/// Clears only the pending finish request; ShakeStart and ApplyFinger reset the other counters.
	/// </summary>
	public void Reset()
	{
		finishing = false;
	}

	/// <summary>
	/// Spawn timing follows the fixed physics step rather than the frame rate.
	/// </summary>
	void FixedUpdate()
	{
		FixedUpdateLocal(Time.fixedDeltaTime);
	}

	void FixedUpdateLocal(float timeStep)
	{
		// Step timer
		if (shaking)
		{
			// Generate decorations
			shakeTime += timeStep;

			// Items due by now, minus those already handled. With a rate of 4, ShakeStart sets
			// shakeTime to 0.25, so 1 item is due at once; 0.5 s later shakeTime is 0.75, 3 are
			// due in total and 2 more run.
			int numToShake = (int)(shakeTime * sprinkleRate[(int)currentSprinkle]) - numShook;
			for (int i = 0; i < numToShake; i++)
			{
				// A piece spawns only while shaken supply remains and the cake is below its limit;
				// otherwise this slot plays the empty sound.
				if (!OutOfSprinkles() &&
					GameManager.sInst.activeDough.totalNumShook < maxTotalSprinkles)
				{ // Generate new
					// Without a touch target there is nowhere to aim, so the rest of this step is
					// abandoned before a sprinkle is taken from the pool.
					if (lastTouchedObject == null)
						return;

					PoolObject p = sprinkles[(int)currentSprinkle].Get();
					
					// A touch on the table makes the piece join the table pool when it lands
					// instead of counting on the cake.
					bool onTable = lastTouchedObject.CompareTag("Table");

					p.GetComponent<SprinkleMover>().sprinkle = (int)currentSprinkle;
					// Every spawn starts in the dough's pool for its type; SprinkleMover moves
					// pieces that land on the table into tableChunkPool.
					GameManager.sInst.activeDough.sprinkles[(int)currentSprinkle].AddToPool(p);

					// Make sure visible!
					p.GetComponent<ObjectFader>().ForceVisible(true);

					p.transform.position = sprinklePoints[sprinklePointIndex].transform.position;
					// SetTargetRay casts down from the spawn point to find where the piece stops,
					// adding the type's offset.
					p.GetComponent<SprinkleMover>().SetTargetRay(p.transform.position, chunkOffset[(int)currentSprinkle], lastTouchNormal, onTable);
					sprinklePointIndex = (sprinklePointIndex + 1) % sprinklePoints.Length;

					Sounds.Play("ShakerFull");

					// Counted only after a spawn, so items skipped by the early return stay due
					// for a later step.
					numShook++;
					numShookOnPress++;

					// Table drops count against neither the cake's limit nor the sprinkle supply.
					if (!onTable)
					{
						GameManager.sInst.activeDough.totalNumShook++;
						GameManager.sInst.activeDough.totalNumSprinklesShook++;
					}

					// When this spawn reaches the limit or empties the supply, the flop line plays
					// 30% of the time and the bing line otherwise.
					if (GameManager.sInst.activeDough.totalNumShook >= maxTotalSprinkles ||
						OutOfSprinkles())
					{
						if (Global.RandomPercentage(30))
							VoiceData.sInst.PlayFlopVoices("fLSOutOfSprinkles");
						else 
							VoiceData.sInst.PlayBingVoices("bLSAllGone");
					}
				}
				else
				{	// Play 'bink'
					Sounds.Play("ShakerEmpty");
					// Counted so the rate calculation keeps advancing; numShookOnPress is left
					// unchanged.
					numShook++;

					// The flop line plays half the time, and always when IsLastBingVoice reports
					// the bing line, so the bing line does not play twice in a row.
					if (Global.RandomPercentage(50) ||
						VoiceData.sInst.IsLastBingVoice("bLSAllGone"))
					{ // Out of sprinkles?
						if (BingAnimationManager.sInst.BingUsedIcing())
						{ // Bing used icing?
							VoiceData.sInst.PlayFlopVoices("fLSOutOfSprinkles", "fLSMoreIcing");
						}
						else
						{ // Bing didn't use icing
							VoiceData.sInst.PlayFlopVoices("fLSOutOfSprinkles");
						}
					}
					else
					{ // Use HIT
						VoiceData.sInst.PlayBingVoices("bLSAllGone");
					}
				}
			}
		}
	}

	/// <summary>
	/// Handles a press or drag. For placed types, the first press either creates a new piece at the
	/// touch or picks up the chunk that was touched, and every later call moves the held piece
	/// toward the touch. For shaken types the touch is only cached for FixedUpdateLocal.
	/// </summary>
	public void ApplyFinger( Vector3 touchPoint, Vector3 touchOffset, Vector3 touchNormal, GameObject touchedObject, bool firstPress ) 
	{
		// Only chunks can be moved
		// cache these so FixedUpdate can access
		lastTouchPoint = touchPoint;
		lastTouchNormal = touchNormal;
		lastTouchedObject = touchedObject;
		
		// numShookOnPress counts what a single press produces, so it restarts on each new press.
		if (firstPress)
			numShookOnPress = 0;
		
		// The whole condition holds exactly when IsCurrentPlaced() is true.
		if (IsCurrentPlaced() || (touchedObject != null && touchedObject.CompareTag("Chunk") && IsCurrentPlaced()))
		{
			// A piece is chosen only once per press; later calls in the same press just move
			// activeChunk.
			if (firstPress && activeChunk == null)
			{ // First press, reset 
				
				newSprinkle = false;

				// New placeable (or chunk on table)
				if (touchedObject == null || touchedObject.tag != "Chunk")
				{ 
					// New pieces count on the cake at once. With a limit of 100, the piece that
					// brings the count to 100 is allowed and the next one is refused.
					if (GameManager.sInst.activeDough.totalNumShook < maxTotalSprinkles)
					{
						PoolObject o = sprinkles[(int)currentSprinkle].Get();
						if (o != null)
						{
							GameManager.sInst.activeDough.sprinkles[(int)currentSprinkle].AddToPool(o);
							// firstPress is true here, so the piece snaps straight to the touch
							// point and its orientation.
							PlaceChunkOnDough(o.gameObject, touchPoint, touchNormal, false, firstPress);
		
							GameManager.sInst.activeDough.totalNumShook++;

							Global.DebugLog("New movable: " + currentSprinkle);

							newSprinkle = true;

							activeChunk = o.gameObject;
							activeChunkOffset = touchOffset;
						} else
						{
							Global.DebugLog("Ran out of sprinkles");
							// Returns before the move step with activeChunk still null, so nothing
							// is dragged during this press.
							return;
						}
		
					}
					else
					{	// Play 'bink'
						// Don't play every time 
						VoiceData.sInst.ResetLastBingVoice();
						VoiceData.sInst.PlayBingVoices("bLSAllGone");
					}
				} else
				{
					// Pick up existing (placed)
					if (touchedObject.GetComponent<PoolObject>().current == tableChunkPool)
					{
						// If over the limit, destroy. Otherwise allow to continue.
						if (GameManager.sInst.activeDough.totalNumShook < maxTotalSprinkles)
						{
							// Add back to cake
							GameManager.sInst.activeDough.sprinkles[(int)currentSprinkle].AddToPool(touchedObject);
							// A table piece picked up below the limit rejoins the dough pool and
							// counts on the cake again; ApplyFingerUp removes that count if the
							// piece is dropped back on the table.
							GameManager.sInst.activeDough.totalNumShook++;
						}
						else
						{
							// Destroy outright
							touchedObject.GetComponent<ChunkManager>().SetFadeout();
							GameManager.sInst.activeDough.totalNumShook--;
							touchedObject.collider.enabled = false;	// Disable the collider before they fade away
						}
					}

					// The piece is held even when it was just set fading.
					activeChunk = touchedObject;
					activeChunkOffset = touchOffset;
				}
			}

			// Move around
			if (activeChunk)
			{
				// The first move call only turns the collider off and skips the move; the collider
				// stays off for the whole drag until ApplyFingerUp restores it.
				if (activeChunk.collider.enabled == true)
				{
					activeChunk.collider.enabled = false;
				}
				else
				{
					// Over another chunk, the piece goes straight to the touch point without the
					// normal offset.
					PlaceChunkOnDough(activeChunk, touchPoint, touchNormal, touchedObject != null ? touchedObject.tag == "Chunk" : false, firstPress);
				}
			}
		}
	}

	/// <summary>
	/// Ends a drag. A drop over the table, or over a table piece, moves the held piece into
	/// tableChunkPool, or fades it when that pool is full. A drop anywhere else keeps the piece on
	/// the cake unless the count is above the limit.
	/// </summary>
	public void ApplyFingerUp()
	{
		if (activeChunk)
		{
			activeChunk.collider.enabled = true;
		
			// Check whether we are over the table. If not, destroy, if so return to pool
			{
				// Dropped over the table or over a chunk that already sits on the table (a last touch
				// that hit nothing counts as over the cake).
				if (lastTouchedObject != null && (lastTouchedObject.CompareTag("Table") || IsOnTable(lastTouchedObject)))
				{
					// A piece from the cake no longer counts against its limit once on the table.
					bool fromCake = !IsOnTable(activeChunk);
					// fromCake must be read before SetOnTable changes the pool membership that
					// IsOnTable checks.
					if (!SetOnTable(activeChunk))
					{
						activeChunk.GetComponent<ChunkManager>().SetFadeout();
						GameManager.sInst.activeDough.totalNumShook--;
						activeChunk.collider.enabled = false;	// Disable the collider before they fade away
					}	
					else if (fromCake)
						GameManager.sInst.activeDough.totalNumShook--;
				}
				else {
					// Destroy if we are over the max!
					if (GameManager.sInst.activeDough.totalNumShook > maxTotalSprinkles)
					{
						// Only a count strictly above the limit fades the piece, because it was
						// already counted when it was created or picked up; a count equal to the
						// limit keeps it.
						activeChunk.GetComponent<ChunkManager>().SetFadeout();
						GameManager.sInst.activeDough.totalNumShook--;
						activeChunk.collider.enabled = false;	// Disable the collider before they fade away
					}
				}
			}

			// Clearing the held piece lets the next first press in ApplyFinger choose a new one.
			activeChunk = null;

			// Play into dialogue
			if (newSprinkle)
				ConversationManager.sInst.PlayerPlacedADecoration();
		}
	}

	/// <summary>
	/// An object without a PoolObject counts as off the table.
	/// </summary>
	public bool IsOnTable(GameObject obj)
	{
		if (obj.GetComponent<PoolObject>() == null)
			return false;

		return obj.GetComponent<PoolObject>().current == tableChunkPool;
	}

	/// <summary>
	/// Returns false when the pool is full, leaving the chunk as it was so the caller can fade it.
	/// </summary>
	public bool SetOnTable(GameObject chunk)
	{
		if (tableChunkPool.__poolCount < maxTotalSprinkles)
		{
			tableChunkPool.AddToPool(chunk);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Moves and turns a piece toward the touch point. The parameter hides the activeChunk field,
	/// so the caller decides which object moves.
	/// </summary>
	private void PlaceChunkOnDough(GameObject activeChunk, Vector3 touchPoint, Vector3 touchNormal, bool isChunk, bool firstPress)
	{
		Vector3 newPos = touchPoint;

		// Fall back to normal offset. If over a chunk, directly over.
		if (!isChunk)
			newPos += touchNormal * chunkOffset[(int)currentSprinkle];

		// Move sprinkle
		activeChunk.transform.position = Vector3.Lerp(activeChunk.transform.position, 
			newPos, firstPress ? 1.0f : moveLerp);

		// The target points the piece's local up along the surface normal, then turns it about
		// that axis by an angle taken from its instance ID, so each piece keeps its own fixed
		// heading from call to call.
		activeChunk.transform.rotation = Quaternion.Lerp(activeChunk.transform.rotation, 
			Quaternion.LookRotation(touchNormal) * Quaternion.Euler(90, 0, 0) 
			* Quaternion.Euler(0, ((activeChunk.GetInstanceID()*23141) % 360), 0), 
			 firstPress ? 1.0f : rotateLerp);

		// The height cap applies in local space, relative to the piece's parent, after the lerp.
		Vector3 temp = activeChunk.transform.localPosition;
		temp.y = Mathf.Min(temp.y, CHUNK_MAX_HEIGHT);
		activeChunk.transform.localPosition = temp;

		Global.DebugLog("M5: tp: " + touchPoint);
	}

	/// <summary>
	/// Walks every dough pool's linked list and sets each collider on, or off when forceOff is
	/// true.
	/// </summary>
	public void SetColliers(bool forceOff)
	{
		foreach (PoolManager manager in GameManager.sInst.activeDough.sprinkles)
		{
			for (PoolObject temp = manager.poolRoot; temp != null; temp = temp.next)
			{
				if (temp.collider != null)
				{
					temp.collider.enabled = !forceOff;

					// Enable / disable baby colliers (icing chunks)
					if (temp.transform.childCount > 0)
					{
						// Child colliders only respond while a placed topping is the current tool and
						// colliders are not forced off.
						temp.transform.GetChild(0).collider.enabled = !forceOff && IsCurrentPlaced();
					}
				}
			}
		}
	}

	public bool CanShakeSprinkles()
	{
		return GameManager.sInst.activeDough.totalNumShook < maxTotalSprinkles &&
			!OutOfSprinkles();
	}


	/// <summary>
	/// Ignores the sprinkle supply, so placed pieces can still be added after OutOfSprinkles turns
	/// true.
	/// </summary>
	public bool CanShakeAnything()
	{
		return GameManager.sInst.activeDough.totalNumShook < maxTotalSprinkles;

	}

	public bool OutOfSprinkles()
	{
		// Only shaken pieces that land off the table raise totalNumSprinklesShook; with a limit of
		// 100, the supply runs out at 70.
		return GameManager.sInst.activeDough.totalNumSprinklesShook >= maxTotalSprinkles * 0.7f;
	}

	/// <summary>
	/// For shaken types with the tool active, resets numShook and sets shakeTime to one interval,
	/// then runs a zero-length step so the first piece appears at once.
	/// </summary>
	public void ShakeStart()
	{
		if (IsCurrentPlaced() == true)
			return;

		if (ToolManager.sInst.__toolActive)
		{
			Global.DebugLog("ShakeStart...");
			shaking = true;		// Only used for shaking!!

			numShook = 0;

			if (OutOfSprinkles())
				finishing = true;

			// Start off with one
			shakeTime = 1.0f / sprinkleRate[(int)currentSprinkle];

			FixedUpdateLocal(0.0f);
		}

		// The particle effects depend only on supply and limit, not on whether the tool is active.
		if (sInst.CanShakeSprinkles())
		{
			// Play particle effect if cake-for-kids sprinkles
			if (currentSprinkle == eSprinkles.ES_SPRINKLES01)
				hundredsFX.Play();
			
			if (currentSprinkle == eSprinkles.ES_SPRINKLES02)
				hundredsFXChoc.Play();
		}
	}

	/// <summary>
	/// Fades the tool at once when no shake is running and the last press produced something or the
	/// supply is out; otherwise it leaves the fade to ShakeStop.
	/// </summary>
	public void FinishShaker()
	{
		if (!shaking && (numShookOnPress >= 1 || OutOfSprinkles()))
		{
			ToolManager.sInst.ForceFadeCurrentTool();
			ToolManager.sInst.__toolActive = false;
		}
		else finishing = true;
	}

	public void ShakeStop()
	{
		if (IsCurrentPlaced() == true)
			return;

		shaking = false;

		// A pending finish completes only if this press spawned something or nothing more can be
		// spawned; otherwise finishing stays set.
		if (finishing)
		{
			if (numShookOnPress >= 1 ||
				GameManager.sInst.activeDough.totalNumShook >= maxTotalSprinkles || 
				OutOfSprinkles())
			{
				ToolManager.sInst.ForceFadeCurrentTool();
				ToolManager.sInst.__toolActive = false;

				finishing = false;
			}
		}
	}

	public void EndShaker()
	{
		SetColliers(true);
	}

	/// <summary>
	/// Changing type refreshes the colliders, because child colliders follow IsCurrentPlaced.
	/// </summary>
	public void SetSprinkes(Shaker.eSprinkles newSprinkles)
	{
		currentSprinkle = newSprinkles;
		SetColliers(false);
	}

	public void NextSprinkles()
	{
		// Wraps past the last value, so ES_SWEET_05 goes to ES_SPRINKLES01.
		SetSprinkes((Shaker.eSprinkles)(((int)currentSprinkle + 1) % (int)Shaker.eSprinkles.ES_NUM));
	}

	public bool IsCurrentPlaced()
	{
		switch (currentSprinkle)
		{
		case Shaker.eSprinkles.ES_SPRINKLES01:
		case Shaker.eSprinkles.ES_SPRINKLES02:
		case Shaker.eSprinkles.ES_SPRINKLES03:
		case Shaker.eSprinkles.ES_SPRINKLES04:
			return false;	// Shaken
		default:
			return true;
		}
	}

	/// <summary>
	/// Selects the value i places past the start of the tool's group; for example, EFA_SWEETS with
	/// i = 2 gives ES_SWEET_03. Other tools keep the current type but still refresh the colliders.
	/// </summary>
	public void SetShaker( GameManager.eFingerTool currTool, int i )
	{
		Global.DebugLog("Shaker set: " + currTool + ", " + i);

		// Must match the order of the SpawnPool events!
		switch (currTool)
		{
		case GameManager.eFingerTool.EFA_HEALTHY:
			currentSprinkle = (Shaker.eSprinkles)((int)Shaker.eSprinkles.ES_HEALTHY_01 + i);

			// Send off to the cook
			if (GameManager.sInst.activeDough.totalNumShook >= maxTotalSprinkles)
			{
				// Don't play every time 
				VoiceData.sInst.ResetLastBingVoice();
				VoiceData.sInst.PlayBingVoices("bLSAllGone");
			}
			break;


		case GameManager.eFingerTool.EFA_SPRINKLES:
			currentSprinkle = (Shaker.eSprinkles)((int)Shaker.eSprinkles.ES_SPRINKLES01 + i);

			// Send off to the cook
			if (GameManager.sInst.activeDough.totalNumShook >= maxTotalSprinkles)
			{
				// At the limit, the flop line plays 70% of the time and the bing line otherwise.
				if (Global.RandomPercentage(70))
					VoiceData.sInst.PlayFlopVoices("fLSOutOfSprinkles");
				else 
					VoiceData.sInst.PlayBingVoices("bLSAllGone");
			}
			break;
			
		case GameManager.eFingerTool.EFA_SWEETS:
			currentSprinkle = (Shaker.eSprinkles)((int)Shaker.eSprinkles.ES_SWEET_01 + i);
			break;

		default:
			break;
		}

		SetColliers(false);
	}

	/// <summary>
	/// Fades every table piece within radius of testPos, comparing squared distances to avoid a
	/// square root. ChunkManager pieces also lose their collider at once; SprinkleMover pieces
	/// return to their pool when their fade ends.
	/// </summary>
	public void FadeNearbyTableDecorations(Vector3 testPos, float radius)
	{
		int safety = 0;
		float radiusSqr = radius * radius;
		// The walk stops after 1000 nodes even if the list has not ended.
		for (PoolObject temp = tableChunkPool.poolRoot; temp != null && safety < 1000; temp = temp.next, safety++)
		{
			if ((temp.transform.position - testPos).sqrMagnitude > radiusSqr)
				continue;
			if (temp.GetComponent<ChunkManager>() != null)
			{
				temp.GetComponent<ChunkManager>().SetFadeout();
				temp.collider.enabled = false;
			}
			else if (temp.GetComponent<SprinkleMover>() != null)
			{
				temp.GetComponent<SprinkleMover>().FadeOut();
			}
			else
			{
				Global.DebugLogError("Failed to clear decoration: " + temp);
			}
		}

		Global.Assert(safety < 500, "Infinite loop");
	}

	/// <summary>
	/// Repeatedly returns the table pool's root piece, relying on Return to remove it so that
	/// __poolCount falls; it stops after 1000 passes regardless.
	/// </summary>
	public void ClearTableDecorations()
	{
		int safety = 0;
		while (tableChunkPool.__poolCount > 0 && safety < 1000)
		{
			tableChunkPool.poolRoot.Return();
			safety++;
		}

		Global.Assert(safety < 500, "Infinite loop");
	}
}
