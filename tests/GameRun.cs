using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using Test_Multiplayer_Shooter;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Test_Multiplayer_Shooter.Tests
{
    /// <summary>
    /// Runs Program's own Game1 in its real loop, with a script that runs at the end of every
    /// Update: each number the script yields is how many frames to let pass before it goes on, and
    /// each script it yields runs in its place.
    /// </summary>
    public sealed class GameRun : IDisposable
    {
        public Game1 Game { get; private set; }
        public readonly string StorageRoot = Path.Combine(Path.GetTempPath(), "kb-storage-" + Guid.NewGuid());
        public Action<Game1> OnDraw;

        public GameRun()
        {
            StorageDevice.RootFolder = StorageRoot;
        }

        // MonoGame takes the first thread that uses it as its UI thread, so every game runs on this one.
        static readonly BlockingCollection<Action> GameThreadWork = StartGameThread();
        static readonly List<Game1> Finished = new List<Game1>();

        static BlockingCollection<Action> StartGameThread()
        {
            var work = new BlockingCollection<Action>();
            new Thread(() =>
            {
                foreach (Action action in work.GetConsumingEnumerable())
                    action();
            }) { IsBackground = true }.Start();
            return work;
        }

        /// <summary>Starts a new Game1 on the game thread and runs it until the script ends.</summary>
        public void Run(IEnumerable<object> script)
        {
            Exception failure = null;
            using var done = new ManualResetEventSlim();
            GameThreadWork.Add(() =>
            {
                try
                {
                    // Games are not disposed, and stay referenced so that no finalizer does it:
                    // that quits SDL, and Mesa's GLX crashes when SDL opens OpenGL again in the
                    // same process.
                    Game = new Game1();
                    Finished.Add(Game);
                    Game.IsFixedTimeStep = false;
                    Game.Components.Add(new Script(this, script));
                    Game.Run();
                }
                catch (Exception e)
                {
                    failure = e;
                }
                done.Set();
            });
            done.Wait();
            if (failure != null)
                ExceptionDispatchInfo.Capture(failure).Throw();
        }

        public T Get<T>(string field) => (T)FieldOf(field).GetValue(Game);

        public void Set(string field, object value) => FieldOf(field).SetValue(Game, value);

        public Camera Camera(int i) => Get<Camera[]>("camera")[i];

        static FieldInfo FieldOf(string field) =>
            typeof(Game1).GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

        /// <summary>Holds a pad's state: buttons, left stick, and the triggers.</summary>
        public static void Pad(PlayerIndex pad, Buttons buttons = 0, float x = 0, float y = 0, float leftTrigger = 0, float rightTrigger = 0)
        {
            VirtualPads.Set(pad, buttons, new Vector2(x, y), default, leftTrigger, rightTrigger);
        }

        /// <summary>Lets go of both pads, then waits until the assets have loaded and the menu runs.</summary>
        public IEnumerable<object> Loaded()
        {
            Pad(PlayerIndex.One);
            Pad(PlayerIndex.Two);
            while (!Get<bool>("game_load"))
                yield return 1;
            yield return 1;
        }

        /// <summary>Pad i+1 signs in with A and joins its menu slot, then lets go.</summary>
        public IEnumerable<object> Join(PlayerIndex pad)
        {
            Pad(pad, Buttons.A);
            yield return 3;
            Pad(pad);
            yield return 2;
        }

        /// <summary>Pad 1 joins at the menu and presses Start: in trial, the tutorial begins.</summary>
        public IEnumerable<object> StartTutorial()
        {
            yield return Loaded();
            yield return Join(PlayerIndex.One);
            yield return Press(PlayerIndex.One, Buttons.Start);
            Assert.True(Get<bool>("tutorial"));
        }

        /// <summary>
        /// Pads 1 and 2 join in trial after the tutorial, Start leads to the warning screen, and A
        /// there to model choice.
        /// </summary>
        public IEnumerable<object> LocalModelChoice()
        {
            yield return Loaded();
            yield return Join(PlayerIndex.One);
            yield return Join(PlayerIndex.Two);
            Set("check_tutorial", true);
            yield return Press(PlayerIndex.One, Buttons.Start);
            Assert.True(Get<bool>("warning"));
            yield return Press(PlayerIndex.One, Buttons.A);
            Assert.True(Get<bool>("select_skins"));
        }

        /// <summary>Pad 1 joins the full version with a LIVE profile and presses Start: model choice.</summary>
        public IEnumerable<object> OnlineModelChoice()
        {
            yield return Loaded();
            Guide.IsTrialMode = false;
            Pad(PlayerIndex.One, Buttons.A);
            yield return 1;
            GoOnline(Gamer.SignedInGamers[PlayerIndex.One]);
            yield return 2;
            Pad(PlayerIndex.One);
            yield return 2;
            Assert.Equal(1, Get<int>("nextPlayer"));
            yield return Press(PlayerIndex.One, Buttons.Start);
            Assert.False(Get<bool>("warning"));
            Assert.True(Get<bool>("select_skins"));
        }

        /// <summary>A test's own call: the profile is on LIVE and may play online.</summary>
        public static void GoOnline(SignedInGamer gamer)
        {
            gamer.IsSignedInToLive = true;
            gamer.Privileges.AllowOnlineSessions = true;
        }

        /// <summary>Waits for the tutorial's message box and dismisses it with Y.</summary>
        public IEnumerable<object> Dismiss()
        {
            yield return Until(() => Get<bool>("show_tut"));
            yield return Press(PlayerIndex.One, Buttons.Y);
            Assert.False(Get<bool>("show_tut"));
        }

        /// <summary>Presses and releases buttons on a pad.</summary>
        public IEnumerable<object> Press(PlayerIndex pad, Buttons buttons)
        {
            Pad(pad, buttons);
            yield return 2;
            Pad(pad);
            yield return 2;
        }

        /// <summary>Presses and releases a key, in the key list that MonoGame's SDL events fill.</summary>
        public IEnumerable<object> PressKey(Keys key)
        {
            var keys = (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            keys.Add(key);
            yield return 2;
            keys.Remove(key);
            yield return 2;
        }

        /// <summary>Waits until the condition holds, failing after a number of frames.</summary>
        public IEnumerable<object> Until(Func<bool> condition, int frames = 600)
        {
            for (int i = 0; !condition(); i++)
            {
                Assert.True(i < frames, "timed out waiting, tut " + Get<int>("tut") + " at " + Camera(0).cameraPosition);
                yield return 1;
            }
        }

        public void Dispose()
        {
            if (Game != null)
                Get<NetworkSession>("networkSession")?.Dispose();
            if (Directory.Exists(StorageRoot))
                Directory.Delete(StorageRoot, true);
        }

        class Script : DrawableGameComponent
        {
            readonly GameRun run;
            readonly Stack<IEnumerator<object>> steps = new Stack<IEnumerator<object>>();
            int wait;

            public Script(GameRun run, IEnumerable<object> script)
                : base(run.Game)
            {
                this.run = run;
                steps.Push(script.GetEnumerator());
            }

            public override void Update(GameTime gameTime)
            {
                if (wait > 0 && --wait > 0)
                    return;
                while (steps.Count > 0)
                {
                    if (!steps.Peek().MoveNext())
                        steps.Pop();
                    else if (steps.Peek().Current is IEnumerable<object> inner)
                        steps.Push(inner.GetEnumerator());
                    else
                    {
                        wait = (int)steps.Peek().Current;
                        return;
                    }
                }
                Game.Exit();
            }

            public override void Draw(GameTime gameTime)
            {
                run.OnDraw?.Invoke(run.Game);
            }
        }
    }
}
