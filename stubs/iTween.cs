// Stand-in for iTween, the tweening library the game was built with: only what the game calls
// (MoveTo along a path, linear) and iTweenPath, the component that holds a named path.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { linear }

	private Vector3[] path;
	private float speed;
	private bool orientToPath;
	private string onUpdate;
	private string onComplete;
	private int nextNode;

	public static Hashtable Hash (params object[] args)
	{
		Hashtable table = new Hashtable ();
		for (int i = 0; i + 1 < args.Length; i += 2)
			table [args [i]] = args [i + 1];
		return table;
	}

	// Moves target from where it is through the points of "path" at "speed" units a second.
	// Keys in any case; "easetype" is always linear here.
	public static void MoveTo (GameObject target, Hashtable args)
	{
		Hashtable table = new Hashtable (System.StringComparer.OrdinalIgnoreCase);
		foreach (DictionaryEntry entry in args)
			table [entry.Key.ToString ()] = entry.Value;

		// A new tween stops the one running.
		foreach (iTween old in target.GetComponents<iTween> ()) {
			old.enabled = false;
			Destroy (old);
		}

		iTween tween = target.AddComponent<iTween> ();
		tween.path = (Vector3[])table ["path"];
		tween.speed = System.Convert.ToSingle (table ["speed"]);
		tween.orientToPath = table ["orienttopath"] is bool && (bool)table ["orienttopath"];
		tween.onUpdate = table ["onupdate"] as string;
		tween.onComplete = table ["oncomplete"] as string;
	}

	private void Update ()
	{
		float step = speed * Time.deltaTime;
		while (step > 0f && nextNode < path.Length) {
			Vector3 way = path [nextNode] - transform.position;
			float left = way.magnitude;
			if (left > step) {
				transform.position += way * (step / left);
				step = 0f;
			} else {
				transform.position = path [nextNode];
				step -= left;
				nextNode++;
			}
		}

		if (orientToPath && nextNode < path.Length && transform.position != path [nextNode])
			transform.LookAt (path [nextNode]);

		if (onUpdate != null)
			SendMessage (onUpdate, null, SendMessageOptions.DontRequireReceiver);

		if (nextNode >= path.Length) {
			// Gone before oncomplete, which may start the next tween.
			enabled = false;
			Destroy (this);
			if (onComplete != null)
				SendMessage (onComplete, null, SendMessageOptions.DontRequireReceiver);
		}
	}
}

public class iTweenPath : MonoBehaviour
{
	public string pathName;
	public Vector3[] nodes;

	// The nodes of the enabled path of that name on an active object, or null.
	public static Vector3[] GetPath (string requestedName)
	{
		foreach (iTweenPath path in FindObjectsOfType<iTweenPath> ()) {
			if (path.enabled && path.pathName == requestedName)
				return path.nodes;
		}
		return null;
	}
}
