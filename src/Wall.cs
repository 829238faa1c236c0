/*
 * When the player's root object hits the wall, or its child collider does (found through the
 * parent), the root is moved to 1.1 units left or right of the wall's x, on whichever side it came
 * from.
 */
using UnityEngine;

public class Wall : MonoBehaviour
{
    private void OnCollisionEnter2D(Collision2D collision)
    {
        Transform parentTransform = null;

        if (collision.gameObject.tag == "PlayerParent")
        {
            parentTransform = collision.transform;
        }
        else if (collision.gameObject.tag == "Player")
        {
            parentTransform = collision.transform.parent;
        }

        if (parentTransform == null)
        {
            return;
        }

        // Example: with the wall at x 4 and the player at 3.5, the player ends up at x 2.9.
        if (parentTransform.position.x < transform.position.x)
        {
            parentTransform.position = new Vector3(transform.position.x - 1.1f, parentTransform.position.y, parentTransform.position.z);
        }
        else
        {
            parentTransform.position = new Vector3(transform.position.x + 1.1f, parentTransform.position.y, parentTransform.position.z);
        }
    }
}
