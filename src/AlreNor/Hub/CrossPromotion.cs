/*
 * An internal class with only an empty, parameterless constructor.
 */
using System;
using AlreNor.Services.ExternalServices;
 
using AlreNor.Tools.Unity;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;


namespace AlreNor.Hub
{
	class CrossPromotion
	{
		public CrossPromotion()
		{

		}
	}
}
