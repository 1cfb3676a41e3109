using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace FishHunter
{
    /// <summary>
    /// Base of the particle effects. Particles live in the space of Utils.calcParticlePos and are
    /// projected through the camera given to SetCamera onto the 1280x720 screen. Motion, size,
    /// spin, colour and fade are computed on the CPU from the settings, and each particle is drawn
    /// as a sprite with one of the settings' textures and blend.
    /// </summary>
    public abstract class ParticleSystem : DrawableGameComponent
    {
        private class Particle
        {
            public Vector3 Position;
            public Vector3 Velocity;
            public Color StartColor;
            public float Age;
            public float Duration;
            public float Angle;
            public float RotateSpeed;
            public float StartSize;
            public float EndSize;
            public int TexID;
        }

        private ParticleSettings settings = new ParticleSettings();
        private ContentManager content;
        private List<Texture2D> textures = new List<Texture2D>();
        private List<Particle> particles = new List<Particle>();
        private SpriteBatch batch;
        private BlendState blendState;
        private Matrix view = Matrix.Identity;
        private Matrix projection = Matrix.Identity;
        private static Random random = new Random();

        protected ParticleSystem(Game game, ContentManager content)
            : base(game)
        {
            this.content = content;
        }

        protected abstract void InitializeSettings(ParticleSettings settings);

        public override void Initialize()
        {
            InitializeSettings(settings);

            foreach (string name in new string[] { settings.TextureName, settings.TextureName1, settings.TextureName2 })
            {
                if (name != null)
                {
                    textures.Add(content.Load<Texture2D>(name));
                }
            }

            blendState = new BlendState();
            blendState.ColorSourceBlend = blendState.AlphaSourceBlend = settings.SourceBlend;
            blendState.ColorDestinationBlend = blendState.AlphaDestinationBlend = settings.DestinationBlend;

            batch = new SpriteBatch(Config.device);

            base.Initialize();
        }

        public void SetCamera(Matrix view, Matrix projection)
        {
            this.view = view;
            this.projection = projection;
        }

        /// <summary>
        /// Adds a particle with a random texture, no start angle and the settings' sizes.
        /// </summary>
        public void AddParticle(Vector3 position, Vector3 velocity)
        {
            AddParticle(position, velocity, 0, 1, random.Next(textures.Count));
        }

        /// <summary>
        /// angle is the start rotation in radians, scale multiplies both sizes and textureIndex
        /// picks TextureName, TextureName1 or TextureName2.
        /// </summary>
        public void AddParticle(Vector3 position, Vector3 velocity, float angle, float scale, int textureIndex)
        {
            if (particles.Count >= settings.MaxParticles)
            {
                return;
            }

            Particle p = new Particle();
            p.Position = position;
            // Horizontal and vertical spreads are added on their own axes, so a range of 0 to 3
            // drifts only to the right.
            p.Velocity = velocity + new Vector3(
                MathHelper.Lerp(settings.MinHorizontalVelocity, settings.MaxHorizontalVelocity, (float)random.NextDouble()),
                MathHelper.Lerp(settings.MinVerticalVelocity, settings.MaxVerticalVelocity, (float)random.NextDouble()),
                0);
            p.StartColor = Color.Lerp(settings.MinColor, settings.MaxColor, (float)random.NextDouble());
            p.Duration = (float)settings.Duration.TotalSeconds * (1 + settings.DurationRandomness * (float)random.NextDouble());
            p.Angle = angle;
            p.RotateSpeed = MathHelper.Lerp(settings.MinRotateSpeed, settings.MaxRotateSpeed, (float)random.NextDouble());
            float size = (float)random.NextDouble();
            p.StartSize = scale * MathHelper.Lerp(settings.MinStartSize, settings.MaxStartSize, size);
            p.EndSize = scale * MathHelper.Lerp(settings.MinEndSize, settings.MaxEndSize, size);
            p.TexID = (int)MathHelper.Clamp(textureIndex, 0, textures.Count - 1);
            particles.Add(p);
        }

        /// <summary>
        /// Ages the particles by gt seconds and drops those past their duration.
        /// </summary>
        public void Update(float gt)
        {
            for (int i = 0; i < particles.Count; i++)
            {
                particles[i].Age += gt;
                if (particles[i].Age >= particles[i].Duration)
                {
                    particles.RemoveAt(i);
                    i--;
                }
            }
        }

        public void Draw()
        {
            if (particles.Count == 0)
            {
                return;
            }

            Matrix viewProjection = view * projection;
            batch.Begin(SpriteSortMode.Deferred, blendState);
            for (int i = 0; i < particles.Count; i++)
            {
                Particle p = particles[i];
                float age = p.Age / p.Duration;

                // The speed goes linearly from its start to EndVelocity times it, so the distance
                // covered is the integral of that; gravity pulls in proportion to the squared age.
                float startSpeed = p.Velocity.Length();
                float endSpeed = startSpeed * settings.EndVelocity;
                float distance = (startSpeed * age + (endSpeed - startSpeed) * age * age / 2) * p.Duration;
                Vector3 position = p.Position + settings.Gravity * p.Age * age;
                if (startSpeed > 0)
                {
                    position += p.Velocity / startSpeed * distance;
                }

                Vector4 clip = Vector4.Transform(new Vector4(position, 1), viewProjection);
                if (clip.W <= 0)
                {
                    continue;
                }
                Vector2 screen = new Vector2(
                    (clip.X / clip.W + 1) * 0.5f * Config.ScreenWidth,
                    (1 - clip.Y / clip.W) * 0.5f * Config.ScreenHeight);

                // Sizes are in particle space; they shrink with distance like the positions do.
                float size = MathHelper.Lerp(p.StartSize, p.EndSize, age) * projection.M22 / clip.W * Config.ScreenHeight / 2;
                Texture2D texture = textures[p.TexID];
                Color color = Color.Lerp(p.StartColor, settings.EndColor, age);

                batch.Draw(texture, screen, null, color, p.Angle + p.RotateSpeed * p.Age,
                    new Vector2(texture.Width / 2.0f, texture.Height / 2.0f), size / texture.Width,
                    SpriteEffects.None, 0);
            }
            batch.End();
        }
    }
}
