/*
 * Loads songs and sound effects through two ContentManager instances and plays them by short name.
 * Songs go through the static MediaPlayer one at a time, and each sound effect gets a
 * SoundEffectInstancePool whose slots are handed out in turn. LoadSong or LoadSoundPack must
 * register a name before PlaySong or PlaySound use it; an unknown name throws ArgumentException.
 * Pause state is kept in two flags separate from the component's Enabled flag. While the component
 * is disabled, song pause and resume only change the flag, and a newly started song is paused at
 * once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;

namespace FishHunter
{
    public class AudioManager : GameComponent
    {
        /// <summary>
        /// Two managers let sounds and music be unloaded independently, because Unload on one
        /// leaves the other's assets loaded.
        /// </summary>
        ContentManager _contentSound;
        ContentManager _contentMusic;

        /// <summary>
        /// _sounds and _soundsInstances are filled and cleared together under the same key, and
        /// PlaySound looks a name up in both.
        /// </summary>
        Dictionary<string, Song> _songs = new Dictionary<string, Song>();
        Dictionary<string, SoundEffect> _sounds = new Dictionary<string, SoundEffect>();
        Dictionary<string, SoundEffectInstancePool> _soundsInstances = new Dictionary<string, SoundEffectInstancePool>();

        /// <summary>
        /// _currentSong holds the Song last started and CurrentSong holds its name. StopSong clears
        /// only the name, so PauseSong and ResumeSong still see _currentSong afterwards.
        /// </summary>
        Song _currentSong;
        FadeEffect _fadeSong;
        bool _isPausedMusic;
        bool _isPausedSound;
        /// <summary>
        /// LoadSoundPack compares against this to skip reloading the same pack. It starts at the
        /// enum's default value.
        /// </summary>
        Config.Sound_Packs currentSoundPack;

        public AudioManager(Game game)
            : base(game)
        {
            // Using the same folder for both sound and music by default
            _contentSound = new ContentManager(game.Content.ServiceProvider, game.Content.RootDirectory);
            _contentMusic = new ContentManager(game.Content.ServiceProvider, game.Content.RootDirectory);
        }

        /// <summary>
        /// Each manager gets its own root, so the paths given to LoadSong and LoadSound are
        /// relative to these folders.
        /// </summary>
        public AudioManager(Game game, string contentFolderSound, string contentFolderMusic)
            : base(game)
        {
            _contentSound = new ContentManager(game.Content.ServiceProvider, contentFolderSound);
            _contentMusic = new ContentManager(game.Content.ServiceProvider, contentFolderMusic);
        }

        public string CurrentSong { get; private set; }

        /// <summary>
        /// Sets the volume of the MediaPlayer. Expects a value between [0, 1].
        /// </summary>
        public float MusicVolume
        {
            // The value is clamped before assignment: 1.5 stores 1 and -0.2 stores 0.
            set { MediaPlayer.Volume = MathHelper.Clamp(value, 0.0f, 1.0f); }
            get { return MediaPlayer.Volume; }
        }

        /// <summary>
        /// Sets the master volume of the SoundEffect player. Expects a value between [0, 1].
        /// </summary>
        public float SoundVolume
        {
            // MasterVolume is static, so this scales every SoundEffect in the game, not only the
            // ones played through this class.
            set { SoundEffect.MasterVolume = MathHelper.Clamp(value, 0.0f, 1.0f); }
            get { return SoundEffect.MasterVolume; }
        }

        void LoadSong(string songName)
        {
            // The name doubles as the content path.
            LoadSong(songName, songName);
        }

        /// <summary>
        /// A repeated name returns before loading, so a second call with a different path keeps the
        /// first song.
        /// </summary>
        void LoadSong(string songName, string songPath)
        {
            // Only add a song once.
            if (_songs.ContainsKey(songName))
                return;

            _songs.Add(songName, _contentMusic.Load<Song>(songPath));
        }

        void LoadSound(string soundName)
        {
            LoadSound(soundName, soundName);
        }

        void LoadSound(string soundName, string soundPath)
        {
            // Pools default to 16 slots here.
            LoadSound(soundName, soundPath, 16);
        }

        /// <summary>
        /// Only _sounds is checked for duplicates. The pool is added in the same step, so both
        /// dictionaries gain the name together.
        /// </summary>
        void LoadSound(string soundName, string soundPath, int poolSize)
        {
            // Only add a sound once.
            if (_sounds.ContainsKey(soundName))
                return;

            _sounds.Add(soundName, _contentSound.Load<SoundEffect>(soundPath));
            _soundsInstances.Add(soundName, new SoundEffectInstancePool(poolSize));
        }

        /// <summary>
        /// Unload disposes the loaded SoundEffects. Clearing both dictionaries afterwards means
        /// PlaySound throws for these names instead of reaching disposed assets.
        /// </summary>
        public void UnloadContentSound()
        {
            _contentSound.Unload();
            _sounds.Clear();
            _soundsInstances.Clear();
        }

        /// <summary>
        /// Playback is stopped before the songs are unloaded. Resetting both song fields means the
        /// next PlaySong call starts its song anew, whatever the name.
        /// </summary>
        public void UnloadContentMusic()
        {
            MediaPlayer.Stop();
            _contentMusic.Unload();
            _songs.Clear();
            _currentSong = null;
            CurrentSong = null;
        }

        /// <summary>
        /// Plays a song played once.
        /// </summary>
        public void PlaySong(string songName)
        {
            PlaySong(songName, false);
        }

        /// <summary>
        /// Plays a song.
        /// </summary>
        public void PlaySong(string songName, bool loop)
        {
            // Asking for the name that is already current does nothing, even when a different loop
            // setting is given.
            if (CurrentSong != songName)
            {
                if (_currentSong != null)
                    MediaPlayer.Stop();

                // TryGetValue leaves _currentSong null on a miss, and the previous song was
                // already stopped, so an unknown name throws with no song set and no name current.
                CurrentSong = null;
                if (!_songs.TryGetValue(songName, out _currentSong))
                    throw new ArgumentException(string.Format("Song '{0}' not found", songName));

                CurrentSong = songName;
                _isPausedMusic = false;

                // Repeat is set before Play so the new song uses the requested loop mode.
                MediaPlayer.IsRepeating = loop;
                MediaPlayer.Play(_currentSong);

                // When the component is disabled, the song starts and is paused at once.
                // _isPausedMusic stays false, so a later ResumeSong does nothing for this pause.
                if (!Enabled)
                    MediaPlayer.Pause();
            }
        }

        public void PauseSong()
        {
            // The flag makes repeated calls do nothing. While disabled, only the flag changes and
            // MediaPlayer is not touched.
            if (_currentSong != null && !_isPausedMusic)
            {
                if (Enabled)
                    MediaPlayer.Pause();

                _isPausedMusic = true;
            }
        }

        public void ResumeSong()
        {
            // This resumes only after a matching PauseSong. While disabled, the flag clears but
            // MediaPlayer is not resumed.
            if (_currentSong != null && _isPausedMusic)
            {
                if (Enabled)
                    MediaPlayer.Resume();

                _isPausedMusic = false;
            }
        }

        public void StopSong()
        {
            // Only calls Stop when MediaPlayer is actually playing or paused; clearing the flag
            // keeps ResumeSong from resuming a stopped song. No song is current afterwards, so
            // PlaySong can start it again.
            if (_currentSong != null && MediaPlayer.State != MediaState.Stopped)
            {
                MediaPlayer.Stop();
                _isPausedMusic = false;
            }
            CurrentSong = null;
        }

        /// <summary>
        /// This only stores the fade; its start volume is read from MediaPlayer now, and a new call
        /// replaces any fade in progress. Requiring a positive duration keeps FadeEffect.GetVolume
        /// from dividing by zero ticks.
        /// </summary>
        public void FadeSong(float targetVolume, TimeSpan duration)
        {
            if (duration <= TimeSpan.Zero)
                throw new ArgumentException("Duration must be a positive value");

            _fadeSong = new FadeEffect(MediaPlayer.Volume, targetVolume, duration);
        }

        public SoundEffectInstance PlaySound(string soundName)
        {
            // The shorthand overloads fill in full volume, no pitch shift, centre pan and no loop,
            // and pass soundIndex as -1.
            return PlaySound(soundName, 1.0f, 0.0f, 0.0f, false, -1);
        }

        public SoundEffectInstance PlaySound(string soundName, float volume)
        {
            return PlaySound(soundName, volume, 0.0f, 0.0f, false, -1);
        }

        public SoundEffectInstance PlaySound(string soundName, float volume, float pitch)
        {
            return PlaySound(soundName, volume, pitch, 0.0f, false, -1);
        }

        public SoundEffectInstance PlaySound(string soundName, float volume, bool loop)
        {
            return PlaySound(soundName, volume, 0.0f, 0.0f, loop, -1);
        }

        /// <summary>
        /// Each call looks only at the slot under the pool's cursor. A null or stopped slot is
        /// created if needed, given this call's settings and played, and the cursor advances. A
        /// slot that is still playing is returned as is, with nothing started and the cursor left
        /// in place.
        /// </summary>
        public SoundEffectInstance PlaySound(string soundName, float volume, float pitch, float pan , bool loop, int soundIndex)
        {
            SoundEffect sound;

            if (!_sounds.TryGetValue(soundName, out sound))
                throw new ArgumentException(string.Format("Sound '{0}' not found", soundName));

            SoundEffectInstancePool sounds;

            if (!_soundsInstances.TryGetValue(soundName, out sounds))
                throw new ArgumentException(string.Format("Sound Effect Instance Pool '{0}' not found", soundName));
            try
            {
                var sei = sounds.sei;
                var i = sounds.index;

                if (sei[i] == null || sei[i].State == SoundState.Stopped)
                {
                    // A reused slot takes this call's volume, pitch, pan and loop.
                    if (sei[i] == null)
                    {
                        sei[i] = sound.CreateInstance();
                    }
                    sei[i].Volume = volume;
                    sei[i].Pitch = pitch;
                    sei[i].Pan = pan;
                    sei[i].IsLooped = loop;

                    sei[i].Play();
                    // The cursor wraps to 0. With three slots and index 2, playing slot 2 moves
                    // index to 3, which resets to 0.
                    sounds.index++;
                    if (sounds.index >= sounds.sei.Count()) { sounds.index = 0; }
                }

                // The slot is returned even when it was busy, so the caller may receive an
                // instance that an earlier call started.
                return sei[i];

            }
            catch (InstancePlayLimitException)
            {
            }

            // This is reached only when Play hit XNA's playing-instance limit and threw
            // InstancePlayLimitException, so callers must handle a null result.
            return null;
        }

        /// <summary>
        /// Pause is called on every created instance in every pool, stopped ones included. The flag
        /// blocks a second pass until ResumeSound runs.
        /// </summary>
        public void PauseSound()
        {
            if (_isPausedSound) return;

            foreach (string soundName in _soundsInstances.Keys)
            {
                var sei = _soundsInstances[soundName].sei;
                for(int i = 0; i < sei.Length; i++)
                {
                    if (sei[i] != null)
                    {
                        sei[i].Pause();
                    }
                }

                // The flag is set inside the loop, so with no pools loaded it stays false.
                _isPausedSound = true;
            }
        }

        public void ResumeSound()
        {
            // This does nothing unless PauseSound set the flag since the last resume.
            if (!_isPausedSound) return;

            
            foreach (string soundName in _soundsInstances.Keys)
            {
                var sei = _soundsInstances[soundName].sei;
                for (int i = 0; i < sei.Length; i++)
                {
                    if (sei[i] != null && sei[i].State == SoundState.Paused)
                    {
                        sei[i].Resume();
                    }
                }
            }

            // Only paused instances resume; ones that had stopped before the pause stay stopped.
            _isPausedSound = false;
        }

        public void Pause()
        {
            // The song is paused first, then the sounds. Each half is guarded by its own flag, so
            // repeating the call changes nothing.
            PauseSong();
            PauseSound();
        }

        public void Resume()
        {
            ResumeSong();
            ResumeSound();
        }

        /// <summary>
        /// Handles the song fadein/fadeout effect
        /// </summary>
        class FadeEffect
        {
            /// <summary>
            /// IsFading starts true, and nothing in this class clears it.
            /// </summary>
            public bool IsFading = true;
            public float SourceVolume;
            public float TargetVolume;

            TimeSpan _time;
            TimeSpan _duration;

            public FadeEffect(float sourceVolume, float targetVolume, TimeSpan duration)
            {
                IsFading = true;
                SourceVolume = sourceVolume;
                TargetVolume = targetVolume;
                _time = TimeSpan.Zero;
                _duration = duration;
            }

            /// <summary>
            /// Elapsed time accumulates, and the method returns true once the total reaches the
            /// duration. The total is clamped there so GetVolume ends exactly at TargetVolume.
            /// </summary>
            public bool Update(TimeSpan time)
            {
                _time += time;

                if (_time >= _duration)
                {
                    _time = _duration;
                    return true;
                }

                return false;
            }

            public float GetVolume()
            {
                // The volume is a linear blend by the elapsed fraction. Fading from 1 to 0 over 2
                // s, after 0.5 s the fraction is 0.25 and the volume is 0.75.
                return MathHelper.Lerp(SourceVolume, TargetVolume, (float)_time.Ticks / _duration.Ticks);
            }
        }

        /// <summary>
        /// Loads song stored in the music/ folder
        /// </summary>
        public void LoadSong(string songName, bool playLooped)
        {
            // All music is unloaded first, so only this song stays loaded, read from the music/
            // subfolder of the music root. With playLooped false the song is loaded but nothing
            // plays, and CurrentSong is left null.
            if (CurrentSong != songName)
            {
                UnloadContentMusic();
                LoadSong(songName, "music/" + songName);
                if (playLooped) PlaySong(songName, true);
            }
        }

        public void LoadSoundPack(Config.Sound_Packs soundPack)
        {
            // Asking for the current pack again returns without reloading.
            if (currentSoundPack == soundPack) return;

            // Every pack change starts from empty dictionaries. Switching to Off therefore leaves
            // no sounds, and later PlaySound calls throw ArgumentException.
            UnloadContentSound();

            if (soundPack == Config.Sound_Packs.Default)
            {
                // The first argument is the key PlaySound expects and can differ from the file
                // name. Several keys share one asset, as join and MenuMoveItem both use sfx/Join,
                // and each key still gets its own pool. The third argument is the pool size;
                // entries without it use 16.
                LoadSound("eat1", "sfx/eat1", 3);
                LoadSound("eat2", "sfx/eat2", 3);
                LoadSound("eat3", "sfx/eat3", 3);
                LoadSound("eat4", "sfx/eat4", 3);
                LoadSound("eat5", "sfx/eat5", 3);
                LoadSound("eat6", "sfx/eat6", 3);
                LoadSound("eat7", "sfx/eat7", 3);
                LoadSound("eat8", "sfx/eat8", 3);
                LoadSound("turn", "sfx/splash", 4);
                LoadSound("turn2", "sfx/splash2", 4);
                LoadSound("mniam", "sfx/mniammniam", 1);
                LoadSound("playerdeath", "sfx/zojoj2", 1);
                LoadSound("underwater", "sfx/underwater_slow");
                LoadSound("fart", "sfx/fart");
                LoadSound("join", "sfx/Join");
                LoadSound("p2pkill", "sfx/ply2plykill");
                LoadSound("levelup", "sfx/levelup");
                LoadSound("unlock", "sfx/unlock");
                LoadSound("spawn", "sfx/spawn");
                LoadSound("dnaeat", "sfx/dnaeat");
                LoadSound("grow", "sfx/grow");
                LoadSound("bubbleeat", "sfx/join");
                LoadSound("MenuMoveItem", "sfx/Join");
                LoadSound("MenuSelectItem", "sfx/menuselect");
                LoadSound("incoming", "sfx/bulbul");
				LoadSound("auc", "sfx/auc");
                LoadSound("logo", "sfx/LogoSound5");
            }
            else if (soundPack == Config.Sound_Packs.Off)
            {
                UnloadContentSound();
            }
            else
                throw new InvalidOperationException(String.Format("Unknown '{0}' sound pack", soundPack.ToString()));

            // The pack is recorded only after loading finished without throwing. An unknown pack
            // therefore keeps the old value even though its sounds were already unloaded.
            currentSoundPack = soundPack;
        }
    }
}
