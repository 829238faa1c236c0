/*
 * Moves an enemy toward a point near the player when it is within chaseDistance and no Ground
 * collider lies on the line between them. It pauses while the level or its EnemyController says
 * not to update. Touching Ground sets stuck, which steers it back toward the last position
 * recorded before that. Touching the player's parent object knocks it 1.5 units sideways, away
 * from the player.
 */
using UnityEngine;

[RequireComponent( typeof( EnemyController ) )]
public class Floater : MonoBehaviour
{
    [SerializeField]
    Transform player;

    [SerializeField]
    float chaseDistance = 10;

    [SerializeField]
    float moveUnitsPerSecond = 5;

    EnemyController enemyController;

    // Start is called before the first frame update
    void Start()
    {
        GameObject g = GameObject.FindGameObjectWithTag( "Player" );
        if( g == null )
        {
            Debug.LogError( "No Player Found!!!" );
            enabled = false;
            Destroy( this );
            return;
        }
        player = g.transform;
        enemyController = GetComponent<EnemyController>();
    }

    private bool stuck = false;

    private Vector2 lastPosition = Vector2.zero;

    // Update is called once per frame
    void Update()
    {
        if( !LevelController.DoUpdates )
        {
            return;
        }

        if( enemyController != null )
        {
            if( !enemyController.ShouldUpdate )
            {
                return;
            }
        }

        float distance;
        if( !stuck )
        {
            // The target is the player position shifted by (0.5, 1.0); the ray below starts from
            // this enemy shifted by (0.5, 0.5).
            Vector2 playerPos = (Vector2)player.position + new Vector2( 0.5f, 1.0f );
            distance = Vector2.Distance( playerPos, this.transform.position );
            Vector2 direction = playerPos - (Vector2)transform.position;
            direction = direction.normalized;
            if ( distance <= chaseDistance )
            {
                RaycastHit2D hit = Physics2D.Raycast( (Vector2)transform.position + new Vector2( 0.5f, 0.5f ), direction, distance, LayerMask.GetMask( "Ground"));
                // A Ground hit within the distance stops movement for this frame and leaves
                // lastPosition unchanged.
                if( hit )
                {
                    return;
                }
                else
                {
                    transform.position += (Vector3)( direction * Time.deltaTime * moveUnitsPerSecond );
                }
            }
            // Recorded only while not stuck, so it holds the last free position to back away
            // toward.
            lastPosition = transform.position;
        }
        else
        {
            Vector2 direction = lastPosition - (Vector2)transform.position;
            // Exactly at lastPosition the direction would be zero, so the enemy moves up instead.
            if( direction == Vector2.zero )
            {
                direction = Vector2.up;
            }
            direction = direction.normalized;
            transform.position += (Vector3)( direction * Time.deltaTime * moveUnitsPerSecond );
        }
    }
    private void OnCollisionEnter2D( Collision2D collision )
    {
        if ( collision.gameObject.tag == "Ground" )
        {
            stuck = true;
        }
        if ( collision.gameObject.tag == "PlayerParent" )
        {
            Vector2 knockback;
            if( collision.transform.position.x < transform.position.x )
            {
                knockback = new Vector2( 1.5f, 0 );
            }
            else
            {
                knockback = new Vector2( -1.5f, 0 );
            }
            enemyController.Knockback( knockback );
        }
    }

    private void OnCollisionExit2D( Collision2D collision )
    {
        if( collision.gameObject.tag == "Ground" )
        {
            stuck = false;
        }
    }
}
