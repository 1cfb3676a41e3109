/*
 * A menu entry with a label, a description and two optional callbacks. Select runs the on-select
 * callback and marks the item selected; DeSelect only clears the mark; Execute runs the main
 * callback. Draw shows the label in the normal or selected colour and adds the description only
 * while the item is selected. All positions are offsets added to the position passed to Draw.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FishHunter
{
    public class SMenuItem
    {
        public delegate void FunctionSimple();

        private Vector2 position;
        private Vector2 descPosition;
        private bool selected;
        private Color cNormal;
        private Color cSelected;
        private Color cDescription;
        private ShaderSpriteBatch.Align align;
        private ShaderSpriteBatch.Align descAlign;
        private string text;
        private string desc;
        private FunctionSimple callfunction;
        /// <summary>
        /// Set only by the second constructor; the first one leaves it null, so Select then just
        /// sets the flag.
        /// </summary>
        private SMenuItem.FunctionSimple onSelectFunction;

        public SMenuItem(string _text, Vector2 _position, Color _cNormal, Color _cSelected, ShaderSpriteBatch.Align _align, string _desc, Vector2 _descPos, Color _descColor, ShaderSpriteBatch.Align _descAlign, FunctionSimple func)
        {
            this.text = _text;
            this.desc = _desc;
            this.descPosition = _descPos;
            this.cDescription = _descColor;
            this.descAlign = _descAlign;
            this.position = _position;
            this.cNormal = _cNormal;
            this.cSelected = _cSelected;
            this.align = _align;
            this.callfunction = func;
            this.onSelectFunction = null;
        }

        /// <summary>
        /// Same as the first constructor, but also takes a callback that runs on every Select call,
        /// even when the item is already selected.
        /// </summary>
        public SMenuItem(string _text, Vector2 _position, Color _cNormal, Color _cSelected, ShaderSpriteBatch.Align _align, string _desc, Vector2 _descPos, Color _descColor, ShaderSpriteBatch.Align _descAlign, FunctionSimple func, FunctionSimple funcOnSelect)
        {
            this.text = _text;
            this.desc = _desc;
            this.descPosition = _descPos;
            this.cDescription = _descColor;
            this.descAlign = _descAlign;
            this.position = _position;
            this.cNormal = _cNormal;
            this.cSelected = _cSelected;
            this.align = _align;
            this.callfunction = func;
            this.onSelectFunction = funcOnSelect;
        }

        public bool IsSelected
        {
            get { return selected; }
        }

        /// <summary>
        /// The callback runs before selected becomes true, so IsSelected still returns the old
        /// state inside it.
        /// </summary>
        public void Select()
        {
            if (onSelectFunction != null) onSelectFunction();
            selected = true;
        }

        public void DeSelect()
        {
            selected = false;
        }

        public void Execute()
        {
            if (callfunction != null) callfunction();
        }

        public void Update(float gt)
        {
        }

        public void Draw(ShaderSpriteBatch batch, SpriteFont font, Vector2 _position)
        {
            Draw(batch, font, _position, 1.0f);
        }

        /// <summary>
        /// The label uses the given scale, but the description is always drawn at scale 1. Both
        /// keep their own alignment.
        /// </summary>
        public void Draw(ShaderSpriteBatch batch, SpriteFont font, Vector2 _position, float scale)
        {
            if (IsSelected)
            {
                batch.DrawString(font, position + _position, text, cSelected, scale, align);
                // The description is placed at descPosition offset by _position, independent of
                // the label's position.
                batch.DrawString(font, descPosition + _position, desc, cDescription, 1.0f, descAlign);
            }
            else
            {
                batch.DrawString(font, position + _position, text, cNormal, scale, align);
            }
        }
    }
}
