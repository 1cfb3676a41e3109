/*
 * A plain data record for one game entity (position, heading, kind, active flag and radius), plus
 * the enum naming the kinds an entity can be; neither holds behaviour.
 */
#region Using Statements

using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;

using FishHunter;

#endregion Using Statements
namespace FishHunter
{
    public enum GameObjectType
    {
        Undefined = 0,        
        Fish,
        FishPredator,
    };
    
    public class GameObject
    {
        public Vector2 Position;
        public Vector2 Direction;        

        public GameObjectType Type;
        public bool Active;
        public float Radius;
    }
}
