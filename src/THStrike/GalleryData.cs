using System.Collections.Generic;

namespace MelmeRa.THStrike
{
	/// <summary>
	/// The gallery section of the save: one entry per character seen.
	/// </summary>
	[System.Serializable]
	public class GalleryData
	{
		public List<Gallery> list;

		/// <summary>
		/// Creates the list so a fresh save has an empty gallery, never a null one.
		/// </summary>
		public GalleryData()
		{
			list = new List<Gallery>();
		}
	}
}
