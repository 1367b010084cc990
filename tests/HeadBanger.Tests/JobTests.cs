/*
 * Drives the shared, running game through whole player journeys. Each test asks the driver for a
 * screen, sends keys or virtual-pad buttons, and reads the game's statics and private fields on
 * the game's thread through Invoke. All tests of the Game collection share one GameDriver and so
 * one HeadBangerGame. The constructor therefore restarts the game when an earlier test ended its
 * loop, and resets the settings and storage choice a test may have changed. Timing checks run on
 * stopwatches on the test thread with wide ranges, since frames run at the game's own pace.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Xunit;

namespace HeadBanger.Tests
{
    /// <summary>
    /// One test for each job of shared/JOBS.md, driving the running game with the keys and pad a
    /// player uses (A 4, B 3, X 2, Y 1, Back F1, Start F2).
    /// </summary>
    [Collection("Game")]
    public class JobTests
    {
        private static readonly TimeSpan Second = TimeSpan.FromSeconds(1);
        private readonly GameDriver _game;

        public JobTests(GameDriver game)
        {
            _game = game;
            // Start does nothing while the game runs, but tests that quit it (Return to Arcade,
            // Back with Start) leave it stopped, and this builds a new game for the next test.
            _game.Start();
            // Done on the game thread so the statics don't change in the middle of a frame; a null
            // StorageDevice means no storage has been chosen yet, which the pad-profile test
            // relies on.
            _game.Invoke(() =>
            {
                HeadBangerGame.Settings = new Settings();
                HeadBangerGame.StorageDevice = null;
            });
        }

        [Fact]
        public void StartShowsTheLogoUntilItsCueEndsThenTheTitle()
        {
            GSLogoScreen logo = _game.GoTo<GSLogoScreen>(GameState.Quabelor);
            // The logo's cue must already be playing when the screen first shows.
            Assert.True(_game.Invoke(() => GameDriver.Field<Cue>(logo, "_cue").IsPlaying));
            // _colorValue reaching 255 is taken as the logo being fully shown; the stopwatch
            // starts from there.
            Assert.True(_game.WaitUntil(() => GameDriver.Field<int>(logo, "_colorValue") == 255, 5 * Second));
            Stopwatch shown = Stopwatch.StartNew();
            _game.WaitFor<TitleScreen>(10 * Second);
            Assert.InRange(shown.Elapsed.TotalSeconds, 2, 6);
            // Both back-buffer sizes are read together on the game thread as one Point, so a
            // single assert compares them.
            Assert.Equal(new Point(1280, 720), _game.Invoke(() => new Point(
                _game.Game.GraphicsDevice.PresentationParameters.BackBufferWidth,
                _game.Game.GraphicsDevice.PresentationParameters.BackBufferHeight)));
            Assert.Equal(new Settings().FullScreen, _game.Invoke(() => HeadBangerGame.Graphics.IsFullScreen));

            _game.GoTo<GSLogoScreen>(GameState.Quabelor);
            // Second pass: A (D4) must skip the logo well before it would end by itself, within
            // one second.
            _game.Press(Keys.D4);
            _game.WaitFor<TitleScreen>(Second);
        }

        [Fact]
        public void TitleMenuMovesTheArrowAndPicksTheEntry()
        {
            TitleScreen title = _game.GoTo<TitleScreen>(GameState.Title);
            _game.Press(Keys.D2);
            // X alone must not start the title menu; only Start, pressed next, sets _started.
            Assert.False(_game.Invoke(() => GameDriver.Field<bool>(title, "_started")));
            _game.Press(Keys.F2);
            Assert.True(_game.Invoke(() => GameDriver.Field<bool>(title, "_started")));
            _game.Press(Keys.Down);
            _game.Press(Keys.Down);
            _game.Press(Keys.Up);
            // _selection is read as object and converted, so the check holds whatever integral
            // type it has; Down, Down, Up leaves entry 1.
            Assert.Equal(1, _game.Invoke(() => Convert.ToInt32(GameDriver.Field<object>(title, "_selection"))));
            _game.Press(Keys.D4);
            _game.WaitFor<OptionsScreen>(Second);

            title = _game.GoTo<TitleScreen>(GameState.Title);
            // This time A opens the menu, and four Downs reach the entry that must end the game's
            // loop when Start picks it.
            _game.Press(Keys.D4);
            _game.Press(Keys.Down);
            _game.Press(Keys.Down);
            _game.Press(Keys.Down);
            _game.Press(Keys.Down);
            _game.Press(Keys.F2);
            // Exited waits on the driver's event, which is set once Game.Run returns.
            Assert.True(_game.Exited(5 * Second), "Return to Arcade did not quit");
        }

        [Fact]
        public void BackAndStartTogetherQuitFromAnyScreen()
        {
            _game.GoTo<CreditsScreen>(GameState.Credits);
            // Both keys stay held with no release; the game must quit while they are down.
            _game.Hold(Keys.F1, Keys.F2);
            Assert.True(_game.Exited(5 * Second));
        }

        [Fact]
        public void OptionsFlipRumbleAndGuitarModeAndSaveThemOnLeaving()
        {
            // A device must be chosen for leaving Options to save anything.
            _game.Invoke(() => HeadBangerGame.StorageDevice = new StorageDevice());
            _game.GoTo<OptionsScreen>(GameState.Options);
            // Right on the first row and Left on the second flip the two options, then Down and A
            // leave the screen.
            _game.Press(Keys.Right);
            _game.Press(Keys.Down);
            _game.Press(Keys.Left);
            _game.Press(Keys.Down);
            _game.Press(Keys.D4);
            _game.WaitFor<TitleScreen>(Second);
            // A new StorageDevice opens the same folder under the driver's data folder, so this
            // reads the file the game just wrote.
            Settings saved = new Settings().Load(new StorageDevice(), "settings.xml");
            Assert.False(saved.Rumble);
            Assert.True(saved.GuitarMode);

            _game.GoTo<OptionsScreen>(GameState.Options);
            // A then B leave again, and this time the saved file must hold Rumble on.
            _game.Press(Keys.D4);
            _game.Press(Keys.D3);
            _game.WaitFor<TitleScreen>(Second);
            Assert.True(new Settings().Load(new StorageDevice(), "settings.xml").Rumble);
        }

        [Fact]
        public void ThePadsProfileChoosesStorageOnceAndTheTitleReadsItsSettings()
        {
            // Saved before the pad attaches, so the game can only get these values from this file
            // once storage is chosen.
            new Settings { GuitarMode = true, Rumble = false }.Save(new StorageDevice(), "settings.xml");
            AttachPad();
            _game.GoTo<TitleScreen>(GameState.Title);
            // Start on the pad, not the keyboard, must make the game choose storage for the pad's
            // profile and load its settings.
            _game.Press(SdlInput.PadButton.Start);
            Assert.True(_game.WaitUntil(() => HeadBangerGame.StorageDevice != null, Second), "no storage was chosen");
            Assert.True(_game.Invoke(() => HeadBangerGame.Settings.GuitarMode && !HeadBangerGame.Settings.Rumble));

            StorageDevice device = _game.Invoke(() => HeadBangerGame.StorageDevice);
            _game.GoTo<TitleScreen>(GameState.Title);
            // Picking Start again must keep the very same device object; five frames give any
            // second choice time to happen.
            _game.Press(SdlInput.PadButton.Start);
            _game.WaitFrames(5);
            Assert.Same(device, _game.Invoke(() => HeadBangerGame.StorageDevice));
        }

        [Fact]
        public void CreditsScrollAtTheirPaceAndEndByThemselvesOrOnB()
        {
            CreditsScreen credits = _game.GoTo<CreditsScreen>(GameState.Credits);
            Assert.True(_game.Invoke(() => GameDriver.Field<Cue>(credits, "_cue").IsPlaying));
            Stopwatch shown = Stopwatch.StartNew();
            // The lower bound traced: (720 + 28 + 25 × 28 × 1.3) / 100 − 1 = (748 + 910) / 100 − 1
            // = 15.58 s, so the title must show between 15.58 and 20 s after the cue starts.
            _game.WaitFor<TitleScreen>(30 * Second);
            // From one line below the screen to past the last of the 25 lines, at 0.1 px/ms.
            Assert.InRange(shown.Elapsed.TotalSeconds, (720 + 28 + 25 * 28 * 1.3) / 100 - 1, 20);

            _game.GoTo<CreditsScreen>(GameState.Credits);
            // B must end the credits early, within a second.
            _game.Press(Keys.D3);
            _game.WaitFor<TitleScreen>(Second);
        }

        [Fact]
        public void MusicSelectSlidesBetweenFourSongsPlaysTheirPreviewsAndLocksTwoInTrial()
        {
            MusicSelectScreen screen = _game.GoTo<MusicSelectScreen>(GameState.MusicSelect);
            MusicList list = GameDriver.Field<MusicList>(screen, "_musicList");
            // Items are copied to an array on the game thread so later checks keep the same four
            // references while the list moves them.
            MusicSelectItem[] items = _game.Invoke(() => GameDriver.Field<List<MusicSelectItem>>(list, "_items").ToArray());
            // The titles come in a fixed order, and the last two are locked in trial mode.
            Assert.Equal(new[] { "Groovy Toon", "Dark Fuse", "Metal Head", "S.O.S." }, items.Select(i => i.Sequence.Title));
            Assert.Equal(new[] { false, false, true, true }, items.Select(i => i.Locked));
            // The first item is selected on entry, so its preview plays.
            Assert.Equal("GroovyToonPreview", _game.Invoke(() => PlayingPreview(list)));

            // Left selects the next item; Selected is read only after every item's slide has
            // ended.
            _game.Press(Keys.Left);
            Assert.True(_game.WaitUntil(() => !items.Any(i => i.Moving), 3 * Second));
            Assert.Same(items[1], _game.Invoke(() => list.Selected));
            Assert.Equal("DarkFusePreview", _game.Invoke(() => PlayingPreview(list)));

            // A second Left lands on Metal Head, which is locked, so A must leave the game on this
            // screen after ten frames.
            _game.Press(Keys.Left);
            Assert.True(_game.WaitUntil(() => !items.Any(i => i.Moving), 3 * Second));
            _game.Press(Keys.D4);
            _game.WaitFrames(10);
            Assert.IsType<MusicSelectScreen>(_game.Screen);

            _game.Press(Keys.D3);
            _game.WaitFor<TitleScreen>(Second);
        }

        /// <summary>
        /// Null when the list's current cue is stopped, so a silent preview fails the equality with
        /// the cue's name.
        /// </summary>
        private static string PlayingPreview(MusicList list)
        {
            Cue cue = GameDriver.Field<Cue>(list, "_currentCue");
            return cue.IsPlaying ? cue.Name : null;
        }

        [Fact]
        public void PlayingASongScoresHitsAndMissesUntilHealthRunsOutThenShowsStats()
        {
            // The pad is attached so that misses can be seen rumbling through SdlInput.LastRumble.
            AttachPad();
            _game.GoTo<MusicSelectScreen>(GameState.MusicSelect);
            _game.Press(SdlInput.PadButton.A);
            _game.WaitFor<GameScreen>(Second);
            GameScreen screen = (GameScreen)_game.Screen;
            // The text display's type is private, so its field is read through two reflective
            // lookups.
            Assert.Equal(TextType.Ready, _game.Invoke(() => GameDriver.Field<TextType>(GameDriver.Field<object>(screen, "_textDisplay"), "_displayType")));
            // The screen first shows Ready, and the song cue may take a while to start.
            Assert.True(_game.WaitUntil(() => GameDriver.Field<Cue>(screen, "_cue").IsPlaying, 10 * Second), "the song did not start");
            Camera camera = HeadBangerGame.Camera;
            Vector3 start = _game.Invoke(() => camera.ViewPosition);

            // Hits the notes of lanes A and B as they reach the stop line; those of X and Y pass.
            Player player = HeadBangerGame.Player;
            // Six notes of lanes A and B are played with no strum key.
            PlayLanes(screen, new[] { 193f, 149f }, new[] { Keys.D4, Keys.D3 }, null, 6);
            // One of the six may land outside Perfect and Great; at least five must land there.
            Assert.True(_game.Invoke(() => player.Accuracy[(int)AccuracyType.Perfect] + player.Accuracy[(int)AccuracyType.Great] >= 5));
            Assert.True(_game.WaitUntil(() => player.Accuracy[(int)AccuracyType.Missed] > 0, 10 * Second), "nothing was missed");
            // A miss rumbles for 100 ms only, so the rumble is looked for while the misses go on.
            Assert.True(_game.WaitUntil(() => SdlInput.LastRumble == 49151, 10 * Second), "a miss did not rumble");
            Assert.NotEqual(start, _game.Invoke(() => camera.ViewPosition));

            Stage stage = GameDriver.Field<Stage>(screen, "_stage");
            // Light1 is sampled twelve times, 100 ms apart, and must take exactly two distinct
            // values over those 1.1 s.
            Vector3[] lights = new Vector3[12];
            for (int i = 0; i < lights.Length; i++, System.Threading.Thread.Sleep(100))
                lights[i] = _game.Invoke(() => stage.Light1);
            Assert.Equal(2, lights.Distinct().Count());

            // With health at 5, the ongoing misses must end the song into Stats, leaving health at
            // or below zero.
            _game.Invoke(() => player.Health = 5);
            _game.WaitFor<StatsScreen>(20 * Second);
            Assert.True(player.Health <= 0);
        }

        /// <summary>
        /// Plays the lanes drawn at these heights: as each of their markers reaches the stop line,
        /// presses its key (and strums, where a strum key is given), until this many are played.
        /// </summary>
        private void PlayLanes(GameScreen screen, float[] heights, Keys[] keys, Keys? strum, int count)
        {
            // The grid's type isn't referenced here, so it is held as object and read by field
            // name.
            object grid = GameDriver.Field<object>(screen, "_grid");
            HashSet<Marker> played = new HashSet<Marker>();
            Stopwatch time = Stopwatch.StartNew();
            // Stops once count markers are played or after 30 s; the final assert then shows any
            // shortfall.
            while (played.Count < count && time.Elapsed < 30 * Second)
            {
                // The song's timer thread adds markers meanwhile, so the list is read under its
                // lock, as the grid reads it.
                List<Marker> markers = GameDriver.Field<List<Marker>>(grid, "_markers");
                // Each Invoke runs within one frame, so the loop polls once per frame. A marker
                // qualifies when it isn't deleted, isn't played yet, lies within 25 of x 128 and
                // sits at exactly one of the given heights.
                Marker marker = _game.Invoke(() =>
                {
                    lock (markers)
                        return markers.FirstOrDefault(m => !m.IsDeleted && !played.Contains(m) && Math.Abs(m.Position.X - 128) < 25 &&
                                                           heights.Contains(m.Position.Y));
                });
                // No marker at the line yet, so poll again on the next frame.
                if (marker == null)
                    continue;
                // Remembered so that a marker still inside the window isn't pressed twice.
                played.Add(marker);
                // Heights and keys are parallel arrays: a marker at 149 with heights {193, 149}
                // picks keys[1], D3.
                Keys key = keys[Array.IndexOf(heights, marker.Position.Y)];
                // Hold and Release each wait three frames, so the fret stays down for at least
                // three frames, with any strum pressed in between.
                _game.Hold(key);
                if (strum.HasValue)
                    _game.Press(strum.Value);
                _game.Release(key);
            }
            Assert.Equal(count, played.Count);
        }

        private void AttachPad()
        {
            SdlInput.AttachPad();
            // The pad counts as attached only once player one's state reports it connected.
            Assert.True(_game.WaitUntil(() => GamePad.GetState(PlayerIndex.One).IsConnected, 5 * Second), "the pad is not connected");
        }

        [Fact]
        public void HoldingUpWhileStartingASongLetsTheDemoHitEveryNotePerfect()
        {
            _game.GoTo<MusicSelectScreen>(GameState.MusicSelect);
            // Up stays held across the A press and is released after it; this starts the song in
            // demo mode.
            _game.Hold(Keys.Up);
            _game.Press(Keys.D4);
            _game.Release(Keys.Up);
            _game.WaitFor<GameScreen>(Second);
            Assert.True(HeadBangerGame.DemoMode);
            _game.WaitFor<StatsScreen>(45 * Second);

            Player player = HeadBangerGame.Player;
            // The demo must end at full health with more than 30 Perfects, none in the four
            // categories from Great on, and 100 points per Perfect.
            Assert.Equal(100, player.Health);
            Assert.True(player.Accuracy[(int)AccuracyType.Perfect] > 30);
            Assert.Equal(new[] { 0, 0, 0, 0 }, player.Accuracy.Skip((int)AccuracyType.Great));
            Assert.Equal(100 * player.Accuracy[(int)AccuracyType.Perfect], player.Score);
        }

        [Fact]
        public void GuitarModeTurnsTheLanesAndCountsANoteOnlyWhenItsFretIsHeldAndStrummed()
        {
            // Guitar mode is set before the song screen is built.
            _game.Invoke(() => HeadBangerGame.Settings.GuitarMode = true);
            _game.GoTo<MusicSelectScreen>(GameState.MusicSelect);
            _game.Press(Keys.D4);
            _game.WaitFor<GameScreen>(Second);
            GameScreen screen = (GameScreen)_game.Screen;
            // In guitar mode the grid's lane positions must come in this order.
            Assert.Equal(new[] { 0, 44, 132, 88 }, GameDriver.Field<int[]>(GameDriver.Field<object>(screen, "_grid"), "_positions"));
            Assert.True(_game.WaitUntil(() => GameDriver.Field<Cue>(screen, "_cue").IsPlaying, 10 * Second), "the song did not start");

            float[] heights = { 61f, 105f };
            Keys[] frets = { Keys.D4, Keys.D3 };
            // With frets held but no strum key, the two notes must score nothing.
            PlayLanes(screen, heights, frets, null, 2);
            Assert.Equal(0, HeadBangerGame.Player.Score);
            // With Down as the strum, each of the three notes must count once in the four
            // categories from Perfect on.
            PlayLanes(screen, heights, frets, Keys.Down, 3);
            Assert.Equal(3, HeadBangerGame.Player.Accuracy.Skip((int)AccuracyType.Perfect).Take(4).Sum());

            // Back ends the song and must lead to Stats.
            _game.Press(Keys.F1);
            _game.WaitFor<StatsScreen>(Second);
        }

        [Fact]
        public void StatsReturnToTheTitleOnA()
        {
            _game.GoTo<StatsScreen>(GameState.Stats);
            _game.Press(Keys.D4);
            _game.WaitFor<TitleScreen>(Second);
        }

        [Fact]
        public void PurchaseOnTheTitleAndMusicSelectIsRefusedAndSaysWhy()
        {
            // The game's thread writes to Console.Out, so output goes through a synchronized
            // writer, and the real writer comes back in finally even if a step fails.
            StringWriter output = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(TextWriter.Synchronized(output));
            try
            {
                _game.GoTo<TitleScreen>(GameState.Title);
                _game.Press(Keys.D2);
                _game.GoTo<MusicSelectScreen>(GameState.MusicSelect);
                _game.Press(Keys.D2);
            }
            finally
            {
                Console.SetOut(console);
            }
            // Split yields one more part than there are matches: one message from the title and
            // one from music select. Refused purchases leave trial mode on.
            Assert.Equal(2, output.ToString().Split("You must sign into Xbox Live to continue").Length - 1);
            Assert.True(Guide.IsTrialMode);
        }
    }
}
