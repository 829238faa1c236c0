/*
 * Makes a door switch back and forth, at random intervals, between an Idle and a Spark animation,
 * both in the editor and in play mode.
 */
using UnityEngine;

[RequireComponent( typeof( SpriteAnimationController ) )]
[ExecuteInEditMode]
public class DoorController : MonoBehaviour
{
    SpriteAnimationController animationController;

    [SerializeField]
    int maxIdleTime = 10;

    [SerializeField]
    int maxSparkCycles = 5;

    [SerializeField]
    bool idle = true;

    [SerializeField]
    float idleTime;

    [SerializeField]
    float elapsedTime;
    
    private void Start()
    {
        animationController = GetComponent<SpriteAnimationController>();
        idleTime = Random.Range( 1, maxIdleTime );
    }

    private void Update()
    {
        elapsedTime += Time.deltaTime;
        if( elapsedTime > idleTime )
        {
            elapsedTime = 0;
            if( idle )
            {
                animationController.SetAnimation( "Spark" );
                // Integer Random.Range excludes its maximum. Idle periods therefore last 1 to
                // maxIdleTime - 1 whole seconds (1 to 9 by default), and sparks last 0.5 to 2
                // seconds in half-second steps.
                idleTime = Random.Range( 1, maxSparkCycles ) * 0.5f;
            }
            else
            {
                animationController.SetAnimation( "Idle" );
                idleTime = Random.Range( 1, maxIdleTime );
            }
            idle = !idle;
        }
    }
}
