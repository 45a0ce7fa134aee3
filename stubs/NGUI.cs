// Stand-in for NGUI, the UI library the game was built with: NGUIMath.CalculateRelativeWidgetBounds
// (over the RectTransform rectangles) and HUDText, the fading texts.
using System.Collections.Generic;
using UnityEngine;

public static class NGUIMath
{
	// The box around the rectangles of root and everything below it, in root's space
	// (sizeDelta, pivot and localPosition; rotation and scale are not looked at).
	public static Bounds CalculateRelativeWidgetBounds (Transform root)
	{
		Bounds bounds = new Bounds ();
		bool first = true;
		foreach (RectTransform rect in root.GetComponentsInChildren<RectTransform> ()) {
			Vector3 offset = Vector3.zero;
			for (Transform t = rect; t != root; t = t.parent)
				offset += t.localPosition;

			Vector3 min = offset - new Vector3 (rect.pivot.x * rect.sizeDelta.x, rect.pivot.y * rect.sizeDelta.y, 0f);
			Vector3 max = min + new Vector3 (rect.sizeDelta.x, rect.sizeDelta.y, 0f);
			if (first) {
				bounds = new Bounds (min, Vector3.zero);
				first = false;
			}
			bounds.Encapsulate (min);
			bounds.Encapsulate (max);
		}
		return bounds;
	}
}

public class HUDText : MonoBehaviour
{
	public class Entry
	{
		public string text;
		public float alpha = 1f;
		internal float stayDuration;
		internal float age;
	}

	private const float FadeTime = 1f;

	// What shows now, oldest first.
	public List<Entry> entries = new List<Entry> ();

	// Shows text for stayDuration seconds, then it fades out over a second.
	public void Add (object text, Color color, float stayDuration)
	{
		Entry entry = new Entry ();
		entry.text = text.ToString ();
		entry.stayDuration = stayDuration;
		entries.Add (entry);
	}

	private void Update ()
	{
		for (int i = entries.Count - 1; i >= 0; i--) {
			Entry entry = entries [i];
			entry.age += Time.deltaTime;
			float fading = (entry.age - entry.stayDuration) / FadeTime;
			if (fading >= 1f) {
				entries.RemoveAt (i);
			} else if (fading > 0f) {
				entry.alpha = 1f - fading;
			}
		}
	}
}
