// Stand-in for Vuforia: VuforiaBehaviour, the AR camera's behaviour. The stand-in has no camera feed to drive, so it
// holds nothing; the scene only references it.
using UnityEngine;

namespace Vuforia
{
    public class VuforiaBehaviour : MonoBehaviour
    {
    }
}
