// Stand-in for the BlendModes package: the blend effect component (no members are used).
namespace BlendModes
{
    public class BlendModeEffect : UnityEngine.MonoBehaviour { }
}
