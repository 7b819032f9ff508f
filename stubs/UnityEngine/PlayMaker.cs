// Stands in for PlayMaker (HutongGames.PlayMaker): the PlayMakerFSM component and a plain state machine runner for FsmStateActions.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace HutongGames.PlayMaker
{
	/// <summary>
	/// Category of an action in PlayMaker's action browser (editor only).
	/// </summary>
	[System.AttributeUsage(System.AttributeTargets.Class)]
	public sealed class ActionCategoryAttribute : System.Attribute
	{
		public string category { get; private set; }

		public ActionCategoryAttribute(string category)
		{
			this.category = category;
		}
	}

	/// <summary>
	/// An FSM event; transitions are matched by name.
	/// </summary>
	public class FsmEvent
	{
		private static readonly Dictionary<string, FsmEvent> s_events = new Dictionary<string, FsmEvent>();

		public string Name { get; private set; }

		public FsmEvent(string name)
		{
			Name = name;
			if (!s_events.ContainsKey(name))
			{
				s_events[name] = this;
			}
		}

		/// <summary>
		/// The event an FSM raises when every action of its state has finished.
		/// </summary>
		public static FsmEvent Finished
		{
			get { return GetFsmEvent("FINISHED"); }
		}

		/// <summary>
		/// The event of that name (made on first use).
		/// </summary>
		public static FsmEvent GetFsmEvent(string eventName)
		{
			FsmEvent ev;
			if (s_events.TryGetValue(eventName, out ev))
			{
				return ev;
			}
			return new FsmEvent(eventName);
		}

		public override string ToString()
		{
			return Name;
		}
	}

	/// <summary>
	/// A GameObject variable of an action.
	/// </summary>
	public class FsmGameObject
	{
		public GameObject Value { get; set; }

		public FsmGameObject()
		{
		}

		public FsmGameObject(GameObject value)
		{
			Value = value;
		}
	}

	/// <summary>
	/// Base of the actions a state runs. The instance lives as long as its FSM.
	/// </summary>
	public abstract class FsmStateAction
	{
		internal FsmState m_state;
		internal bool m_finished;

		public Fsm Fsm { get; internal set; }

		public virtual void OnEnter()
		{
		}

		public virtual void OnExit()
		{
		}

		/// <summary>
		/// Marks this action finished; once every action of the state is, FINISHED is raised. Ignored if the state was left.
		/// </summary>
		public void Finish()
		{
			if (Fsm == null || m_finished)
			{
				return;
			}
			if (!Fsm.IsCurrent(m_state))
			{
				return;
			}
			m_finished = true;
			Fsm.ActionFinished(m_state);
		}

		/// <summary>
		/// Runs the coroutine on the FSM's owner.
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return EngineHost.StartCoroutine(Fsm != null ? Fsm.Owner : null, routine);
		}
	}

	/// <summary>
	/// A state: its actions and its transitions (event name to state name).
	/// </summary>
	public class FsmState
	{
		public string Name { get; private set; }
		public FsmStateAction[] Actions { get; private set; }

		internal readonly Dictionary<string, string> m_transitions = new Dictionary<string, string>();

		internal FsmState(string name, FsmStateAction[] actions)
		{
			Name = name;
			Actions = actions;
		}
	}

	/// <summary>
	/// The state machine. Entering a state calls each action's OnEnter; when all have finished, FINISHED is
	/// raised; Event moves to the state the current state's transition names, at once. An event sent while a
	/// state is being entered is taken as soon as that OnEnter returns (the rest of the old state is skipped).
	/// </summary>
	public class Fsm
	{
		private readonly Dictionary<string, FsmState> m_states = new Dictionary<string, FsmState>();
		private FsmState m_activeState;
		private FsmState m_pendingState;
		private bool m_switching;

		public MonoBehaviour Owner { get; set; }

		/// <summary>
		/// State entered when the owner starts (if the FSM was not started by hand).
		/// </summary>
		public string StartState { get; set; }

		public string ActiveStateName
		{
			get { return m_activeState != null ? m_activeState.Name : null; }
		}

		public bool Started { get; private set; }

		/// <summary>
		/// Host hook: adds a state running the actions (in order).
		/// </summary>
		public FsmState AddState(string name, params FsmStateAction[] actions)
		{
			FsmState state = new FsmState(name, actions);
			foreach (FsmStateAction action in actions)
			{
				action.Fsm = this;
				action.m_state = state;
			}
			m_states[name] = state;
			if (StartState == null)
			{
				StartState = name;
			}
			return state;
		}

		/// <summary>
		/// Host hook: from state "from", event ev (FsmEvent.Finished included) goes to state "to".
		/// </summary>
		public void AddTransition(string from, FsmEvent ev, string to)
		{
			m_states[from].m_transitions[ev.Name] = to;
		}

		/// <summary>
		/// Host hook: enters the state (StartState when null).
		/// </summary>
		public void Start(string state = null)
		{
			FsmState s;
			if (!m_states.TryGetValue(state ?? StartState ?? "", out s))
			{
				Debug.LogError("Fsm: no state " + (state ?? StartState));
				return;
			}
			Started = true;
			SwitchState(s);
		}

		/// <summary>
		/// Sends the event to the current state; null, or an event it has no transition for, does nothing.
		/// </summary>
		public void Event(FsmEvent fsmEvent)
		{
			if (fsmEvent == null || m_activeState == null)
			{
				return;
			}
			string target;
			if (!m_activeState.m_transitions.TryGetValue(fsmEvent.Name, out target))
			{
				return;
			}
			FsmState s;
			if (!m_states.TryGetValue(target, out s))
			{
				Debug.LogError("Fsm: no state " + target);
				return;
			}
			SwitchState(s);
		}

		internal bool IsCurrent(FsmState state)
		{
			return state == m_activeState && m_pendingState == null;
		}

		internal void ActionFinished(FsmState state)
		{
			if (m_switching)
			{
				return;
			}
			if (AllFinished(state))
			{
				Event(FsmEvent.Finished);
			}
		}

		private static bool AllFinished(FsmState state)
		{
			foreach (FsmStateAction action in state.Actions)
			{
				if (!action.m_finished)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Leaves the current state and enters s; loops while the entered state moves on at once.
		/// </summary>
		private void SwitchState(FsmState s)
		{
			m_pendingState = s;
			if (m_switching)
			{
				return;
			}
			m_switching = true;
			try
			{
				while (m_pendingState != null)
				{
					FsmState next = m_pendingState;
					m_pendingState = null;
					if (m_activeState != null)
					{
						foreach (FsmStateAction action in m_activeState.Actions)
						{
							action.OnExit();
						}
					}
					m_activeState = next;
					foreach (FsmStateAction action in next.Actions)
					{
						action.m_finished = false;
					}
					foreach (FsmStateAction action in next.Actions)
					{
						action.OnEnter();
						if (m_pendingState != null)
						{
							break;
						}
					}
					if (m_pendingState == null && AllFinished(next) && next.Actions.Length > 0)
					{
						string target;
						FsmState t;
						if (next.m_transitions.TryGetValue(FsmEvent.Finished.Name, out target) && m_states.TryGetValue(target, out t))
						{
							m_pendingState = t;
						}
					}
				}
			}
			finally
			{
				m_switching = false;
			}
		}
	}
}

/// <summary>
/// PlayMaker's component: holds an Fsm and starts it (at Fsm.StartState) on Start unless it was started by hand.
/// </summary>
public class PlayMakerFSM : MonoBehaviour
{
	private HutongGames.PlayMaker.Fsm m_fsm = new HutongGames.PlayMaker.Fsm();

	public HutongGames.PlayMaker.Fsm Fsm
	{
		get
		{
			if (m_fsm.Owner == null)
			{
				m_fsm.Owner = this;
			}
			return m_fsm;
		}
	}

	private void Start()
	{
		if (!Fsm.Started && Fsm.StartState != null)
		{
			Fsm.Start();
		}
	}
}
