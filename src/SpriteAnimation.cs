/*
 * Data for frame-by-frame sprite animations. Each frame holds a sprite and a length that
 * SpriteAnimationController counts in milliseconds. NextAnimation names what plays after the last
 * frame; "N/A" makes the animation loop.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public struct AnimationFrame
{
    [SerializeField] public float Length;
    [SerializeField] public Sprite FrameImage;
}

[System.Serializable]
[CreateAssetMenu(fileName = "Animation", menuName = "Sprite Animation", order = 1)]
public class SpriteAnimation : ScriptableObject
{
    [SerializeField] public string Name;
    [SerializeField] public string NextAnimation = "N/A";
    [SerializeField] public List<AnimationFrame> AnimationFrames = new List<AnimationFrame>();
}
