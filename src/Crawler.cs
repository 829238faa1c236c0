/*
 * Makes an enemy crawl around the outline of Ground-layer tiles. Setup probes with one-unit
 * raycasts from cell centres, walks back to the start of the stretch it stands on, then follows
 * the surface corner by corner, recording each straight run as a NavStretch until it returns to
 * the first corner. Update plays the stretches in a loop, lerping along each over Length *
 * oneTileTime seconds and rotating the first child to the direction of travel.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(EnemyController))]
public class Crawler : MonoBehaviour, IEnemySetup {
	/// <summary>
	/// The values run counterclockwise, so adding 1 modulo 4 turns left and adding 3 turns right.
	/// </summary>
	private enum NavDirection {
		Right,
		Up,
		Left,
		Down
	}

	private struct NavStretch {
		public Vector2 StartPoint;
		public Vector2 EndPoint;
		public int Length;
		public NavDirection Direction;
	}

	// Private Variables
	// Serialized Variables
	[SerializeField]
	private float oneTileTime = 0.5f;

	[SerializeField]
	private List<NavStretch> navStretches = new List<NavStretch>();

	[SerializeField]
	private int stretchIndex;

	[SerializeField]
	private  float elapsedTime;

	// Other Variables
	private Transform Holder;

	private EnemyController enemyController;

	public void Setup() {
		NavDirection direction = FindStartingNavDirection();
		Vector2 groundDirection, moveDirection;
		Vector2 pivot = new Vector2(0.5f, 0.5f);
		// Here moveDirection is opposite to the travel direction, so the first FindNavPoint walks
		// back to the corner where the current stretch begins and the second walks forward from
		// there to its end. Probes use cell centres, half a unit in from the transform position;
		// stored points have that offset removed.
		switch (direction) {
		case NavDirection.Right:
			groundDirection = Vector2.down;
			moveDirection = Vector2.left;
			break;
		case NavDirection.Up:
			groundDirection = Vector2.right;
			moveDirection = Vector2.down;
			break;
		case NavDirection.Left:
			groundDirection = Vector2.up;
			moveDirection = Vector2.right;
			break;
		default:
			groundDirection = Vector2.left;
			moveDirection = Vector2.up;
			break;
		}
		NavStretch stretch;
		Vector2 start = FindNavPoint((Vector2) transform.position + pivot, groundDirection, moveDirection);
		Vector2 end = FindNavPoint(start, groundDirection, -moveDirection);
		Vector2 startingPoint = start;
		do {
			stretch = new NavStretch();
			stretch.StartPoint = start - pivot;
			stretch.EndPoint = end - pivot;
			stretch.Length = (int) Vector2.Distance(start, end);
			stretch.Direction = direction;
			navStretches.Add(stretch);
			// The do-while has no other bound, so a walk that has not reached its first corner
			// after 20 stretches destroys the enemy and stops Setup.
			if (navStretches.Count > 20) {
				Debug.LogWarning("Too many navStretches. Destroying!");
				Destroy(gameObject);
				return;
			}
			start = end;
			// Each turn is picked from the ground around the corner just reached. The move
			// direction points forward, so the search stops at a wall or an outside edge.
			direction = GetNavDirection(start, direction);
			switch (direction) {
			case NavDirection.Right:
				groundDirection = Vector2.down;
				moveDirection = Vector2.right;
				break;
			case NavDirection.Up:
				groundDirection = Vector2.right;
				moveDirection = Vector2.up;
				break;
			case NavDirection.Left:
				groundDirection = Vector2.up;
				moveDirection = Vector2.left;
				break;
			default:
				groundDirection = Vector2.left;
				moveDirection = Vector2.down;
				break;
			}
			end = FindNavPoint(start, groundDirection, moveDirection);
		} while (end != startingPoint);
		// The stretch that ends on the first corner is added after the loop, because the loop
		// condition exits before recording it.
		stretch = new NavStretch();
		stretch.StartPoint = start - pivot;
		stretch.EndPoint = end - pivot;
		stretch.Length = (int) Vector2.Distance(start, end);
		stretch.Direction = direction;
		navStretches.Add(stretch);
		stretchIndex = 0;
		int steps = navStretches[stretchIndex].Length;
		float totalTime = oneTileTime * steps;
		// The enemy starts part way along the first stretch: 2 units from its start on a 4-tile
		// stretch with oneTileTime 0.5 gives totalTime 2 and elapsedTime 2 * (2 / 4) = 1.
		int stepsElapsed = (int) Vector2.Distance(transform.position, navStretches[0].StartPoint);
		// A zero-length stretch gets elapsedTime 10, above its zero duration, so the first Update
		// moves on to the next stretch.
		if (steps == 0) {
			elapsedTime = 10;
		} else {
			elapsedTime = totalTime * (((float) stepsElapsed) / steps);
		}
	}

	private NavDirection GetNavDirection(Vector2 start, NavDirection oldDirection) {
		int groundLayer = LayerMask.GetMask("Ground");
		Vector2 groundDirection;
		Vector2 moveDirection;
		switch (oldDirection) {
		case NavDirection.Right:
			groundDirection = Vector2.down;
			moveDirection = Vector2.right;
			break;
		case NavDirection.Up:
			groundDirection = Vector2.right;
			moveDirection = Vector2.up;
			break;
		case NavDirection.Left:
			groundDirection = Vector2.up;
			moveDirection = Vector2.left;
			break;
		default:
			groundDirection = Vector2.left;
			moveDirection = Vector2.down;
			break;
		}
		// A wall within one unit ahead turns the crawler left onto it, so Right becomes Up; no
		// ground within one unit on the ground side means an outer corner, and it turns right, so
		// Right becomes Down.
		if (Physics2D.Raycast(start, moveDirection, 1f, groundLayer)) {
			return (NavDirection) (((int) oldDirection + 1) % 4);
		} else if (!Physics2D.Raycast(start, groundDirection, 1f, groundLayer)) {
			return (NavDirection) (((int) oldDirection + 3) % 4);
		}
		return oldDirection;
	}

	/// <summary>
	/// The loop has no bound. It stops only when it hits a wall in moveDirection or reaches the end
	/// of the ground along groundDirection. The start point itself is never judged as an edge.
	/// </summary>
	private Vector2 FindNavPoint(Vector2 start, Vector2 groundDirection, Vector2 moveDirection) {
		int groundLayer = LayerMask.GetMask("Ground");
		Vector2 startingPoint = start;
		while(true) {
			if (Physics2D.Raycast(start, moveDirection, 1f, groundLayer)) {
				return start;
			}
			if (start != startingPoint) {
				if (!Physics2D.Raycast(start, groundDirection, 1f, groundLayer)) {
					return start;
				}
			}
			start += moveDirection;
		}
	}

	private NavDirection FindStartingNavDirection() {
		int groundLayer = LayerMask.GetMask("Ground");
		// Ground below means travel Right, ground to the right means Up, ground to the left means
		// Down; otherwise it falls back to Left, whose ground side is up.
		if (Physics2D.Raycast((Vector2) transform.position + new Vector2(0.5f, 0.5f), Vector2.down, 1f, groundLayer))
		{
			return NavDirection.Right;
		}
		if (Physics2D.Raycast((Vector2) transform.position + new Vector2(0.5f, 0.5f), Vector2.right, 1f, groundLayer))
		{
			return NavDirection.Up;
		}
		if (Physics2D.Raycast((Vector2) transform.position + new Vector2(0.5f, 0.5f), Vector2.left, 1f, groundLayer))
		{
			return NavDirection.Down;
		}
		return NavDirection.Left;
	}

    void Start() {
		enemyController = GetComponent<EnemyController>();
		// Holder is the first child, so the object needs at least one child.
		Holder = transform.GetChild(0);
		if (enemyController.SetupInStart) {
			Setup();
		}
	}

	void Update() {
		if (!LevelController.DoUpdates || !enemyController.ShouldUpdate) {
			return;
		}
		elapsedTime += Time.deltaTime;
		NavStretch stretch = navStretches[stretchIndex];
		// At most one stretch boundary is crossed per frame; the remainder is kept so movement
		// along the next stretch starts from the overshoot.
		if (elapsedTime > (stretch.Length * oneTileTime)) {
			elapsedTime -= (stretch.Length * oneTileTime);
			stretchIndex = (stretchIndex + 1) % navStretches.Count;
			stretch = navStretches[stretchIndex];
		}
		transform.position = Vector2.Lerp(stretch.StartPoint, stretch.EndPoint,
			elapsedTime / (stretch.Length * oneTileTime));
		Holder.rotation = Quaternion.Euler(0, 0, GetRotation(stretch.Direction));
	}

	private float GetRotation(NavDirection dir) {
		switch (dir) {
		case NavDirection.Right:
			return 0;
		case NavDirection.Down:
			return 270;
		case NavDirection.Left:
			return 180;
		default:
			return 90;
		}
	}
}
