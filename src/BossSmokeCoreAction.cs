/*
 * Plans and launches the boss's smoke attack. ThrowSmoke picks how many smokes to throw from
 * tables indexed by the boss state. SmokeAttack then picks spread-out target points inside the
 * boundary shape and spawns one delayed projectile per point. A shared counter of live smokes is
 * decremented by each smoke's finish callback. When the counter returns to zero, the OnAttackEnd
 * delegate and the BossSmokeEnd event fire; a game reset clears the counter.
 */
using UnityEngine;

public class BossSmokeCoreAction {
	#region delegates
	public delegate void SmokeActionMethod ();
	#endregion	// delegates



	#region public properties
	public float smokeDuration;
	public float smokeScale;

	public SmokeActionMethod OnAttackStart;
	public SmokeActionMethod OnAttackEnd;
	#endregion	// public properties



	#region private properties
	/// <summary>
	/// Indexed by boss.bossState, so the state must be 0 to 3. With every entry set to 1 here,
	/// ThrowSmoke always requests one smoke.
	/// </summary>
	private int[] maxSmokeCount = new int[]  { 1, 1, 1, 1 };
	private float[] maxSmokeCountChance = new float[]  { 1, 1, 1, 1 };

	private Boss boss;
	private GameObject attackPrefab;
	private GameController gameController;
	private BoundaryShape boundaryShape;
	private int	smokeCount;
	#endregion	// private properites



	#region public methods
	public BossSmokeCoreAction (Boss aBoss, GameController aGameController, GameObject aSmokeAttackPrefab) {
		boss = aBoss;
		gameController = aGameController;
		boundaryShape = aGameController.boundaryShape;
		attackPrefab = aSmokeAttackPrefab;

		// register events
		EventManager.OnGameReset += OnGameReset;
	}
	~BossSmokeCoreAction () {
		// unregister events
		EventManager.OnGameReset -= OnGameReset;
	}


	#region event handler methods
	public void ThrowSmoke () {
		int count = 1;
		int bossState = boss.bossState;

		if(maxSmokeCount[bossState] > 1) {
			// When the chance for the state beats a uniform roll, the maximum count is used.
			// Otherwise the count is drawn from 1 to the maximum inclusive; the int overload
			// excludes its upper bound, hence the +1.
			if(maxSmokeCountChance[bossState] > Random.Range(0f, 1f))
				count = maxSmokeCount[bossState];
			else
				count = Random.Range(1, maxSmokeCount[bossState]+1);
		}

		SmokeAttack(count);

		if(OnAttackStart != null)
			OnAttackStart();
	}
	#endregion	// event handler methods
	#endregion	// public methods



	#region private methods
	private void SmokeAttack (int maxCount) {
		int  count = 1;
		Vector3[] positions = new Vector3[maxCount];
		positions[0] = GetBestSmokePosition();

		if(maxCount > 1) {
			int  findingMaxCount = 5;
			Vector3[] newPositions = new Vector3[findingMaxCount];
			float[] distances = new float[findingMaxCount];

			// determine smoke targets
			for(int n = 1; n < maxCount; n++) {
				// get candidate positions for the next smoke
				for(int i = 0; i < findingMaxCount; i++)
					distances[i] = 0;

				// Five random candidates are scored by their mean distance to the points chosen so
				// far. The farthest candidate is kept only if that mean exceeds 0.75, so a crowded
				// shape can yield fewer smokes than requested.
				for(int i = 0; i < findingMaxCount; i++) {
					float  bestDistance = 0;
					Vector3 newPos = GetBestSmokePosition();
					for(int j = 0; j < count; j++)
						bestDistance += Vector3.Distance(newPos, positions[j]);

					distances[i] = bestDistance/(float)count;
					newPositions[i] = newPos;
				}

				// determine the best place to throw a smoke
				int  bestPositionIndex = 0;
				for(int i = 1; i < distances.Length; i++) {
					if(distances[bestPositionIndex] < distances[i])
						bestPositionIndex = i;
				}

				if(distances[bestPositionIndex] > 0.75f)
					positions[count++] = newPositions[bestPositionIndex];
			}
		}

		Vector3 bossPosition = boss.transform.position;
		bossPosition.z -= 0.5f;

		for(int i = 0; i < count; i++) {
			GameObject smokeAttack = (GameObject)GameController.Instantiate(attackPrefab);
			BossSmokeAttack attackAction = smokeAttack.GetComponent<BossSmokeAttack>();
			// Launches are staggered by half a second: 0.25 s, 0.75 s and 1.25 s for three smokes.
			attackAction.Init(bossPosition, positions[i], smokeDuration, smokeScale, i*0.5f+0.25f, gameController, OnSmokeActionDidFinish);
			smokeCount++;
		}

		EventManager.BossSmokeStart();
	}

	private Vector3 GetBestSmokePosition () {
		Bounds bounds = boundaryShape.bounds;
		Vector2 size = bounds.size;
		Vector2 center = bounds.center;
		Vector3 pos = Vector3.zero;

		pos.z = boundaryShape.frontZ - 0.2f;

		int checkMax = 10;
		// Up to ten random points are drawn from the central half of the bounds, and the first one
		// inside the shape wins. If none is inside, an eleventh, unchecked point from the central
		// tenth is returned. For bounds 8 by 6 centred on the origin, the first draws span x from
		// -2 to 2 and y from -1.5 to 1.5.
		for(int i = 0; i <= checkMax; i++) {
			float a = (i < checkMax ? 0.5f : 0.1f);
			float xLength = size.x * a;
			float yLength = size.y * a;

			pos.x = (center.x - xLength * 0.5f) + Random.Range(0, xLength);							
			pos.y = (center.y - yLength * 0.5f) + Random.Range(0, yLength);							

			// check if the position is in the boundary
			if(i < checkMax && boundaryShape.PointIsInside(pos))
				break;
		}

		return pos;
	}

	private void OnSmokeActionDidFinish () {
		smokeCount--;

		// if last smoke explodes
		if(smokeCount == 0) {
			if(OnAttackEnd != null)
				OnAttackEnd();

			EventManager.BossSmokeEnd();
		}
	}
	#endregion	// private methods



	#region event receiver methods
	private void OnGameReset () {
		smokeCount = 0;
	}
	#endregion event receiver methods
}
