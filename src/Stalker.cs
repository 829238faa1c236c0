/*
 * Enemy that chases the player once it has seen them. It freezes in its Idle animation while the
 * player's gunWindow matches the side set by its own layer. Sight is a Ground raycast, tried only
 * while the player is within chaseDistance. After that, the stalker moves straight toward the
 * player every unfrozen frame, at any distance.
 */
using UnityEngine;

[RequireComponent(typeof(EnemyController))]
public class Stalker : MonoBehaviour
{
    [SerializeField] Transform player;
    [SerializeField] PlayerController playerController;
    [SerializeField] PlayerController.GunWindow myWindow;
    [SerializeField] SpriteAnimationController animationController;
    [SerializeField] private float chaseDistance = 10.0f;
    [SerializeField] private float moveUnitsPerSecond = 5.0f;
    [SerializeField] private bool playerSeen = false;
    private EnemyController enemyController;

    // Start is called before the first frame update
    void Start()
    {
        animationController = GetComponent<SpriteAnimationController>();

        enemyController = GetComponent<EnemyController>();

        // Objects on the "Left" layer map to the Left gun window; any other layer maps to Right.
        if (gameObject.layer == LayerMask.NameToLayer("Left"))
        {
            myWindow = PlayerController.GunWindow.Left;
        }
        else
        {
            myWindow = PlayerController.GunWindow.Right;
        }

        GameObject playerObject = GameObject.FindGameObjectWithTag("Player");

        if (playerObject == null)
        {
            Debug.LogError("No Player Found!!!");
            enabled = false;
            Destroy(this);
            return;
        }

        player = playerObject.transform;

        playerController = FindObjectOfType<PlayerController>();
    }

    // Update is called once per frame
    void Update()
    {
        if (!LevelController.DoUpdates || !enemyController.ShouldUpdate)
        {
            return;
        }

        // The stalker stands still while the gun window faces its side. SetAnimation ignores the
        // repeated call each frame.
        if (playerController.gunWindow == myWindow)
        {
            animationController.SetAnimation("Idle");
            return;
        }

        animationController.SetAnimation("Stalk");

        // The target point is half a unit right of and one unit above the player's position.
        Vector2 realPlayerPos = (Vector2)player.position + new Vector2(0.5f, 1.0f);
        float distance = Vector2.Distance(realPlayerPos, transform.position);
        Vector2 dir = realPlayerPos - (Vector2)transform.position;
        dir = dir.normalized;

        // The frame that first sees the player only sets playerSeen, so movement starts on the
        // next frame. A blocked ray is tried again on later frames.
        if (!playerSeen && distance <= chaseDistance)
        {
            int layerMask = LayerMask.GetMask("Ground");
            RaycastHit2D hit = Physics2D.Raycast((Vector2)transform.position + new Vector2(0.5f, 0.5f), dir, distance, layerMask);

            if (hit)
            {
                return;
            }

            playerSeen = true;
            return;
        }

        if (playerSeen)
        {
            // At the default 5 units per second and a 0.02 s frame, the stalker moves 0.1 units
            // toward the player.
            transform.position += (Vector3)(dir * Time.deltaTime * moveUnitsPerSecond);
        }
    }
}
