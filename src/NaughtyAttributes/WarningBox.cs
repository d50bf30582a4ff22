/*
 * Declares info box severity levels and the nine colors a progress bar can take.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace NaughtyAttributes
{
	public enum InfoBoxType
	{
		Normal,
		Warning,
		Error
	}

	public enum ProgressBarColor
	{
		Red,
		Pink,
		Orange,
		Yellow,
		Green,
		Blue,
		Indigo,
		Violet,
		White
	}
}
