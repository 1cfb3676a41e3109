using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;

namespace FishHunter
{
    /// <summary>
    /// Sorts players by level from highest to lowest. Null ranks below every player, so it sorts
    /// last.
    /// </summary>
    public class CmpPlayerSize : IComparer<Player>
    {
        public int Compare(Player x, Player y)
        {
            if (x == null)
            {
                if (y == null) return 0;
                else return 1;
            }
            else if (y == null)
                return -1;

           if (x.GetLevel < y.GetLevel)
                return 1;
            else if(x.GetLevel == y.GetLevel)
                return 0;
            else
                return -1;
        }
    }
}
