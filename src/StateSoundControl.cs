/*
 * Extends GameState with controls that every state inheriting from it shares. On each Update it
 * applies shoulder-button volume changes and a left-trigger song skip. It then services pending
 * save and load requests through the static SaveDevice. OnStart fetches that device from the
 * game's services. A save or load is attempted only outside trial mode, with the guide hidden and
 * the device marked ready.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace FishHunter
{
    public class StateSoundControl : GameState
    {
        Controller ctrl;


        public override void Initialize()
        {
            base.Initialize();
            ctrl = new ControllerPad(GameObjectPool.Game);

        }


        public System.IO.Stream GetStream(bool create)
        {
            System.IO.FileStream st = null;



            return st;
        }


        public override void OnStart()
        {
            base.OnStart();

            // The cast uses as with SharedSaveDevice, so SaveDevice is null when the registered
            // service is not of that type.
            SaveDevice = GameObjectPool.Game.Services.GetService(typeof(EasyStorage.ISaveDevice)) as EasyStorage.SharedSaveDevice;
        }

        public override void Update(float gt)
        {
            ctrl.Update(gt);

            if (ctrl.IsButtonState(Buttons.LeftShoulder, ButtonStateExt.Pressed))
            {
                // Each press moves the volume by 0.1 within 0 to 1: 0.95 plus 0.1 gives 1.05,
                // clamped to 1.
                GameObjectPool.Audio.MusicVolume = MathHelper.Clamp(GameObjectPool.Audio.MusicVolume - 0.1f, 0f, 1f);
            }

            if (ctrl.IsButtonState(Buttons.RightShoulder, ButtonStateExt.Pressed))
            {
                GameObjectPool.Audio.MusicVolume = MathHelper.Clamp(GameObjectPool.Audio.MusicVolume + 0.1f, 0f, 1f);
            }


            if (ctrl.IsButtonState(Buttons.LeftTrigger, ButtonStateExt.Pressed))
            {
                GameObjectPool.NextSong();
            }

            if (!Guide.IsTrialMode && !Guide.IsVisible && GameObjectPool.DeviceReady)
            {
                // Saving runs before loading in the same frame. SaveData is not cleared here on
                // success.
                if (GameObjectPool.DeviceReady && GameObjectPool.SaveData)
                {
                    try
                    {
                        SaveDevice.Save(GameObjectPool.SAVE_NAME, GameObjectPool.Save);
                    }
                    catch(Exception e)
                    {
                        // On failure the device is marked not ready, which stops further attempts
                        // until it is ready again, and the save request stays pending.
                        MessagePool.AddInfoBar(960, "Save failed. Try another device.", new Vector2(160f, Config.ScreenCenterY), new Vector2(160f, Config.ScreenCenterY), 5f, Color.Red, true, 0f, false);
                        GameObjectPool.DeviceReady = false;
                        GameObjectPool.SaveData = true;
                    }
                }

                if (GameObjectPool.DeviceReady && GameObjectPool.LoadData)
                {
                    try
                    {
                        SaveDevice.Load(GameObjectPool.SAVE_NAME, GameObjectPool.Load);
                        // The load request is cleared only once Load returns without throwing. A
                        // failure keeps it pending and marks the device not ready.
                        GameObjectPool.LoadData = false;
                    }catch (Exception e)
                    {
                        MessagePool.AddInfoBar(960, "Load failed. Try another device.", new Vector2(160f, Config.ScreenCenterY), new Vector2(160f, Config.ScreenCenterY), 5f, Color.Red, true, 0f, false);
                        GameObjectPool.DeviceReady = false;
                        GameObjectPool.LoadData = true;
                    }
                }
            }
        }


        public override void Draw()
        {
        }
    }
}
