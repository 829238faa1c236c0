/*
 * Turret enemy that fires a projectile at the player when the player is within shootDistance and
 * no Ground lies between them, then waits shootDelay seconds. It aims from a point half a unit up
 * and right of its own position toward a point offset from the player. It picks a green or a
 * purple projectile according to its layer.
 */
using UnityEngine;

[RequireComponent(typeof(EnemyController))]
public class Spiker : MonoBehaviour
{
    [SerializeField] private int shootDistance = 5;
    [SerializeField] private float shootDelay = 2f;
    private EnemyController enemyController;

    private Transform player;

    private Vector2 center = Vector2.zero;
    private Vector2 playerOffset = new Vector2(0.5f, 1f);

    private float shootCooldown;

    [SerializeField] private GameObject purplePrefab;
    [SerializeField] private GameObject greenPrefab;

    private GameObject prefabToUse;

    private void Start()
    {
        enemyController = GetComponent<EnemyController>();

        player = FindObjectOfType<PlayerController>().transform;

        // The transform position shifted by half a unit on both axes. Both the sight ray and the
        // shots start from this point.
        center = (Vector2)transform.position + new Vector2(0.5f, 0.5f);

        if (gameObject.layer == LayerMask.NameToLayer("Left"))
            prefabToUse = greenPrefab;
        else
            prefabToUse = purplePrefab;
    }

    private void Update()
    {
        if (!LevelController.DoUpdates || !enemyController.ShouldUpdate)
        {
            return;
        }

        // The cooldown is clamped at zero so it cannot build up credit.
        shootCooldown -= Time.deltaTime;

        if (shootCooldown < 0.0f)
        {
            shootCooldown = 0.0f;
        }

        if (shootCooldown > 0.0f)
        {
            return;
        }

        // Example: with center at (2.5, 3.5) and the player at (5, 3), playerPos is (5.5, 4),
        // about 3.04 away, which is inside the default range of 5.
        Vector2 playerPos = (Vector2)player.position + playerOffset;
        Vector2 dir = (playerPos - center).normalized;

        int layerMask = LayerMask.GetMask("Ground");
        RaycastHit2D hit = Physics2D.Raycast(center, dir, Mathf.Min(shootDistance, Vector2.Distance(center, playerPos)), layerMask);

        // Any Ground hit between the spiker and the player blocks the shot; the ray only reaches
        // shootDistance, so the distance check below covers farther players.
        if (hit)
        {
            return;
        }

        if (Vector2.Distance(center, playerPos) <= shootDistance && !enemyController.isDying)
        {
            shootCooldown = shootDelay;

            // The projectile spawns 0.75 units from the center along the aim direction and is
            // given that direction to travel.
            Vector2 spawnPos = center + (dir * 0.75f);

            GameObject projectileGO = GameObject.Instantiate(prefabToUse, spawnPos, Quaternion.identity);

            Projectile projectile = projectileGO.GetComponent<Projectile>();
            projectile.Direction = dir;
        }
    }
}
