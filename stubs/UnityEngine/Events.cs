// Stand-in for UnityEngine.Events (UnityAction delegates, UnityEvent, UnityEvent<T0>, UnityEvent<T0,T1>): runtime listeners only.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	/// <summary>Zero argument delegate used by UnityEvent.</summary>
	public delegate void UnityAction();

	/// <summary>One argument delegate used by UnityEvent&lt;T0&gt;.</summary>
	public delegate void UnityAction<T0>(T0 arg0);

	/// <summary>Two argument delegate used by UnityEvent&lt;T0,T1&gt;.</summary>
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	/// <summary>
	/// Base of the UnityEvents: keeps the runtime listeners in a list of delegates (so Instantiate's clone
	/// re-binds listeners whose target lies in the cloned tree) and calls them in the order they were added.
	/// </summary>
	[Serializable]
	public abstract class UnityEventBase
	{
		private List<Delegate> m_calls = new List<Delegate>();

		/// <summary>Adds a listener (null is ignored).</summary>
		protected void AddCall(Delegate call)
		{
			if (call != null)
			{
				m_calls.Add(call);
			}
		}

		/// <summary>Removes every listener with the same target and method.</summary>
		protected void RemoveCall(Delegate call)
		{
			if (call == null)
			{
				return;
			}
			m_calls.RemoveAll(d => ReferenceEquals(d.Target, call.Target) && d.Method == call.Method);
		}

		/// <summary>
		/// Listeners to call now: a copy, so listeners added or removed during an Invoke take effect on the next one.
		/// Like Unity, a listener whose target is a destroyed UnityEngine.Object is skipped.
		/// </summary>
		protected List<Delegate> PrepareInvoke()
		{
			List<Delegate> calls = new List<Delegate>(m_calls.Count);
			foreach (Delegate d in m_calls)
			{
				UnityEngine.Object target = d.Target as UnityEngine.Object;
				if (!ReferenceEquals(target, null) && target == null)
				{
					continue;
				}
				calls.Add(d);
			}
			return calls;
		}
	}

	/// <summary>A zero argument persistent callback.</summary>
	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		/// <summary>Adds a runtime listener.</summary>
		public void AddListener(UnityAction call)
		{
			AddCall(call);
		}

		/// <summary>Calls every listener.</summary>
		public void Invoke()
		{
			foreach (Delegate d in PrepareInvoke())
			{
				((UnityAction)d)();
			}
		}
	}

	/// <summary>A one argument callback (subclass it to use it as a field, as in Unity).</summary>
	[Serializable]
	public abstract class UnityEvent<T0> : UnityEventBase
	{
		/// <summary>Adds a runtime listener.</summary>
		public void AddListener(UnityAction<T0> call)
		{
			AddCall(call);
		}

		/// <summary>Removes a runtime listener.</summary>
		public void RemoveListener(UnityAction<T0> call)
		{
			RemoveCall(call);
		}

		/// <summary>Calls every listener.</summary>
		public void Invoke(T0 arg0)
		{
			foreach (Delegate d in PrepareInvoke())
			{
				((UnityAction<T0>)d)(arg0);
			}
		}
	}

	/// <summary>A two argument callback (subclass it to use it as a field, as in Unity).</summary>
	[Serializable]
	public abstract class UnityEvent<T0, T1> : UnityEventBase
	{
		/// <summary>Adds a runtime listener.</summary>
		public void AddListener(UnityAction<T0, T1> call)
		{
			AddCall(call);
		}

		/// <summary>Removes a runtime listener.</summary>
		public void RemoveListener(UnityAction<T0, T1> call)
		{
			RemoveCall(call);
		}

		/// <summary>Calls every listener.</summary>
		public void Invoke(T0 arg0, T1 arg1)
		{
			foreach (Delegate d in PrepareInvoke())
			{
				((UnityAction<T0, T1>)d)(arg0, arg1);
			}
		}
	}
}
