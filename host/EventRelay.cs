using UnityEngine;

namespace Bridavo.Host
{
	/// <summary>
	/// Stands in for an inspector event that calls a parameterless method when a control's value changes (the
	/// control's event passes its value, which the method does not take).
	/// </summary>
	public class EventRelay : MonoBehaviour
	{
		/// <summary>The component whose method is called.</summary>
		public Component target;
		/// <summary>The parameterless public method to call.</summary>
		public string method;

		public void Relay()
		{
			target.GetType().GetMethod(method, System.Type.EmptyTypes).Invoke(target, null);
		}

		public void RelayString(string value)
		{
			Relay();
		}

		public void RelayBool(bool value)
		{
			Relay();
		}

		public void RelayFloat(float value)
		{
			Relay();
		}

		public void RelayInt(int value)
		{
			Relay();
		}
	}
}
