/*
 * Plays SpriteAnimation assets on a SpriteRenderer, changing the sprite when each frame's time
 * runs out. SetAnimation looks up an animation by name and starts it from frame 0. A few names act
 * as commands instead: destroy the object, reset the level, kill the crystal boss, or stop with no
 * sprite. Update advances at most one frame per call. At the end of an animation it either chains
 * to NextAnimation through SetAnimation or wraps back to the first frame.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpriteAnimationController : MonoBehaviour
{
    [SerializeField] public List<SpriteAnimation> Animations;
    public string DefaultAnimation;

    public SpriteAnimation currentAnimation;
    private float frameElapsedTime;
    private int frameNum;

    [SerializeField] private SpriteRenderer spriteRenderer;

    private void Start()
    {
        // Tries the inspector reference first, then searches this object and its children, then
        // this object alone. If none is found, the component turns itself off.
        if (spriteRenderer == null)
        {
            spriteRenderer = GetComponentInChildren<SpriteRenderer>();
        }

        if (spriteRenderer == null)
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
        }

        if (spriteRenderer == null)
        {
            Debug.LogError("No Sprite Renderer Found!");
            enabled = false;
            return;
        }

        if (DefaultAnimation == null || DefaultAnimation == "")
        {
            return;
        }

        SetAnimation(DefaultAnimation);
    }

    private void Update()
    {
        if (currentAnimation == null || !LevelController.DoUpdates)
        {
            return;
        }

        frameElapsedTime += Time.deltaTime * 1000;

        if (frameElapsedTime > currentAnimation.AnimationFrames[frameNum].Length)
        {
            // Subtracting keeps the overshoot: a 100 ms frame reached at 111 ms carries 11 ms into
            // the next frame.
            frameElapsedTime -= currentAnimation.AnimationFrames[frameNum].Length;

            frameNum += 1;

            // At the end a chained animation takes over; otherwise, or when it chains to itself, the
            // index wraps back to zero.
            if (frameNum == currentAnimation.AnimationFrames.Count && currentAnimation.NextAnimation != "N/A" && currentAnimation.NextAnimation != currentAnimation.Name)
            {
                SetAnimation(currentAnimation.NextAnimation);
            }
            else
            {
                frameNum = frameNum % currentAnimation.AnimationFrames.Count;
            }

            // A chained name can leave currentAnimation null, either because it is a command or
            // because no animation has that name, so the sprite is cleared.
            if(currentAnimation != null)
                spriteRenderer.sprite = currentAnimation.AnimationFrames[frameNum].FrameImage;
            else
                spriteRenderer.sprite = null;
        }
    }

    public string CurrentAnimation()
    {
        if (currentAnimation == null)
        {
            return "N/A";
        }

        return currentAnimation.Name;
    }

    public void SetAnimation(string animName)
    {
        // Command names act and then clear currentAnimation. Destroy is deferred, so the object
        // still exists for the rest of this call.
        if (animName == "KILL_ME")
        {
            Destroy(gameObject);
            currentAnimation = null;
            return;
        }
        else if (animName == "RESET_LEVEL")
        {
            FindObjectOfType<LevelController>().ResetLevel();
            currentAnimation = null;
            return;
        }
        else if (animName == "CRYSTAL_DIED")
        {
            CrystalBoss bossCrystal = FindObjectOfType<CrystalBoss>();

            // If no boss is in the scene, the menu is opened and the name then falls through to
            // the normal lookup below.
            if (bossCrystal != null)
            {
                bossCrystal.Die();

                currentAnimation = null;
                return;
            }
            else
            {
                // Should never get here unless the boss level is made broken!
                GameManager.Instance.Menu();
            }
        }

        // && binds tighter than ||, so this returns when there is no renderer or when the
        // requested animation is already playing. The second case stops repeated calls from
        // restarting the animation.
        if (currentAnimation != null && currentAnimation.Name == animName || spriteRenderer == null)
        {
            return;
        }


        SpriteAnimation newAnimation = null;

        // The first non-null entry with a matching name wins.
        foreach (SpriteAnimation animation in Animations)
        {
            if (animation != null)
            {
                if (animation.Name == animName)
                {
                    newAnimation = animation;
                    break;
                }
            }
        }

        if (newAnimation == null)
        {
            // "STOP" clears the sprite without a log message. Any other unknown name is logged and
            // clears the sprite the same way.
            if (animName != "STOP")
            {
                Debug.Log(string.Format("Failed to find animation: {0}", animName));
            }

            spriteRenderer.sprite = null;

            currentAnimation = null;

            return;
        }

        currentAnimation = newAnimation;
        frameElapsedTime = 0;
        frameNum = 0;
        spriteRenderer.sprite = currentAnimation.AnimationFrames[frameNum].FrameImage;
    }
}
