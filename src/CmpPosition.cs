namespace FishHunter
{
    using System.Collections.Generic;
    /// <summary>
    /// Orders high-score positions by descending score, so higher scores sort first.
    /// </summary>
    public class CmpPosition : IComparer<HiScore.Position>
    {
        public int Compare(HiScore.Position x, HiScore.Position y)
        {
            if (x == null)
            {
                if(y == null)
                {
                    return 0;
                }
                else
                {
                    // A null x sorts after a non-null y, and a non-null x before a null y, so
                    // nulls go last.
                    return 1;
                }
            }
            else
            {
                if(y==null)
                {
                    return -1;
                }
                else
                {
                    // Reversed comparison: a lower score returns 1, so it sorts after a higher
                    // one.
                    if(x.Score <y.Score)
                    {
                        return 1;
                    }
                    if (x.Score == y.Score)
                    {
                        return 0;
                    }

                    return -1;
                }
            }
        }
    }
}
