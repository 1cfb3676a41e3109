/*
 * Moves a point in a straight line between two endpoints at constant speed, forward from start or
 * backward from end, advancing by elapsed seconds on each Update and stopping exactly on the far
 * endpoint.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;

namespace FishHunter
{
    public class SPosition
    {
        public enum Direction { FORWARD, BACKWARD };

        Vector2 position;
        Vector2 moveDir;
        Vector2 start;
        Vector2 end;
        float time;
        float currTime;

        Direction dir;
        Boolean finished;
        Boolean started;

        public SPosition(Vector2 _start, Vector2 _end, float _time)
        {
            dir = Direction.FORWARD;
            start = _start;
            end = _end;
            time = _time;
            currTime = 0;
            moveDir = end - start;
            // Velocity per second: from (0,0) to (100,0) over 2 seconds gives (50,0).
            moveDir /= time;
            position = start;
        }

        public void Start()
        {
            Start(Direction.FORWARD);
        }
        public void StartBack()
        {
            Start(Direction.BACKWARD);
        }
        /// <summary>
        /// Restarts from the endpoint matching the direction, even mid-run.
        /// </summary>
        public void Start(Direction _dir)
        {
            if (_dir == Direction.FORWARD)
                position = start;
            else if (_dir == Direction.BACKWARD)
                position = end;
            dir = _dir;

            currTime = 0;
            started = true;
            finished = false;
        }

        public void Stop()
        {
            started = false;
        }

        public Vector2 Position { get { return position; } }
        public float Distance
        {
            get
            {
                float max = Vector2.Distance(start, end);
                // Fraction of the way from start, 0..1, whatever the direction, so a backward run
                // reports 1 falling to 0.
                return Vector2.Distance(start, position) / max;
            }
        }

        public void Update(float gt)
        {
            if (!finished && started)
            {
                currTime += gt;
                if (dir == Direction.FORWARD)
                {
                    position += (moveDir * gt);
                    // Snaps to the endpoint once a step overshoots it and stops further Updates
                    // until the next Start.
                    if (Vector2.Distance(start, position) > Vector2.Distance(start, end))
                    {
                        position = end;
                        finished = true;
                        started = false;
                    }
                }
                else if (dir == Direction.BACKWARD)
                {
                    position -= (moveDir * gt);
                    // The backward run measures from end and snaps to start.
                    if (Vector2.Distance(end, position) > Vector2.Distance(start, end))
                    {
                        position = start;
                        finished = true;
                        started = false;
                    }
                }
            }
        }
    }
}
