/*
 * Three control-point modes for Bezier curves, numbered 0 to 2.
 */
namespace Photon.Pun.Demo.SlotRacer.Utils
{
	public enum BezierControlPointMode
	{
		Free = 0,
		Aligned = 1,
		Mirrored = 2,
	}
}
