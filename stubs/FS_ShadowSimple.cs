// Stand-in for FS_ShadowSimple, the simple blob-shadow component of a shadow package the game
// used: a behaviour that the game only switches off.
using UnityEngine;

public class FS_ShadowSimple : MonoBehaviour
{
}
