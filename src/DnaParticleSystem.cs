/*
 * Configures the particle system behind the DNA effect. Its particles are small white circles that
 * drift mostly up and down, grow and fade out under alpha blending.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace FishHunter
{
    public class DnaParticleSystem : ParticleSystem
    {
        public DnaParticleSystem(Game game,ContentManager content) : base(game, content) {}

        protected override void InitializeSettings(ParticleSettings settings)
        {
            // Set image of particle
            settings.TextureName    = "circle";
            settings.TextureName1   = null;
            settings.TextureName2   = null;
            
            // This is the cap on live particles for this system.
            settings.MaxParticles   = 20000;

            // With zero randomness every particle lives exactly 0.8 seconds.
            settings.Duration       = System.TimeSpan.FromSeconds(0.8f);
            settings.DurationRandomness = 0;

            // Horizontal speed spans -1..1 while vertical spans -20..20, so the spread is almost
            // entirely vertical.
            settings.MinHorizontalVelocity  = -1;
            settings.MaxHorizontalVelocity  = 1;

            settings.MinVerticalVelocity    = -20;
            settings.MaxVerticalVelocity    = 20;
            settings.EndVelocity            = 1;

            settings.Gravity = new Vector3(0, 0, 0);

            // Start alpha lies between 150 and 255 and the end color has alpha 0, so particles
            // fade rather than vanish abruptly.
            settings.MinColor   = new Color(255, 255, 255, 150);
            settings.MaxColor   = new Color(255, 255, 255, 255);
            settings.EndColor   = new Color(255, 255, 255, 0);
            settings.SaturateFactor = 0.5f; 


            settings.MinRotateSpeed = 0f;
            settings.MaxRotateSpeed = 0f;

            // Particles grow from a start size of 1..3 to an end size of 7..11 over their life.
            settings.MinStartSize   = 1;
            settings.MaxStartSize   = 3;
            settings.MinEndSize     = 7;
            settings.MaxEndSize     = 11;

            // This is standard alpha blending, so the alpha values above decide transparency.
            settings.SourceBlend    = Blend.SourceAlpha;
            settings.DestinationBlend = Blend.InverseSourceAlpha;
        }
    }
}
