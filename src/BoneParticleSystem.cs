/*
 * Builds the settings for a fish-bone particle effect by filling the ParticleSettings that the
 * base ParticleSystem reads, while the constructor only passes game and content on to the base.
 * Each bone lives a fixed time, drifts with gravity, keeps its size and angle, and fades from
 * opaque white to fully transparent.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace FishHunter
{
    public class BoneParticleSystem : ParticleSystem
    {
        public BoneParticleSystem(Game game, ContentManager content)
            : base(game, content)
        { }

        protected override void InitializeSettings(ParticleSettings settings)
        {
            // Two bone textures are named and the third slot is left null; how they are chosen per
            // particle is up to the base class.
            settings.TextureName = "fishbone1";
            settings.TextureName1 = "fishbone2";
            settings.TextureName2 = null;

            settings.MaxParticles = 20000;

            // With zero randomness every particle lives exactly 5.75 seconds.
            settings.Duration          = TimeSpan.FromSeconds(5.75);
            settings.DurationRandomness = 0;

            settings.MinHorizontalVelocity = 0;
            settings.MaxHorizontalVelocity = 1;

            settings.MinVerticalVelocity = -10;
            settings.MaxVerticalVelocity = 10;

            settings.EndVelocity = 1;

            settings.Gravity = new Vector3(0, -10, 0);

            settings.MinColor = new Color(255, 255, 255, 255);
            settings.MaxColor = new Color(255, 255, 255, 255);

            // Only alpha differs from the start colour, so a bone fades out without changing tint.
            settings.EndColor = new Color(255, 255, 255, 0);

            settings.SaturateFactor = 0.9f;

            // Rotation speeds and sizes all have equal minimum and maximum, so every bone is drawn
            // unrotated at size 80 for its whole life.
            settings.MinRotateSpeed = 0;
            settings.MaxRotateSpeed = 0;

            settings.MinStartSize = 80;
            settings.MaxStartSize = 80;

            settings.MinEndSize = 80;
            settings.MaxEndSize = 80;

            // Standard alpha blending, matching the alpha fade given by EndColor.
            settings.SourceBlend = Blend.SourceAlpha;
            settings.DestinationBlend = Blend.InverseSourceAlpha;
        }
    }
}
