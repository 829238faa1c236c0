/*
 * Shows the menu canvas on start and stores itself in the static Instance. StartGame switches to
 * the game canvas and starts the level. Menu switches back and plays the Title music.
 */
using UnityEngine;
public class GameManager : MonoBehaviour
{
    public static GameManager Instance;
    [SerializeField]
    GameObject GameCanvas;

    [SerializeField]
    GameObject MenuCanvas;

    LevelController levelController;

    private void Start()
    {
        GameCanvas.SetActive( false );
        MenuCanvas.SetActive( true );


        Instance = this;
        levelController = FindObjectOfType<LevelController>();
    }

    public void StartGame()
    {
        MenuCanvas.SetActive( false );
        GameCanvas.SetActive( true );
        levelController.StartLevel();
    }

    public void Menu()
    {
        MenuCanvas.SetActive( true );
        GameCanvas.SetActive( false );
        SoundManager.Instance.PlayMusic( "Title", true, 1.2f );
    }

    public void ExitGame()
    {
        Application.Quit();
    }
}
