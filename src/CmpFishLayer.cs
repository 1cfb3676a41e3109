using System.Collections.Generic;

namespace FishHunter
{
    /// <summary>
    /// Sorts fish by layer from deepest (highest) to nearest (0), so deeper fish are drawn first
    /// and nearer ones cover them.
    /// </summary>
    public class CmpFishLayer : IComparer<Fish>
    {
        public int Compare(Fish x, Fish y)
        {
            return y.Layer.CompareTo(x.Layer);
        }
    }
}
