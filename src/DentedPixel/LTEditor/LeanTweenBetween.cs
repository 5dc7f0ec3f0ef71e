using UnityEngine;

namespace DentedPixel.LTEditor
{
	/// <summary>
	/// Animate type
	/// </summary>
	public enum LeanTweenBetween
	{
		/// <summary>
		/// FromTo is 0, so it is the value an unset field holds.
		/// </summary>
		FromTo,
		To
	}
}
