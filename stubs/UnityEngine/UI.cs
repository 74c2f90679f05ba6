// Engine stand-in (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems): UI components,
// events and pointer handlers, without drawing.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public struct UIVertex
	{
		public Vector3 position;
		public Color32 color;
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	/// <summary>
	/// A listener set in the scene: a method called by name on a target object, with an optional
	/// fixed argument.
	/// </summary>
	[Serializable]
	internal class PersistentCall
	{
		[SerializeField] internal Object target;
		[SerializeField] internal string methodName;
		[SerializeField] internal object argument;

		internal void Invoke(object[] eventArgs)
		{
			if (target == null) return;
			MethodInfo method = Engine.FindMethod(target.GetType(), methodName);
			int count = method.GetParameters().Length;
			object[] args = count == 0 ? new object[0] : (argument != null ? new[] { argument } : eventArgs);
			method.Invoke(target, args);
		}
	}

	/// <summary>
	/// As in the engine, listeners set in a scene are persistent: Invoke calls them first, and
	/// RemoveAllListeners removes only those added at run time.
	/// </summary>
	[Serializable]
	public abstract class UnityEventBase
	{
		[SerializeField] internal List<PersistentCall> persistentCalls = new List<PersistentCall>();

		internal void AddPersistent(Object target, string methodName, object argument)
		{
			persistentCalls.Add(new PersistentCall { target = target, methodName = methodName, argument = argument });
		}

		protected void InvokePersistent(params object[] args)
		{
			foreach (PersistentCall call in persistentCalls.ToArray()) call.Invoke(args);
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		private List<UnityAction> listeners = new List<UnityAction>();

		public void AddListener(UnityAction call) { listeners.Add(call); }
		public void RemoveAllListeners() { listeners.Clear(); }

		public void Invoke()
		{
			InvokePersistent();
			foreach (UnityAction call in listeners.ToArray()) call();
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		private List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
		public void RemoveAllListeners() { listeners.Clear(); }

		public void Invoke(T0 arg0)
		{
			InvokePersistent(arg0);
			foreach (UnityAction<T0> call in listeners.ToArray()) call(arg0);
		}
	}
}

namespace UnityEngine.EventSystems
{
	public class UIBehaviour : MonoBehaviour
	{
		public virtual bool IsActive() { return isActiveAndEnabled; }
	}

	public interface IEventSystemHandler { }

	public interface IPointerDownHandler : IEventSystemHandler
	{
		void OnPointerDown(PointerEventData eventData);
	}

	public interface IPointerUpHandler : IEventSystemHandler
	{
		void OnPointerUp(PointerEventData eventData);
	}

	public interface IPointerEnterHandler : IEventSystemHandler
	{
		void OnPointerEnter(PointerEventData eventData);
	}

	public class BaseEventData
	{
		/// <summary>
		/// The event system argument is dropped in this stub; Unity's BaseEventData keeps it to
		/// give the current input module and selected object.
		/// </summary>
		public BaseEventData(EventSystem eventSystem) { }
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

		public Vector2 position { get; set; }
	}

	/// <summary>
	/// An empty class here, so nothing raises pointer events for the handlers; in Unity the
	/// EventSystem runs the input module that sends them each frame.
	/// </summary>
	public class EventSystem : UIBehaviour { }
}

namespace UnityEngine.UI
{
	using UnityEngine.Events;

	public class Graphic : UIBehaviour
	{
		[SerializeField] private Color colorValue = Color.white;

		public Color color { get { return colorValue; } set { colorValue = value; } }

		public RectTransform rectTransform { get { return transform as RectTransform; } }
	}

	public class MaskableGraphic : Graphic { }

	public class Image : MaskableGraphic
	{
		[SerializeField] private Sprite spriteValue;

		public Sprite sprite { get { return spriteValue; } set { spriteValue = value; } }
	}

	public class Text : MaskableGraphic
	{
		[SerializeField] private string textValue = string.Empty;

		public string text { get { return textValue; } set { textValue = value; } }
	}

	public class Selectable : UIBehaviour
	{
		[SerializeField] private bool interactableValue = true;

		public bool interactable { get { return interactableValue; } set { interactableValue = value; } }
	}

	/// <summary>
	/// This stub has no click handling; Unity's Button handles pointer clicks and submit and calls
	/// onClick itself.
	/// </summary>
	public class Button : Selectable
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent { }

		[SerializeField] private ButtonClickedEvent clickEvent = new ButtonClickedEvent();

		public ButtonClickedEvent onClick { get { return clickEvent; } }
	}

	public class Toggle : Selectable
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool> { }

		[SerializeField] private bool isOnValue;
		[SerializeField] private ToggleEvent valueChanged = new ToggleEvent();

		public ToggleEvent onValueChanged { get { return valueChanged; } }

		/// <summary>
		/// A change raises onValueChanged.
		/// </summary>
		public bool isOn
		{
			get { return isOnValue; }
			set
			{
				if (isOnValue == value) return;
				isOnValue = value;
				valueChanged.Invoke(value);
			}
		}
	}

	public class InputField : Selectable
	{
		[Serializable]
		public class OnChangeEvent : UnityEvent<string> { }

		[SerializeField] private string textValue = string.Empty;
		[SerializeField] private OnChangeEvent valueChanged = new OnChangeEvent();

		public OnChangeEvent onValueChanged { get { return valueChanged; } }

		/// <summary>
		/// A change raises onValueChanged.
		/// </summary>
		public string text
		{
			get { return textValue; }
			set
			{
				if (textValue == value) return;
				textValue = value;
				valueChanged.Invoke(value);
			}
		}
	}

	public class GraphicRaycaster : UIBehaviour { }

	public interface IMeshModifier
	{
		void ModifyMesh(VertexHelper helper);
	}

	public abstract class BaseMeshEffect : UIBehaviour, IMeshModifier
	{
		public abstract void ModifyMesh(VertexHelper helper);
	}

	/// <summary>
	/// Holds a UI mesh's real vertices.
	/// </summary>
	public class VertexHelper
	{
		private readonly List<UIVertex> vertices = new List<UIVertex>();

		public int currentVertCount { get { return vertices.Count; } }

		public void AddVert(UIVertex vertex) { vertices.Add(vertex); }

		public void PopulateUIVertex(ref UIVertex vertex, int index) { vertex = vertices[index]; }

		public void SetUIVertex(UIVertex vertex, int index) { vertices[index] = vertex; }

		/// <summary>
		/// Copies each vertex once in stored order; Unity's VertexHelper builds a triangle list
		/// through its indices, so corners shared by triangles repeat there.
		/// </summary>
		public void GetUIVertexStream(List<UIVertex> stream)
		{
			stream.Clear();
			stream.AddRange(vertices);
		}
	}
}
