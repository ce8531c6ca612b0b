// Stand-in for the standard image-effect components (blur and bloom) set on the camera. The
// scripts only switch them on and off through enabled, so they draw nothing.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class BlurOptimized : MonoBehaviour
    {
    }

    public class Bloom : MonoBehaviour
    {
    }
}
