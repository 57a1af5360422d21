// Stand-in for the Unity engine (4.x API), which is the host and is not rebuilt: only the members
// that this project's code calls. Nothing is rendered and no physics is simulated.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		internal bool destroyed;

		public virtual string name { get; set; }

		public static implicit operator bool(Object o){
			return !ReferenceEquals(o, null) && !o.destroyed;
		}

		// Clones a GameObject with its children and components into the scene; fields that point into the original point into the clone.
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation){
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject clone = ((GameObject)original).Copy(map);
			List<MonoBehaviour> behaviours = map.Values.OfType<MonoBehaviour>().ToList();
			foreach (MonoBehaviour b in behaviours) {
				foreach (FieldInfo f in b.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)) {
					f.SetValue(b, Remap(f.GetValue(b), map));
				}
			}
			clone.name = original.name + "(Clone)";
			clone.transform.position = position;
			clone.transform.rotation = rotation;
			GameObject.scene.Add(clone);
			foreach (MonoBehaviour b in behaviours) {
				b.Call("Awake");
			}
			return clone;
		}

		static object Remap(object value, Dictionary<Object, Object> map){
			Object o = value as Object;
			if (o != null && map.ContainsKey(o)) return map[o];
			Object[] array = value as Object[];
			if (array == null) return value;
			array = (Object[])array.Clone();
			for (int i = 0; i < array.Length; i++) array[i] = (Object)Remap(array[i], map);
			return array;
		}

		public static void Destroy(Object o){
			// Only a GameObject can be destroyed here, so a component throws an
			// InvalidCastException, where Unity removes just that component; and the object leaves
			// the scene and reads as destroyed at once, where Unity waits until after the current
			// Update loop.
			GameObject go = (GameObject)o;
			if (go.transform.parentTransform == null) GameObject.scene.Remove(go); else go.transform.parentTransform.children.Remove(go.transform);
			go.Kill();
		}

		public static T FindObjectOfType<T>() where T : Object {
			return GameObject.Active().SelectMany(g => g.components).OfType<T>().FirstOrDefault();
		}
	}

	public class GameObject : Object {
		internal static List<GameObject> scene = new List<GameObject>(); // the roots of the loaded level
		internal List<Component> components = new List<Component>();
		public string tag = "Untagged";

		public GameObject(string name){
			this.name = name;
			AddComponent<Transform>();
			scene.Add(this);
		}

		public bool activeSelf { get; private set; } = true;
		public Transform transform { get { return (Transform)components[0]; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }

		public void SetActive(bool value){
			activeSelf = value;
		}

		public T GetComponent<T>() where T : Component {
			return components.OfType<T>().FirstOrDefault();
		}

		public T AddComponent<T>() where T : Component, new() {
			T c = new T();
			c.gameObject = this;
			components.Add(c);
			(c as MonoBehaviour)?.Call("Awake");
			return c;
		}

		public void SendMessage(string methodName, object value){
			// A message that no behaviour has is passed over silently, unlike Unity's SendMessage,
			// which by default logs an error when nothing receives it.
			foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToList()) b.Call(methodName, value);
		}

		public static GameObject Find(string name){
			return Active().FirstOrDefault(g => g.name == name);
		}

		/// <summary>
		/// A tag that is not defined gives an empty array in this stub, unlike Unity, which throws
		/// a UnityException.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag){
			return Active().Where(g => g.tag == tag).ToArray();
		}

		// The active objects of the scene, parents before their children.
		internal static List<GameObject> Active(){
			return scene.ToList().SelectMany(g => g.Tree()).ToList();
		}

		IEnumerable<GameObject> Tree(){
			if (!activeSelf) return Enumerable.Empty<GameObject>();
			return new[] { this }.Concat(transform.children.ToList().SelectMany(t => t.gameObject.Tree()));
		}

		internal GameObject Copy(Dictionary<Object, Object> map){
			GameObject c = (GameObject)MemberwiseClone();
			map[this] = c;
			c.components = new List<Component>();
			foreach (Component comp in components) {
				Component cc = comp.Copy(c);
				map[comp] = cc;
				c.components.Add(cc);
			}
			foreach (Transform child in transform) {
				Transform t = child.gameObject.Copy(map).transform;
				t.parentTransform = c.transform;
				c.transform.children.Add(t);
			}
			return c;
		}

		internal void Kill(){
			destroyed = true;
			foreach (Component c in components) c.destroyed = true;
			foreach (Transform t in transform) t.gameObject.Kill();
		}
	}

	public class Component : Object {
		public GameObject gameObject;

		public override string name { get { return gameObject.name; } }
		public Transform transform { get { return gameObject.transform; } }
		public string tag { get { return gameObject.tag; } }

		public T GetComponent<T>() where T : Component {
			return gameObject.GetComponent<T>();
		}

		internal virtual Component Copy(GameObject owner){
			Component c = (Component)MemberwiseClone();
			c.gameObject = owner;
			return c;
		}
	}

	public class MonoBehaviour : Component {
		internal bool started;

		// Calls one of the messages (Awake, Start, Update, OnCollisionEnter...) where the behaviour has it.
		internal void Call(string method, params object[] args){
			MethodInfo m = GetType().GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
			if (m != null) m.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
		}
	}

	public class Transform : Component, IEnumerable {
		internal Transform parentTransform;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = new Vector3(1f, 1f, 1f);

		public Transform parent {
			get { return parentTransform; }
			set {
				Vector3 pos = position;
				Quaternion rot = rotation;
				if (parentTransform == null) GameObject.scene.Remove(gameObject); else parentTransform.children.Remove(this);
				parentTransform = value;
				if (parentTransform == null) GameObject.scene.Add(gameObject); else parentTransform.children.Add(this);
				position = pos;
				rotation = rot;
			}
		}

		public Vector3 position {
			// The parent's scale is left out here, while Unity also scales the local position by
			// it, so positions match Unity only where every parent's localScale is one.
			get { return parentTransform == null ? localPosition : parentTransform.position + parentTransform.rotation * localPosition; }
			set { localPosition = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position); }
		}

		public Quaternion rotation {
			get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
			set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}

		public Vector3 eulerAngles {
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value.x, value.y, value.z); }
		}

		public void Translate(float x, float y, float z){
			position = position + rotation * new Vector3(x, y, z);
		}

		public IEnumerator GetEnumerator(){
			return children.ToList().GetEnumerator();
		}

		internal override Component Copy(GameObject owner){
			Transform t = (Transform)base.Copy(owner);
			t.parentTransform = null;
			t.children = new List<Transform>();
			return t;
		}
	}
}
