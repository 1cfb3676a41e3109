using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace FishHunter
{
    /// <summary>
    /// Steps through the added colours (or vectors), blending from one to the next. One pass over
    /// the list takes the seconds given to setSpeed. A looping pulser blends from the last colour
    /// back to the first and never finishes; otherwise a pass stops on the last colour and sets
    /// Finished. Nothing moves before start(), and Finished is true until then.
    /// </summary>
    public class Pulser
    {
        private List<Vector3> colors = new List<Vector3>();
        private float speed = 1.0f;
        private float time;
        private bool finished = true;
        private Vector3 current;

        public bool loop = true;

        /// <summary>
        /// A colour is stored with channels 0..255.
        /// </summary>
        public void addColor(Color c)
        {
            addColor(c.ToVector3() * 255.0f);
        }

        public void addColor(Vector3 v)
        {
            if (colors.Count == 0)
            {
                current = v;
            }
            colors.Add(v);
        }

        public void setSpeed(float s)
        {
            speed = s;
        }

        public void start()
        {
            time = 0;
            finished = false;
            if (colors.Count > 0)
            {
                current = colors[0];
            }
        }

        public bool Finished
        {
            get { return finished; }
        }

        public void Update(float gt)
        {
            if (finished || colors.Count == 0)
            {
                return;
            }

            // A looping pass has one blend more, from the last colour back to the first.
            int steps = loop ? colors.Count : colors.Count - 1;

            time += gt;
            if (time >= speed)
            {
                if (loop)
                {
                    time %= speed;
                }
                else
                {
                    time = speed;
                    finished = true;
                }
            }

            float pos = speed > 0 ? time / speed * steps : steps;
            int i = (int)pos;
            if (i >= steps)
            {
                current = colors[steps % colors.Count];
            }
            else
            {
                current = Vector3.Lerp(colors[i], colors[(i + 1) % colors.Count], pos - i);
            }
        }

        /// <summary>
        /// The current value as a colour; each channel is clamped to 0..255.
        /// </summary>
        public Color pulserColor
        {
            get { return new Color(current / 255.0f); }
        }

        /// <summary>
        /// The current value as given: 0..255 per channel for colours, the numbers themselves for
        /// vectors.
        /// </summary>
        public Vector3 pulserColorV3
        {
            get { return current; }
        }
    }
}
