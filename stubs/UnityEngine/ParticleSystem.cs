// Stand-in for UnityEngine.ParticleSystem (legacy members): particles are kept as data (position, velocity, life), emitted by Emit
// or by the emission rate while playing, and aged each frame (the engine's loop calls StepAll); nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class ParticleSystem : Component
	{
		public struct Particle
		{
			internal Vector3 pos;
			internal float life;

			public Vector3 velocity { get; set; }
		}

		static readonly List<ParticleSystem> live = new List<ParticleSystem>();

		List<Particle> particles = new List<Particle>();
		bool playing = true;
		bool paused;
		float emitDebt;

		public ParticleSystem() { live.Add(this); }

		public float emissionRate { get; set; } = 10f;
		public bool enableEmission { get; set; } = true;
		public float startDelay { get; set; }

		public int particleCount => particles.Count;
		public bool isPlaying => playing && !paused;

		public void Play() { Play(true); }

		public void Play(bool withChildren)
		{
			playing = true;
			paused = false;
			if (withChildren) foreach (ParticleSystem c in Children()) c.Play(false);
		}

		// Stops emitting; particles alive live out their time.
		public void Stop() { Stop(true); }

		public void Stop(bool withChildren)
		{
			playing = false;
			emitDebt = 0f;
			if (withChildren) foreach (ParticleSystem c in Children()) c.Stop(false);
		}

		public void Emit(int count)
		{
			for (int i = 0; i < count; i++)
			{
				Vector3 dir = Random.insideUnitCircle;
				dir.z = Random.Range(-1f, 1f);
				particles.Add(new Particle { pos = transform.position, velocity = dir.normalized * 5f, life = 5f });
			}
		}

		public void Emit(Vector3 position, Vector3 velocity, float size, float lifetime, Color32 color)
		{
			particles.Add(new Particle { pos = position, velocity = velocity, life = lifetime });
		}

		public int GetParticles(Particle[] buffer)
		{
			int n = Mathf.Min(buffer.Length, particles.Count);
			particles.CopyTo(0, buffer, 0, n);
			return n;
		}

		public void SetParticles(Particle[] buffer, int size)
		{
			particles = new List<Particle>(size);
			for (int i = 0; i < size; i++) particles.Add(buffer[i]);
		}

		// Advances the system by t seconds (from the start when restart) and leaves it paused, as Unity does.
		public void Simulate(float t, bool withChildren, bool restart)
		{
			if (restart) { particles.Clear(); emitDebt = 0f; playing = true; }
			Advance(t);
			paused = true;
			if (withChildren) foreach (ParticleSystem c in Children()) c.Simulate(t, false, restart);
		}

		void Advance(float dt)
		{
			for (int i = particles.Count - 1; i >= 0; i--)
			{
				Particle p = particles[i];
				p.life -= dt;
				p.pos += p.velocity * dt;
				if (p.life <= 0f) particles.RemoveAt(i); else particles[i] = p;
			}
			if (playing && enableEmission && emissionRate > 0f)
			{
				emitDebt += emissionRate * dt;
				int n = (int)emitDebt;
				emitDebt -= n;
				Emit(n);
			}
		}

		IEnumerable<ParticleSystem> Children()
		{
			foreach (ParticleSystem c in gameObject.GetComponentsInChildren<ParticleSystem>(true))
				if (c != this) yield return c;
		}

		internal static void StepAll(float dt)
		{
			live.RemoveAll(p => p.destroyed);
			foreach (ParticleSystem p in live.ToArray())
				if (!p.paused && p.gameObject != null && p.gameObject.activeInHierarchy) p.Advance(dt);
		}
	}
}
