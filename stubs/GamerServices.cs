// Stand-in for Microsoft.Xna.Framework.GamerServices (Xbox LIVE sign-in, profiles, the Guide and the
// trial licence), which MonoGame does not have. Only the members that the game calls. Profiles are
// offline: nobody is signed in at start, Guide.ShowSignIn signs in one per pad holding A, and the
// game stays in trial (unpaid). Only a test's own call may set IsTrialMode, IsSignedInToLive or
// AllowOnlineSessions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class Gamer
    {
        public string Gamertag { get; protected set; }
        public object Tag { get; set; }

        public static SignedInGamerCollection SignedInGamers { get; } = new SignedInGamerCollection();

        public override string ToString()
        {
            return Gamertag;
        }
    }

    public class GamerPrivileges
    {
        public bool AllowOnlineSessions { get; set; }
    }

    public class SignedInGamer : Gamer
    {
        public static event EventHandler<SignedInEventArgs> SignedIn;

        public SignedInGamer(PlayerIndex index, string gamertag)
        {
            PlayerIndex = index;
            Gamertag = gamertag;
        }

        public PlayerIndex PlayerIndex { get; }
        public bool IsGuest { get; set; }
        public bool IsSignedInToLive { get; set; }
        public GamerPrivileges Privileges { get; } = new GamerPrivileges();

        public GamerProfile GetProfile()
        {
            return new GamerProfile();
        }

        internal static void RaiseSignedIn(SignedInGamer gamer)
        {
            SignedIn?.Invoke(null, new SignedInEventArgs(gamer));
        }
    }

    public class SignedInEventArgs : EventArgs
    {
        public SignedInEventArgs(SignedInGamer gamer)
        {
            Gamer = gamer;
        }

        public SignedInGamer Gamer { get; }
    }

    public class SignedInGamerCollection : IEnumerable<SignedInGamer>
    {
        readonly List<SignedInGamer> gamers = new List<SignedInGamer>();

        public int Count => gamers.Count;

        public SignedInGamer this[PlayerIndex index] => gamers.Find(g => g.PlayerIndex == index);

        internal void Add(SignedInGamer gamer)
        {
            gamers.Add(gamer);
            gamers.Sort((a, b) => a.PlayerIndex.CompareTo(b.PlayerIndex));
        }

        internal void Clear()
        {
            gamers.Clear();
        }

        public IEnumerator<SignedInGamer> GetEnumerator()
        {
            return gamers.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class GamerProfile
    {
        /// <summary>A blank 64x64 grey picture, as a BMP that Texture2D.FromStream reads.</summary>
        public Stream GetGamerPicture()
        {
            const int size = 64;
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            writer.Write((byte)'B');
            writer.Write((byte)'M');
            writer.Write(54 + size * size * 4);
            writer.Write(0);
            writer.Write(54);
            writer.Write(40);
            writer.Write(size);
            writer.Write(size);
            writer.Write((short)1);
            writer.Write((short)32);
            writer.Write(0);
            writer.Write(size * size * 4);
            writer.Write(2835);
            writer.Write(2835);
            writer.Write(0);
            writer.Write(0);
            for (int i = 0; i < size * size; i++)
                writer.Write(0xFF808080u);
            writer.Flush();
            stream.Position = 0;
            return stream;
        }
    }

    public static class Guide
    {
        /// <summary>True until a test's own call says the game is paid for.</summary>
        public static bool IsTrialMode { get; set; } = true;

        /// <summary>There is no guide UI here, so it is never on screen.</summary>
        public static bool IsVisible => false;

        /// <summary>
        /// Signs in an offline profile on each connected pad that is holding A and has none, up to
        /// paneCount, and raises SignedInGamer.SignedIn for each.
        /// </summary>
        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
            for (var index = PlayerIndex.One; index <= PlayerIndex.Four && paneCount > 0; index++)
            {
                GamePadState state = GamePad.GetState(index);
                if (!state.IsConnected || state.Buttons.A != ButtonState.Pressed || Gamer.SignedInGamers[index] != null)
                    continue;
                var gamer = new SignedInGamer(index, "Player " + ((int)index + 1));
                Gamer.SignedInGamers.Add(gamer);
                SignedInGamer.RaiseSignedIn(gamer);
                paneCount--;
            }
        }

        /// <summary>No LIVE messaging here: does nothing.</summary>
        public static void ShowComposeMessage(PlayerIndex player, string text, IEnumerable<Gamer> recipients)
        {
        }

        /// <summary>No LIVE invites here: does nothing.</summary>
        public static void ShowGameInvite(PlayerIndex player, IEnumerable<Gamer> recipients)
        {
        }
    }

    /// <summary>
    /// Starts the console's services for a game: nobody signed in, trial licence, and the two
    /// virtual pads (VirtualPads) plugged in and fed from the keyboard every frame.
    /// </summary>
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
            Gamer.SignedInGamers.Clear();
            Guide.IsTrialMode = true;
            VirtualPads.Attach();
            game.Disposed += (sender, e) => VirtualPads.Detach();
        }

        public override void Update(GameTime gameTime)
        {
            VirtualPads.UpdateFromKeyboard(Keyboard.GetState());
            base.Update(gameTime);
        }
    }
}
