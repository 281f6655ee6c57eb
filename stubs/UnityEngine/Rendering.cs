// Stand-in for Unity's renderers (Renderer, LineRenderer, ParticleSystem with its main module,
// ParticleSystemRenderer) and the gizmo calls; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public string sortingLayerName = "Default";
        public int sortingOrder;
    }

    public class LineRenderer : Renderer
    {
        [SerializeField]
        private List<Vector3> m_Positions = new List<Vector3>();

        public Color startColor = Color.white;
        public Color endColor = Color.white;

        public int positionCount
        {
            get { return m_Positions.Count; }
            set
            {
                while (m_Positions.Count > value)
                {
                    m_Positions.RemoveAt(m_Positions.Count - 1);
                }
                while (m_Positions.Count < value)
                {
                    m_Positions.Add(Vector3.zero);
                }
            }
        }

        public void SetPosition(int index, Vector3 position)
        {
            m_Positions[index] = position;
        }

        public Vector3 GetPosition(int index)
        {
            return m_Positions[index];
        }
    }

    public class ParticleSystemRenderer : Renderer
    {
    }

    [RequireComponent(typeof(ParticleSystemRenderer))]
    public class ParticleSystem : Component
    {
        [SerializeField]
        private float m_Duration = 5f;
        [SerializeField]
        private MinMaxCurve m_StartLifetime = new MinMaxCurve(5f);
        [SerializeField]
        private bool m_Loop = true;
        [SerializeField]
        private float m_StartSizeMultiplier = 1f;

        private bool awoken;
        private float time;

        public bool isPlaying { get; private set; }

        public MainModule main
        {
            get { return new MainModule(this); }
        }

        // Plays on awake, as a new particle system does.
        internal override void OnAwake()
        {
            if (!awoken)
            {
                awoken = true;
                Play(false);
            }
        }

        // A system that does not loop stops once its last particle has lived out its lifetime.
        internal override void OnFrame(float deltaTime)
        {
            if (isPlaying)
            {
                time += deltaTime;
                if (!m_Loop && time >= m_Duration + m_StartLifetime.constant)
                {
                    isPlaying = false;
                }
            }
        }

        private IEnumerable<ParticleSystem> Systems(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };
        }

        public void Play(bool withChildren = true)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                system.isPlaying = true;
            }
        }

        public void Stop(bool withChildren = true)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                system.isPlaying = false;
                system.time = 0;
            }
        }

        public void Pause(bool withChildren = true)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                system.isPlaying = false;
            }
        }

        // Restarts the system at t seconds and leaves it paused there.
        public void Simulate(float t, bool withChildren = true)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                system.isPlaying = false;
                system.time = t;
            }
        }

        public struct MainModule
        {
            private readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public float duration
            {
                get { return system.m_Duration; }
                set { system.m_Duration = value; }
            }

            public MinMaxCurve startLifetime
            {
                get { return system.m_StartLifetime; }
                set { system.m_StartLifetime = value; }
            }

            public bool loop
            {
                get { return system.m_Loop; }
                set { system.m_Loop = value; }
            }

            public float startSizeMultiplier
            {
                get { return system.m_StartSizeMultiplier; }
                set { system.m_StartSizeMultiplier = value; }
            }
        }

        [Serializable]
        public struct MinMaxCurve
        {
            /// <summary>
            /// Holds only a single constant; Unity's MinMaxCurve also has modes for curves and for
            /// a random value between two constants.
            /// </summary>
            public float constant;

            public MinMaxCurve(float constant)
            {
                this.constant = constant;
            }
        }
    }

    public class Material : Object
    {
    }

    public static class Gizmos
    {
        public static Color color { get; set; }

        /// <summary>
        /// Draws nothing; Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }
    }
}
