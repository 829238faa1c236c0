/*
 * Gives the player a gun when either the player's root object or its child collider touches this
 * trigger, then removes the pickup.
 */
using UnityEngine;

public class GunPickup : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "PlayerParent")
        {
            PlayerController playerController = collision.GetComponent<PlayerController>();

            playerController.HasGun = true;

            Destroy(gameObject);
        }
        else if (collision.gameObject.tag == "Player")
        {
            // A "Player"-tagged collider is a child object, so the controller is read from its
            // parent.
            PlayerController playerController = collision.transform.parent.GetComponent<PlayerController>();

            playerController.HasGun = true;

            Destroy(gameObject);
        }
    }
}
