/*
 * Holds a fixed number of sound effect instance slots, all empty at first, with a current index
 * and a timestamp and latency in DateTime ticks.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace FishHunter
{
    public class SoundEffectInstancePool
    {

        public SoundEffectInstance[] sei;
        public int index;

        SoundEffectInstance CurrentEffectInstance
        {
            get { return sei[index]; }
        }

        public SoundEffectInstancePool(int poolSize)
        {
            sei = new SoundEffectInstance[poolSize];
            for (int i = 0; i < sei.Count(); i++)
                sei[i] = null;
            index = 0;
        }
        public long lastTime=System.DateTime.Now.Ticks;
				/// <summary>
				/// 150000 ticks of 100 ns each is 15 ms.
				/// </summary>
				public long latency=150000;

       
    }
}
