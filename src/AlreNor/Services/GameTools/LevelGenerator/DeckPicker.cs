/*
 * Picks a pattern prefab from named decks. The required "name" entry selects the deck: one entry
 * of a comma-separated list at random, or any deck when it is exactly "RANDOM". The optional
 * "index" entry selects the pattern inside that deck. The deck's stored name and the index
 * actually used are written to output, so a caller can repeat the choice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlreNor.Tools.Extensions;
using UnityEngine;

namespace AlreNor.Services.GameTools.LevelGenerator
{
	public class DeckPicker : PatternPicker
	{
		[SerializeField]
		List<DeckDescritption> Decks;

		internal override PatternDescriptor GetPattern(Dictionary<string, object> data)
		{
			Dictionary<string, object> output;
			return GetPattern(data, out output);
		}

		internal override PatternDescriptor GetPattern(Dictionary<string, object> data, out Dictionary<string, object> output)
		{
			output = new Dictionary<string, object>();
			string deckName;
			int indexChoosed;
			string name = (string)data["name"];
			int index = -1;
			if (data.ContainsKey("index"))
			{
				index = (int)data["index"];
			}

			DeckDescritption deck = null;
			if (name.Equals("RANDOM") == false)
			{
				var choicesAvailables = name.Split(',').ToList();
				string choosed = choicesAvailables.GetRandomElement();
				output["name"] = choosed;
				deck = GetDeck(choosed, out deckName);
			}
			else
			{
				deck = GetDeck(null, out deckName);
			}

			if (deck == null)
			{
				throw new Exception("Name doesn't exists");
			}

			PatternDescriptor pattern = GetPattern(deck, index, out indexChoosed);
			output["name"] = deckName;
			output["index"] = indexChoosed;
			return pattern;
		}

		DeckDescritption GetDeck(string name, out string deckName)
		{
			DeckDescritption deck = null;
			if (name == null)
			{
				deck = Decks.GetRandomElement();
				deckName = deck.Name;
				return deck;
			}
			name = name.ToLower();
			// Case is ignored, but spaces left by the comma split are not; no match returns null,
			// and GetPattern then throws.
			deck = Decks.Find((DeckDescritption e) => e.Name.ToLower().Equals(name));
			deckName = deck != null ? deck.Name : null;
			return deck;
		}

		PatternDescriptor GetPattern(DeckDescritption deck, int index, out int indexChoosed)
		{
			if (index < 0)
			{
				indexChoosed = deck.Patterns.GetRandomIndex();
				return deck.Patterns[indexChoosed];
			}
			// A non-negative index is clamped to the last pattern, so 7 in a three-pattern deck
			// gives 2; a negative index draws at random.
			indexChoosed = Mathf.Clamp(index, 0, deck.Patterns.Count - 1);
			return deck.Patterns[indexChoosed];
		}
	}
}
