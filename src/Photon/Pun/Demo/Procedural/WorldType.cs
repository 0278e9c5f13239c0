/*
 * Three world types whose values double from 4 to 16.
 */
namespace Photon.Pun.Demo.Procedural
{
	public enum WorldType
	{
		Flat = 4,
		Standard = 8,
		Mountain = 16,
	}
}
