/*
 * Steps a damped one-dimensional spring on each Update: a force from the clamped stretch, damping
 * from the velocity, and an outside force F that decays over time. setParameters and a nonzero
 * mass must come first, because the constructor leaves the mass terms at zero and acceleration
 * divides by their sum, and Fmax starts at zero, so addForce clamps every force to nothing.
 */
using System;
using Microsoft.Xna.Framework;

namespace FishHunter
{
    public class Spring
    {
        private float Fmax;
        private float F;
        private float Fs;
        private float Fd;
        private float v;
        private float m;
        private float ma;
        private float a;

        private float length;

        private float k;
        private float damper;
        private float x;
        private float last_x;
        private float stretch;

        public Spring()
        {

            Fs = Fd = v = m = ma = a = length = k = damper = x = 0;
        }

        public void setParameters(float _k, float _length, float _damper, float maxForce)
        {
            Fmax = maxForce;
            k = _k;
            length = _length;
            damper = _damper;
        }

        public void setMass(float mass)
        {
            m = mass;
        }

        public void setAdditionalMass(float mass)
        {
            ma = mass;
        }

        public void addAdditionalMass(float mass)
        {
            ma += mass;
        }

        public void Update(float time)
        {
            last_x = x;
            Fs = -k * stretch;
            if (time > 0)
                Fd = (m + ma) * v / (1f - damper);
            a = (F + ma * .01F + Fs - Fd) / (m + ma);
            v += a * time;
            // Position takes the velocity without a time factor.
            x += v;
            stretch = x / length;
            if (stretch < -1) stretch = -1;
            if (stretch > 1) stretch = 1;
            // Decay: F of 10 with a total mass of 2 and time 0.1 becomes 9.5.
            F -= (F / (m + ma)) * time;
        }

        public void addForce(float force)
        {            
            
            F += force;
            F = MathHelper.Clamp(F, -Fmax, Fmax);


        }

        public float X
        {
            get
            {
                return x;
            }
        }
        public float XChange
        {
            get
            {
                return Math.Abs(x - last_x);
            }
        }

    }
}
