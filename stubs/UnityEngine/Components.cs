// Stand-in for the Unity engine's components (4.x API): only the members that this project's code calls.
// Nothing is rendered and no physics is simulated; what is set is kept so that it can be read.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public class Texture : Object {
	}

	public class Material {
		Dictionary<string, object> values = new Dictionary<string, object>();

		public void SetColor(string name, Color value){ values[name] = value; }
		public void SetTexture(string name, Texture value){ values[name] = value; }
		public void SetTextureOffset(string name, Vector2 value){ values[name + " offset"] = value; }

		public Color GetColor(string name){ return (Color)values[name]; }
		public Texture GetTexture(string name){ return (Texture)values[name]; }

		internal Material Copy(){
			Material m = new Material();
			m.values = new Dictionary<string, object>(values);
			return m;
		}
	}

	public class Renderer : Component {
		public Material material = new Material();

		internal override Component Copy(GameObject owner){
			Renderer r = (Renderer)base.Copy(owner);
			r.material = material.Copy();
			return r;
		}
	}

	public class TextMesh : Component {
		public string text = "";
	}

	public class ParticleSystem : Component {
	}

	[Flags]
	public enum RigidbodyConstraints {
		FreezePositionY = 4,
		FreezePositionZ = 8,
		FreezeRotation = 112
	}

	public class Rigidbody : Component {
		public float mass = 1f;
		public RigidbodyConstraints constraints;
		public bool isKinematic;
		public List<Vector3> forces = new List<Vector3>(); // every force added, in order

		public void AddForce(float x, float y, float z){
			forces.Add(new Vector3(x, y, z));
		}

		internal override Component Copy(GameObject owner){
			Rigidbody r = (Rigidbody)base.Copy(owner);
			r.forces = new List<Vector3>();
			return r;
		}
	}

	public class AudioSource : Component {
		public float volume = 1f;
		public float pitch = 1f;
		public bool isPlaying { get; private set; }

		public void Play(){ isPlaying = true; }
		public void Stop(){ isPlaying = false; }
	}

	public class AnimationState {
		public float time;
	}

	public class Animation : Component {
		internal Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

		public AnimationState this[string name] {
			get { AnimationState s; states.TryGetValue(name, out s); return s; }
		}

		internal override Component Copy(GameObject owner){
			Animation a = (Animation)base.Copy(owner);
			a.states = states.ToDictionary(e => e.Key, e => new AnimationState { time = e.Value.time });
			return a;
		}
	}

	// What Unity's physics reports to OnCollisionEnter; here whoever runs the frames makes it.
	public class Collision {
		public GameObject gameObject;
		public ContactPoint[] contacts;
	}

	public struct ContactPoint {
		public Vector3 point;
	}
}
