using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using System;

namespace zombie_ops {
    public partial class Game1 : Microsoft.Xna.Framework.Game {
        /// <summary>
        /// Fixed size of the zombies array; zombies are held in this preallocated array of 1000
        /// slots rather than a growing list.
        /// </summary>
        private const int zombie_length = 1000;
        /// <summary>
        /// Sizes soldiers, stimuli and stimuli_range together, so one soldier index selects
        /// matching entries in all three.
        /// </summary>
        private const int soldier_length = 5;

        private bool have_bandage = true;

        private Texture2D pixel;
        private Texture2D arrow;

        // Skybox
        private Texture2D[] skyboxTextures;
        private Model skyboxModel;

        //Effects
        private Effect effect;

        // Images
        private Texture2D back_black;
        private int soldier_hi = 0;
        private Texture2D head_soldier_image;
        private Model gem;
        private Texture2D gem_image;

        private int scream_timer = 0;

        private bool radar = true;

        private Vector2 switch_tile;

        private Model shuriken;
        private Texture2D shuriken_image;

        private bool tutorial_greeting = false;
        private int level_timer = 0;

        //AI
        private int range = 26;

        // Soldier references
        private Soldier[] soldiers = new Soldier[soldier_length];
        private int friends = 0;

        private Model soldier;
        private Model soldier_die1;
        private Model soldier_die2;
        private Model soldier_run1;
        private Model soldier_run2;
        private Model soldier_attack1;
        private Model soldier_attack2;
        private Model soldier_attack3;

        private Texture2D soldier_image;
        private Texture2D soldier_die_image;        
        private Texture2D soldier_attack_image;

        // Favoring C# coding styles here.
        // XBOX Stuff

        // Reference for our save file.
        private SaveLevelData Save;
        /// <summary>
        /// Cleared on sign-out; code that saves or loads must handle null here.
        /// </summary>
        public StorageDevice Remember_Device;

        // Used for drive communication
        public int storage_state = 3;

        public bool GameLoadRequested = false;
        public bool GameSaveRequested = false;

        /// <summary>
        /// Shared by DoSaveGame and DoLoadGame and also reset on sign-out, so only one storage
        /// operation can be in flight at a time.
        /// </summary>
        private IAsyncResult result = null;

        public SignedInGamer gamer = null;

        private SpriteFont title_font;
        private bool ask_once = false;

        private bool know_device = false;

        private int prevent_actions = 0;

        private Texture2D broken;
        private Texture2D feedback;
        private Texture2D red;
        private Texture2D help;

        private int highest_level = 1;

        private bool title_menu = true;
        private int level = 1;

        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        SpriteFont font;

        private int seed = 0;

        BoundingFrustum Frustum;

        // For new weapons and armor
        Model sexy_bow;
        Texture2D sexy_bow_image;

        Model sexy_sword;
        Texture2D sexy_sword_image;

        Model dagger2;
        Texture2D dagger2_image;

        Model mace;
        Texture2D mace_image;

        Model axe;
        Texture2D axe_image;
        
        Model sword;
        Texture2D sword_image;

        Model crossbow;
        Texture2D crossbow_image;

        Model bolt;
        Texture2D bolt_image;

        Model quiver;
        Texture2D quiver_image;

        Model rock;
        Texture2D rock_image;

        Model food;
        Texture2D food_image;

        Model bandage;
        Texture2D bandage_image;
        
        Model dagger;
        Texture2D dagger_image;

        Model boots;
        Texture2D boots_image;

        Model ring;
        Texture2D ring_image;

        Model armor;
        Texture2D armor_image;

        Model lance;
        Texture2D lance_image;

        Model javelin;
        Texture2D javelin_image;

        bool feedback_screen = false;
        bool help_screen = false;

        bool player_chosen = false;
        PlayerIndex myIndex;

        int reload = 0;
        int max_reload = 40;

        int[,] durability = new int[3, 2];
        bool one_time = true;

        int loading = 0;

        int new_level = 0;

        int dead_timer = 0;

        int kill_count = 0;
        int kill_timer = 0;
        int max_kill_timer = 200;

        int talk_timer = 0;
        int talk_max = 200;

        int spotted_count = 0;
        int spotted_timer = 0;
        int max_spotted_timer = 3000;

        // Sound Effect List
        Song[] songs = new Song[2];
        /// <summary>
        /// The sound array has 79 fixed slots, so any index used into it must stay within 0 to 78.
        /// </summary>
        SoundEffect[] sounds = new SoundEffect[79];
        bool switch_music = true;
        int new_music = 0;

        public int zombies_left = 0;

        List<Loot_Item> loot_items = new List<Loot_Item>();
        Model ybutton;
        Texture2D ybutton_image;
        public bool show_search;

        bool has_boots = false;
        bool has_ring = false;
        bool has_armor = false;
        bool has_gem = false;

        /// <summary>
        /// Life and energy both start at 1000.
        /// </summary>
        float life = 1000.0f;
        float energy = 1000.0f;
        float energy_timer = 0.0f;
        float max_energy_timer = 100.0f;

        bool taking_damage = false;

        bool throwing = false;
        string throwing_item = "";

        bool menu = false;
        Vector2 on_tile = new Vector2(0, 0);
        Vector2 select_tile = new Vector2(-1, -1); 
        Vector2 equip_tile = new Vector2(0, 0);


        // [row, col]
        int[,] items_count = new int[3, 2];
        string[,] items = new string[3, 2];

        Texture2D[] tiles = new Texture2D[2];

        List<Bullet> bullets = new List<Bullet>();

