/*
 * Registers this text object and its text field with Tutorial, then hides the object until a zone
 * shows it.
 */
using TMPro;
using UnityEngine;

public class TutorialSetup : MonoBehaviour
{
    public TextMeshProUGUI textMesh;

    void Start()
    {
        Tutorial.textObject = gameObject;
        Tutorial.textField = textMesh;

        gameObject.SetActive(false);
    }
}
