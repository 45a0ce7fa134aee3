/*
 * Replaces every material on this object's renderer with either the normal set or the outline set.
 */
using UnityEngine;

public class MaterialController : MonoBehaviour
{

    public Material[] normalMat;
    public Material[] outlineMat;

    public void ToNormal()
    {
        renderer.materials = normalMat;
    }

    public void ToOutline()
    {
        renderer.materials = outlineMat;
    }
}
