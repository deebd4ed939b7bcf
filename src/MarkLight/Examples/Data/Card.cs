/*
 * Holds one card's display data and turns its rank into a template id string, so rank 12 gives
 * "Card2".
 */
using UnityEngine;

namespace MarkLight.Examples.Data
{
	public class Card
	{
		public Color Color;
		public string Name;
		public string ImagePath;
		public int CardRank;
		public CardSuit CardSuit;

		public string GetTemplateId()
		{
			// 10-14 -> card0-card4
			var id = CardRank - 10;
			id.Clamp(1, 4);

			return string.Format("Card{0}", id);
		}

	}
}
