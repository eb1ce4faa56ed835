// Stand-in for the camera image effects (Unity's Standard Assets vignette and colour correction, and the
// depth-of-field plug-in): components that can only be switched on and off.
namespace UnityStandardAssets.ImageEffects
{
	public class PostEffectsBase : UnityEngine.MonoBehaviour
	{
	}

	public class VignetteAndChromaticAberration : PostEffectsBase
	{
	}

	public class ColorCorrectionLookup : PostEffectsBase
	{
	}
}

namespace gbFactory
{
	public class DepthOfField : UnityEngine.MonoBehaviour
	{
	}
}
