/*
 * Back slideshow that publishes itself as the shared back instance and lays out its first slide on
 * Awake.
 */
using UnityEngine;

public class OutroBack : Outro {

	public static Outro instance;

	void Awake () {
		instance = this;
		setParams();
	}

}
