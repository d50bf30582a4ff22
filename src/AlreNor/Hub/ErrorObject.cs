/*
 * Holds four UI text fields for form errors: SetError marks one field with an asterisk and shows
 * the message, and Reset clears all four.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using AlreNor.Tools.Unity;
using AlreNor.Services.DevTools.Request;
using AlreNor.Services.ExternalServices.Analytics;
using AlreNor.Template;
using AlreNor.Tools;

namespace AlreNor.Hub
{
	[Serializable]
	public class ErrorObject
	{
		public Text Slug;
		public Text FirstName;
		public Text LastName;
		public Text MainField;

		public void SetError(string error,int fieldNumber)
		{
			// Above 2 nothing changes; a negative number marks no field but still shows the
			// message.
			if (fieldNumber > 2)
				return;

			switch(fieldNumber)
			{
				case (0):Slug.text = "*";break;
				case (1):FirstName.text = "*";break;
				case (2):LastName.text = "*";break;
			}

			MainField.text = error;
		}

		public void Reset(Color defaultSlugColor)
		{
			Slug.text = string.Empty;
			Slug.color = defaultSlugColor;
			FirstName.text = string.Empty;
			LastName.text = string.Empty;
			MainField.text = string.Empty;
		}

	}
}
