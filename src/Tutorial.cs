/*
 * Trigger zones that show their own Display text in a shared UI text object while the player's
 * root object is inside, and hide it when the player leaves. TutorialSetup fills the static
 * fields, so it must run before any zone is entered.
 */
using TMPro;
using UnityEngine;

public class Tutorial : MonoBehaviour
{
    public static TextMeshProUGUI textField;
    public static GameObject textObject;

    [SerializeField] private string Display;

    private void OnTriggerEnter2D(Collider2D other)
    {
        if(other.gameObject.tag != "PlayerParent")
        {
            return;
        }

        textField.text = Display;
        textObject.SetActive(true);
    }

    private void OnTriggerStay2D(Collider2D collision)
    {
        if (collision.gameObject.tag != "PlayerParent")
        {
            return;
        }

        // Re-shows the text while the player stays inside, for example after an overlapping zone's
        // exit has hidden it.
        textObject.SetActive(true);
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.gameObject.tag != "PlayerParent")
        {
            return;
        }

        textObject.SetActive(false);
    }
}
