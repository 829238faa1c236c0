/*
 * Opens its animations when the player steps inside and closes them on exit. While the player is
 * inside, it points the player's currentPortal at this portal and clears it afterwards, which is
 * what ThrowGun checks. A collider tagged Player counts only if it or its direct parent carries a
 * PlayerController.
 */
using UnityEngine;

public class Portal : MonoBehaviour
{
    [SerializeField]
    private SpriteAnimationController[] animationControllers;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag != "Player") {
            return;
        }

        PlayerController pc = null;
        // The tagged collider may sit on a child object, so its parent is checked, and only one
        // level up.
        if (collision.transform.parent == null) {
            pc = collision.transform.GetComponent<PlayerController>();
        }
        else {
            pc = collision.transform.parent.GetComponent<PlayerController>();
        }

        if (pc == null) {
            return;
        }

        for (int i = 0; i < animationControllers.Length; i++) {
            animationControllers[i].SetAnimation("Open");
        }
        pc.currentPortal = this.gameObject.transform;
        SoundManager.Instance.PlaySound("PortalOpen");
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.tag != "Player") {
            return;
        }

        PlayerController pc = null;
        if (collision.transform.parent == null) {
            pc = collision.transform.GetComponent<PlayerController>();
        }
        else {
            pc = collision.transform.parent.GetComponent<PlayerController>();
        }

        if (pc == null) {
            return;
        }

        for (int i = 0; i < animationControllers.Length; i++) {
            animationControllers[i].SetAnimation("Close");
        }
        pc.currentPortal = null;
        SoundManager.Instance.PlaySound("PortalClose");
    }
}
