/*
 * Turns the scanline overlay canvas on or off through the singleton, and does nothing when no
 * instance exists.
 */
using UnityEngine;

namespace UI
{
	public class Scanlines : ProtectedSingletonBehavior<Scanlines>
	{
		[SerializeField] private Canvas scanlinesCanvas;

		public static void EnableScanlines(bool enable)
		{
			if (Instance)
			{
				Instance.scanlinesCanvas.gameObject.SetActive(enable);
			}
		}
	}
}
