// Stand-in for the Trails package of PigeonCoopToolkit (the arrows' trail effect): only the
// Emit switch that the game turns off.
using UnityEngine;

namespace PigeonCoopToolkit.Effects.Trails
{
	public class TrailRenderer_Base : MonoBehaviour
	{
		public bool Emit = true;
	}
}
