/*
 * Lays out a string as a row of UI Images, one per character, using sprites from a RasterFont.
 * setText looks up each glyph, reuses or creates pooled child Images, sizes each glyph so the row
 * fits the RectTransform's width and the glyph fits its height, then shifts the row for the chosen
 * alignment. It reruns whenever the RectTransform's size changes.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Debug = IxdaBex.Debug;

namespace IxdaBex.Common.RasterText.Scripts
{
	public class RasterText : MonoBehaviour
	{
		public TextAlignment align;
		public RasterFont font;
		public string text = string.Empty;
		public Color fontColour;
		public float characterSpacing = 1.0f;
		public float yOffset;
		readonly List<Image> images = new List<Image>();

		/// <summary>
		/// Images are pooled by character index: pos returns the existing Image or creates one
		/// pivoted and anchored at the bottom-left, so anchoredPosition counts from the parent's
		/// lower-left corner. The colour is applied only when an Image is created.
		/// </summary>
		Image getImage(int pos)
		{
			if(pos < this.images.Count)
			{
				return this.images[pos];
			}
			var img = new GameObject("char" + pos, typeof(Image)).GetComponent<Image>();
			img.rectTransform.SetParent(this.gameObject.transform);
			img.rectTransform.pivot = Vector2.zero;
			img.rectTransform.anchorMin = new Vector2(0, 0);
			img.rectTransform.anchorMax = new Vector2(0, 0);
			img.color = this.fontColour;
			img.raycastTarget = false;
			this.images.Add(img);
			return img;
		}

		void OnRectTransformDimensionsChange()
		{
			setText(this.text );
		}

		public void setText(string newText)
		{
			var parentTransform = GetComponent<RectTransform>();

			if(!parentTransform)
				return;

			text = newText;

			float totalWidth = 0f;

			int count = text.Length;
			var items = new Image[count];
			float totalSpriteWidth = 0f;
			for(int i =0; i<count; i++)
			{
				Sprite sprite = font.getSprite(text[i]);
				if(!sprite)
					continue;

				Image img = getImage(i);
				items[i] = img;
				img.sprite = sprite;

				totalSpriteWidth += sprite.rect.width;
			}
			
			// Characters with no sprite leave a null slot in items and take up no width in the
			// row.
			for(int i =0; i<count; i++)
			{
				Image img = items[i];
				if(!img)
					continue;
				img.rectTransform.localScale = Vector3.one;
				
				// Example: a 200x50 rect and sprites totalling 400 px wide, this one 100 px tall,
				// give min(0.5, 0.5) = 0.5, so that glyph is drawn at half size.
				float sFactor = Mathf.Min(parentTransform.rect.size.x / totalSpriteWidth, parentTransform.rect.size.y / img.sprite.rect.height);

				float width = img.sprite.rect.width * sFactor;
				
				img.rectTransform.anchoredPosition = new Vector3(totalWidth, yOffset, 0f);
				img.rectTransform.sizeDelta = new Vector2(img.sprite.rect.width * sFactor, img.sprite.rect.height * sFactor);
				
				// characterSpacing scales the advance: 1 places glyphs edge to edge, and larger
				// values add gaps that the width fit above does not allow for.
				totalWidth += characterSpacing * width;
			}

			// Centre example: a 200-wide rect with a 150-wide row gives xOffset 25; Right gives
			// 50.
			float xOffset = 0;
			if(align == TextAlignment.Center)
				xOffset = (parentTransform.rect.size.x - totalWidth) * 0.5f;
			else if(align == TextAlignment.Right)
				xOffset = parentTransform.rect.size.x - totalWidth;
	
			for(int i=0; i<count;i++)
			{
				if(!items[i])
					continue;
				Vector3 pos = items[i].rectTransform.localPosition;
				pos.x += xOffset;
				items[i].rectTransform.localPosition = pos;
			}


			// Hides every pooled image this text does not use, so shorter text or a character with
			// no glyph leaves nothing behind.
			for(int i = 0; i < images.Count; ++i)
			{
				images[i].gameObject.SetActive(System.Array.IndexOf(items, images[i]) >= 0);
			}
		}
	}
}
