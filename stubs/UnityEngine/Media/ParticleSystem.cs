// Stand-in for the engine's UnityEngine.ParticleSystem (the engine is not rebuilt here): no simulation; it keeps its
// settings and play state, and a non-looping system stops after its duration plus the particles' lifetime.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        // Stand-in-only settings the engine keeps in the main module: emitting time, looping, playing on activation.
        public float duration = 1f;
        public bool loop;
        public bool playOnAwake = true;
        public float startLifetime = 5f;
        // Stand-in-only: the collision module's "send collision messages", and the particles' start speed.
        public bool sendCollisionMessages;
        public float startSpeed = 5f;
        internal int MaxParticles = 1000;
        internal float ShapeRadius = 1f;
        internal Burst[] Bursts = new Burst[0];
        private ParticlePlayback playback;

        // The play state belongs to this component: a clone (fields copied by Instantiate) starts stopped.
        private ParticlePlayback Playback
        {
            get
            {
                if (playback == null || playback.Owner != this)
                {
                    playback = new ParticlePlayback { Owner = this };
                }
                return playback;
            }
        }

        // Plays on activation when playOnAwake is set; deactivating clears it, as in the engine.
        internal override void LiveChanged()
        {
            Playback.Playing = live && playOnAwake;
            Playback.StartedAt = Time.time;
        }

        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }
        public ShapeModule shape { get { return new ShapeModule(this); } }

        public bool isStopped
        {
            get { return !Playback.Playing || (!loop && Time.time - Playback.StartedAt >= duration + startLifetime); }
        }

        public float time
        {
            get { return Time.time - Playback.StartedAt; }
            set { Playback.StartedAt = Time.time - value; }
        }

        public void Play(bool withChildren = true)
        {
            foreach (ParticleSystem system in withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this })
            {
                if (system.isStopped)
                {
                    system.Playback.Playing = true;
                    system.Playback.StartedAt = Time.time;
                }
            }
        }

        public void Stop(bool withChildren = true)
        {
            foreach (ParticleSystem system in withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this })
            {
                system.Playback.Playing = false;
            }
        }

        // Each physics step, a playing system whose collision module sends messages throws its particles along
        // its forward as far as they live; the first collider they reach, outside its own object, gets
        // OnParticleCollision sent to the system's object, as the engine does (its own hierarchy aside).
        internal static void Collide()
        {
            foreach (ParticleSystem system in System.Linq.Enumerable.ToList(Engine.FindAll<ParticleSystem>()))
            {
                if (system == null || !system.sendCollisionMessages || system.isStopped || !system.gameObject.activeInHierarchy)
                {
                    continue;
                }
                Transform t = system.transform;
                foreach (RaycastHit hit in Physics.RaycastAll(t.position, t.forward, system.startSpeed * system.startLifetime, ~(1 << 2)))
                {
                    if (hit.collider.transform.root != t.root)
                    {
                        system.gameObject.Send("OnParticleCollision", hit.collider.gameObject);
                        break;
                    }
                }
            }
        }

        public int GetParticles(Particle[] particles)
        {
            return 0;
        }

        public struct MainModule
        {
            private readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public int maxParticles
            {
                get { return system.MaxParticles; }
                set { system.MaxParticles = value; }
            }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system)
            {
                this.system = system;
            }

            public Burst GetBurst(int index)
            {
                return system.Bursts[index];
            }

            public void SetBursts(Burst[] bursts)
            {
                system.Bursts = (Burst[])bursts.Clone();
            }
        }

        public struct ShapeModule
        {
            private readonly ParticleSystem system;

            internal ShapeModule(ParticleSystem system)
            {
                this.system = system;
            }

            public float radius
            {
                get { return system.ShapeRadius; }
                set { system.ShapeRadius = value; }
            }
        }

        public struct MinMaxCurve
        {
            public MinMaxCurve(float constant)
            {
                this.constant = constant;
            }

            public float constant { get; set; }
        }

        public struct Burst
        {
            // The engine's count is a range (min, max) whose constant reads as the max.
            public Burst(float time, short minCount, short maxCount)
            {
                this.time = time;
                count = new MinMaxCurve(maxCount);
            }

            public float time { get; set; }
            public MinMaxCurve count { get; set; }
        }

        public struct Particle
        {
            public Vector3 position { get; set; }

            public float GetCurrentSize(ParticleSystem system)
            {
                return 0f;
            }
        }
    }

    internal class ParticlePlayback
    {
        internal ParticleSystem Owner;
        internal bool Playing;
        internal float StartedAt;
    }
}
