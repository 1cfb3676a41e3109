/*
 * Lays out one particle vertex for a custom shader: seven fields packed in declaration order, with
 * VertexElements giving each its byte offset and usage, so Velocity arrives as a normal, Random as
 * a color, and Time, Angle, Scale and TexID as texture coordinates 0 to 3.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FishHunter
{
    /// <summary>
    /// Custom vertex structure for drawing 2d particle sprites.
    /// </summary>
    struct ParticleVertex
    {
        public Vector3 Position;
        public Vector3 Velocity;
        public Color Random;
        public float Time;
        public float Angle;
        public float Scale;
        public float TexID; //TextureID in DNA texture 

        // Describe the layout of this vertex structure.

        public static readonly VertexElement[] VertexElements = new VertexElement[]
        {
            new VertexElement( 0, VertexElementFormat.Vector3, VertexElementUsage.Position,             0),
            new VertexElement(12, VertexElementFormat.Vector3, VertexElementUsage.Normal,               0),
            new VertexElement(24, VertexElementFormat.Color,   VertexElementUsage.Color,                0),
            new VertexElement(28, VertexElementFormat.Single,  VertexElementUsage.TextureCoordinate,    0),
            new VertexElement(32, VertexElementFormat.Single,  VertexElementUsage.TextureCoordinate,    1),
            new VertexElement(36, VertexElementFormat.Single,  VertexElementUsage.TextureCoordinate,    2),
            new VertexElement(40, VertexElementFormat.Single,  VertexElementUsage.TextureCoordinate,    3),
        };

        /// <summary>
        /// Must equal the struct size: 12 + 12 + 4 + 4 × 4 = 44, which is the last element's offset
        /// of 40 plus its 4 bytes.
        /// </summary>
        public const int SizeInBytes = 44;
    }
}
