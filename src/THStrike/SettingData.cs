/*
 * Serializable audio and language settings, defaulting to 0.9 volumes and Default language.
 */
namespace MelmeRa.THStrike
{
	[System.Serializable]
	public class SettingData
	{
		public float BGMVolume;
		public float SEVolume;
		public string Language;

		public SettingData()
		{
			BGMVolume = 0.9f;
			SEVolume  = 0.9f;
			Language  = "Default";
		}
	}
}
