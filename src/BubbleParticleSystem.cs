/*
 * Configures the bubble burst effect by filling ParticleSettings for the ParticleSystem base
 * class. Only one texture is named, horizontal velocity never goes below zero, and the start and
 * end size ranges are equal (2 to 5), so bubbles stay small while their white color fades to zero
 * alpha.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;


namespace FishHunter
{
    /// <summary>
    /// Custom particle system for creating a burst of bubbles
    /// </summary>
    public class BubbleParticleSystem : ParticleSystem
    {
        public BubbleParticleSystem(Game game, ContentManager content)
            : base(game, content)
        { }

        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "bubble";
            settings.TextureName1 = null;
            settings.TextureName2 = null;

            settings.MaxParticles = 20000;

            settings.Duration = TimeSpan.FromSeconds(1.75);
            settings.DurationRandomness = 0;

            // Horizontal velocity range 0 to 3 never goes negative, unlike the blood and star
            // systems, which span both directions.
            settings.MinHorizontalVelocity = 0;
            settings.MaxHorizontalVelocity = 3;

            settings.MinVerticalVelocity = -10;
            settings.MaxVerticalVelocity = 10;

            settings.EndVelocity = 1;

            settings.Gravity = new Vector3(0, 10, 0);

            settings.MinColor = new Color(255, 255, 255, 190);
            settings.MaxColor = new Color(255, 255, 255, 100);
            settings.EndColor = new Color(255, 255, 255, 0);

            settings.SaturateFactor = 0.7f;

            settings.MinRotateSpeed = -2;
            settings.MaxRotateSpeed = 2;

            settings.MinStartSize = 2;
            settings.MaxStartSize = 5;

            settings.MinEndSize = 2;
            settings.MaxEndSize = 5;

            // Blend particles additively, so they got brighter where they overlap.
            settings.SourceBlend = Blend.SourceAlpha;
            // DestinationBlend One keeps the full color already on screen and adds the source
            // weighted by its alpha.
            settings.DestinationBlend = Blend.One;
        }
    }
}
