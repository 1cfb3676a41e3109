using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FishHunter
{
    /// <summary>
    /// Settings that a ParticleSystem subclass fills in InitializeSettings. Velocities, sizes and
    /// gravity are in particle space (see Utils.calcParticlePos); each particle picks its own
    /// start values at random between the Min and Max pairs.
    /// </summary>
    public class ParticleSettings
    {
        /// <summary>
        /// Up to three textures; a particle takes one of those that are set.
        /// </summary>
        public string TextureName = null;
        public string TextureName1 = null;
        public string TextureName2 = null;

        /// <summary>
        /// How many particles can live at once; particles added beyond it are dropped.
        /// </summary>
        public int MaxParticles = 100;

        public TimeSpan Duration = TimeSpan.FromSeconds(1);
        public float DurationRandomness = 0;

        public float MinHorizontalVelocity = 0;
        public float MaxHorizontalVelocity = 0;

        public float MinVerticalVelocity = 0;
        public float MaxVerticalVelocity = 0;

        /// <summary>
        /// Velocity at the end of a particle's life, as a factor of its start velocity.
        /// </summary>
        public float EndVelocity = 1;

        public Vector3 Gravity = Vector3.Zero;

        public Color MinColor = Color.White;
        public Color MaxColor = Color.White;
        /// <summary>
        /// The colour each particle blends to over its life.
        /// </summary>
        public Color EndColor = Color.White;

        /// <summary>
        /// Set by the subclasses for a shader; the colour computed on the CPU does not use it.
        /// </summary>
        public float SaturateFactor = 1;

        /// <summary>
        /// Spin in radians per second.
        /// </summary>
        public float MinRotateSpeed = 0;
        public float MaxRotateSpeed = 0;

        public float MinStartSize = 1;
        public float MaxStartSize = 1;

        public float MinEndSize = 1;
        public float MaxEndSize = 1;

        public Blend SourceBlend = Blend.SourceAlpha;
        public Blend DestinationBlend = Blend.InverseSourceAlpha;
    }
}
