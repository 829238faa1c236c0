using UnityEngine;

public class Exit : MonoBehaviour
{
    LevelController levelController;
    
    // Start is called before the first frame update
    void Start()
    {
        levelController = FindObjectOfType<LevelController>();
    }

    /// <summary>
    /// Any collider tagged Player entering this trigger advances the level.
    /// </summary>
    private void OnTriggerEnter2D( Collider2D collision )
    {
        if( collision.gameObject.tag == "Player" )
        {
            levelController.NextLevel();
        }
    }
}
