/*
 * Tests co-op and death match with two players by putting a ScriptedPad in place of
 * GameObjectPool.ctrl, so each pad's buttons can be set frame by frame. Join opens the mode,
 * installs the script both in the pool and in the match's own ctrl field, joins pads One and
 * Three, and waits until both players are spawned and can be hurt. Join stores the pads and the
 * match in fields that Press and Leave rely on, so it has to run first. Leave puts the controller
 * saved at the start of each test back in both places. HitBigFish sets a shark on a player until
 * the player's lives or level change, then empties the fish pool.
 */
using System;
using System.Collections.Generic;
using FishHunter;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace FishHunter.Tests
{
    [Collection("Game")]
    public class MultiplayerTests
    {
        private readonly GameFixture game;
        /// <summary>
        /// Set by Join and used by Press and Leave, so they are valid only after Join.
        /// </summary>
        private ScriptedPad pads;
        private StatePlayDeathMatch match;

        public MultiplayerTests(GameFixture fixture)
        {
            game = fixture;
        }

        /// <summary>
        /// Opens the mode from the menu (of the full version) with scripted pads in
        /// GameObjectPool.ctrl's place, joins pads One and Three with A and waits out the countdown
        /// and the spawn blink. Returns the two players.
        /// </summary>
        private Player[] Join(int menuItem, GAME_STATES mode)
        {
            game.GoTo(GAME_STATES.MENU);
            game.ChooseMenuItem(menuItem);
            game.StepUntil(() => game.States.CurrentState == mode);
            match = game.State<StatePlayDeathMatch>(mode);
            pads = new ScriptedPad();
            GameObjectPool.ctrl = pads;
            // The round's ranking reads the pad the state took when it was built.
            GameFixture.Set(match, "ctrl", pads);

            // Joining pads One and Three fills slots 0 and 2 and leaves slot 1 empty, which shows
            // that slots follow the pad index.
            Press(PlayerIndex.One, PlayerIndex.Three);
            Player[] slots = GameFixture.Get<Player[]>(match, "player");
            Assert.Null(slots[1]);
            Player[] players = { slots[0], slots[2] };
            Assert.True(players[0].Active && players[1].Active);
            // Thirty frames in, the countdown is still running; then the test waits for the start.
            game.StepWith(30);
            Assert.False(GameFixture.Get<bool>(match, "gameStarted"));
            game.StepUntil(() => GameFixture.Get<bool>(match, "gameStarted"));
            // One more frame after the start is enough for both players to spawn.
            game.StepWith(1);
            Assert.True(players[0].IsSpawned && players[1].IsSpawned);
            // Spawn invulnerability has to end before the players can eat or be eaten.
            while (players[0].Invulnerable || players[1].Invulnerable)
            {
                game.StepWith(1);
            }
            return players;
        }

        /// <summary>
        /// A is held for one frame and released for one, so code that reacts to a new press sees
        /// one press per pad. Pads passed together press in the same frame.
        /// </summary>
        private void Press(params PlayerIndex[] who)
        {
            foreach (PlayerIndex pad in who)
            {
                pads.Set(pad, Buttons.A);
            }
            // Set with no buttons clears the pad, so the second step is a release.
            game.StepWith(1);
            foreach (PlayerIndex pad in who)
            {
                pads.Set(pad);
            }
            game.StepWith(1);
        }

        /// <summary>
        /// Both references have to be restored, or later tests would keep reading the script.
        /// </summary>
        private void Leave(Controller original)
        {
            GameObjectPool.ctrl = original;
            GameFixture.Set(match, "ctrl", original);
            game.GoTo(GAME_STATES.MENU);
        }

        /// <summary>
        /// Puts a big fish on the player until it hits it.
        /// </summary>
        private void HitBigFish(Player player)
        {
            // A shark touching an invulnerable player would change nothing and the loop below
            // would run out.
            while (player.Invulnerable)
            {
                game.StepWith(1);
            }
            Fish shark = GameFixture.Place(FishSprites.SpeciesType.SHARK, 1.2f, player.Position + new Vector2(4, 3));
            int lives = player.LivesCount;
            int level = player.GetLevel;
            // The loop stops on the first frame where lives or level differ from the start, or
            // after ten frames.
            for (int i = 0; i < 10 && player.LivesCount == lives && player.GetLevel == level; i++)
            {
                game.StepWith(1, shark);
            }
            // Clearing the pool keeps the shark from hitting the player again after a respawn.
            GameObjectPool.fishPool.Clear();
        }

        [Fact]
        public void CoopPlayersJoinDoNotEatEachOtherAndAllReadyStartsTheNextRound()
        {
            Controller original = GameObjectPool.ctrl;
            game.RunInTrial(false, () =>
            {
                Player[] players = Join(2, GAME_STATES.COOPMODE);
                // The fish are placed far off screen at (-500, 0), so only the two Feed calls
                // count; two meals take a player from level 1 to 2.
                players[0].Feed(GameFixture.Place(FishSprites.SpeciesType.NORMAL, 0.2f, new Vector2(-500, 0)), 1, true);
                players[0].Feed(GameFixture.Place(FishSprites.SpeciesType.NORMAL, 0.2f, new Vector2(-500, 0)), 1, true);
                Assert.Equal(2, players[0].GetLevel);
                // The level 2 player overlaps the level 1 player for five frames, and in co-op
                // neither dies.
                players[1].Position = players[0].Position + new Vector2(6, 4);
                game.StepWith(5);
                Assert.False(players[0].isDeath || players[1].isDeath);

                // One death leaves the co-op player with no lives, and one frame later the round
                // ranking is showing.
                HitBigFish(players[1]);
                Assert.True(players[1].isDeath);
                Assert.Equal(0, players[1].LivesCount);
                game.StepWith(1);
                Assert.True(GameFixture.Get<bool>(match, "gameRanking"));

                // The ranking waits for every joined pad. Pad One alone leaves it up; Three's
                // press ends it and starts round 2.
                Press(PlayerIndex.One);
                Assert.True(GameFixture.Get<bool>(match, "gameRanking"));
                Press(PlayerIndex.Three);
                Assert.False(GameFixture.Get<bool>(match, "gameRanking"));
                Assert.Equal(2, GameFixture.Get<int>(match, "Round"));
                Leave(original);
            });
        }

        [Fact]
        public void DeathMatchScoresKillsAndDeathsOverThreeLivesForTenRounds()
        {
            Controller original = GameObjectPool.ctrl;
            game.RunInTrial(false, () =>
            {
                Player[] players = Join(3, GAME_STATES.DEATH_MATCH);
                Player hunter = players[0], prey = players[1];
                Assert.Equal(3, prey.LivesCount);
                // Feed's last argument is false here and true in co-op.
                hunter.Feed(GameFixture.Place(FishSprites.SpeciesType.NORMAL, 0.2f, new Vector2(-500, 0)), 1, false);
                hunter.Feed(GameFixture.Place(FishSprites.SpeciesType.NORMAL, 0.2f, new Vector2(-500, 0)), 1, false);
                Assert.Equal(2, hunter.GetLevel);
                int score = hunter.Score;

                // The level 2 hunter overlaps the level 1 prey. Eating it is worth 20 points and
                // costs the prey one of its three lives.
                prey.Position = hunter.Position + new Vector2(6, 4);
                for (int i = 0; i < 10 && !prey.isDeath; i++)
                {
                    game.StepWith(1);
                }
                Assert.Equal(score + 20, hunter.Score);
                Assert.Equal(2, prey.LivesCount);

                // Respawned at level 1, the next big fish is its death: 5 for the hunter.
                game.StepWith(2);
                Assert.True(prey.IsSpawned);
                HitBigFish(prey);
                Assert.Equal(1, prey.LivesCount);
                Assert.Equal(score + 25, hunter.Score);

                game.StepWith(2);
                HitBigFish(prey);
                // The third death uses up the prey's last life and brings up the ranking.
                Assert.Equal(0, prey.LivesCount);
                game.StepWith(2);
                Assert.True(GameFixture.Get<bool>(match, "gameRanking"));

                // As if this were the tenth round's ranking.
                GameFixture.Set(match, "Round", 10);
                // The ranking keeps its own round counter, so both counters are set to 10.
                GameFixture.Set(GameFixture.Get<Ranking>(match, "ranking"), "round", 10);
                // After the tenth round, both pads pressing A leaves the ranking up and the round
                // stays at 10.
                Press(PlayerIndex.One, PlayerIndex.Three);
                Assert.True(GameFixture.Get<bool>(match, "gameRanking"));
                Assert.Equal(10, GameFixture.Get<int>(match, "Round"));
                Leave(original);
            });
        }

        [Fact]
        public void SizeDotsCountOpponentsOfALowerLevelOrOfALowerSpeciesAtTheSameLevel()
        {
            Controller original = GameObjectPool.ctrl;
            game.RunInTrial(false, () =>
            {
                Player[] players = Join(3, GAME_STATES.DEATH_MATCH);
                Player big = players[0], small = players[1];
                // The species are saved so they can be restored, because the players outlive this
                // test.
                FishSprites.SpeciesType bigType = big.playerFish.type, smallType = small.playerFish.type;
                // At the same level 1, NORMAL2 counts the NORMAL opponent as smaller, so the
                // bigger player shows one dot.
                big.playerFish.type = FishSprites.SpeciesType.NORMAL2;
                small.playerFish.type = FishSprites.SpeciesType.NORMAL;
                game.StepWith(1);
                Assert.Equal(1, GameFixture.Get<int>(big, "sizeMarkers"));

                // Two meals put the NORMAL player at level 2, which outranks the species
                // difference: the dots move from big to small.
                small.Feed(GameFixture.Place(FishSprites.SpeciesType.NORMAL, 0.2f, new Vector2(-500, 0)), 1, false);
                small.Feed(GameFixture.Place(FishSprites.SpeciesType.NORMAL, 0.2f, new Vector2(-500, 0)), 1, false);
                game.StepWith(1);
                Assert.Equal(0, GameFixture.Get<int>(big, "sizeMarkers"));
                Assert.Equal(1, GameFixture.Get<int>(small, "sizeMarkers"));
                List<Player> byLevel = new List<Player> { null, small, big };
                byLevel.Sort(new CmpPlayerSize());
                // Worked case: small (level 2) sorts before big (level 1), and null sorts last, so
                // the comparer orders largest first.
                Assert.Equal(new[] { small, big, null }, byLevel);
                big.playerFish.type = bigType;
                small.playerFish.type = smallType;
                Leave(original);
            });
        }
    }
}
