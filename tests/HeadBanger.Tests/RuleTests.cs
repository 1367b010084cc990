/*
 * Checks single game rules below the level of the screens: the charts and their cues, the hit
 * window and scoring, combo, health and rumble, when a song ends, the camera path, a head clip,
 * and the settings file. Most checks build a GameScreen that is never shown inside one Invoke.
 * They empty its chart, set notes, play index and mode through reflection, then call its private
 * CheckButtonPress or its Update directly, so results don't depend on frame timing. Each test
 * first brings the shared game to the title screen.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using Xunit;

namespace HeadBanger.Tests
{
    /// <summary>
    /// The rules the jobs rest on, through the game's own classes on the game's thread.
    /// </summary>
    [Collection("Game")]
    public class RuleTests
    {
        /// <summary>
        /// One fixed GameTime, 16 ms elapsed after 10 s in total, is passed to every direct Update,
        /// CheckButtonPress and Draw call.
        /// </summary>
        private static readonly GameTime Frame = new GameTime(TimeSpan.FromSeconds(10), TimeSpan.FromMilliseconds(16));
        private readonly GameDriver _game;

        public RuleTests(GameDriver game)
        {
            _game = game;
            _game.Start();
            // Starting from the title means the game shows no song screen of its own while these
            // tests build theirs.
            _game.GoTo<TitleScreen>(GameState.Title);
        }

        [Fact]
        public void EveryChartHasFourLanesOfOneLengthAndCuesTheBanksHold()
        {
            // Charts are parsed on the test thread; only the cues are fetched on the game thread.
            foreach (string name in new[] { "groovytoon", "darkfuse", "metalhead", "sos" })
            {
                Sequence sequence = new Sequence("Content\\Sequences\\" + name + ".seq");
                // Lanes must be numbered 0 to 3 in order, all of one length, and the first lane
                // must hold at least one note.
                Assert.Equal(new[] { 0, 1, 2, 3 }, sequence.Channels.Select(c => c.Number));
                Assert.All(sequence.Channels, c => Assert.Equal(sequence.Channels[0].Data.Length, c.Data.Length));
                Assert.Contains(true, sequence.Channels[0].Data);
                // Each chart closes on eight beats of rest.
                Assert.All(sequence.Channels, c => Assert.DoesNotContain(true, c.Data.Skip(c.Data.Length - 48)));
                // An exception from GetCue reaches the test through Invoke's result, so a cue
                // missing from the banks fails the test.
                _game.Invoke(() => AudioHelper.GetCue(sequence.CueName).Dispose());
                _game.Invoke(() => AudioHelper.GetCue(sequence.PreviewCueName).Dispose());
            }
            Sequence groovy = new Sequence("Content\\Sequences\\groovytoon.seq");
            Assert.Equal(("Groovy Toon", "The Placeholders", 120, 24, 83.33333f, 240),
                (groovy.Title, groovy.Artist, groovy.BPM, groovy.MusicLength, groovy.Interval, groovy.Channels[0].Data.Length));

            // A channel of the chart also reads through the XML serializer, as its attributes say.
            XElement element;
            // The file is read again as plain XML, and its third Channel element, number 2, must
            // give the same data the Sequence parser gave.
            using (Stream stream = TitleContainer.OpenStream("Content/Sequences/groovytoon.seq"))
                element = XDocument.Load(stream).Root.Elements("Channel").ElementAt(2);
            Channel channel = (Channel)new XmlSerializer(typeof(Channel)).Deserialize(element.CreateReader());
            Assert.Equal(2, channel.Number);
            Assert.Equal(groovy.Channels[2].Data, channel.Data);
        }

        [Fact]
        public void ANoteScoresByItsDistanceFromTheStopLine()
        {
            (int Offset, AccuracyType Accuracy, int Points)[] window =
            {
                (0, AccuracyType.Perfect, 100), (1, AccuracyType.Perfect, 100), (-1, AccuracyType.Perfect, 100),
                (2, AccuracyType.Great, 50), (-2, AccuracyType.Great, 50), (3, AccuracyType.Good, 33),
                (-3, AccuracyType.Good, 33), (4, AccuracyType.Almost, 25), (-4, AccuracyType.Almost, 25),
                (5, AccuracyType.None, 0), (-5, AccuracyType.None, 0),
            };
            WithSong(screen =>
            {
                // Each cell places one X note at row 20 plus its offset and presses X at row 20:
                // offsets within ±1 give 100 (Perfect), ±2 give 50, ±3 give 33, ±4 give 25, and ±5
                // give nothing.
                foreach (var cell in window)
                {
                    // Reset clears score and accuracy so each cell's points are its own.
                    HeadBangerGame.Player.Reset();
                    SetNote(screen, ChannelButton.X, 20 + cell.Offset, true);
                    Press(screen, ChannelButton.X, 20);
                    Assert.Equal(cell.Points, HeadBangerGame.Player.Score);
                    // For the ±5 cells nothing may be counted, so the None entry must stay at 0.
                    Assert.Equal(cell.Points > 0 ? 1 : 0, HeadBangerGame.Player.Accuracy[(int)cell.Accuracy]);
                    // The note is removed again so the next cell sees only its own.
                    SetNote(screen, ChannelButton.X, 20 + cell.Offset, false);
                }

                // The nearer of two notes is hit, and once only.
                HeadBangerGame.Player.Reset();
                SetNote(screen, ChannelButton.A, 22, true);
                SetNote(screen, ChannelButton.A, 21, true);
                // The first press takes row 21, at offset 1, for 100; the second takes row 22, at
                // offset 2, for 50; any repeated hit would push the score past 150.
                Press(screen, ChannelButton.A, 20);
                Press(screen, ChannelButton.A, 20);
                Assert.Equal(100 + 50, HeadBangerGame.Player.Score);
            });
        }

        [Fact]
        public void PerfectAndGreatBuildTheComboPerfectHealsAndAMissHurtsAndRumbles()
        {
            WithSong(screen =>
            {
                Player player = HeadBangerGame.Player;
                // From 98 health, a Perfect (row 20) and a Great (row 22) must bring the combo to
                // 2 and health to exactly 100.
                player.Health = 98;
                SetNote(screen, ChannelButton.B, 20, true);
                SetNote(screen, ChannelButton.B, 22, true);
                Press(screen, ChannelButton.B, 20);
                Press(screen, ChannelButton.B, 20);
                Assert.Equal((2, 100), (player.Combo, player.Health));

                // A Good, at offset 3, must reset the combo to 0 and leave health at 100.
                SetNote(screen, ChannelButton.B, 23, true);
                Press(screen, ChannelButton.B, 20);
                Assert.Equal((0, 100), (player.Combo, player.Health));

                // The combo is set to 3 so that the reset on a miss shows.
                player.Combo = 3;
                HeadBangerGame.Settings.Rumble = true;
                // Health must drop from 100 to 95, the combo reset, one miss be counted and the
                // left motor be at 0.75 with rumble on.
                Miss(screen, 30);
                Assert.Equal((95, 0, 1), (player.Health, player.Combo, player.Accuracy[(int)AccuracyType.Missed]));
                Assert.Equal(0.75f, Vibration());

                // The vibration is cleared first, so a zero after the next miss can only come from
                // rumble being off.
                InputHelper.SetVibration(0, 0, 0);
                HeadBangerGame.Settings.Rumble = false;
                Miss(screen, 40);
                // The second miss still costs 5 health, from 95 to 90, with rumble off.
                Assert.Equal((90, 2), (player.Health, player.Accuracy[(int)AccuracyType.Missed]));
                Assert.Equal(0f, Vibration());

                // The meter shows the health as a share of its texture's width, at its height.
                HealthMeter meter = GameDriver.Field<HealthMeter>(screen, "_healthMeter");
                Texture2D texture = GameDriver.Field<Texture2D>(meter, "_tex");
                // At health 90 the expected width uses integer division: texture.Width × 90 / 100.
                Assert.Equal(new Point(texture.Width * 90 / 100, texture.Height), DrawnSize(meter));
            });
        }

        [Fact]
        public void TheSongIsWonOnlyOnceTheNotesOfItsLastRowsHavePassed()
        {
            WithSong(screen =>
            {
                // Every row of the chart is added while a note of its last row is still on its way.
                FieldInfo mode = typeof(GameScreen).GetField("_screenMode", BindingFlags.Instance | BindingFlags.NonPublic);
                // The mode's enum type is private, so its Play value is parsed by name from the
                // field's type.
                mode.SetValue(screen, Enum.Parse(mode.FieldType, "Play"));
                // 240 is groovytoon's chart length, so every row counts as added.
                typeof(GameScreen).GetField("_index", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(screen, 240);
                // The marker puts the row-239 note on screen, as Miss does.
                SetNote(screen, ChannelButton.Y, 239, true, new Marker(MarkerType.Y, Vector2.Zero, Vector2.Zero));
                // Rows 230 and 244 must keep the mode at Play, and row 245 must switch it to End.
                // Over these frames the row-239 note must be counted missed exactly once, costing
                // 5 health.
                foreach (int row in new[] { 230, 244, 245 })
                {
                    typeof(GameScreen).GetField("_playIndex", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(screen, row);
                    screen.Update(Frame);
                    Assert.Equal(row < 245 ? "Play" : "End", mode.GetValue(screen).ToString());
                }
                Assert.Equal((1, 95), (HeadBangerGame.Player.Accuracy[(int)AccuracyType.Missed], HeadBangerGame.Player.Health));
            });
        }

        [Fact]
        public void TheCameraPathPassesThroughEachPointAtItsTimeAndMovesSmoothly()
        {
            ScriptedCamera camera = _game.Invoke(() =>
            {
                GameScreen screen = new GameScreen(_game.Game);
                HeadBangerGame.Camera = new ScriptedCamera(MathHelper.PiOver4, 16 / 9f, 1, 10000);
                // The game's camera is replaced by a ScriptedCamera before the private InitCamera
                // runs, and read back afterwards; the screen itself is never initialized.
                typeof(GameScreen).GetMethod("InitCamera", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(screen, null);
                return (ScriptedCamera)HeadBangerGame.Camera;
            });
            Vector3[] points =
            {
                new Vector3(0, 0, 275), new Vector3(0, 0, 200), new Vector3(100, -50, 300), new Vector3(-200, 50, 100),
                new Vector3(-80, -25, 60), new Vector3(150, -15, 175), new Vector3(0, 75, 175), new Vector3(0, 0, 275),
            };
            // Times are in milliseconds and pair with the points by index; the path starts and
            // ends at the same point, at 0 and 54000.
            float[] times = { 0, 10000, 20000, 30000, 40000, 44000, 48000, 54000 };
            for (int i = 0; i < points.Length; i++)
            {
                Assert.True(Vector3.Distance(points[i], camera.CurvePosition.GetPointOnCurve(times[i])) < 0.01f);
                // Even 123 ms away from each key time, the look-at path must stay at the origin.
                Assert.Equal(Vector3.Zero, camera.CurveLookAt.GetPointOnCurve(times[i] + 123));
            }
            // Every 50 ms step along the whole path must move the camera less than 5 units.
            for (float t = 0; t < 54000; t += 50)
                Assert.True(Vector3.Distance(camera.CurvePosition.GetPointOnCurve(t), camera.CurvePosition.GetPointOnCurve(t + 50)) < 5);
        }

        [Fact]
        public void AHeadClipPlaysOnceAndTheCharacterGoesBackToIdle()
        {
            _game.Invoke(() =>
            {
                HeadBangerGame.Camera = new Camera(MathHelper.PiOver4, 16 / 9f, 1, 10000);
                Character character = new Character(Vector3.Zero);
                // In 250 ms steps the clip must still run after one update and be idle after two,
                // so it ends within 500 ms; twenty more updates must not restart it.
                GameTime step = new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(250));
                character.SetState(CharacterState.HeadDown);
                character.Update(step);
                Assert.NotEqual(CharacterState.Idle, GameDriver.Field<CharacterState>(character, "_state"));
                character.Update(step);
                Assert.Equal(CharacterState.Idle, GameDriver.Field<CharacterState>(character, "_state"));
                for (int i = 0; i < 20; i++)
                    character.Update(step);
                Assert.Equal(CharacterState.Idle, GameDriver.Field<CharacterState>(character, "_state"));
                // Drawing the idle character must not throw.
                character.Draw(step);
            });
        }

        [Fact]
        public void SettingsRoundTripThroughTheStorageDevice()
        {
            StorageDevice device = new StorageDevice();
            // File.Delete doesn't throw on a missing file, so the test starts with no rules.xml
            // whatever earlier runs left.
            string file = Path.Combine(device.OpenContainer("HeadBanger").Path, "rules.xml");
            File.Delete(file);
            Settings defaults = new Settings();
            // Load must return the very instance it is called on, both when the file is absent and
            // when the device is null.
            Assert.Same(defaults, defaults.Load(device, "rules.xml"));
            Assert.Same(defaults, defaults.Load(null, "rules.xml"));

            // All four values are written and must come back exactly as written.
            new Settings { GuitarMode = true, Rumble = false, AntiAlias = false, FullScreen = false }.Save(device, "rules.xml");
            Settings loaded = defaults.Load(device, "rules.xml");
            Assert.Equal((true, false, false, false), (loaded.GuitarMode, loaded.Rumble, loaded.AntiAlias, loaded.FullScreen));
        }

        /// <summary>
        /// Runs the checks on a song screen that isn't shown, its chart emptied and its cue playing.
        /// </summary>
        private void WithSong(Action<GameScreen> checks)
        {
            // The whole body runs in one Invoke, so no game frame can run between the setup, the
            // checks and Dispose.
            _game.Invoke(() =>
            {
                HeadBangerGame.DemoMode = false;
                // Demo mode, settings and the groovytoon chart are reset before Initialize, so
                // every check starts from the same state.
                HeadBangerGame.Settings = new Settings();
                HeadBangerGame.Player.Sequence = new Sequence("Content\\Sequences\\groovytoon.seq");
                GameScreen screen = new GameScreen(_game.Game);
                screen.Initialize();
                try
                {
                    // The first 50 rows of all four lanes are emptied, so the only notes near rows
                    // 20 to 45 are those a check places.
                    for (int lane = 0; lane < 4; lane++)
                        for (int row = 0; row < 50; row++)
                            SetNote(screen, (ChannelButton)lane, row, false);
                    GameDriver.Field<Cue>(screen, "_cue").Play();
                    checks(screen);
                }
                finally
                {
                    // Disposed in finally so a failing check doesn't leave the screen's resources
                    // behind.
                    screen.Dispose();
                }
            });
        }

        private static void SetNote(GameScreen screen, ChannelButton lane, int row, bool note, Marker marker = null)
        {
            // _sequenceData holds one array of cells per lane, indexed by the lane's number.
            Array cells = (Array)GameDriver.Field<Array>(screen, "_sequenceData").GetValue((int)lane);
            object cell = cells.GetValue(row);
            cell.GetType().GetField("Data").SetValue(cell, note);
            cell.GetType().GetField("Marker").SetValue(cell, marker);
            // If the cell is a value type, GetValue returns a boxed copy, and writing it back is
            // what makes the change stick.
            cells.SetValue(cell, row);
        }

        /// <summary>
        /// A frame with the row at the stop line and the lane's button pressed, or not.
        /// </summary>
        private static void Press(GameScreen screen, ChannelButton lane, int row, bool pressed = true)
        {
            // Setting _playIndex to the row puts that row at the stop line for this call.
            typeof(GameScreen).GetField("_playIndex", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(screen, row);
            typeof(GameScreen).GetMethod("CheckButtonPress", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(screen, new object[] { Frame, row, lane, pressed });
        }

        /// <summary>
        /// A note with its marker on screen, left to pass five rows beyond the stop line.
        /// </summary>
        private static void Miss(GameScreen screen, int row)
        {
            SetNote(screen, ChannelButton.Y, row, true, new Marker(MarkerType.Y, Vector2.Zero, Vector2.Zero));
            // Checked five rows later with the button up, so the note has passed the line
            // unplayed.
            Press(screen, ChannelButton.Y, row + 5, false);
        }

        /// <summary>
        /// The width and height of what the drawable draws, read back from a target of the
        /// screen's size.
        /// </summary>
        private Point DrawnSize(Drawable drawable)
        {
            GraphicsDevice device = _game.Game.GraphicsDevice;
            using (RenderTarget2D target = new RenderTarget2D(device, HeadBangerGame.ScreenWidth, HeadBangerGame.ScreenHeight))
            {
                device.SetRenderTarget(target);
                // Cleared to transparent so that only the pixels the drawable draws have any
                // alpha.
                device.Clear(Color.Transparent);
                HeadBangerGame.SpriteBatch.Begin();
                drawable.Draw(Frame);
                HeadBangerGame.SpriteBatch.End();
                // The target is unset before GetData reads its pixels.
                device.SetRenderTarget(null);
                Color[] pixels = new Color[target.Width * target.Height];
                target.GetData(pixels);
                int[] drawn = Enumerable.Range(0, pixels.Length).Where(i => pixels[i].A > 0).ToArray();
                // Width counts the distinct columns that hold a drawn pixel, and height the
                // distinct rows; a solid bar at health 90 gives (texture.Width × 90 / 100,
                // texture.Height).
                return new Point(drawn.Select(i => i % target.Width).Distinct().Count(), drawn.Select(i => i / target.Width).Distinct().Count());
            }
        }

        private static float Vibration()
        {
            // Reads InputHelper's private left-motor value directly, as a boxed float.
            return (float)typeof(InputHelper).GetField("_vibrationLeft", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        }
    }
}
