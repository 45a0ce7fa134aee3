/*
 * Inspector-editable group of animation clips sharing one name, playback speed and wrap mode.
 */
using UnityEngine;

[System.Serializable]
public class AnimationContainer
{
	public string name;
	public AnimationClip[] anims;
	public float animationSpeed = 1f;
	public WrapMode wrapMode;
}
