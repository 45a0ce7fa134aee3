using UnityEngine;
using System.Collections;

/// <summary>
/// Troll variant that appears gradually after the base setup.
/// </summary>
public class WerewolfController : TrollController
{

	 
	protected override void Start ()
	{
		base.Start ();
		StartCoroutine (FadeIn ());
	}

	protected IEnumerator FadeIn ()
	{
		// Sets "_Amount" on every material of every renderer, going from 1 down past 0 over about
		// 2 seconds (0.5 per second).
		float progress = 1; 
		
		while (progress >= 0) {
			foreach (Renderer r in this.renderers)
				for (int i=0;i<r.materials.Length;i++)
					r.materials [i].SetFloat ("_Amount", progress);
			progress -= Time.deltaTime / 2;
			yield return new WaitForEndOfFrame ();
		}
	}


}
