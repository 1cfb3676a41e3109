/*
 * Configures the blood burst effect by filling the ParticleSettings that the ParticleSystem base
 * class receives through InitializeSettings, adding no other behavior. Unlike the bubble and star
 * systems it names three textures, and its particles grow from a small start size to a large end
 * size while alpha blending fades the red into the scene.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;


namespace FishHunter
{
    /// <summary>
    /// Custom particle system for creating a burst of blood
    /// </summary>
    public class BloodParticleSystem : ParticleSystem
    {
        public BloodParticleSystem(Game game, ContentManager content)
            : base(game, content)
        { }

        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "smallBlood";
            settings.TextureName1 = "smallBlood2";
            settings.TextureName2 = "smallBlood3";

            // Capacity of 20000 is the same in all three particle systems shown here.
            settings.MaxParticles = 20000;

            settings.Duration = TimeSpan.FromSeconds(1.75);
            settings.DurationRandomness = 0;

            settings.MinHorizontalVelocity = -10;
            settings.MaxHorizontalVelocity = 10;

            settings.MinVerticalVelocity = -10;
            settings.MaxVerticalVelocity = 10;

            settings.EndVelocity = 1;

            settings.Gravity = new Vector3(0, 10, 0);

            settings.MinColor = new Color(255, 0, 0, 190);
            // MinColor carries the higher alpha (190) and MaxColor the lower (100); the end color
            // drops alpha to 0 and darkens red to 150.
            settings.MaxColor = new Color(255, 0, 0, 100);
            settings.EndColor = new Color(150, 0, 0, 0);

            settings.SaturateFactor = 0.5f;

            settings.MinRotateSpeed = -2;
            settings.MaxRotateSpeed = 2;

            // Start sizes 4 to 20 all lie below end sizes 30 to 35, so every blood particle
            // finishes larger than it starts.
            settings.MinStartSize = 4;
            settings.MaxStartSize = 20;

            settings.MinEndSize = 30;
            settings.MaxEndSize = 35;

            // Blend particles with alpha blending.
            settings.SourceBlend = Blend.SourceAlpha;
            settings.DestinationBlend = Blend.InverseSourceAlpha;
        }
    }
}
