/*
 * Keeps a per-round score table and a podium screen for up to four players. SetData is called with
 * a round number higher than the last one. It copies the non-null players and works out each one's
 * score for that round by subtracting their stored earlier rounds from the running Stats.Score. It
 * then appends that row to results, pads the player list to four entries and sorts it by
 * descending score. Draw uses the sorted list for the podium and fourth place, and join order for
 * the name column and score grid. Draw reads list[0] to list[3], so SetData must have run at least
 * once.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FishHunter
{
    public class Ranking
    {
        /// <summary>
        /// Orders players by descending Stats.Score and sorts null entries after every player, so
        /// the padding nulls end up at the back of the list.
        /// </summary>
        public class CmpScore : IComparer<Player>
        {
            /// <summary>
            /// With -1, a non-null x against a null y returns -1 and a null x against a non-null y
            /// returns 1, which keeps nulls last in an ascending sort.
            /// </summary>
            private int dir = -1;
            public int Compare(Player x, Player y)
            {
                if (x == null)
                {
                    if (y == null)
                    {
                        return 0;
                    }
                    return -dir;
                }
                else
                {
                    // If x is not null...
                    if (y == null)
                    // ...and y is null, x is greater.
                    {
                        return dir;
                    }
                    // ...and y is greater.
                    else if (x.Stats.Score < y.Stats.Score)
                    {
                        // A lower score returns 1, so x sorts after y: scores 300 and 500 come out
                        // as 500 then 300.
                        return 1;
                    }
                    // ...and y is lesser.
                    else if (x.Stats.Score > y.Stats.Score)
                    {
                        return -1;
                    }
                    // ...and y is equal.
                    else
                    {
                        return 0;
                    }
                }
            }
        }

        /// <summary>
        /// Orders non-null players by descending Stats.Distance, following the same sign convention
        /// as CmpScore's score branch.
        /// </summary>
        public class CmpDistance : IComparer<Player>
        {
            public int Compare(Player x, Player y)
            {
                if (x == null)
                {
                    if (y == null)
                    {
                        return 0;
                    }
                    return -1;
                }
                else
                {
                    // If x is not null...
                    if (y == null)
                    // ...and y is null, x is greater.
                    {
                        return -1;
                    }
                    // ...and y is greater.
                    else if (x.Stats.Distance < y.Stats.Distance)
                    {
                        return 1;
                    }
                    // ...and y is lesser.
                    else if (x.Stats.Distance > y.Stats.Distance)
                    {
                        return -1;
                    }
                    // ...and y is equal.
                    else
                    {
                        return 0;
                    }
                }
            }
        }

        /// <summary>
        /// Orders non-null players by descending Stats.MaxSize, largest first.
        /// </summary>
        public class CmpSize : IComparer<Player>
        {
            public int Compare(Player x, Player y)
            {
                if (x == null)
                {
                    if (y == null)
                    {
                        return 0;
                    }
                    return -1;
                }
                else
                {
                    // If x is not null...
                    if (y == null)
                    // ...and y is null, x is greater.
                    {
                        return -1;
                    }
                    // ...and y is greater.
                    else if (x.Stats.MaxSize < y.Stats.MaxSize)
                    {
                        return 1;
                    }
                    // ...and y is lesser.
                    else if (x.Stats.MaxSize > y.Stats.MaxSize)
                    {
                        return -1;
                    }
                    // ...and y is equal.
                    else
                    {
                        return 0;
                    }
                }
            }
        }

        /// <summary>
        /// Orders non-null players by descending Stats.MaxSpeed, fastest first.
        /// </summary>
        public class CmpSpeed : IComparer<Player>
        {
            public int Compare(Player x, Player y)
            {
                if (x == null)
                {
                    if (y == null)
                    {
                        return 0;
                    }
                    return -1;
                }
                else
                {
                    // If x is not null...
                    if (y == null)
                    // ...and y is null, x is greater.
                    {
                        return -1;
                    }
                    // ...and y is greater.
                    else if (x.Stats.MaxSpeed < y.Stats.MaxSpeed)
                    {
                        return 1;
                    }
                    // ...and y is lesser.
                    else if (x.Stats.MaxSpeed > y.Stats.MaxSpeed)
                    {
                        return -1;
                    }
                    // ...and y is equal.
                    else
                    {
                        return 0;
                    }
                }
            }
        }

        /// <summary>
        /// Orders non-null players by descending Stats.FishEaten, most fish first.
        /// </summary>
        public class CmpFishCount : IComparer<Player>
        {
            public int Compare(Player x, Player y)
            {
                if (x == null)
                {
                    if (y == null)
                    {
                        return 0;
                    }
                    return -1;
                }
                else
                {
                    // If x is not null...
                    if (y == null)
                    // ...and y is null, x is greater.
                    {
                        return -1;
                    }
                    // ...and y is greater.
                    else if (x.Stats.FishEaten < y.Stats.FishEaten)
                    {
                        return 1;
                    }
                    // ...and y is lesser.
                    else if (x.Stats.FishEaten > y.Stats.FishEaten)
                    {
                        return -1;
                    }
                    // ...and y is equal.
                    else
                    {
                        return 0;
                    }
                }
            }
        }

        //Textures
        Texture2D podium;
        /// <summary>
        /// The gold medal also supplies medalOrigin, so silver and bronze are centred using the
        /// gold medal's half-size.
        /// </summary>
        Texture2D medalGold;
        Texture2D medalSilver;
        Texture2D medalBronze;
        Texture2D table;
        /// <summary>
        /// The joined players in join order, filled by index in SetData. It is the ranking's own
        /// array, so the game's player slots stay as they are.
        /// </summary>
        public Player[] players = new Player[4];
        /// <summary>
        /// One array per recorded round, holding each player's score for that round alone, in join
        /// order. Sum and the grid in Draw index it as results[round][player].
        /// </summary>
        List<Player.PlayerStatistics[]> results;
        /// <summary>
        /// The same players sorted by descending score after SetData, padded with nulls to exactly
        /// four entries so that Draw can read indexes 0 to 3.
        /// </summary>
        List<Player> list = new List<Player>();

        //Vectors
        Vector2 medalOrigin;
        /// <summary>
        /// Set in DrawRanking from the first-place picture and used to centre all three podium
        /// pictures.
        /// </summary>
        Vector2 picOrigin;
        /// <summary>
        /// Offsets from the podium position for first, second and third place. The value texts in
        /// DrawRanking use the same x values: 144, 60 and 231.
        /// </summary>
        Vector2 pos1, pos2, pos3;

        /// <summary>
        /// Highest round number passed to SetData so far. It is 0 before the first call and sets
        /// how many round columns Draw labels.
        /// </summary>
        int round;

        public Ranking()
        {
            podium = Config.content.Load<Texture2D>("Podium");
            medalGold = Config.content.Load<Texture2D>("medal_gold");
            medalSilver = Config.content.Load<Texture2D>("medal_silver");
            medalBronze = Config.content.Load<Texture2D>("medal_bronze");
            table = Config.content.Load<Texture2D>("rankingTable");

            // Integer division: a 65-pixel-wide medal gives an origin x of 32.
            medalOrigin = new Vector2(medalGold.Width / 2, medalGold.Height / 2);

            pos1 = new Vector2(144, -28);
            // Works out to (60, -10), and pos3 to (231, 12). Because y grows downwards, second
            // place sits 18 pixels lower than first and third place 40 pixels lower.
            pos2 = new Vector2(144 - 144 + 60, -28 + 18);
            pos3 = new Vector2(144 - 144 + 231, -28 + 40);

            results = new List<Player.PlayerStatistics[]>();

            round = 0;
        }

        /// <summary>
        /// Adds the stored per-round scores of player plIdx for rounds 0 to _to - 1. With rows of
        /// 100 and 150, Sum(2, i) is 250. It assumes index plIdx is the same player in every row.
        /// </summary>
        private int Sum(int _to, int plIdx)
        {
            int sum = 0;
            for (int i = 0; i < _to; i++)
                sum += results[i][plIdx].Score;
            return sum;
        }
        public void SetData(Player[] _players, int _round)
        {
            // A round number no higher than the last one changes nothing, so repeated calls for
            // the same round add no duplicate row.
            if (round < _round)
            {
                round = _round;
                // Null slots are skipped, so players in slots 0 and 2 become indexes 0 and 1 here,
                // in players and in this round's row.
                list = new List<Player>();
                for (int i = 0; i < _players.Length; i++)
                    if (_players[i] != null)
                        list.Add(_players[i]);
                // Only the first list.Count entries of players are written; higher entries keep
                // whatever earlier calls stored there.
                for (int i = 0; i < list.Count; i++)
                    players[i] = list[i];

                Player.PlayerStatistics[] roundResults = new Player.PlayerStatistics[list.Count];
                for (int i = 0; i < list.Count; i++)
                {
                    Player.PlayerStatistics stats = new Player.PlayerStatistics();
                    stats.Score = list[i].Stats.Score;
                    // Stats.Score is treated as a running total. With a total of 250 in round 2
                    // and 100 stored for round 1, this round's row gets 150.
                    if (round > 1)
                        stats.Score -= Sum(round - 1, i);
                    roundResults[i] = stats;
                }
                results.Add(roundResults);


                // Padding happens after the row is stored, so the nulls never reach results;
                // CmpScore then sorts them behind every player.
                while (list.Count < 4)
                {
                    list.Add(null);
                }

                list.Sort(new CmpScore());
            }
        }

        /// <summary>
        /// The podium and fourth place use the sorted list. The name column and score grid use join
        /// order, where entry i of every results row belongs to players[i].
        /// </summary>
        public void Draw(ShaderSpriteBatch batch)
        {
            // Podium for the top three. A missing second or third place passes a null picture and
            // null text, and DrawRanking skips them.
            DrawRanking(
                batch,
                "Score",
                new Vector2(624 - 128, 128),
                list[0] != null ? list[0].playerInstance.Picture : null,
                list[1] != null ? list[1].playerInstance.Picture : null,
                list[2] != null ? list[2].playerInstance.Picture : null,
                list[0] != null ? list[0].Stats.Score.ToString() : null,
                list[1] != null ? list[1].Stats.Score.ToString() : null,
                list[2] != null ? list[2].Stats.Score.ToString() : null
            );
            // When a fourth player exists, that player's picture is drawn beside the podium with
            // the score centred under it.
            if (list[3] != null)
            {
            batch.Begin(SpriteBlendMode.AlphaBlend);
                batch.Draw(
                    list[3].playerInstance.Picture, 
                    new Vector2(830, 154), 
                    Color.White
                );
            batch.End();
            batch.BeginFont();
                batch.DrawString(
                    Fonts.MenuFont,
                    new Vector2(862, 234),
                    list[3].Stats.Score.ToString(),
                    Color.White,
                    0.55f,
                    ShaderSpriteBatch.Align.CENTER | ShaderSpriteBatch.Align.TOP
                );
            batch.End();
            }
            
            batch.Begin(SpriteBlendMode.AlphaBlend);
                batch.Draw(table, Vector2.Zero, Color.White);
            batch.End();

            batch.BeginFont();
            // The list has nulls only after its players, so rows 0 to n-1 get names for n players.
            // Names are right-aligned at x 366, and ready players are shown in lime green.
            for (int i = 0; i < list.Count; i++)
                if (list[i] != null)
                    batch.DrawString(
                        Fonts.MenuFont,
                        new Vector2(366, 375 + 50 * i),
                        players[i].Name,
                        players[i].Ready ? Color.LimeGreen : Color.WhiteSmoke,
                        0.65f,
                        ShaderSpriteBatch.Align.RIGHT | ShaderSpriteBatch.Align.MIDDLE
                    );

            // Column headers 1 to round, spaced 80 pixels apart from x 420, to line up with the
            // score cells below.
            for (int i = 0; i < round; i++)
            {
                batch.DrawString(
                        Fonts.MenuFont,
                        new Vector2(420 + i * 80, 325),
                        (i + 1).ToString(),
                        Color.WhiteSmoke,
                        0.55f,
                        ShaderSpriteBatch.Align.CENTER | ShaderSpriteBatch.Align.MIDDLE
                    );
            }

            // Cell (j, i) holds round j+1 for player i, drawn at x 420 + 80j and y 375 + 50i;
            // player 1 in round 2 lands at (500, 425).
            for (int j = 0; j < results.Count; j++)
            {
                Player.PlayerStatistics[] st = results[j];
                for (int i = 0; i < st.Length; i++)
                {
                    float scale = 0.5f;
                    String score = st[i].Score.ToString();
                    // Scores of five or more characters, such as 12345 or -1000, drop to scale
                    // 0.35 to fit the 80-pixel column.
                    if (score.Length > 4)
                    {
                        scale = 0.35f;
                    }
                    batch.DrawString(
                        Fonts.MenuFont,
                        new Vector2(420 + j * 80, 375 + i * 50),
                        score,
                        Color.WhiteSmoke,
                        scale,
                        ShaderSpriteBatch.Align.CENTER | ShaderSpriteBatch.Align.MIDDLE
                    );
                }
            }

            batch.End();

            // The round caption and number use a shadowed font batch, centred at x 360.
            batch.BeginFont(true);
            batch.DrawString(
                        Fonts.MenuFont,
                        new Vector2(360, 160),
                        "Round",
                        Color.WhiteSmoke,
                        1.0f,
                        ShaderSpriteBatch.Align.CENTER
                    );
            batch.DrawString(
                        Fonts.MenuFont,
                        new Vector2(360, 160) + new Vector2(0, 40),
                        round.ToString(),
                        Color.WhiteSmoke,
                        1.0f,
                        ShaderSpriteBatch.Align.CENTER
                    );
            batch.End();
        }

        /// <summary>
        /// Draws the podium at pos, then each place's picture with its medal centred on pos plus
        /// pos1, pos2 or pos3, and then the caption and values. p1 and val1 are used without a null
        /// check, so first place is required; second and third are optional.
        /// </summary>
        public void DrawRanking(ShaderSpriteBatch batch, string name, Vector2 pos, Texture2D p1, Texture2D p2, Texture2D p3, string val1, string val2, string val3)
        {
            picOrigin = new Vector2(p1.Width / 2, p1.Height / 2);

            batch.Begin(SpriteBlendMode.AlphaBlend);
            batch.Draw(podium, pos, Color.White);
            // The source rectangle is Width by Width, so only the top square of the picture or
            // medal is drawn. Pictures are scaled to 0.7 and medals stay at full size on the same
            // centre point.
            batch.Draw(p1, pos + pos1, new Rectangle(0, 0, p1.Width, p1.Width), Color.White, 0.0f, picOrigin, 0.7f, SpriteEffects.None, 0);
            batch.Draw(medalGold, pos + pos1, new Rectangle(0, 0, medalGold.Width, medalGold.Width), Color.White, 0.0f, medalOrigin, 1.0f, SpriteEffects.None, 0);

            if (p2 != null)
            {
                batch.Draw(p2, pos + pos2, new Rectangle(0, 0, p2.Width, p2.Width), Color.White, 0.0f, picOrigin, 0.7f, SpriteEffects.None, 0);
                batch.Draw(medalSilver, pos + pos2, new Rectangle(0, 0, medalSilver.Width, medalSilver.Width), Color.White, 0.0f, medalOrigin, 1.0f, SpriteEffects.None, 0);

            }
            if (p3 != null)
            {
                batch.Draw(p3, pos + pos3, new Rectangle(0, 0, p3.Width, p3.Width), Color.White, 0.0f, picOrigin, 0.7f, SpriteEffects.None, 0);
                batch.Draw(medalBronze, pos + pos3, new Rectangle(0, 0, medalBronze.Width, medalBronze.Width), Color.White, 0.0f, medalOrigin, 1.0f, SpriteEffects.None, 0);
            }
            batch.End();

            batch.BeginFont(true);
            // The caption sits at y 100 under the podium; the values below at y 135 use the place
            // x offsets 144, 60 and 231.
            batch.DrawString(
                Fonts.MenuFont,
                pos + new Vector2(144, 100),
                name,
                Color.WhiteSmoke,
                0.55f,
                ShaderSpriteBatch.Align.CENTER | ShaderSpriteBatch.Align.TOP
            );
            batch.DrawString(
                Fonts.MenuFont,
                pos + new Vector2(144, 135),
                val1,
                Color.WhiteSmoke,
                0.55f,
                ShaderSpriteBatch.Align.CENTER | ShaderSpriteBatch.Align.TOP
            );
            if (val2 != null)
            {
                batch.DrawString(
                    Fonts.MenuFont,
                    pos + new Vector2(60, 135),
                    val2,
                    Color.WhiteSmoke,
                    0.55f,
                    ShaderSpriteBatch.Align.CENTER | ShaderSpriteBatch.Align.TOP
                );
            }
            if (val3 != null)
            {
                batch.DrawString(
                    Fonts.MenuFont,
                    pos + new Vector2(231, 135),
                    val3,
                    Color.WhiteSmoke,
                    0.55f,
                    ShaderSpriteBatch.Align.CENTER | ShaderSpriteBatch.Align.TOP
                );
            }
            batch.End();
        }
    }
}
