using UnityEngine;

namespace Bridavo.Host
{
	/// <summary>Removes its object when called (the end of an effect's animation).</summary>
	public class SelfDestroy : MonoBehaviour
	{
		/// <summary>Destroys this object.</summary>
		public void Remove()
		{
			Destroy(gameObject);
		}
	}
}
