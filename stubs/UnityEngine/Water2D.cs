// Part of the engine stand-in for Unity: stands in for the water-effect renderer component (Water2D, a
// plug-in in the global namespace). It draws nothing; GsAttack only toggles its `enabled`.
using UnityEngine;

public class Water2D : MonoBehaviour
{
}
