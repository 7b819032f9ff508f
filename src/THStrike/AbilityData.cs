/*
 * Serializable record of one ability type with three numeric parameters.
 */
using UnityEngine;

namespace MelmeRa.THStrike
{
	[System.Serializable]
	public class AbilityData
	{
		public Ability ability;
	    public float   value1;
	    public float   value2;
	    public float   value3;
	}
}
