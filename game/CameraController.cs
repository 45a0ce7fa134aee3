/*
 * Camera intro and follow: at start the camera flies along a named iTween path while facing the
 * hero's outline marker, then hands control to a follow mode and starts the game. With no such
 * path, it starts the game right away. Follow mode keeps the start height, depth and rotation and
 * trails only the hero's x position.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
	public string path;
	private bool inControl;
	private Vector3 initPosition;
	private Quaternion initRotation;

	private void Start ()
	{
		initPosition = transform.position;
		initRotation = transform.rotation;

		// GetPath is called twice: once to test that the path exists and once to pass it to
		// MoveTo.
		if (iTweenPath.GetPath (path)!=null)
			iTween.MoveTo (gameObject, iTween.Hash ("path", iTweenPath.GetPath (path), 
			         "EaseType", iTween.EaseType.linear, 
			         "onupdate", "LookAtTarget", 
			         "onComplete", "GoControl",
			         "speed", 20)
			);
		else
			GoControl ();

	}

	private void Update ()
	{
		if (HeroController.Instance == null || !inControl)
			return;

		// Lerp with factor deltaTime*3 closes a fixed share of the remaining gap each frame: at 60
		// fps about 5%, so the camera eases in and never overshoots. The target x is the hero's x
		// plus 2.25.
		transform.rotation = Quaternion.Slerp (transform.rotation, initRotation, Time.deltaTime);
		transform.position = Vector3.Lerp (transform.position,
		                                                 new Vector3 (HeroController.Instance.transform.position.x + 2.25f, initPosition.y, initPosition.z),
		                                                 Time.deltaTime * 3f);
	}

	private void LookAtTarget ()
	{
		transform.LookAt (HeroController.Instance.outlineMarker.transform.position);
	}

	/// <summary>
	/// Called by iTween when the path ends, or directly from Start when there is no path.
	/// </summary>
	private void GoControl ()
	{
		inControl = true;
		GameController.Instance.StartGame ();
	}
}
