using UnityEngine;

namespace IxdaBex.Common.RasterText.Scripts
{
	/// <summary>
	/// One glyph of a RasterFont: the character and the sprite drawn for it.
	/// </summary>
	[System.Serializable]
	public class CharMap
	{
		public char character;
		public Sprite sprite;
	}
}
