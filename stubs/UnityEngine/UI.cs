// Stand-in of the Unity engine: the UI components the scripts read and set. Setting a slider's or a
// dropdown's value in code fires onValueChanged, as in Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public class UnityEvent<T>
	{
		readonly List<Action<T>> listeners = new List<Action<T>>();

		public void AddListener(Action<T> call) => listeners.Add(call);

		public void Invoke(T value)
		{
			foreach (Action<T> call in listeners) call(value);
		}
	}
}

namespace UnityEngine.UI
{
	using UnityEngine.Events;

	public class Text : Behaviour
	{
		public string text = string.Empty;
	}

	public class Image : Behaviour
	{
		public Sprite sprite;
		public Color color = new Color(1, 1, 1);
	}

	public class Button : Behaviour
	{
		public bool interactable = true;
	}

	public class Slider : Behaviour
	{
		float current;
		public UnityEvent<float> onValueChanged = new UnityEvent<float>();

		public float value
		{
			get => current;
			set {
				value = Mathf.Clamp01(value);
				if (value == current) return;
				current = value;
				onValueChanged.Invoke(value);
			}
		}
	}

	public class Dropdown : Behaviour
	{
		int current;
		public UnityEvent<int> onValueChanged = new UnityEvent<int>();

		public int value
		{
			get => current;
			// Any int is kept, while Unity's Dropdown clamps the value to the range of its
			// options.
			set {
				if (value == current) return;
				current = value;
				onValueChanged.Invoke(value);
			}
		}
	}

	public class InputField : Behaviour
	{
		public string text = string.Empty;
	}

	public class LayoutElement : Behaviour
	{
		public float preferredHeight;
	}
}
