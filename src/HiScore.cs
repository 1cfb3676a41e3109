/*
 * Keeps a fixed-length high-score table, seeded with fifteen placeholder entries, that can be
 * ranked, saved to and loaded from a binary stream, and drawn as a three-column list. AddScore
 * inserts a score and reports its row. A caller can pass that row to Draw as lastPos, and that row
 * is tinted with a color that pulses between white and green. Update must be called each frame to
 * advance the pulse.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using System.Collections.Generic;
using System;
using System.IO;


namespace FishHunter
{
    public class HiScore
    {
        public class Position 
        {
            public string Name;
            public int Score;
        }

        private List<Position> list;
        
        private Pulser pulser;

        public HiScore()
        {
            list = new List<Position>();

            for (int i = 0; i < 15; i++)
            {
                Position p = new Position();
                p.Name = "Sharky";
                // The seed scores fall by 700 per row: 10000, 9300, and so on down to 10000 -
                // 14*700 = 200 for the fifteenth entry.
                p.Score = 10000 - i * 700;
                list.Add(p);
            }

            // The pulser alternates between the two added colors and supplies the highlight color
            // for Draw.
            pulser = new Pulser();
            pulser.addColor(Color.WhiteSmoke);
            pulser.addColor(Color.LimeGreen);
            pulser.setSpeed(1.0f);

            pulser.start();
        }

        /// <summary>
        /// The new entry is appended, the list is sorted with CmpPosition, and the last element is
        /// dropped so the length stays the same. The method returns the new entry's index if it
        /// survived, otherwise -1. Contains and IndexOf match by reference, since Position does not
        /// override Equals.
        /// </summary>
        public int AddScore(string name, int _score)
        {
            Position p  = new Position();
            p.Name      = name;
            p.Score     = _score;
            list.Add(p);
            list.Sort(new CmpPosition());

            list.RemoveAt(list.Count - 1);
            if (list.Contains(p))
            {
                return list.IndexOf(p);
            }
            return -1;
        }

        // Load data .. fixed network save crashing bug with try-catch
        public void Load(Stream s) 
        {
            BinaryReader br = new BinaryReader(s);
            try
            {
                // The count is read first. The list only grows to reach it, so the loop then reads
                // one name/score pair for every entry now in the list.
                int cnt = br.ReadInt32();
                while (list.Count < cnt)
                {
                    list.Add(new Position());
                }
                for (int i = 0; i < list.Count; i++)
                {
                    list[i].Name = br.ReadString();
                    list[i].Score = br.ReadInt32();
                }
            }
            catch (System.Exception)
            {

            }
        }

        public void Save(Stream s)
        {
            // Writes the layout Load reads: an Int32 count, then each name as a length-prefixed
            // string followed by an Int32 score.
            BinaryWriter bw = new BinaryWriter(s);
            bw.Write(list.Count);
            for (int i = 0; i < list.Count; i++)
            {
                bw.Write(list[i].Name);
                bw.Write(list[i].Score);
            }
        }


        public void Update(float gt)
        {
            pulser.Update(gt);
        }
         
        public void Draw(ShaderSpriteBatch batch,int lastPos)
        {
            const float scale = 0.5f;
            SpriteFont font = Fonts.MenuFont;
            Color c = Color.WhiteSmoke;
            Color selectedColor = Color.LimeGreen;



            // These are the X positions of the rank, name and score columns. Y starts at 120 and
            // grows by 32 per row, so with 15 rows the last row sits at 120 + 14*32 = 568.
            Vector2[] pos = new Vector2[] 
            {
                new Vector2(300, 120),
                new Vector2(350, 120),
                new Vector2(900,120)
            };
            
            
            batch.BeginFont(true);
            batch.DrawString(font, new Vector2(Config.ScreenCenterX, Config.SafeAreaTop + 32), "Hi-Scores", Color.WhiteSmoke, 1.0f,
                ShaderSpriteBatch.Align.ALIGN_CENTER);
            
            

            for (int i = 0; i < list.Count; i++)
            {
                // Only the row equal to lastPos uses the pulsing color. A value outside
                // 0..Count-1, such as -1 from AddScore, highlights nothing.
                if (i == lastPos)
                {
                    c = pulser.pulserColor;
                }
                else
                {
                    c = Color.WhiteSmoke;
                }
                batch.DrawString(font, pos[0], (i + 1) + ".", c, scale,
                        ShaderSpriteBatch.Align.ALIGN_RIGHT);

                batch.DrawString(font, pos[1], list[i].Name, c, scale,
                        ShaderSpriteBatch.Align.ALIGN_LEFT);
                batch.DrawString(font, pos[2], "" + list[i].Score, c, scale,
                        ShaderSpriteBatch.Align.ALIGN_RIGHT);
                // All three column positions move down together, keeping each row aligned.
                for (int j = 0; j < 3; j++)
                {
                    pos[j].Y += 32;
                }
            }

            batch.End();

            
            
            
           
        } // draw

    }
}
