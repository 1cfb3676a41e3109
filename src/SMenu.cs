/*
 * Runs a vertical, gamepad-driven menu of SMenuItem entries. Index tracking is kept in an
 * ElementList. Update reads the pad, moves the selection up or down one item, or jumps it by five
 * items between two groups. Each move deselects the old item, selects the new one, plays a sound
 * and fires the optional change callback. Pressing A executes the selected item. Draw scales only
 * the selected item by a pulser value so it throbs while the others stay at scale 1.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FishHunter
{
    public class SMenu
    {       
        private ElementList index;
        private List<SMenuItem> menuItems;
        private SpriteFont font;
        private Vector2 position;
        private Controller ctrl;

        public delegate void FunctionSimple();
        private FunctionSimple onChangeFunc;

        Pulser pulser;

        public SMenu(Vector2 _position, SpriteFont _font)
        {
            menuItems = new List<SMenuItem>();
            font = _font;
            // Input comes from its own pad controller, which Update must tick before any button is
            // queried.
            ctrl = new ControllerPad(GameObjectPool.Game);

            // The pulser runs between black and red at speed 1; only its red channel is read in
            // Draw, as a 0 to 255 oscillation.
            pulser = new Pulser();
            pulser.addColor(new Color(0, 0, 0));
            pulser.addColor(new Color(255, 0, 0));
            pulser.setSpeed(1.0f);
            pulser.start();
        }

        public void ClearItems()
        {
            menuItems.Clear();
        }

        public void OnChange(FunctionSimple callFunction)
        {
            onChangeFunc = callFunction;
        }

        public void AddItem( SMenuItem item )
        {
            menuItems.Add( item );
            // The ElementList is rebuilt on every add so its range matches the new count; at least
            // one item must be added before SetIndex, GetIndex or Update, since index is null
            // until then.
            index = new ElementList(menuItems.Count,menuItems.Count,0);
            // Only the first item added is auto-selected, so the menu opens with item 0
            // highlighted.
            if ( menuItems.Count == 1 )
            {
                menuItems[0].Select();
            }
        }

        public void SetIndex( int i )
        {
            // Deselect before moving so exactly one item shows as selected.
            menuItems[index.Index].DeSelect();
            index.SetIndex( i );
            menuItems[index.Index].Select();
        }

        public int GetIndex
        {
            get { return index.Index; }
        }

        public void Update( float gt )
        {
            ctrl.Update( gt );
            pulser.Update(gt);

            if (ctrl.IsButtonState(Buttons.LeftThumbstickDown, ButtonStateExt.Pressed))
            {
                menuItems[index.Index].DeSelect();
                index.Down();
                menuItems[index.Index].Select();
                GameObjectPool.Audio.PlaySound("MenuMoveItem");
                if (onChangeFunc != null)
                {
                    onChangeFunc();
                }
            }

            if (ctrl.IsButtonState(Buttons.LeftThumbstickUp, ButtonStateExt.Pressed))
            {
                menuItems[index.Index].DeSelect();
                index.Up();
                menuItems[index.Index].Select();
                GameObjectPool.Audio.PlaySound("MenuMoveItem");
                if (onChangeFunc != null)
                {
                    onChangeFunc();
                }
            }

            // Left is honoured only from items past the fifth: five Up steps move back to the
            // matching row of the first group, e.g. from 7 to 2.
            if (ctrl.IsButtonState(Buttons.LeftThumbstickLeft, ButtonStateExt.Pressed) && index.Index > 4)
            {
                menuItems[index.Index].DeSelect();
                for (int i = 0; i < 5; i++)
                {
                    index.Up();
                }
                menuItems[index.Index].Select();
                GameObjectPool.Audio.PlaySound("MenuMoveItem");
                if (onChangeFunc != null)
                {
                    onChangeFunc();
                }
            }

            // Right is honoured only within the first five items: five Down steps move to the
            // matching row of the second group, e.g. from 2 to 7.
            if (ctrl.IsButtonState(Buttons.LeftThumbstickRight, ButtonStateExt.Pressed) && index.Index < 5)
            {
                menuItems[index.Index].DeSelect();
                for (int i = 0; i < 5; i++)
                {
                    index.Down();
                }
                menuItems[index.Index].Select();
                GameObjectPool.Audio.PlaySound("MenuMoveItem");
                if (onChangeFunc != null)
                {
                    onChangeFunc();
                }
            }

            // The out argument stores which pad pressed A into GameObjectPool.PadIndex, so the
            // executed item can tell who chose it.
            if (ctrl.IsButtonState(Buttons.A, ButtonStateExt.Pressed, out GameObjectPool.PadIndex))
            {
                menuItems[index.Index].Execute();
                GameObjectPool.Audio.PlaySound("MenuSelectItem");
            }


            // Items are updated every frame, selected or not, after the input handling above.
            for (int i = 0; i < menuItems.Count; i++)
            {
                menuItems[i].Update( gt );
            }
        }

        public void Draw(ShaderSpriteBatch batch, Vector2 _position)
        {
            float pulse = 0.8f + 0.4f*pulser.pulserColorV3.X / 255f;
            batch.BeginFont(true);

            for (int i = 0; i < menuItems.Count; i++)
            {
                // Unselected items draw at scale 1; the selected one gets 1 + 0.4*X/255 - 0.2, so
                // red 0 gives 0.8, red 255 gives 1.2 and mid-pulse red 128 gives about 1.0.
                pulse = 1f;
                if (menuItems[i].IsSelected)
                {
                    pulse += 0.4f*pulser.pulserColorV3.X / 255f - 0.2f;
                }

                menuItems[i].Draw(batch, font, _position + position, pulse*1f);
            }

            batch.End();
        }
    }
}
