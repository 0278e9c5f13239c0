/*
 * Three cluster sizes with values 4, 16 and 64, each four times the one before.
 */
namespace Photon.Pun.Demo.Procedural
{
	public enum ClusterSize
	{
		Small = 4,
		Medium = 16,
		Large = 64,
	}
}
