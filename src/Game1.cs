/*
 * Holds the game's shared state and the setup, storage and drawing helpers of the XNA game class,
 * split across partial files. The constructor creates the graphics manager, adds the gamer
 * services component and hooks the sign-in and invite events. DoSaveGame and DoLoadGame move one
 * player's gamertag and points between a Camera and an XML file in the "KB_Points" storage
 * container, blocking until the container opens. LoadModel swaps every mesh part's effect for a
 * clone of the shared effect field, so that field must be loaded before it is called. DrawSkybox
 * then depends on skyboxModel carrying effects with the "Textured" technique, and on
 * skyboxTextures having at least six slots.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using XNA_Data;

namespace Test_Multiplayer_Shooter
{
	public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        DateTime date;
        Vector3 flying_player;
        Texture2D[] gamer_picture = new Texture2D[2];
        GamerProfile[] profile = new GamerProfile[2];
        Stream[] ImageStream = new Stream[2];
        int tut = 0;
        bool show_tut = false;
        string[] tut_message = new string[5];
        bool tutorial = false;
        bool check_tutorial = false;
        Texture2D slow;
        float countdown = 0;
        float elapsed =0;
        float max_countdown=30;
        public int keep_sending =0;
        public int keep_sending_max = 5;
        Texture2D graphic_unlock;
        /// <summary>
        /// Axis-aligned box centred on the origin, 4 units on each side (from -2 to 2 on every
        /// axis).
        /// </summary>
        public BoundingBox cube_bound = new BoundingBox(new Vector3(-2, -2, -2), new Vector3(2, 2, 2));
        float timer = 0;
        float delay = 0.05f;
        
        //08/24/12 - New helper stuff
        public bool trial_mode = false;
        public bool warning = false;

        //11/19/12 - Looping game music & victory theme
        public SoundEffect[] sounds = new SoundEffect[6];
        public Song[] songs = new Song[2];
        bool switch_music = false;
        int new_music = 1;
        public bool play_victory = false;

        //11/20/12 - Memory save locations
        public struct SaveGameData
        {
            /// <summary>
            /// Only these two fields are written to and read from the XML save file.
            /// </summary>
            public string gamer_tag;
            public int points;
        };
        /// <summary>
        /// One buffer used by both save and load; after a successful load it still holds the values
        /// read from the file.
        /// </summary>
        SaveGameData Save;
        bool ask_once = false;
        public StorageDevice Remember_Device;
        bool know_device = false;

        //02/20/13 - Save winner's points in memory
        int winner = 0;
        int change_player = 0;

        //Added for save game/load game support
        public bool GameSaveRequested = false;
        public bool GameLoadRequested = false;
        /// <summary>
        /// Shared by DoSaveGame and DoLoadGame, and overwritten on each call.
        /// </summary>
        IAsyncResult result;


        KeyboardState oldKeyboardState;
        KeyboardState currentKeyboardState;


        //Networking Setup
        NetworkSession networkSession;
        AvailableNetworkSessionCollection availableSessions;
        int selectedSessionIndex;

        //Player state support
        PacketReader packetReader = new PacketReader();
        PacketWriter packetWriter = new PacketWriter();

        //Skybox support
        Texture2D[] skyboxTextures;
        Model skyboxModel;
        Effect effect;
		bool start_level = false;
		int sky_level = 2;
        GraphicsDeviceManager graphics;

        BoundingFrustum Frustum;

        //Health meter support
        SpriteBatch spriteBatch;
        SpriteFont font;

        //Player skin support
        int nextPlayer = 0;
        bool menu = true;
        bool select_skins = true;
        bool firstPlayer = false;
        bool secondPlayer = false;
        bool thirdPlayer = false;
        bool fourthPlayer = false;
        
        Vector3 power_pos = Vector3.Zero;
        int power_type = 0;

        int sound_timer = 0;
        
        /// <summary>
        /// 19 slots, so max_player_skins (18) is the last valid index; color_lock is sized to
        /// match.
        /// </summary>
        Texture2D[] player_skin = new Texture2D[19];
        int max_player_skins = 18;
        
        //11/21/12 - Added aiming support for 4 player select
        Texture2D arm;
        public int[] color_lock = new int[19];
        public int[] model_lock = new int[18];

        /// <summary>
        /// 18 slots, so max_player_models (17) is the last valid index; model_lock is sized to
        /// match.
        /// </summary>
        public Model[] player_model = new Model[18];
        int max_player_models = 17;
        /// <summary>
        /// These four-entry arrays are used side by side, so index n in one goes with index n in
        /// the others.
        /// </summary>
        SignedInGamer[] gamer_viewports = new SignedInGamer[4];
        int[] gamer_viewports_index = new int[4];
        Camera[] camera = new Camera[4];
        
        //Collision support, vector support
        public Vector3 start = new Vector3(5, 2, 5);
        public Vector3 target = new Vector3(0, 2, 0);

        //Game state support
        public int block_total = 0;
        public int survivors = 2;
        public int starting_players = 2;
        public List<bool> is_alive = new List<bool>();

        //Game message support
        public List<string> gamer_tag = new List<string>();

        Texture2D[] blocktexture = new Texture2D[6];

        bool game_load= false;
        int load_frames = 0;
        Texture2D title;
        Texture2D a_button;
        float rotate_title = 0;
        Texture2D transparent_block;
        Texture2D black;
        Texture2D sticks;

        //Lists to hold all the boxes and bullets
        int next_block = 0;
        public List<Block> blocks = new List<Block>();
        List<Block> flying_blocks = new List<Block>();
        public List<Bullet> bullets = new List<Bullet>();
        List<Bullet> flying_bullets = new List<Bullet>();

        public List<Bullet> temp_bullets = new List<Bullet>();
        public List<Camera> temp_cameras = new List<Camera>();

        int flying_player_reload = 0;
        int score = 0;
        SoundEffect[] power_sounds = new SoundEffect[11];
        bool sound_played = false;
        bool power_available = false;

        public Texture2D bloodred;
        //Squares need to be in a list to store their kill values
        public List<int> kill_blocks = new List<int>();
        int kill_blocks_timer = 0;
        int max_kill_blocks_timer = 300;
        //Listen, don't add these particles in main, do it where collision is detected
        //All that should be in main are drawing calls. It makes code maintence a nightmare!!
        public List<Particle> particles = new List<Particle>();

        //Busted meshes for impact
        Model model;
        public Model beam;
        Texture2D beam_texture;
        public Model bullet_model;
        Texture2D bullet;
        Texture2D sky;

        //Unlocking ability
        bool check_unlock =false;
        bool new_unlock =false;

        PlayerIndex first_pad;
        
		Model mark;
        Model breaker;


        public SpriteBatch targetBatch;
        public RenderTarget2D target2D; 
        public SoundEffect s1;

        public Game1()
        {
            // The graphics manager must be created in the constructor, before the game runs, so
            // the device exists when LoadContent runs.
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            // The gamer services component must be registered for SignedInGamer and NetworkSession
            // features to work; both events below are static, so their handlers stay attached for
            // the life of the process.
            this.Components.Add(new GamerServicesComponent(this));
            SignedInGamer.SignedIn += new EventHandler<SignedInEventArgs>(SignedInGamer_SignedIn);
            NetworkSession.InviteAccepted += new EventHandler<InviteAcceptedEventArgs>(NetworkSession_InviteAccepted);
        }

        void NetworkSession_InviteAccepted(object sender, InviteAcceptedEventArgs e)
        {
            if (e.IsCurrentSession)
	        {
	        }
	         else
	        {
		    }
		}
        public void DoSaveGame(StorageDevice d, Camera c)
        {
            // The call blocks on the wait handle until the container is open, which stalls the
            // calling thread until storage responds.
            result = d.BeginOpenContainer("KB_Points", null, null);

            // Wait for the WaitHandle to become signaled.
            result.AsyncWaitHandle.WaitOne();

            StorageContainer container = d.EndOpenContainer(result);

            // Close the wait handle.
            result.AsyncWaitHandle.Close();

            // Removes any earlier save, so the file created below holds only the current gamertag
            // and points.
            if (container.FileExists("KB_Points"))
                container.DeleteFile("KB_Points");
           
            //Save stores player's gamer tag & total points acquired
            
            Save.gamer_tag = c.gamer.Gamertag;
            Save.points = c.points;

            Stream stream = container.CreateFile("KB_Points");

            using (stream)
            {
                // Convert the object to XML data and put it in the stream.
                XmlSerializer serializer = new XmlSerializer(typeof(SaveGameData));
                serializer.Serialize(stream, Save);
            }
            // Disposing the container is what commits the written file to the storage device.
            container.Dispose();
        }

        /// <summary>
        /// Opens the same container as DoSaveGame and, if the file exists, deserializes it into
        /// Save and copies only the points back into c. If there is no file, neither c nor Save
        /// changes.
        /// </summary>
        public void DoLoadGame(StorageDevice d, ref Camera c)
        {

            result = d.BeginOpenContainer("KB_Points", null, null);

            // Wait for the WaitHandle to become signaled.
            result.AsyncWaitHandle.WaitOne();

            StorageContainer container = d.EndOpenContainer(result);

            // Close the wait handle.
            result.AsyncWaitHandle.Close();

            // Check for the file.
            if (container.FileExists("KB_Points"))
            {
                //We found the file!

                Stream stream = container.OpenFile("KB_Points", FileMode.Open, FileAccess.Read);

                using (stream)
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(SaveGameData));
                    Save = (SaveGameData)serializer.Deserialize(stream);
                   
                }

                //Load player points
                c.points = Save.points;
            }
            // The container is disposed whether or not a save file was found.
            container.Dispose();            
        }

        private void SignedInGamer_SignedIn(object sender, SignedInEventArgs e)
        {
            // Tags every gamer who signs in with PlayerIndex.One, whichever controller they used.
            e.Gamer.Tag = PlayerIndex.One;
        }

        // Helper for loading a model along with any textures on it.

        Model LoadModel(string assetName, out Texture2D[] textures)
        {
            // Loading goes through the ContentManager, so repeated loads of the same asset name
            // return the same cached Model.
            Model model = Content.Load<Model>(assetName);

            // One texture slot per mesh; each slot is filled from the mesh's BasicEffect in mesh
            // order.
            textures = new Texture2D[model.Meshes.Count];

            int i = 0;
            // Textures are copied out before the effects are replaced below, because the swap
            // drops the original BasicEffects that hold them. The foreach cast throws if any mesh
            // effect is not a BasicEffect.
            foreach (ModelMesh mesh in model.Meshes)
                foreach (BasicEffect currentEffect in mesh.Effects)
                    textures[i++] = currentEffect.Texture;
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (ModelMeshPart meshParts in mesh.MeshParts)
                {
                    // Each part gets its own clone, so setting parameters on one part does not
                    // change the others.
                    meshParts.Effect = effect.Clone();
                }
            }
            
            return model;
        }

        
        /// <summary>
        /// Draws the skybox around the given camera.
        /// </summary>
        void DrawSkybox(Camera camera, int sky_num)
        {
            // Clamping stops the sampler from wrapping to the opposite edge of a face texture,
            // which would show as seams where the cube faces meet.
            SamplerState ss = new SamplerState();
            ss.AddressU = TextureAddressMode.Clamp;
            ss.AddressV = TextureAddressMode.Clamp;
            
            graphics.GraphicsDevice.SamplerStates[0] = ss;

            DepthStencilState dss = new DepthStencilState();
            // With depth testing and writes off, the sky never hides anything drawn after it and
            // leaves the depth buffer free for the scene.
            dss.DepthBufferEnable = false;
            graphics.GraphicsDevice.DepthStencilState = dss;
            Matrix[] skyboxTransforms = new Matrix[skyboxModel.Bones.Count];
            // Absolute transforms place each mesh by its full bone chain rather than relative to
            // its parent.
            skyboxModel.CopyAbsoluteBoneTransformsTo(skyboxTransforms);
            int i = 0;

            //To add a new skybox, put its textures in content and add the asset names here.
            switch (sky_num)
			{
				case 1:
                    skyboxTextures[0] = Content.Load<Texture2D>("skybox_top");
                    skyboxTextures[1] = Content.Load<Texture2D>("skybox_right");
                    skyboxTextures[2] = Content.Load<Texture2D>("skybox_left");
                    skyboxTextures[3] = Content.Load<Texture2D>("skybox_front");
                    skyboxTextures[4] = Content.Load<Texture2D>("skybox_back");
                    skyboxTextures[5] = Content.Load<Texture2D>("skybox_bottom");
                    break;
				case 2:
                    skyboxTextures[0] = Content.Load<Texture2D>("space_box_left");
                    skyboxTextures[1] = Content.Load<Texture2D>("space_box_right");
                    skyboxTextures[2] = Content.Load<Texture2D>("space_box_bottom");
                    skyboxTextures[3] = Content.Load<Texture2D>("space_box_front");
                    skyboxTextures[4] = Content.Load<Texture2D>("space_box_back");
                    skyboxTextures[5] = Content.Load<Texture2D>("space_box_top");
                    break;

			}
                       
            foreach (ModelMesh mesh in skyboxModel.Meshes)
            {
                foreach (Effect CurrentEffect in mesh.Effects)
                {
                    // Translating by the camera position keeps the box centred on the viewer, so
                    // the sky never gets closer as the camera moves.
                    Matrix worldMatrix = skyboxTransforms[mesh.ParentBone.Index] *
                     Matrix.CreateTranslation(camera.cameraPosition);
                    // The effect must expose the "Textured" technique and the xWorld, xView,
                    // xProjection and xTexture parameters. BasicEffect has none of these, so the
                    // skybox meshes need the custom shared effect.
                    CurrentEffect.CurrentTechnique = CurrentEffect.Techniques["Textured"];
                    CurrentEffect.Parameters["xWorld"].SetValue(worldMatrix);
                    CurrentEffect.Parameters["xView"].SetValue(camera.view);
                    CurrentEffect.Parameters["xProjection"].SetValue(camera.projection);
                    // i advances once per effect across all meshes, taking textures 0 to 5 in
                    // order.
                    CurrentEffect.Parameters["xTexture"].SetValue(skyboxTextures[i++]);
                }

                mesh.Draw();
            }
            
            // Turns depth testing back on so later scene geometry is sorted normally.
            dss = new DepthStencilState();
            dss.DepthBufferEnable = true;
            graphics.GraphicsDevice.DepthStencilState = dss;
        }
        
        
        

        protected override void Initialize()
        {
            // base.Initialize runs the registered components' initialization and then calls
            // LoadContent.
            base.Initialize();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // The sprite batch needs the graphics device, which exists by the time LoadContent
            // runs.
            spriteBatch = new SpriteBatch(GraphicsDevice);
            font = Content.Load<SpriteFont>("SpriteFont1");
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {            
        }
    }
}