        public bool attacking = false;
        public float damage = 1.0f;
        public int attack_time = 0;
        public int attack_max = 100;
        /// <summary>
        /// hands_reset keeps the starting offset so hands can be returned to it after an attack
        /// moves them.
        /// </summary>
        public Vector3 hands = new Vector3(0.25f, -1.0f, -1.0f);
        public Vector3 hands_reset = new Vector3(0.25f, -1.0f, -1.0f);
        float hands_updownRot = 0.0f;
        float hands_leftrightRot = 0.0f;

        String weapon = "Axe";

        Model barricade;
        Model block;
        Model tree;
        Model leaves;

        Model zombie;
        Model crates;

        Model zombie_dead;
        Model zombie_dead2;

        Texture2D zombie_image;
        Texture2D zombie_image2;
        Texture2D zombie_image3;

        public BoundingBox cube_bound = new BoundingBox(new Vector3(-2, -2, -2), new Vector3(2, 2, 2));

        Zombie[] zombies = new Zombie[zombie_length];
        
        Vector2[] stimuli = new Vector2[soldier_length];
        float[] stimuli_range = new float[soldier_length];

        Camera camera;
        public float rotatey = 0.0f;

        public Vector3 search_spot;
        public float search_time = 0.0f;
        public float max_search_time = 50.0f;

        public int camera_x;
        public int camera_y;
        public int camera_z;

        Texture2D[] block_texture = new Texture2D[7];

        public Vector3 start = new Vector3(5, 2, 5);
        public Vector3 target = new Vector3(0, 2, 0);

        /// <summary>
        /// Indexed [x, y, z], giving a 20 by 4 by 20 grid of block values.
        /// </summary>
        public int[,,] map = new int[20, 4, 20];
        int max_x = 20;
        int max_z = 20;
        int max_y = 4;

        public Game1() {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";

            // Store Compatibility
            this.Components.Add(new GamerServicesComponent(this));
            // The handler is attached here in the constructor, so it is active before any content
            // loads or any gamer signs in.
            SignedInGamer.SignedOut += new EventHandler<SignedOutEventArgs>(SignedInGamer_SignedOut);
        }

        /// <summary>
        /// SignedOut fires for every gamer; only the player who owns the storage session clears it.
        /// </summary>
        void SignedInGamer_SignedOut(object sender, SignedOutEventArgs e) {
            // Clears the remembered device and pending async result so a stale StorageDevice is
            // not reused, and ask_once marks that the device has to be chosen again.
            if ((e.Gamer.PlayerIndex == myIndex) && player_chosen) {
                know_device = false;
                Remember_Device = null;
                result = null;
                ask_once = true;
            }
        }

        /// <summary>
        /// This function serializes the level information to the XBOX storage.
        /// </summary>
        public void DoSaveGame(StorageDevice d) {
            // Open a storage container
            result = d.BeginOpenContainer("MZ", null, null);
            // Blocks the calling thread until the container opens; the wait handle is closed right
            // after EndOpenContainer, so the same result cannot be waited on twice.
            result.AsyncWaitHandle.WaitOne();

            // EndOpenContainer must receive the same IAsyncResult that BeginOpenContainer
            // returned, and the field is overwritten on each save or load, so two of these calls
            // must never overlap.
            StorageContainer container = d.EndOpenContainer(result);
            result.AsyncWaitHandle.Close();

            // Check to see whether the save exists
            if (container.FileExists("MZ")) {
                // Delete it so that we can create one fresh
                container.DeleteFile("MZ");
            }

            // Save is a struct (Game1.Models.cs), so it holds a value even before any file was read.
            Save.level_info = this.highest_level;

            // Create the file.
            using (Stream stream = container.CreateFile("MZ")) {
                // Convert the object to XML data and put it in the stream
                XmlSerializer serializer = new XmlSerializer(typeof(SaveLevelData));
                // The file holds only level_info, so the highest level reached is the one value
                // that persists between sessions.
                serializer.Serialize(stream, Save);
            }

            // Dispose the container, to commit changes
            container.Dispose();
        }

        /// <summary>
        /// This function reads the level information from the XBOX storage.
        /// </summary>
        public void DoLoadGame(StorageDevice d) {
            // Open a storage container
            result = d.BeginOpenContainer("MZ", null, null);
            result.AsyncWaitHandle.WaitOne();

            StorageContainer container = d.EndOpenContainer(result);
            result.AsyncWaitHandle.Close();

            // Check to see whether the save exists
            if (container.FileExists("MZ")) {
                // Open the file
                using (Stream stream = container.OpenFile("MZ", FileMode.OpenOrCreate, FileAccess.Read)) {
                    // Convert the XML data in the stream to an object.
                    XmlSerializer serializer = new XmlSerializer(typeof(SaveLevelData));
                    // Replaces the whole Save object with the deserialized one; a file whose XML
                    // does not match SaveLevelData throws here, before highest_level is touched.
                    Save = (SaveLevelData)serializer.Deserialize(stream);
                }

                // Only a file that exists changes highest_level; on a device with no save it keeps
                // its current value, 1 at startup.
                highest_level = Save.level_info;
            }
            // Disposed on both paths so the container is never left open when no save file exists.
            container.Dispose();
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize() {
            base.Initialize();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent() {
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);

            // Load font
            font = Content.Load<SpriteFont>("SpriteFont1");
            title_font = Content.Load<SpriteFont>("SpriteFont2");

            // Bounds are read back from the array itself so they match the map's x and z sizes; y
            // stays fixed at 4, the array's middle dimension.
            max_x = map.GetLength(0);
            max_z = map.GetLength(2);
            max_y = 4;

        }
    }

}
