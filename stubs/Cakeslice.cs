// Stand-in for the cakeslice outline camera effect (not rebuilt): a plain behaviour.
using UnityEngine;

namespace cakeslice
{
    public class OutlineEffect : MonoBehaviour { }
}
