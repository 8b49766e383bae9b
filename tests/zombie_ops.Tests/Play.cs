// Plays Game1 the way Program.Main does: new Game1(), Run(). A virtual SDL game controller on
// PlayerIndex.One stands for the player's pad, and this component, updated after the game's own
// Update each frame, runs a test's script: each yield is one frame, and a pad change made in frame N
// is read by the game in frame N + 1.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace zombie_ops.Tests
{
    public enum Button { A, B, X, Y, Back, Guide, Start, LeftStick, RightStick, LeftShoulder, RightShoulder, DPadUp, DPadDown, DPadLeft, DPadRight }
    public enum Axis { LeftX, LeftY, RightX, RightY, TriggerLeft, TriggerRight }

    public sealed class Play : DrawableGameComponent
    {
        private const string sdl = "libSDL2-2.0.so.0";
        [DllImport(sdl)] private static extern int SDL_JoystickAttachVirtual(int type, int naxes, int nbuttons, int nhats);
        [DllImport(sdl)] private static extern int SDL_JoystickDetachVirtual(int device_index);
        [DllImport(sdl)] private static extern IntPtr SDL_JoystickOpen(int device_index);
        [DllImport(sdl)] private static extern int SDL_JoystickSetVirtualAxis(IntPtr joystick, int axis, short value);
        [DllImport(sdl)] private static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);

        public readonly Game1 game;
        public int frame;
        public Color[] shot;
        public bool help_shown;
        private bool want_shot;
        private readonly int device;
        private readonly IntPtr pad;
        private readonly Stack<IEnumerator> script = new Stack<IEnumerator>();
        private const int max_frames = 30000;

        private Play(Game1 game, Func<Play, IEnumerable> script)
            : base(game)
        {
            this.game = game;
            device = SDL_JoystickAttachVirtual(1, 6, 15, 0);
            pad = SDL_JoystickOpen(device);
            Trigger(Axis.TriggerLeft, 0);
            Trigger(Axis.TriggerRight, 0);
            this.script.Push(script(this).GetEnumerator());
        }

        /// <summary>
        /// Runs a fresh game with the script; its storage lives in data, a new folder if none is given.
        /// With quits, the game must close by itself before the script ends.
        /// </summary>
        public static void Run(Func<Play, IEnumerable> script, string data = null, bool quits = false)
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", data ?? NewFolder());
            Environment.SetEnvironmentVariable("ALSOFT_DRIVERS", "null");
            Play play = null;
            try
            {
                using (Game1 game = new Game1())
                {
                    play = new Play(game, script);
                    try
                    {
                        game.Components.Add(play);
                        game.IsFixedTimeStep = false;
                        game.Run();
                    }
                    finally
                    {
                        SDL_JoystickDetachVirtual(play.device);
                    }
                }
            }
            finally
            {
                // MonoGame deletes a disposed game's GL context during the next game's frames, after SDL
                // has closed the display it belonged to; that crashes Mesa, so the next game must not see it.
                ((List<IntPtr>)typeof(GraphicsDevice).GetField("_disposeContexts", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
            }
            if ((play.script.Count > 0) != quits)
            {
                throw new Exception(quits ? "the game did not close" : "the game closed before the script ended, at frame " + play.frame);
            }
        }

        public static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "zombie_ops_tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>The save file in a storage folder: file MZ in container MZ.</summary>
        public static string SaveFile(string data)
        {
            return Path.Combine(data, "zombie_ops", "MZ", "MZ");
        }

        /// <summary>A new storage folder holding a save of the given highest level.</summary>
        public static string SavedAt(int level)
        {
            string data = NewFolder();
            Directory.CreateDirectory(Path.GetDirectoryName(SaveFile(data)));
            using (Stream stream = File.Create(SaveFile(data)))
            {
                new XmlSerializer(typeof(Game1.SaveLevelData)).Serialize(stream, new Game1.SaveLevelData { level_info = level });
            }
            return data;
        }

        public override void Update(GameTime gameTime)
        {
            frame++;
            if (frame > max_frames)
            {
                throw new TimeoutException("script still running after " + max_frames + " frames");
            }
            while (script.Count > 0)
            {
                IEnumerator top = script.Peek();
                if (!top.MoveNext())
                {
                    script.Pop();
                    continue;
                }
                if (top.Current is IEnumerable nested)
                {
                    script.Push(nested.GetEnumerator());
                    continue;
                }
                return;
            }
            Game.Exit();
        }

        public override void Draw(GameTime gameTime)
        {
            if (want_shot)
            {
                shot = new Color[GraphicsDevice.PresentationParameters.BackBufferWidth * GraphicsDevice.PresentationParameters.BackBufferHeight];
                GraphicsDevice.GetBackBufferData(shot);
                want_shot = false;
            }
        }

        // Pad

        public void Hold(Button button, bool down)
        {
            SDL_JoystickSetVirtualButton(pad, (int)button, (byte)(down ? 1 : 0));
        }

        /// <summary>Sticks from -1 to 1, up and right positive, as XNA reads them.</summary>
        public void Stick(Axis axis, float value)
        {
            float sdl_value = axis == Axis.LeftY || axis == Axis.RightY ? -value : value;
            SDL_JoystickSetVirtualAxis(pad, (int)axis, (short)Math.Clamp(sdl_value * 32767, -32768, 32767));
        }

        /// <summary>Triggers from 0 (released) to 1.</summary>
        public void Trigger(Axis axis, float value)
        {
            SDL_JoystickSetVirtualAxis(pad, (int)axis, (short)(-32768 + value * 65535));
        }

        public IEnumerable Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                yield return null;
            }
        }

        /// <summary>One press and release, each held for one frame the game reads.</summary>
        public IEnumerable Tap(Button button)
        {
            Hold(button, true);
            yield return null;
            Hold(button, false);
            yield return null;
        }

        public IEnumerable Until(Func<bool> done, int frames = 3000)
        {
            for (int i = 0; !done(); i++)
            {
                if (i >= frames)
                {
                    throw new TimeoutException("condition not met within " + frames + " frames");
                }
                yield return null;
            }
        }

        /// <summary>
        /// The back buffer of a frame drawn after the game has updated once more, so what the script
        /// has just set is in it. Read with GetPixel.
        /// </summary>
        public IEnumerable Shot()
        {
            shot = null;
            yield return null;
            want_shot = true;
            while (shot == null)
            {
                yield return null;
            }
        }

        public Color GetPixel(int x, int y)
        {
            return shot[y * 800 + x];
        }

        // The game's state

        public T Get<T>(string name)
        {
            return Field<T>(game, name);
        }

        public void Set(string name, object value)
        {
            FieldOf(game, name).SetValue(game, value);
        }

        public static T Field<T>(object target, string name)
        {
            return (T)FieldOf(target, name).GetValue(target);
        }

        private static FieldInfo FieldOf(object target, string name)
        {
            return target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?? throw new MissingFieldException(target.GetType().Name, name);
        }

        public Camera camera
        {
            get { return Get<Camera>("camera"); }
        }

        public int[,,] map
        {
            get { return Get<int[,,]>("map"); }
        }

        internal Zombie[] zombies
        {
            get { return Get<Zombie[]>("zombies"); }
        }

        internal Soldier[] soldiers
        {
            get { return Get<Soldier[]>("soldiers"); }
        }

        /// <summary>
        /// Takes every zombie, survivor and pending mark off the map. One zombie stays counted, so the
        /// level does not end.
        /// </summary>
        public void Clear()
        {
            foreach (Zombie zombie in zombies)
            {
                zombie.on = false;
            }
            foreach (Soldier soldier in soldiers)
            {
                soldier.on = false;
            }
            int[,,] cells = map;
            for (int x = 0; x < cells.GetLength(0); x++)
            {
                for (int z = 0; z < cells.GetLength(2); z++)
                {
                    if (cells[x, 1, z] < 0 || cells[x, 1, z] >= 99)
                    {
                        cells[x, 1, z] = 0;
                    }
                }
            }
            Set("friends", 0);
            Set("zombies_left", 1);
        }

        /// <summary>Puts the player at a world position, looking along -z.</summary>
        public void Place(float x, float y, float z)
        {
            camera.cameraPosition = new Vector3(x, y, z);
            camera.leftrightRot = 0;
            camera.updownRot = 0;
        }

        // Ways through the game

        /// <summary>A at the title splash, then waits for the content and the storage step.</summary>
        public IEnumerable ToTitleMenu()
        {
            yield return Tap(Button.A);
            yield return Until(() => Get<int>("loading") == 2 && Get<int>("storage_state") == 2 && Get<bool>("title_menu"));
            yield return Frames(2);
        }

        /// <summary>Picks a title menu row with the D-pad and A, then waits for the map and closes the help picture.</summary>
        public IEnumerable StartLevel(int row)
        {
            yield return ToTitleMenu();
            for (int i = 0; i < row; i++)
            {
                yield return Tap(Button.DPadDown);
            }
            yield return Tap(Button.A);
            yield return Until(() => Get<int>("new_level") == 2);
            yield return Until(() => Get<int>("prevent_actions") == 0);
            help_shown = Get<bool>("help_screen");
            if (help_shown)
            {
                yield return Tap(Button.A);
            }
            yield return Frames(1);
        }
    }
}
