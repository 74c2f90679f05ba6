// Engine stand-in (UnityEngine): renderers, sprites, textures, materials, animators, audio,
// cameras, canvases and 2D colliders, without drawing or sound.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}
	}

	public sealed class Sprite : Object
	{
		public Rect rect { get; private set; }
		public float pixelsPerUnit { get; private set; }

		/// <summary>
		/// Its size in world units is the rect in pixels over pixelsPerUnit.
		/// </summary>
		public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0)); } }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
		{
			return new Sprite { rect = rect, pixelsPerUnit = pixelsPerUnit, name = texture == null ? "" : texture.name };
		}
	}

	public class Material : Object
	{
		private readonly Dictionary<string, float> floats = new Dictionary<string, float>();

		internal Material() { }

		public float GetFloat(string propertyName)
		{
			float value;
			return floats.TryGetValue(propertyName, out value) ? value : 0f;
		}

		public void SetFloat(string propertyName, float value) { floats[propertyName] = value; }
	}

	public class Renderer : Component
	{
		[SerializeField] private bool enabledValue = true;
		[SerializeField] private int sortingOrderValue;
		private Material instanceMaterial;

		public bool enabled { get { return enabledValue; } set { enabledValue = value; } }
		public int sortingOrder { get { return sortingOrderValue; } set { sortingOrderValue = value; } }

		/// <summary>
		/// This renderer's own material, made on first use.
		/// </summary>
		public Material material
		{
			get
			{
				if (instanceMaterial == null) instanceMaterial = new Material();
				return instanceMaterial;
			}
		}

		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public class SpriteRenderer : Renderer
	{
		[SerializeField] private Sprite spriteValue;

		public Sprite sprite { get { return spriteValue; } set { spriteValue = value; } }

		public override Bounds bounds
		{
			get
			{
				Vector3 size = spriteValue == null ? Vector3.zero : Vector3.Scale(spriteValue.bounds.size, transform.lossyScale);
				return new Bounds(transform.position, size);
			}
		}
	}

	public class LineRenderer : Renderer
	{
		[SerializeField] private Vector3[] positions = new Vector3[2];
		[SerializeField] private float startWidth;
		[SerializeField] private float endWidth;

		public void SetPosition(int index, Vector3 position) { positions[index] = position; }

		public void SetWidth(float start, float end)
		{
			startWidth = start;
			endWidth = end;
		}
	}

	/// <summary>
	/// Triggers only; the host may attach animation events to a trigger, each calling a method by
	/// name on the object's scripts as a clip's event does.
	/// </summary>
	public class Animator : Behaviour
	{
		[Serializable]
		internal class AnimationEvent
		{
			[SerializeField] internal string trigger;
			[SerializeField] internal string method;
		}

		[SerializeField] internal List<AnimationEvent> events = new List<AnimationEvent>();

		public void SetTrigger(string name)
		{
			if (!isActiveAndEnabled) return;
			foreach (AnimationEvent e in events.Where(e => e.trigger == name).ToArray())
				foreach (MonoBehaviour b in gameObject.GetComponents<MonoBehaviour>())
					Engine.SendMessage(b, e.method);
		}
	}

	public sealed class AudioClip : Object
	{
		public float length { get; private set; }

		/// <summary>
		/// The length is the data size over the byte rate given in the header.
		/// </summary>
		internal static AudioClip FromWav(string name, byte[] wav)
		{
			int byteRate = BitConverter.ToInt32(wav, 28);
			int dataSize = 0;
			for (int i = 12; i + 8 <= wav.Length; i += 8 + BitConverter.ToInt32(wav, i + 4))
				if (wav[i] == 'd' && wav[i + 1] == 'a' && wav[i + 2] == 't' && wav[i + 3] == 'a')
				{
					dataSize = BitConverter.ToInt32(wav, i + 4);
					break;
				}
			return new AudioClip { name = name, length = byteRate == 0 ? 0 : dataSize / (float)byteRate };
		}
	}

	/// <summary>
	/// No sound is made. Play records the clip for the host; a source that does not loop stops
	/// once its clip's length has passed.
	/// </summary>
	public class AudioSource : Behaviour
	{
		[SerializeField] private AudioClip clipValue;
		[SerializeField] private float volumeValue = 1f;
		[SerializeField] private bool loopValue;
		private bool playing;
		private float startTime;

		public AudioClip clip { get { return clipValue; } set { clipValue = value; } }
		public float volume { get { return volumeValue; } set { volumeValue = Mathf.Clamp01(value); } }
		public bool loop { get { return loopValue; } set { loopValue = value; } }

		public bool isPlaying
		{
			get { return playing && clipValue != null && (loopValue || Time.time - startTime < clipValue.length); }
		}

		public void Play()
		{
			if (!isActiveAndEnabled || clipValue == null) return;
			playing = true;
			startTime = Time.time;
			EngineHost.SoundsStarted.Add(clipValue.name);
		}

		public void Pause() { playing = false; }
		public void Stop() { playing = false; }
	}

	/// <summary>
	/// Orthographic. One screen unit is one world unit: a screen point is the world point with
	/// the same x and y.
	/// </summary>
	public class Camera : Behaviour
	{
		[SerializeField] private float orthographicSizeValue = 5f;
		[SerializeField] private Rect rectValue = new Rect(0, 0, 1, 1);
		private Matrix4x4 projection;
		private bool customProjection;

		/// <summary>
		/// The first active camera tagged "MainCamera".
		/// </summary>
		public static Camera main
		{
			get
			{
				return Engine.liveObjects.Where(o => o.IsLive && o.tag == "MainCamera" && o.activeInHierarchy)
					.Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
			}
		}

		public Rect rect { get { return rectValue; } set { rectValue = value; } }

		public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }

		public Matrix4x4 projectionMatrix
		{
			get { return customProjection ? projection : Orthographic(); }
			set
			{
				projection = value;
				customProjection = true;
			}
		}

		public void ResetProjectionMatrix() { customProjection = false; }

		private Matrix4x4 Orthographic()
		{
			float aspect = rectValue.height == 0 ? 1 : rectValue.width / rectValue.height;
			return Matrix4x4.TRS(Vector3.zero, Quaternion.identity,
				new Vector3(1 / (orthographicSizeValue * aspect), 1 / orthographicSizeValue, -2 / 1000f));
		}
	}

	public class Canvas : Behaviour
	{
		[SerializeField] private bool overrideSortingValue;
		[SerializeField] private int sortingOrderValue;

		public bool overrideSorting { get { return overrideSortingValue; } set { overrideSortingValue = value; } }
		public int sortingOrder { get { return sortingOrderValue; } set { sortingOrderValue = value; } }
	}

	public class Collider2D : Behaviour { }

	public class BoxCollider2D : Collider2D
	{
		[SerializeField] private Vector2 sizeValue = new Vector2(1, 1);

		public Vector2 size { get { return sizeValue; } set { sizeValue = value; } }
	}

	public static class Physics2D
	{
		/// <summary>
		/// The first active box collider whose box around its object's position holds the point.
		/// </summary>
		public static Collider2D OverlapPoint(Vector2 point)
		{
			foreach (GameObject go in Engine.liveObjects.ToArray())
			{
				if (!go.IsLive || !go.activeInHierarchy) continue;
				BoxCollider2D box = go.GetComponent<BoxCollider2D>();
				if (box == null || !box.enabled) continue;
				Vector3 c = go.transform.position;
				Vector3 half = Vector3.Scale(new Vector3(box.size.x, box.size.y, 0), go.transform.lossyScale) * 0.5f;
				if (Math.Abs(point.x - c.x) <= Math.Abs(half.x) && Math.Abs(point.y - c.y) <= Math.Abs(half.y)) return box;
			}
			return null;
		}
	}
}
