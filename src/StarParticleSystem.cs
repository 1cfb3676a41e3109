using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;


namespace FishHunter
{
    /// <summary>
    /// Custom particle system for creating a burst of stars.
    /// </summary>
    public class StarParticleSystem : ParticleSystem
    {
        public StarParticleSystem(Game game, ContentManager content)
            : base(game, content)
        { }

        /// <summary>
        /// Gold stars lasting exactly 1.25 s, spreading mostly vertically and pulled down by
        /// gravity.
        /// </summary>
        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "star";
            settings.TextureName1 = null;
            settings.TextureName2 = null;

            // Capacity is shared by all bursts alive at once; bursts beyond it are not drawn.
            settings.MaxParticles = 20000;

            settings.Duration = TimeSpan.FromSeconds(1.25);
            settings.DurationRandomness = 0;

            settings.MinHorizontalVelocity = -1;
            settings.MaxHorizontalVelocity = 1;

            settings.MinVerticalVelocity = -20;
            settings.MaxVerticalVelocity = 20;

            settings.EndVelocity = 1;

            settings.Gravity = new Vector3(0, 20, 0);

            // Start alpha is random between 50 and 255; particles fade to transparent white.
            settings.MinColor = new Color(255, 215, 0, 50);
            settings.MaxColor = new Color(255, 215, 0, 255);
            settings.EndColor = new Color(255, 255, 255, 0);

            settings.SaturateFactor = 0.5f;

            settings.MinRotateSpeed = -10;
            settings.MaxRotateSpeed = 10;

            settings.MinStartSize = 3;
            settings.MaxStartSize = 12;

            // End size range matches the start range, so stars keep roughly their size.
            settings.MinEndSize = 3;
            settings.MaxEndSize = 12;

            // Blend particles additively, so they got brighter where they overlap.
            settings.SourceBlend = Blend.SourceAlpha;
            settings.DestinationBlend = Blend.One;
        }
    }
}
