/*
 * Runs the cooperative variant on top of the death match state. It turns coop mode on after the
 * base start and, every frame, replaces the fish size cap with one that grows with the round
 * number. It sets the save flag when the state ends. It also replaces the collision rule: touching
 * a larger fish kills the player outright instead of costing a level, and players never fight each
 * other.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Input;


namespace FishHunter
{

    public class StatePlayCoopMatch : StatePlayDeathMatch
    {
        public override void OnStart()
        {
            base.OnStart();
            // This must follow base.OnStart, which resets CoopMode to false. Coop mode also gives
            // joining players one life and hides their size.
            CoopMode = true;
        }

        public override void OnEnd()
        {
            base.OnEnd();
            GameObjectPool.SaveData = true;

        }

        public override void Update(float gt)
        {
            base.Update(gt);

            // This runs after the base Update, so it overrides the cap the base derived from
            // player size. For example, round 4 gives 0.6.
            maxSize = Round * 0.15f;
        }

        public override void collisionsVsFish(Player _player)
        {
            // Invulnerable players skip fish collisions entirely here, including eating.
            if (_player.isDeath == false && _player.Invulnerable == false)
            {
                Fish fish = sprites.checkCollision(_player.playerFish);
                if (fish != null)
                {

                    // Eating follows the same rule as death match: the player must be at least as
                    // large by GetRealSize, except that angel fish can always be eaten.
                    if (fish.GetRealSize <= _player.GetRealSize || fish.type == FishSprites.SpeciesType.ANGEL)
                    {

                        fish.Active = false;
                        _player.Feed(fish);
                        sprites.FishEaten(fish);
                        if (random.Next(2) == 0)
                        {
                            dna.Add(fish.Position, 1, fish);
                        }
                        Vector3 pos = Utils.calcParticlePos(fish.Position);
                        for (int i = (int)(30 * fish.Scale); i > 0; i--)
                        {
                            float angle = ((float)(random.NextDouble() * MathHelper.PiOver2));
                            Vector3 speed = new Vector3((float)Math.Cos(angle), (float)Math.Sin(angle) * Config.AspectRatio, 0);
                            blood.AddParticle(pos, speed);
                        }

                        // The bones drift opposite to the fish's direction at one eighth of its
                        // speed, and the last argument follows the fish's facing.
                        bones.AddParticle(pos, new Vector3(-fish.Speed * fish.Dir * 0.5f * 0.25f, 0, 0), 0, fish.Scale * 0.95f, fish.Dir == 1 ? 0 : 1);

                    }
                    else
                    { //if bigger, kill player
                        // There is no level-loss step here and no points go to the other players.
                        // The death info bar shows after a one-second delay.
                        _player.KillEffect(blood);
                        GameObjectPool.Audio.PlaySound("playerdeath",0.5f);
                        _player.KillPlayer();
                        MessagePool.AddInfoBar(Config.ScreenWidth, _player.Name + " is dead !",
                                                        new Vector2(0, Config.ScreenCenterY),
                                                        new Vector2(0, Config.ScreenCenterY), 0.6f, Color.Red, true, 1f, true);
                    }
                    
                }
            }

        }
    }
}
