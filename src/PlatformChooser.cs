/*
 * Gives its SpriteRenderer a random sprite from possibleSprites, once at Start and again whenever
 * LevelController calls DoChoose after loading a prefab level.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class PlatformChooser : MonoBehaviour
{
    [SerializeField]
    private List<Sprite> possibleSprites = new List<Sprite>();

    // Start is called before the first frame update
    void Start()
    {
        DoChoose();
    }

    public void DoChoose()
    {
        // Objects below y 0 keep whatever sprite they already have.
        if (this.transform.position.y < 0f) {
            return;
        }

        if (possibleSprites.Count == 0) {
            return;
        }

        this.GetComponent<SpriteRenderer>().sprite = possibleSprites[Random.Range(0, possibleSprites.Count)];
        this.enabled = false;
    }
}
