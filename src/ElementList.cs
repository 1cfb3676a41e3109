/*
 * Tracks a selection index over Count items together with a visible window [From, To] of at most
 * showElements rows. Up and Down move the index one step and shift the window by one when the
 * index passes either edge. For example, 10 items shown 4 at a time start with window 0..3; the
 * fourth Down moves the index to 4 and the window to 1..4.
 */
namespace FishHunter
{
    using System;
    using System.Linq;
    public class ElementList
    {        
        private int Count;
        private int ElementIndex;
        private int BeginIndex;
        private int EndIndex;

        public ElementList(int elements, int showElements, int startPos = 0)
        {
            Count = elements;
            ElementIndex = startPos;
            this.BeginIndex = ElementIndex;
            // The window is clipped to the last item, so a short list gets a narrower window; with
            // zero items EndIndex is -1.
            this.EndIndex = Math.Min(this.BeginIndex + showElements-1, Count - 1);
        }

        public int From { get { return BeginIndex; } }
        public int To { get { return EndIndex; } }
        public int Index { get { return ElementIndex; } }
        public int RelativeIndex {get{return ElementIndex - BeginIndex;}}
        public int TotalCount { get { return Count; } }

        /// <summary>
        /// Reaches i by single Up or Down steps, so the window scrolls exactly as it would under
        /// manual navigation. A target beyond the current window end returns false without moving.
        /// </summary>
        public bool SetIndex(int i)
        {
            if (i <= EndIndex)
            {
                while(i > ElementIndex)
                {
                    Down();
                }
                while(i < ElementIndex)
                {
                    Up();
                }

                return true;
            }

            return false;
        }

        public void Up()
        {
            if (ElementIndex > 0)
            {
                this.ElementIndex--;
                if (BeginIndex > this.ElementIndex)
                {
                    BeginIndex--;
                    EndIndex--;
                }
            }

        }
        public void Down()
        {
            if (ElementIndex < Count - 1)
            {
                this.ElementIndex++;

                if (this.ElementIndex > EndIndex)
                {
                    EndIndex++;
                    BeginIndex++;
                }
            }
        }
    }
}
