/*
 * Front slideshow that publishes itself as the shared front instance and lays out its first slide
 * on Awake.
 */
using UnityEngine;

public class OutroFront : Outro {

    public static Outro instance;

    void Awake()
    {
        instance = this;
        setParams();
    }
}
