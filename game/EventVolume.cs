/*
 * Sets this object's required AudioSource to the saved effects volume when it starts.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class EventVolume : MonoBehaviour
{
	private void Start ()
	{
		audio.volume = StateKeeper.Instance.FXVolume;
	}
}
