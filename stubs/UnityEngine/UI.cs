// Stand-in for UnityEngine.UI: Graphic, Text, Image, Selectable, Button, Toggle, ToggleGroup, Slider, InputField, Dropdown, LayoutElement, Mask. State and events only, nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	/// <summary>Base of the drawn UI elements: a tint and whether pointer raycasts see it.</summary>
	public abstract class Graphic : UIBehaviour
	{
		private Color m_color = Color.white;
		private bool m_raycastTarget = true;

		/// <summary>Tint of the element.</summary>
		public virtual Color color
		{
			get { return m_color; }
			set { m_color = value; }
		}

		/// <summary>Whether the element can be hit by pointer raycasts.</summary>
		public virtual bool raycastTarget
		{
			get { return m_raycastTarget; }
			set { m_raycastTarget = value; }
		}
	}

	/// <summary>A Graphic that a Mask can clip.</summary>
	public abstract class MaskableGraphic : Graphic
	{
	}

	/// <summary>A text label.</summary>
	public class Text : MaskableGraphic
	{
		private string m_text = string.Empty;
		private int m_fontSize = 14;

		/// <summary>The shown string (null is stored as "").</summary>
		public virtual string text
		{
			get { return m_text; }
			set { m_text = value ?? string.Empty; }
		}

		/// <summary>Font size in points.</summary>
		public int fontSize
		{
			get { return m_fontSize; }
			set { m_fontSize = value; }
		}
	}

	/// <summary>An image showing a sprite.</summary>
	public class Image : MaskableGraphic
	{
		private Sprite m_sprite;
		private float m_fillAmount = 1f;

		/// <summary>The shown sprite.</summary>
		public Sprite sprite
		{
			get { return m_sprite; }
			set { m_sprite = value; }
		}

		/// <summary>Filled part of the image, clamped to 0..1.</summary>
		public float fillAmount
		{
			get { return m_fillAmount; }
			set { m_fillAmount = Mathf.Clamp01(value); }
		}
	}

	/// <summary>Base of the interactive controls.</summary>
	public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
	{
		private bool m_interactable = true;

		/// <summary>Whether the control reacts to the player.</summary>
		public bool interactable
		{
			get { return m_interactable; }
			set { m_interactable = value; }
		}

		/// <summary>True when the control can be used (no CanvasGroup in this stand-in).</summary>
		public virtual bool IsInteractable()
		{
			return m_interactable;
		}

		/// <summary>Pointer pressed on the control (Unity only changes the tint and selection here).</summary>
		public virtual void OnPointerDown(PointerEventData eventData)
		{
		}

		/// <summary>Pointer released (Unity only changes the tint here).</summary>
		public virtual void OnPointerUp(PointerEventData eventData)
		{
		}
	}

	/// <summary>A push button: a left click while active and interactable invokes onClick.</summary>
	public class Button : Selectable, IPointerClickHandler
	{
		/// <summary>Event type of onClick.</summary>
		[Serializable]
		public class ButtonClickedEvent : UnityEvent
		{
		}

		private ButtonClickedEvent m_onClick = new ButtonClickedEvent();

		/// <summary>Invoked when the button is clicked.</summary>
		public ButtonClickedEvent onClick
		{
			get { return m_onClick; }
			set { m_onClick = value; }
		}

		/// <summary>Clicks the button if it is active and interactable.</summary>
		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
			{
				return;
			}
			if (!IsActive() || !IsInteractable())
			{
				return;
			}
			m_onClick.Invoke();
		}
	}

	/// <summary>An on/off switch, optionally in a ToggleGroup; a click flips it.</summary>
	public class Toggle : Selectable, IPointerClickHandler
	{
		/// <summary>Event type of onValueChanged.</summary>
		[Serializable]
		public class ToggleEvent : UnityEvent<bool>
		{
		}

		/// <summary>Invoked with the new state when isOn changes (and when a group keeps it on).</summary>
		public ToggleEvent onValueChanged = new ToggleEvent();

		[SerializeField]
		private ToggleGroup m_group;

		[SerializeField]
		private bool m_isOn;

		/// <summary>The group this toggle belongs to (at most one on in a group).</summary>
		public ToggleGroup group
		{
			get { return m_group; }
			set
			{
				m_group = value;
				SetToggleGroup(m_group, true);
			}
		}

		/// <summary>The state; setting it fires onValueChanged only when it changes.</summary>
		public bool isOn
		{
			get { return m_isOn; }
			set { Set(value); }
		}

		/// <summary>Joins the group again when enabled.</summary>
		protected override void OnEnable()
		{
			base.OnEnable();
			SetToggleGroup(m_group, false);
		}

		/// <summary>Leaves the group while disabled.</summary>
		protected override void OnDisable()
		{
			SetToggleGroup(null, false);
			base.OnDisable();
		}

		private void SetToggleGroup(ToggleGroup newGroup, bool setMemberValue)
		{
			ToggleGroup oldGroup = m_group;
			if (m_group != null)
			{
				m_group.UnregisterToggle(this);
			}
			if (setMemberValue)
			{
				m_group = newGroup;
			}
			if (newGroup != null && IsActive())
			{
				newGroup.RegisterToggle(this);
			}
			if (newGroup != null && newGroup != oldGroup && isOn && IsActive())
			{
				newGroup.NotifyToggleOn(this);
			}
		}

		private void Set(bool value)
		{
			if (m_isOn == value)
			{
				return;
			}
			m_isOn = value;
			if (m_group != null && IsActive())
			{
				if (m_isOn || (!m_group.AnyTogglesOn() && !m_group.allowSwitchOff))
				{
					m_isOn = true;
					m_group.NotifyToggleOn(this);
				}
			}
			onValueChanged.Invoke(m_isOn);
		}

		/// <summary>Flips the toggle on a left click if it is active and interactable.</summary>
		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
			{
				return;
			}
			if (!IsActive() || !IsInteractable())
			{
				return;
			}
			isOn = !isOn;
		}
	}

	/// <summary>Keeps at most one of its active toggles on.</summary>
	public class ToggleGroup : UIBehaviour
	{
		[SerializeField]
		private bool m_allowSwitchOff;

		private List<Toggle> m_toggles = new List<Toggle>();

		/// <summary>Whether all toggles of the group may be off.</summary>
		public bool allowSwitchOff
		{
			get { return m_allowSwitchOff; }
			set { m_allowSwitchOff = value; }
		}

		/// <summary>Turns off every other toggle of the group.</summary>
		public void NotifyToggleOn(Toggle toggle)
		{
			if (toggle == null || !m_toggles.Contains(toggle))
			{
				throw new ArgumentException(string.Format("Toggle {0} is not part of ToggleGroup {1}", toggle, this));
			}
			for (int i = 0; i < m_toggles.Count; i++)
			{
				if (m_toggles[i] == toggle)
				{
					continue;
				}
				m_toggles[i].isOn = false;
			}
		}

		/// <summary>Removes a toggle from the group.</summary>
		public void UnregisterToggle(Toggle toggle)
		{
			m_toggles.Remove(toggle);
		}

		/// <summary>Adds a toggle to the group.</summary>
		public void RegisterToggle(Toggle toggle)
		{
			if (!m_toggles.Contains(toggle))
			{
				m_toggles.Add(toggle);
			}
		}

		/// <summary>True when a toggle of the group is on.</summary>
		public bool AnyTogglesOn()
		{
			return m_toggles.Find(t => t.isOn) != null;
		}
	}

	/// <summary>A value between its minimum and maximum.</summary>
	public class Slider : Selectable
	{
		/// <summary>Event type of onValueChanged.</summary>
		[Serializable]
		public class SliderEvent : UnityEvent<float>
		{
		}

		private float m_minValue = 0f;
		private float m_maxValue = 1f;
		private bool m_wholeNumbers = false;
		private float m_value = 0f;
		private SliderEvent m_onValueChanged = new SliderEvent();

		/// <summary>The value, clamped to the minimum..maximum; setting it fires onValueChanged only when it changes.</summary>
		public float value
		{
			get { return m_wholeNumbers ? (float)Math.Round(m_value) : m_value; }
			set { Set(value); }
		}

		/// <summary>Invoked with the new value when it changes.</summary>
		public SliderEvent onValueChanged
		{
			get { return m_onValueChanged; }
			set { m_onValueChanged = value; }
		}

		private void Set(float input)
		{
			float newValue = Mathf.Clamp(input, m_minValue, m_maxValue);
			if (m_wholeNumbers)
			{
				newValue = (float)Math.Round(newValue);
			}
			if (m_value == newValue)
			{
				return;
			}
			m_value = newValue;
			m_onValueChanged.Invoke(newValue);
		}
	}

	/// <summary>A one-line text entry field.</summary>
	public class InputField : Selectable
	{
		/// <summary>Event type of onValueChanged.</summary>
		[Serializable]
		public class OnChangeEvent : UnityEvent<string>
		{
		}

		/// <summary>Event type of onEndEdit.</summary>
		[Serializable]
		public class SubmitEvent : UnityEvent<string>
		{
		}

		private string m_text = string.Empty;
		private OnChangeEvent m_onValueChanged = new OnChangeEvent();
		private SubmitEvent m_onEndEdit = new SubmitEvent();

		/// <summary>The entered text; setting it fires onValueChanged when it changes, never onEndEdit.</summary>
		public string text
		{
			get { return m_text; }
			set
			{
				string newText = value ?? string.Empty;
				if (m_text == newText)
				{
					return;
				}
				m_text = newText;
				m_onValueChanged.Invoke(m_text);
			}
		}

		/// <summary>Invoked with the text on each change.</summary>
		public OnChangeEvent onValueChanged
		{
			get { return m_onValueChanged; }
			set { m_onValueChanged = value; }
		}

		/// <summary>Invoked with the text when the player ends editing (the host does this after typing).</summary>
		public SubmitEvent onEndEdit
		{
			get { return m_onEndEdit; }
			set { m_onEndEdit = value; }
		}
	}

	/// <summary>A pick-one list of options.</summary>
	public class Dropdown : Selectable
	{
		/// <summary>One entry of the list.</summary>
		[Serializable]
		public class OptionData
		{
			[SerializeField]
			private string m_text;

			/// <summary>Creates an empty option.</summary>
			public OptionData()
			{
			}

			/// <summary>Label of the option.</summary>
			public string text
			{
				get { return m_text; }
				set { m_text = value; }
			}
		}

		/// <summary>Event type of onValueChanged.</summary>
		[Serializable]
		public class DropdownEvent : UnityEvent<int>
		{
		}

		private List<OptionData> m_options = new List<OptionData>();
		private int m_value;
		private Text m_captionText;
		private DropdownEvent m_onValueChanged = new DropdownEvent();

		/// <summary>The options.</summary>
		public List<OptionData> options
		{
			get { return m_options; }
			set
			{
				m_options = value;
				RefreshShownValue();
			}
		}

		/// <summary>
		/// Index of the chosen option, clamped to the options; a set with no options or to the current value is ignored, so
		/// onValueChanged fires only on a change.
		/// </summary>
		public int value
		{
			get { return m_value; }
			set
			{
				if (m_options.Count == 0 || Mathf.Clamp(value, 0, m_options.Count - 1) == m_value)
				{
					return;
				}
				m_value = Mathf.Clamp(value, 0, m_options.Count - 1);
				RefreshShownValue();
				m_onValueChanged.Invoke(m_value);
			}
		}

		/// <summary>Invoked with the new index when the value is set.</summary>
		public DropdownEvent onValueChanged
		{
			get { return m_onValueChanged; }
			set { m_onValueChanged = value; }
		}

		/// <summary>Shows the chosen option's label in the caption text.</summary>
		public void RefreshShownValue()
		{
			if (m_captionText == null)
			{
				return;
			}
			if (m_options.Count > 0 && m_value >= 0 && m_value < m_options.Count)
			{
				m_captionText.text = m_options[m_value].text ?? string.Empty;
			}
			else
			{
				m_captionText.text = string.Empty;
			}
		}

		/// <summary>Removes all options (the value is kept, as in Unity 5).</summary>
		public void ClearOptions()
		{
			m_options.Clear();
			RefreshShownValue();
		}
	}

	/// <summary>Layout sizes the layout groups read.</summary>
	public class LayoutElement : UIBehaviour
	{
		private float m_preferredHeight = -1f;

		/// <summary>Preferred height (-1: unset).</summary>
		public virtual float preferredHeight
		{
			get { return m_preferredHeight; }
			set { m_preferredHeight = value; }
		}
	}

	/// <summary>Clips its children to its Graphic (nothing is drawn in this stand-in).</summary>
	public class Mask : UIBehaviour
	{
	}
}
