/*
 * Moves a thrown gun from handPoint to portalPoint over travelTime while spinning it. It then
 * brings the gun back and, on arrival, calls pc.ReturnGun and destroys it.
 */
using UnityEngine;

public class Gun : MonoBehaviour
{
    [SerializeField]
    float travelTime = 0.5f;

    [SerializeField]
    float degreesPerSecond = 360;

    public Transform portalPoint;

    public Transform handPoint;

    public PlayerController pc;

    [SerializeField]
    public PlayerController.GunWindow destinationWindow;

    bool OnReturn = false;

    [SerializeField]
    float elapsedTime = 0;
    
    // Update is called once per frame
    void Update()
    {
        elapsedTime += Time.deltaTime;
        if( elapsedTime > travelTime )
        {
            if ( OnReturn )
            {
                pc.ReturnGun();
                Destroy( this.gameObject );
                return;
            }
            else
            {
                // Subtracting instead of zeroing keeps the overshoot: with travelTime 0.5 and
                // elapsedTime 0.52, the return starts 0.02 seconds in. For the way back the gun
                // takes the destination window's layer.
                elapsedTime -= travelTime;
                OnReturn = true;
                gameObject.layer = ( destinationWindow == PlayerController.GunWindow.Left ) ? LayerMask.NameToLayer( "Left" ) : LayerMask.NameToLayer( "Right" );
            }
        }

        if( OnReturn )
        {
            transform.position = Vector2.Lerp( portalPoint.position, handPoint.position,
                elapsedTime / travelTime );
        }
        else
        {
            transform.position = Vector2.Lerp( handPoint.position, portalPoint.position,
            elapsedTime / travelTime );
        }
        transform.Rotate( new Vector3( 0, 0, degreesPerSecond * Time.deltaTime ) );
    }
}
