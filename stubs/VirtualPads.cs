// Stand-in for the Xbox controller: two virtual SDL game controllers, attached through the SDL
// library that MonoGame has loaded, so that GamePad.GetState(PlayerIndex.One / Two) reads them.
// Each is driven from the keyboard (see the README for the key map; the keys A, B and X, which the
// game reads itself, are left out). Tests set the same pads with Set.
using System;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework.GamerServices
{
    public static unsafe class VirtualPads
    {
        // SDL's game controller order, which a virtual controller's buttons and axes follow.
        static readonly Buttons[] ButtonOrder = { Buttons.A, Buttons.B, Buttons.X, Buttons.Y, Buttons.Back, Buttons.BigButton, Buttons.Start };
        const int AxisCount = 6, ButtonCount = 15;

        // Keyboard map: A, B, X, Y, Back, Start, then left stick up/down/left/right, right stick
        // up/down/left/right, left trigger, right trigger.
        static readonly Buttons[] KeyButtons = { Buttons.A, Buttons.B, Buttons.X, Buttons.Y, Buttons.Back, Buttons.Start };
        static readonly Keys[][] KeyMap =
        {
            new[] { Keys.Space, Keys.Back, Keys.C, Keys.V, Keys.Escape, Keys.Enter, Keys.Up, Keys.Down, Keys.Left, Keys.Right, Keys.I, Keys.K, Keys.J, Keys.L, Keys.Q, Keys.E },
            new[] { Keys.N, Keys.M, Keys.U, Keys.O, Keys.Z, Keys.P, Keys.T, Keys.G, Keys.F, Keys.H, Keys.NumPad8, Keys.NumPad5, Keys.NumPad4, Keys.NumPad6, Keys.R, Keys.Y },
        };

        static readonly IntPtr[] joysticks = new IntPtr[2];
        static KeyboardState lastKeyboard;
        static delegate* unmanaged<int, int, int, int, int> attachVirtual;
        static delegate* unmanaged<int, IntPtr> open;
        static delegate* unmanaged<IntPtr, int, short, int> setAxis;
        static delegate* unmanaged<IntPtr, int, byte, int> setButton;
        static delegate* unmanaged<void> update;

        /// <summary>
        /// Plugs in two virtual controllers, unless they are still plugged in; MonoGame's event
        /// loop then registers them.
        /// </summary>
        public static void Attach()
        {
            if (joysticks[0] != IntPtr.Zero)
                return;
            var library = (IntPtr)typeof(Game).Assembly.GetType("Sdl").GetField("NativeLibrary").GetValue(null);
            attachVirtual = (delegate* unmanaged<int, int, int, int, int>)NativeLibrary.GetExport(library, "SDL_JoystickAttachVirtual");
            open = (delegate* unmanaged<int, IntPtr>)NativeLibrary.GetExport(library, "SDL_JoystickOpen");
            setAxis = (delegate* unmanaged<IntPtr, int, short, int>)NativeLibrary.GetExport(library, "SDL_JoystickSetVirtualAxis");
            setButton = (delegate* unmanaged<IntPtr, int, byte, int>)NativeLibrary.GetExport(library, "SDL_JoystickSetVirtualButton");
            update = (delegate* unmanaged<void>)NativeLibrary.GetExport(library, "SDL_JoystickUpdate");
            lastKeyboard = default;
            for (int i = 0; i < joysticks.Length; i++)
            {
                const int SDL_JOYSTICK_TYPE_GAMECONTROLLER = 1;
                int device = attachVirtual(SDL_JOYSTICK_TYPE_GAMECONTROLLER, AxisCount, ButtonCount, 0);
                joysticks[i] = open(device);
            }
        }

        /// <summary>Forgets the pads when their game ends: SDL unplugs them as it quits.</summary>
        public static void Detach()
        {
            Array.Clear(joysticks);
        }

        /// <summary>Sets one pad's buttons, sticks (-1..1, up positive) and triggers (0..1).</summary>
        public static void Set(PlayerIndex pad, Buttons buttons, Vector2 leftStick = default, Vector2 rightStick = default, float leftTrigger = 0, float rightTrigger = 0)
        {
            IntPtr joystick = joysticks[(int)pad];
            for (int b = 0; b < ButtonOrder.Length; b++)
                setButton(joystick, b, (byte)((buttons & ButtonOrder[b]) != 0 ? 1 : 0));
            setAxis(joystick, 0, Axis(leftStick.X));
            setAxis(joystick, 1, Axis(-leftStick.Y));
            setAxis(joystick, 2, Axis(rightStick.X));
            setAxis(joystick, 3, Axis(-rightStick.Y));
            // A trigger's axis runs from its lowest value (released) to its highest.
            setAxis(joystick, 4, Axis(leftTrigger * 2 - 1));
            setAxis(joystick, 5, Axis(rightTrigger * 2 - 1));
            update();
        }

        /// <summary>Feeds both pads from the keyboard whenever the keyboard changes.</summary>
        public static void UpdateFromKeyboard(KeyboardState keyboard)
        {
            if (keyboard == lastKeyboard)
                return;
            lastKeyboard = keyboard;
            for (int pad = 0; pad < KeyMap.Length; pad++)
            {
                Keys[] k = KeyMap[pad];
                Buttons buttons = 0;
                for (int b = 0; b < KeyButtons.Length; b++)
                    if (keyboard.IsKeyDown(k[b]))
                        buttons |= KeyButtons[b];
                Set((PlayerIndex)pad, buttons,
                    new Vector2(Direction(keyboard, k[9], k[8]), Direction(keyboard, k[6], k[7])),
                    new Vector2(Direction(keyboard, k[13], k[12]), Direction(keyboard, k[10], k[11])),
                    keyboard.IsKeyDown(k[14]) ? 1 : 0, keyboard.IsKeyDown(k[15]) ? 1 : 0);
            }
        }

        static float Direction(KeyboardState keyboard, Keys positive, Keys negative)
        {
            return (keyboard.IsKeyDown(positive) ? 1 : 0) - (keyboard.IsKeyDown(negative) ? 1 : 0);
        }

        static short Axis(float value)
        {
            return (short)MathF.Round(-0.5f + MathHelper.Clamp(value, -1, 1) * 32767.5f);
        }
    }
}
