/*
 * Shows one active dot per player hit point for displayTime seconds after each Display call, then
 * hides itself.
 */
using UnityEngine;

public class HitBar : MonoBehaviour
{
    [SerializeField]
    float displayTime = 3.0f;

    public GameObject[] hitDots;

    [SerializeField]
    PlayerController playerController;

    float elapsedTime = 0;
    public void Display()
    {
        gameObject.SetActive( true );
        elapsedTime = 0;
    }
    // Update is called once per frame
    void Update()
    {
        elapsedTime += Time.deltaTime;
        if( elapsedTime >= displayTime )
        {
            elapsedTime = 0;
            gameObject.SetActive( false );
            return;
        }

        // All dots are cleared first, then the first hitPoints are turned back on; with 3 hit
        // points, dots 0 to 2 show.
        for( int i = 0; i < hitDots.Length; i++ )
        {
            hitDots[i].SetActive( false );
        }
        for( int i = 0; i < playerController.hitPoints; i++ )
        {
            hitDots[i].SetActive( true );
        }
    }
}
