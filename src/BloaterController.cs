/*
 * Moves the enemy back and forth in a straight line, either sideways or up and down. Start places
 * the two ends wanderDistance either side of the spawn position and begins halfway through a leg,
 * so the enemy starts at its spawn point. Setup casts rays against the Ground layer to pull each
 * end in to the nearest ground, then rescales the leg time and progress to match. Update advances
 * elapsedTime and reverses at the end of each leg, but only while LevelController and the
 * EnemyController allow updates.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(EnemyController))]
public class BloaterController : MonoBehaviour, IEnemySetup {
    public enum FloatDirection {
        Horizontal,
        Vertical
    }

    // Private Variables
    // Serialized Variables
    [SerializeField]
    private float wanderDistance = 5f;

    [SerializeField]
    private float wanderTime = 3f;

    [SerializeField]
    private Vector2 wanderStart = Vector2.zero;

    [SerializeField]
    private Vector2 wanderEnd = Vector2.zero;

    [SerializeField]
    private FloatDirection direction;

    [SerializeField]
    private float elapsedTime = 0f;

    // Other Variables
    private bool forwards = true;
    public GameObject testMarker;

    private EnemyController enemyController;

    // Start is called before the first frame update
    void Start() {
        Vector2 start = transform.position;
        Vector2 wanderVector;
        if (direction == FloatDirection.Horizontal) {
            wanderVector = new Vector2(wanderDistance, 0);
        } else {
            // For vertical floating the vector points down, so wanderStart lies above the spawn
            // point and wanderEnd below it, matching the up and down rays in Setup.
            wanderVector = new Vector2(0, -wanderDistance);
        }
        wanderStart = start - wanderVector;
        wanderEnd = start + wanderVector;
        elapsedTime = wanderTime / 2f;

        enemyController = GetComponent<EnemyController>();
        if (enemyController.SetupInStart) {
            Setup();
        }
    }

    // Update is called once per frame
    void Update() {
        if (!LevelController.DoUpdates || !enemyController.ShouldUpdate) {
            return;
        }

        elapsedTime += Time.deltaTime;
        // Subtracting instead of zeroing keeps the overshoot: with wanderTime 3 and elapsedTime
        // 3.1, the reversed leg starts at 0.1.
        if (elapsedTime > wanderTime) {
            elapsedTime -= wanderTime;
            forwards = !forwards;
        }
        if (forwards) {
            transform.position = Vector2.Lerp(wanderStart, wanderEnd, elapsedTime / wanderTime);
        } else {
            transform.position = Vector2.Lerp(wanderEnd, wanderStart, elapsedTime / wanderTime);
        }
    }

    public void Setup() {
        Vector2 start = transform.position;
        // The rays start 0.4 units right of and above the transform position. A side whose ray
        // hits nothing keeps the endpoint set in Start, so Start must run before Setup.
        Vector2 rayStart = new Vector2(0.4f, 0.4f);
        ContactFilter2D filter = new ContactFilter2D();
        List<RaycastHit2D> results = new List<RaycastHit2D>();
        filter.useLayerMask = true;
        filter.layerMask = LayerMask.GetMask("Ground");
        if (direction == FloatDirection.Horizontal) {
            if (Physics2D.Raycast(start + rayStart, Vector2.left, filter, results, wanderDistance) > 0) {
                RaycastHit2D hitPoint = results[0];
                // Among the hits to the left, the one with the largest x is the nearest.
                foreach (RaycastHit2D res in results) {
                    if (res.point.x > hitPoint.point.x) {
                        hitPoint = res;
                    }
                }
                // Example: a hit at x 3.0 gives ceil(2.5) = 3, so the leg starts at x 3.
                int newX = Mathf.CeilToInt(hitPoint.point.x - 0.5f);
                wanderStart = new Vector2(newX, start.y);
            }

            if (Physics2D.Raycast(start + rayStart, Vector2.right, filter, results, wanderDistance) > 0) {
                RaycastHit2D hitPoint = results[0];
                foreach (RaycastHit2D res in results) {
                    if (res.point.x < hitPoint.point.x) {
                        hitPoint = res;
                    }
                }
                // Example: a hit at x 10.0 gives floor(10.5) - 1 = 9, one unit short of the hit.
                int newX = Mathf.FloorToInt(hitPoint.point.x + 0.5f) - 1;
                wanderEnd = new Vector2(newX, start.y);
            }
        } else {
            if (Physics2D.Raycast(start + rayStart, Vector2.up, filter, results, wanderDistance) > 0) {
                RaycastHit2D hitPoint = results[0];
                foreach (RaycastHit2D res in results) {
                    if (res.point.y < hitPoint.point.y) {
                        hitPoint = res;
                    }
                }
                int newY = Mathf.FloorToInt(hitPoint.point.y + 0.5f) - 1;
                wanderStart = new Vector2(start.x, newY);
            }

            if (Physics2D.Raycast(start + rayStart, Vector2.down, filter, results, wanderDistance) > 0) {
                RaycastHit2D hitPoint = results[0];
                foreach (RaycastHit2D res in results) {
                    if (res.point.y > hitPoint.point.y) {
                        hitPoint = res;
                    }
                }
                int newY = Mathf.CeilToInt(hitPoint.point.y - 0.5f);
                wanderEnd = new Vector2(start.x, newY);
            }
        }

        // Scaling by the new length over the full 2 * wanderDistance keeps the speed unchanged:
        // with wanderDistance 5, wanderTime 3 and a clipped length of 6, wanderTime becomes 1.8.
        // Setting elapsedTime to the same fraction puts the forward lerp back on the current
        // position.
        float currentDist = Vector2.Distance(wanderStart, start);
        float newDist = Vector2.Distance(wanderStart, wanderEnd);
        float percent = currentDist / newDist;
        wanderTime *= newDist / (2f * wanderDistance);

        elapsedTime = wanderTime * percent;
    }
}
