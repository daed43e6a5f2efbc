// Stand-ins for Unity's standard-asset image effects (headless, global namespace so GetComponent("…") finds them): no rendering.
public class GlowThresholdEffect : UnityEngine.MonoBehaviour
{
}

public class ColorCorrectionEffect : UnityEngine.MonoBehaviour
{
	public float rampOffsetR;
	public float rampOffsetG;
	public float rampOffsetB;
}
