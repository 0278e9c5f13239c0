/*
 * Four world sizes whose values double from 16 to 128.
 */
namespace Photon.Pun.Demo.Procedural
{
	public enum WorldSize
	{
		Tiny = 16,
		Small = 32,
		Medium = 64,
		Large = 128,
	}
}
