/*
 * Stand-ins for Unity's particle system and gradients. No particle is simulated or drawn: a system
 * holds its settings, and its modules are views that read and write them in the system, as in
 * Unity. Play starts it on the frame clock (Time.time), Pause holds that clock, Stop ends it; a
 * system that does not loop ends by itself once its duration and its particles' lifetime have
 * passed. Play, Pause and Stop reach the child systems too unless asked not to.
 */
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class ParticleSystem : Component
    {
        float m_StartTime;
        float m_PausedAt = -1f;
        bool m_Playing;
        internal float m_Duration = 5f;
        internal bool m_Loop = true;
        internal MinMaxCurve m_StartSpeed = 5f;
        internal bool m_EmissionEnabled = true;
        internal MinMaxCurve m_Rate = 10f;
        internal Burst[] m_Bursts = new Burst[0];
        internal bool m_ColorOverLifetimeEnabled;
        internal MinMaxGradient m_ColorOverLifetime = Color.white;
        internal bool m_TextureSheetEnabled;
        internal int m_NumTilesX = 1;
        internal int m_NumTilesY = 1;

        public float startLifetime { get; set; } = 5f;
        public float startSize { get; set; } = 1f;
        public float startRotation { get; set; }
        public Color startColor { get; set; } = Color.white;

        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }
        public ColorOverLifetimeModule colorOverLifetime { get { return new ColorOverLifetimeModule(this); } }
        public TextureSheetAnimationModule textureSheetAnimation { get { return new TextureSheetAnimationModule(this); } }

        float Elapsed { get { return (m_PausedAt >= 0f ? m_PausedAt : Time.time) - m_StartTime; } }

        bool Running { get { return m_Playing && (m_Loop || Elapsed < m_Duration + startLifetime); } }

        public bool isPlaying { get { return Running && m_PausedAt < 0f; } }
        public bool isStopped { get { return !Running; } }

        public bool IsAlive() { return Running; }

        public void Play() { Play(true); }

        public void Play(bool withChildren)
        {
            foreach (var ps in Systems(withChildren))
            {
                if (ps.Running && ps.m_PausedAt >= 0f) ps.m_StartTime += Time.time - ps.m_PausedAt;
                else if (!ps.isPlaying) ps.m_StartTime = Time.time;
                ps.m_PausedAt = -1f;
                ps.m_Playing = true;
            }
        }

        public void Pause() { Pause(true); }

        public void Pause(bool withChildren)
        {
            foreach (var ps in Systems(withChildren))
                if (ps.isPlaying) ps.m_PausedAt = Time.time;
        }

        public void Stop() { Stop(true); }

        public void Stop(bool withChildren)
        {
            foreach (var ps in Systems(withChildren))
            {
                // Unity's Stop by default only stops emission, so IsAlive stays true until the
                // live particles have died. Here Running turns false at once, so IsAlive and
                // isStopped both change in this call.
                ps.m_Playing = false;
                ps.m_PausedAt = -1f;
            }
        }

        /// <summary>Removes the particles alive now; none are simulated, so there is nothing to remove.</summary>
        public void Clear() { }

        List<ParticleSystem> Systems(bool withChildren)
        {
            var list = new List<ParticleSystem> { this };
            if (withChildren)
                foreach (var ps in GetComponentsInChildren<ParticleSystem>(true))
                    if (ps != this) list.Add(ps);
            return list;
        }

        public struct MainModule
        {
            readonly ParticleSystem m_System;

            internal MainModule(ParticleSystem system) { m_System = system; }

            public float duration { get { return m_System.m_Duration; } set { m_System.m_Duration = value; } }
            public bool loop { get { return m_System.m_Loop; } set { m_System.m_Loop = value; } }
            public MinMaxCurve startSpeed { get { return m_System.m_StartSpeed; } set { m_System.m_StartSpeed = value; } }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem m_System;

            internal EmissionModule(ParticleSystem system) { m_System = system; }

            public bool enabled { get { return m_System.m_EmissionEnabled; } set { m_System.m_EmissionEnabled = value; } }
            public MinMaxCurve rate { get { return m_System.m_Rate; } set { m_System.m_Rate = value; } }

            public void SetBursts(Burst[] bursts) { m_System.m_Bursts = (Burst[])bursts.Clone(); }
        }

        public struct ColorOverLifetimeModule
        {
            readonly ParticleSystem m_System;

            internal ColorOverLifetimeModule(ParticleSystem system) { m_System = system; }

            public bool enabled { get { return m_System.m_ColorOverLifetimeEnabled; } set { m_System.m_ColorOverLifetimeEnabled = value; } }
            public MinMaxGradient color { get { return m_System.m_ColorOverLifetime; } set { m_System.m_ColorOverLifetime = value; } }
        }

        public struct TextureSheetAnimationModule
        {
            readonly ParticleSystem m_System;

            internal TextureSheetAnimationModule(ParticleSystem system) { m_System = system; }

            public bool enabled { get { return m_System.m_TextureSheetEnabled; } set { m_System.m_TextureSheetEnabled = value; } }
            public int numTilesX { get { return m_System.m_NumTilesX; } set { m_System.m_NumTilesX = value; } }
            public int numTilesY { get { return m_System.m_NumTilesY; } set { m_System.m_NumTilesY = value; } }
        }

        /// <summary>
        /// This holds only a constant. Unity's MinMaxCurve also carries a mode, curves and a
        /// two-constant range.
        /// </summary>
        public struct MinMaxCurve
        {
            public float constant;

            public MinMaxCurve(float constant) { this.constant = constant; }

            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        public struct MinMaxGradient
        {
            public Color color;
            public Gradient gradient;

            public MinMaxGradient(Color color) { this.color = color; gradient = null; }

            public MinMaxGradient(Gradient gradient) { color = Color.white; this.gradient = gradient; }

            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }

            public static implicit operator MinMaxGradient(Gradient gradient) { return new MinMaxGradient(gradient); }
        }

        public struct Burst
        {
            public float time;
            public short minCount;
            public short maxCount;

            public Burst(float time, short minCount, short maxCount)
            {
                this.time = time;
                this.minCount = minCount;
                this.maxCount = maxCount;
            }
        }
    }

    public partial class ParticleSystemRenderer : Renderer
    {
    }

    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time)
        {
            color = col;
            this.time = time;
        }
    }

    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }

    public partial class Gradient
    {
        /// <summary>
        /// Here the key arrays can be changed only through SetKeys. Unity's Gradient also lets
        /// colorKeys and alphaKeys be assigned directly.
        /// </summary>
        public GradientColorKey[] colorKeys { get; private set; } = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        public GradientAlphaKey[] alphaKeys { get; private set; } = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = (GradientColorKey[])colorKeys.Clone();
            this.alphaKeys = (GradientAlphaKey[])alphaKeys.Clone();
        }
    }
}
