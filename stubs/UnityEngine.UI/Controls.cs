// Stand-in for Unity UI: Button, Slider, Dropdown and InputField with their events.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Button : MonoBehaviour
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }

		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	public class Slider : MonoBehaviour
	{
		[Serializable] public class SliderEvent : UnityEvent<float> { }

		[SerializeField] float m_MinValue;
		[SerializeField] float m_MaxValue = 1f;
		[SerializeField] float m_Value;
		public SliderEvent onValueChanged = new SliderEvent();

		public float minValue { get { return m_MinValue; } set { m_MinValue = value; Set(m_Value); } }
		public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; Set(m_Value); } }
		public float value { get { return m_Value; } set { Set(value); } }

		void Set(float input)
		{
			// Whole-number rounding is absent here; Unity's Slider rounds when wholeNumbers is on.
			input = Mathf.Clamp(input, m_MinValue, m_MaxValue);
			if (input == m_Value) return;
			m_Value = input;
			onValueChanged.Invoke(input);
		}
	}

	public class Dropdown : MonoBehaviour
	{
		[Serializable]
		public class OptionData
		{
			public string text;
			public OptionData(string text) { this.text = text; }
		}

		[Serializable] public class DropdownEvent : UnityEvent<int> { }

		public List<OptionData> options = new List<OptionData>();
		[SerializeField] int m_Value;
		public DropdownEvent onValueChanged = new DropdownEvent();

		// As in Unity, the value stays within the options and cannot change while there are none.
		public int value
		{
			get { return m_Value; }
			set
			{
				if (options.Count == 0) return;
				value = Mathf.Clamp(value, 0, options.Count - 1);
				if (value == m_Value) return;
				m_Value = value;
				onValueChanged.Invoke(value);
			}
		}
	}

	public class InputField : MonoBehaviour
	{
		/// <summary>
		/// Only text here; Unity's InputField also has change and end-edit events.
		/// </summary>
		public string text = "";
	}
}
