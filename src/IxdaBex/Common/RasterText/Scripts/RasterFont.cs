/*
 * Maps characters to sprites for RasterText; the lookup scans the list in order, so the first
 * matching entry wins and a character with no entry yields null.
 */
using UnityEngine;
using System.Collections.Generic;
using Debug = IxdaBex.Debug;

namespace IxdaBex.Common.RasterText.Scripts
{
	[CreateAssetMenu(fileName = "RasterFont", menuName = "Raster Font", order = 2)]
	public class RasterFont : ScriptableObject
	{
		public List<CharMap> CharacterMap;

		public Sprite getSprite(char character)
		{
			int count = CharacterMap.Count;
			for(int i=0; i< count; i++)
			{
				if(CharacterMap[i].character == character)
				{
					return CharacterMap[i].sprite;
				}
			}
			return null;
		}
	}
}
