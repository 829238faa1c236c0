/*
 * Shows a row of dots for the boss's remaining hit points for displayTime seconds after each
 * Display call, then hides itself. While shown, Update recounts the lit dots every frame from the
 * EnemyController's hitPoints.
 */
using UnityEngine;
using UnityEngine.UI;

public class BossHitBar : MonoBehaviour {
    // Public variables
    [SerializeField]
    private float displayTime = 3f;

    public GameObject[] hitDots;

    [HideInInspector]
    public int maxHitPoints = 1;

    // Other variables
    [SerializeField]
    private EnemyController enemyController = null;

    private float elapsedTime = 0f;

    public void Display() {
        gameObject.SetActive(true);
        elapsedTime = 0;
    }

    // Update is called once per frame
    void Update() {
        elapsedTime += Time.deltaTime;
        if (elapsedTime >= displayTime) {
            elapsedTime = 0;
            gameObject.SetActive(false);
            return;
        }
        // The fraction is truncated: 7 of 10 hit points with 5 dots gives 3.5, so 3 dots are lit.
        int numActivated = (int)(((float)enemyController.hitPoints / maxHitPoints) * hitDots.Length);
        for (int i = 0; i < hitDots.Length; i++) {
            hitDots[i].SetActive(false);
        }
        for (int i = 0; i < numActivated; i++) {
            hitDots[i].SetActive(true);
        }
    }
}
