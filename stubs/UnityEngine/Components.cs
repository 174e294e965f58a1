// Stand-in for Unity's ParticleSystem, Animation, AnimationState, AudioSource and Camera (UnityEngine): state only, nothing drawn or heard.
using System.Collections.Generic;

namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public Color startColor { get; set; } = Color.white;
		public bool isPlaying { get; private set; }
		public void Play () { isPlaying = true; }
		public void Stop () { isPlaying = false; }
	}

	public sealed class AnimationState
	{
		internal AnimationState (string name) { this.name = name; }
		public string name { get; set; }
		public float speed { get; set; } = 1f;
		public float time { get; set; }
		/// <summary>
		/// Always 1 in this stub, unlike Unity, where it is the clip's length in seconds.
		/// </summary>
		public float length { get { return 1f; } }
		public float normalizedTime { get { return time / length; } set { time = value * length; } }
	}

	public sealed class Animation : Behaviour
	{
		List<AnimationState> states = new List<AnimationState>();
		AnimationState playing;

		public AnimationState this[string name]
		{
			get
			{
				AnimationState s = states.Find(x => x.name == name);
				if (s == null)
				{
					s = new AnimationState(name);
					states.Add(s);
				}
				return s;
			}
		}

		public bool isPlaying { get { return playing != null; } }
		public bool Play () { return playing != null || (states.Count > 0 && Play(states[0].name)); }

		public bool Play (string animation)
		{
			AnimationState s = this[animation];
			if (s != playing)
			{
				Stop();
				playing = s;
			}
			return true;
		}

		public void CrossFade (string animation) { Play(animation); }
		public void CrossFade (string animation, float fadeLength) { Play(animation); }

		public void Stop ()
		{
			foreach (AnimationState s in states)
			{
				s.time = 0f;
			}
			playing = null;
		}

		internal void Advance (float deltaTime)
		{
			if (playing != null)
				playing.time += deltaTime * playing.speed;
		}

		internal override Object Copy ()
		{
			Animation copy = (Animation)base.Copy();
			copy.states = new List<AnimationState>();
			foreach (AnimationState s in states)
			{
				AnimationState c = copy[s.name];
				c.speed = s.speed;
				c.time = s.time;
				if (s == playing)
					copy.playing = c;
			}
			return copy;
		}
	}

	public class AudioSource : Behaviour
	{
		public float pitch { get; set; } = 1f;
		public float volume { get; set; } = 1f;
		public bool isPlaying { get; private set; }
		public void Play () { isPlaying = true; }
		/// <summary>
		/// This stub ignores the delay and starts at once, unlike Unity, which waits the given
		/// seconds.
		/// </summary>
		public void PlayDelayed (float delay) { isPlaying = true; }
		public void Stop () { isPlaying = false; }
	}

	public class Camera : Behaviour
	{
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float aspect { get { return (float)Screen.width / Screen.height; } }

		/// <summary>
		/// Treats the camera as orthographic and unrotated whatever its settings, unlike Unity,
		/// which uses its full projection and rotation.
		/// </summary>
		public Vector3 ScreenToWorldPoint (Vector3 position)
		{
			Vector3 p = transform.position;
			return new Vector3(p.x + (position.x / Screen.width - 0.5f) * 2f * orthographicSize * aspect, p.y + (position.y / Screen.height - 0.5f) * 2f * orthographicSize, p.z + position.z);
		}

	}
}
