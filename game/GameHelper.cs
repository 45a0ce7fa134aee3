/*
 * Persistent scene-loading helper created on first access. SceneLoad shows the loading panel and
 * updates it with the async load's progress until the load finishes. AdditiveSceneLoad first
 * destroys every object not tagged "Persistent", then loads the level additively. The helper
 * object carries that tag and survives loads, so it is kept.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class GameHelper : MonoBehaviour
{
	private static GameHelper instance;

	public static GameHelper Instance {
		get {
			// The gameObject check also catches a helper whose object was destroyed, and creates a
			// replacement.
			if (instance == null || !instance.gameObject) {
				// create a new persistent helper object
				GameObject go = new GameObject ("GameHelper", new System.Type[1] { typeof(GameHelper) });
            	// assign it;
				instance = go.GetComponent<GameHelper> ();
				// tag it as persistent object
				go.tag = "Persistent";
			}

			return instance;
		}
	}

	private void Awake ()
	{
		// Keeps the helper, and with it any running load coroutine, alive across scene changes.
		DontDestroyOnLoad (this);
	}

	public void SceneLoad (string sceneName)
	{
		StartCoroutine (AsyncSceneLoad (sceneName));
	}

	public void AdditiveSceneLoad (string levelName)
	{
		DeleteNonPersistentObjects (); // delete all game related objects
		Application.LoadLevelAdditiveAsync (levelName);
	}

	private void DeleteNonPersistentObjects ()
	{
		GameObject[] gameObjects = (GameObject[])FindObjectsOfType (typeof(GameObject));
		foreach (GameObject go in gameObjects) {
			if (!go.CompareTag ("Persistent"))
			{
				Destroy (go);
			}
		}
		
	}

	private Dictionary<string, Texture2D> LoadTextures (string folder)
	{
		Dictionary<string, Texture2D> content = new Dictionary<string, Texture2D> ();

		UnityEngine.Object[] mobTextures = Resources.LoadAll (folder, typeof(Texture2D));
		for (int i=0; i<mobTextures.Length; i++)
			content.Add (mobTextures [i].name, (Texture2D)mobTextures [i]);

		return content;
	}

	private IEnumerator AsyncSceneLoad (string sceneName)
	{
		UIPrimeController.Instance.GoLoadingScreen ();
		LoadingScreen loadingScreen = UIPrimeController.Instance.loadingPanel.GetComponent<LoadingScreen> ();
		loadingScreen.Refresh (0F);

		AsyncOperation asyncOp = Application.LoadLevelAsync (sceneName);
		// Progress is pushed to the loading screen once per frame until the load is done.
		while (!asyncOp.isDone) {
			loadingScreen.Refresh (asyncOp.progress);
			yield return null;
		}
	}
}
