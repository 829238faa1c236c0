/*
 * Moves Direction times unitsPerSec per second while LevelController.DoUpdates is true, and
 * removes itself after lifetime seconds of such movement. On a collision it is destroyed by ground
 * or walls and damages any enemy whatever its origin. It damages the player only if it came from
 * an enemy.
 */
using UnityEngine;

public class Projectile : MonoBehaviour
{
    public enum Origin {Player, Enemy}
    public Origin origin = Origin.Enemy;

    public Vector2 Direction = Vector2.zero;

    [SerializeField]
    private float unitsPerSec = 8f;

    [SerializeField]
    private int damageAmount = 1;

    [SerializeField]
    private float lifetime = 10f;

    /// <summary>
    /// Counts only frames in which updates run, so a paused transition does not age the projectile.
    /// </summary>
    private float alive = 0f;

    // Update is called once per frame
    void Update()
    {
        if (!LevelController.DoUpdates) {
            return;
        }

        transform.position += (Vector3)Direction * unitsPerSec * Time.deltaTime;
        alive += Time.deltaTime;
        if (alive >= lifetime) {
            Destroy(this.gameObject);
        }
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.tag == "Ground" || collision.gameObject.tag == "Wall") {
            Destroy(this.gameObject);
            return;
        }
        EnemyController ec = collision.gameObject.GetComponent<EnemyController>();
        if (ec != null) {
            ec.TakeDamage(damageAmount, Direction, this.gameObject.layer);
            Destroy(this.gameObject);
            return;
        }
        PlayerController pc = collision.gameObject.GetComponent<PlayerController>();
        // A player-fired projectile touching the player does nothing and is not destroyed.
        if (pc != null && origin == Origin.Enemy) {
            pc.TakeDamage(damageAmount, Direction);
            Destroy(this.gameObject);
            return;
        }
    }
}
