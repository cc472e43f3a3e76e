/*
 * Runs a top-down shooter on the XNA framework's Game loop: Main builds Game1 and runs it,
 * Initialize sets up the world and the high-score list, and LoadContent loads textures and fonts
 * before moving the state machine from Loading to MainMenu. Each frame, Update advances whichever
 * GameState is current and Draw renders the same state. The lists of enemy, bullet, island and
 * explosion positions are changed only by Update and only read by Draw. High scores are held as
 * text, highest first, and are written back to a file beside the program whenever a dying player's
 * score enters the list.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace SkiesOfWW2
{
    /// <summary>
    /// Marks a spot where a plane was destroyed; Game1 draws the explosion sprite at Position until
    /// CountDown reaches zero.
    /// </summary>
    internal class Explosion
    {
        private Vector2 Position;
        private int CountDown;

        /// <summary>
        /// (x, y) is the top-left corner of the destroyed plane's sprite, so the explosion image
        /// covers the plane's box; each explosion starts with five ticks to live.
        /// </summary>
        public Explosion(float x, float y)
        {
            Position = new Vector2(x, y);
            CountDown = 5;
        }

        /// <summary>
        /// Called once per Playing update; Game1 removes the explosion as soon as Count reads 0
        /// after a tick.
        /// </summary>
        public void tick()
        {
            CountDown--;
        }

        public int Count { get { return CountDown; } }
        public Vector2 position { get { return Position; } }
    }

    internal static class Program
    {
        /// <summary>
        /// The using block disposes the game once Run returns, which happens when the window
        /// closes.
        /// </summary>
        private static void Main(string[] args)
        {
            using (Game1 game = new Game1())
            {
                game.Run();
            }
        }
    }

    /// <summary>
    /// This is the main type for your game.
    /// </summary>
    public class Game1 : Game
    {
        /// <summary>
        /// Loading lasts only until LoadContent finishes; Update and Draw both branch on this value
        /// every frame.
        /// </summary>
        enum GameState { Loading, MainMenu, Playing, GameOver, HighScoreList }

        /// <summary>
        /// Sizes are in pixels and match the source rectangles cut from each texture; collision
        /// tests use half of these sizes as box radii. Speeds are in pixels per Update call.
        /// </summary>
        private const int PLAYER_WIDTH = 100;
        private const int PLAYER_HEIGHT = 76;
        private const int PLAYER_SPEED = 4;

        private const int ENEMY_WIDTH = 85;
        private const int ENEMY_HEIGHT = 65;
        private const int ENEMY_SPEED = 3;

        private const int BULLET_WIDTH = 16;
        private const int BULLET_HEIGHT = 16;
        /// <summary>
        /// Negative because bullets travel up the screen, toward smaller Y.
        /// </summary>
        private const int BULLET_SPEED = -5;
        private const int BULLET_COOLDOWN = 20;

        private const int ENEMY_POINTS = 100;

        /// <summary>
        /// Once Initialize finishes, the high-score list holds this many entries.
        /// </summary>
        private const int NUM_HIGH_SCORES = 5;

        private const int ISLAND_SPEED = 2;
        private const int ISLAND_WIDTH = 64;
        private const int ISLAND_HEIGHT = 65;

        private String HIGH_SCORE_FILE;

        private GraphicsDeviceManager graphics;
        private SpriteBatch spriteBatch;

        //Player
        private Vector2 PlayerPos;
        private Texture2D GoodPlaneTexture;
        private Rectangle PlayerRectangle;

        //Enemies
        private List<Vector2> EnemyPositions;
        private Texture2D EnemyTexture;
        private Rectangle EnemyRectangle;

        //Bullets, Player and Enemies
        private List<Vector2> Bullets;
        private Texture2D BulletTexture;
        private Rectangle BulletRectangle;

        //Explosions
        private List<Explosion> Explosions;
        private Texture2D ExplosionTexture;
        private Rectangle ExplosionRectangle;

        /// <summary>
        /// Scores as text, kept highest first: index 0 is the best, and the last index is the
        /// lowest score that still counts.
        /// </summary>
        private List<String> HighScoreList;

        //Islands
        private Texture2D IslandTexture;
        private Rectangle IslandRectangle;
        private List<Vector2> Islands;

        //Other
        private Random rand;
        private int cooldown;   //Bullet cooldown
        private SpriteFont Font;
        private SpriteFont FontLarger;
        private GameState State;
        private long Score;
        private Boolean newHighScore;
        /// <summary>
        /// True means "Play Game" is highlighted; false means "High Scores" is.
        /// </summary>
        private Boolean menuSelect;

        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            State = GameState.Loading;
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            // AppContext.BaseDirectory is the folder holding the application, so the score file
            // sits beside the program.
            HIGH_SCORE_FILE = Path.Combine(AppContext.BaseDirectory, "highscores.txt");

            //Initialize instance variables
            rand = new Random();

            PlayerRectangle = new Rectangle(0, 0, PLAYER_WIDTH, PLAYER_HEIGHT);
            // Centres the plane horizontally and rests its bottom edge on the bottom of the back
            // buffer; the same formula is reused when a round restarts.
            PlayerPos = new Vector2((graphics.PreferredBackBufferWidth - PLAYER_WIDTH) / 2,
                                    graphics.PreferredBackBufferHeight - PLAYER_HEIGHT);

            EnemyRectangle = new Rectangle(0, 0, ENEMY_WIDTH, ENEMY_HEIGHT);
            EnemyPositions = new List<Vector2>();
            // EnemyPositions must exist first, because newEnemyPosition checks each new spot
            // against the list.
            addNewEnemies(3);

            BulletRectangle = new Rectangle(0, 0, BULLET_WIDTH, BULLET_HEIGHT);
            Bullets = new List<Vector2>();

            cooldown = 0;

            Explosions = new List<Explosion>();
            // Source rectangle for the explosion sprite, 100 by 79 pixels; the explosion has no
            // named size constants.
            ExplosionRectangle = new Rectangle(0, 0, 100, 79);

            Score = 0;

            HighScoreList = new List<String>();

            // On first run, five zero scores are written so that the file and the in-memory list
            // start out identical.
            if (!File.Exists(HIGH_SCORE_FILE))
            {
                //try to create a new high-score file
                try
                {
                    using (StreamWriter Writer = new StreamWriter(File.Open(HIGH_SCORE_FILE, FileMode.Create)))
                    {
                        for (int i = 0; i < NUM_HIGH_SCORES; i++)
                        {
                            HighScoreList.Add("0");
                            Writer.WriteLine("0");
                        }

                        Writer.Flush();
                        Writer.Close();
                    }
                }
                catch (Exception)
                {
                    //the file can't be written: play on with five zeros in memory
                    while (HighScoreList.Count < NUM_HIGH_SCORES) HighScoreList.Add("0");
                }
            }
            else
            {
                // Reads exactly five lines, and each must parse as a long, because Update passes
                // the entries to long.Parse when the player dies.
                using (StreamReader Reader = new StreamReader(HIGH_SCORE_FILE))
                {
                    for (int i = 0; i < NUM_HIGH_SCORES; i++)
                    {
                        HighScoreList.Add(Reader.ReadLine());
                    }
                }
            }

            newHighScore = false;

            Islands = new List<Vector2>();
            for (int i = 0; i < 3; i++)
            {
                // Islands start just above the visible area, with Y between -149 and -50, so they
                // scroll into view rather than appearing on screen.
                Islands.Add(new Vector2(rand.Next(graphics.PreferredBackBufferWidth),
                                        -50 - rand.Next(100)));
            }

            IslandRectangle = new Rectangle(0, 0, ISLAND_WIDTH, ISLAND_HEIGHT);

            // The main menu opens with Play Game selected.
            menuSelect = true;

            base.Initialize();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);

            //Load all textures
            GoodPlaneTexture = Content.Load<Texture2D>("allied");
            EnemyTexture = Content.Load<Texture2D>("axis");
            BulletTexture = Content.Load<Texture2D>("bullet");
            ExplosionTexture = Content.Load<Texture2D>("explosion");

            //Load fonts
            Font = Content.Load<SpriteFont>("normal");
            FontLarger = Content.Load<SpriteFont>("FontLarger");

            IslandTexture = Content.Load<Texture2D>("island");

            // The textures and fonts are ready only from this point, so the state machine leaves
            // Loading here; in Loading, Draw shows nothing but the clear colour.
            State = GameState.MainMenu;
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world, checking for collisions,
        /// gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // Input is read as a held state each frame, from both the keyboard and the first
            // gamepad.
            switch (State)
            {
                case GameState.Loading:
                    //nothing for now...
                    break;
                case GameState.HighScoreList:
                    if (Keyboard.GetState().IsKeyDown(Keys.Space) || GamePad.GetState(PlayerIndex.One).Buttons.B == ButtonState.Pressed)
                    {
                        State = GameState.MainMenu;
                    }
                    break;

                case GameState.MainMenu:
                    // Up or Down, on the stick or the keys, picks an item; the choice stays until
                    // the other direction is pushed.
                    if (GamePad.GetState(PlayerIndex.One).ThumbSticks.Left.Y > 0f || Keyboard.GetState().IsKeyDown(Keys.Up))
                    {
                        menuSelect = true;
                    }
                    else if (GamePad.GetState(PlayerIndex.One).ThumbSticks.Left.Y < 0f || Keyboard.GetState().IsKeyDown(Keys.Down))
                    {
                        menuSelect = false;
                    }

                    // Going to Playing does not reset the round: it continues with the lists as
                    // Initialize or the GameOver reset left them.
                    if (Keyboard.GetState().IsKeyDown(Keys.Enter) || GamePad.GetState(PlayerIndex.One).Buttons.A == ButtonState.Pressed)
                    {
                        if (menuSelect)
                        {
                            State = GameState.Playing;
                        }
                        else
                        {
                            State = GameState.HighScoreList;
                        }
                    }

                    break;

                case GameState.GameOver:
                    if (Keyboard.GetState().IsKeyDown(Keys.Enter) || GamePad.GetState(PlayerIndex.One).Buttons.A == ButtonState.Pressed)
                    {
                        // Both GameOver branches reset the same round state and differ only in
                        // where they go next; the islands and the high-score list are kept.
                        Score = 0;
                        newHighScore = false;
                        EnemyPositions.Clear();
                        addNewEnemies(3);
                        PlayerPos = new Vector2((graphics.PreferredBackBufferWidth - PLAYER_WIDTH) / 2,
                                                graphics.PreferredBackBufferHeight - PLAYER_HEIGHT);
                        Bullets.Clear();
                        Explosions.Clear();
                        State = GameState.Playing;
                    }
                    else if (Keyboard.GetState().IsKeyDown(Keys.Back) || GamePad.GetState(PlayerIndex.One).Buttons.B == ButtonState.Pressed)
                    {
                        Score = 0;
                        newHighScore = false;
                        EnemyPositions.Clear();
                        addNewEnemies(3);
                        PlayerPos = new Vector2((graphics.PreferredBackBufferWidth - PLAYER_WIDTH) / 2,
                                                graphics.PreferredBackBufferHeight - PLAYER_HEIGHT);
                        Bullets.Clear();
                        Explosions.Clear();
                        State = GameState.MainMenu;
                    }

                    break;

                case GameState.Playing:
                    // On each axis the stick wins over the keyboard. Its deflection, from -1 to 1,
                    // scales the step, so full tilt moves 4 pixels, and Clamp keeps the plane on
                    // screen.
                    if (GamePad.GetState(PlayerIndex.One).ThumbSticks.Left.X != 0)
                    {
                        PlayerPos.X = MathHelper.Clamp(PlayerPos.X + GamePad.GetState(PlayerIndex.One).ThumbSticks.Left.X * PLAYER_SPEED,
                                                       0, graphics.PreferredBackBufferWidth - PLAYER_WIDTH);
                    }
                    else if (Keyboard.GetState().IsKeyDown(Keys.Left))
                    {
                        // Keyboard moves are whole PLAYER_SPEED steps. For example, at X = 4 the
                        // test 4 - 4 > 0 fails, the second test holds for 0, and X is set to 0.
                        if (PlayerPos.X - PLAYER_SPEED > 0)
                        {
                            PlayerPos.X -= PLAYER_SPEED;
                        }
                        else if (PlayerPos.X - PLAYER_SPEED >= 0 && PlayerPos.X - PLAYER_SPEED <= PLAYER_SPEED)
                        {
                            PlayerPos.X = 0;
                        }
                    }
                    else if (Keyboard.GetState().IsKeyDown(Keys.Right))
                    {
                        // This mirrors the left edge: the step is taken only if the plane's right
                        // side stays inside the buffer, and the second test snaps X to the buffer
                        // width minus 100.
                        if (PlayerPos.X + PLAYER_WIDTH + PLAYER_SPEED < graphics.PreferredBackBufferWidth)
                        {
                            PlayerPos.X += PLAYER_SPEED;
                        }
                        else if (PlayerPos.X + PLAYER_WIDTH + PLAYER_SPEED <= graphics.PreferredBackBufferWidth
                            && PlayerPos.X + PLAYER_WIDTH + PLAYER_SPEED >= graphics.PreferredBackBufferWidth - PLAYER_SPEED)
                        {
                            PlayerPos.X = graphics.PreferredBackBufferWidth - PLAYER_WIDTH;
                        }
                    }

                    if (GamePad.GetState(PlayerIndex.One).ThumbSticks.Left.Y != 0)
                    {
                        // The stick value is subtracted because the stick reports up as positive
                        // while screen Y grows downward; pushing fully up lowers Y by 4.
                        PlayerPos.Y = MathHelper.Clamp(PlayerPos.Y - GamePad.GetState(PlayerIndex.One).ThumbSticks.Left.Y * PLAYER_SPEED,
                                                       0, graphics.PreferredBackBufferHeight - PLAYER_HEIGHT);
                    }
                    else if (Keyboard.GetState().IsKeyDown(Keys.Up))
                    {
                        if (PlayerPos.Y - PLAYER_SPEED > 0)
                        {
                            PlayerPos.Y -= PLAYER_SPEED;
                        }
                        else if (PlayerPos.Y - PLAYER_SPEED >= 0 && PlayerPos.Y - PLAYER_SPEED <= PLAYER_SPEED)
                        {
                            PlayerPos.Y = 0;
                        }
                    }
                    else if (Keyboard.GetState().IsKeyDown(Keys.Down))
                    {
                        if (PlayerPos.Y + PLAYER_HEIGHT + PLAYER_SPEED < graphics.PreferredBackBufferHeight)
                        {
                            PlayerPos.Y += PLAYER_SPEED;
                        }
                        else if (PlayerPos.Y + PLAYER_HEIGHT + PLAYER_SPEED <= graphics.PreferredBackBufferHeight
                            && PlayerPos.Y + PLAYER_HEIGHT + PLAYER_SPEED >= graphics.PreferredBackBufferHeight - PLAYER_SPEED)
                        {
                            PlayerPos.Y = graphics.PreferredBackBufferHeight - PLAYER_HEIGHT;
                        }
                    }

                    // A shot needs cooldown below zero. Firing sets it to 20, and the decrement
                    // below makes it 19 in the same frame, so it reaches -1 only at the 21st
                    // update afterwards; held fire therefore shoots every 21 updates. Cooldown
                    // keeps falling while nothing fires, so the next press shoots at once.
                    if ((Keyboard.GetState().IsKeyDown(Keys.Space) || GamePad.GetState(PlayerIndex.One).Triggers.Right > 0) && cooldown < 0)
                    {
                        // Centres the 16-pixel bullet on the 100-pixel plane (X + 50 - 8) and
                        // starts it half its height above the nose.
                        Bullets.Add(new Vector2(PlayerPos.X + PLAYER_WIDTH / 2 - BULLET_WIDTH / 2,
                                                PlayerPos.Y - BULLET_HEIGHT / 2));
                        cooldown = BULLET_COOLDOWN;
                    }

                    cooldown--;

                    // A hit needs the bullet's centre within 42 pixels horizontally and 32 pixels
                    // vertically of the enemy's centre, which is half the enemy box under integer
                    // division of 85 and 65.
                    for (int i = 0; i < Bullets.Count; i++)
                    {
                        for (int j = 0; j < EnemyPositions.Count; j++)
                        {
                            Vector2 BulletCenter = new Vector2(Bullets[i].X + BULLET_WIDTH / 2,
                                                               Bullets[i].Y + BULLET_HEIGHT / 2);
                            Vector2 EnemyCenter = new Vector2(EnemyPositions[j].X + ENEMY_WIDTH / 2,
                                                               EnemyPositions[j].Y + ENEMY_HEIGHT / 2);
                            if (Math.Abs(BulletCenter.X - EnemyCenter.X) < ENEMY_WIDTH / 2 && Math.Abs(BulletCenter.Y - EnemyCenter.Y) < ENEMY_HEIGHT / 2)
                            {
                                Explosions.Add(new Explosion(EnemyPositions[j].X, EnemyPositions[j].Y));
                                // Removing the bullet and stepping i back makes the outer loop
                                // test the bullet that slid into index i; the break stops the
                                // removed bullet from being tested against more enemies.
                                Bullets.Remove(Bullets[i]);
                                i--;
                                EnemyPositions.Remove(EnemyPositions[j]);
                                j--;
                                Score += ENEMY_POINTS;
                                // Each kill replaces the enemy, and one time in three adds an
                                // extra one, which gives about 1.33 new enemies per kill, so the
                                // sky fills up as the score climbs.
                                if (rand.Next(3) == 0) addNewEnemies(2);
                                else addNewEnemies(1);
                                break;
                            }
                        }
                    }

                    Vector2 PlayerCenter = new Vector2(PlayerPos.X + PLAYER_WIDTH / 2, PlayerPos.Y + PLAYER_HEIGHT / 2);

                    for (int i = 0; i < EnemyPositions.Count; i++)
                    {
                        Vector2 EnemyCenter = new Vector2(EnemyPositions[i].X + ENEMY_WIDTH / 2, EnemyPositions[i].Y + ENEMY_HEIGHT / 2);

                        // The player hit test uses the player's half-size, 50 by 38, around the
                        // two centres; the first touching enemy ends the round.
                        if (Math.Abs(PlayerCenter.X - EnemyCenter.X) < PLAYER_WIDTH / 2 && Math.Abs(PlayerCenter.Y - EnemyCenter.Y) < PLAYER_HEIGHT / 2)
                        {
                            // GameOver never ticks explosions, so this one stays on the Game Over
                            // screen in place of the player.
                            Explosions.Add(new Explosion(PlayerPos.X, PlayerPos.Y));
                            EnemyPositions.Remove(EnemyPositions[i]);
                            // Only a score above the lowest entry qualifies, and every entry must
                            // parse as a long.
                            if (Score > long.Parse(HighScoreList[HighScoreList.Count - 1]))
                            {
                                newHighScore = true;
                                long TempScore = Score;
                                // The displaced value is carried down the list. With
                                // 500,300,200,0,0 and a score of 350: at j=1, 350 replaces 300 and
                                // 300 is carried; at j=2, 300 replaces 200; at j=3, 200 replaces
                                // 0; at j=4, nothing changes. The list becomes 500,350,300,200,0,
                                // and the old lowest drops off.
                                for (int j = 0; j < NUM_HIGH_SCORES; j++)
                                {
                                    if (TempScore > long.Parse(HighScoreList[j]))
                                    {
                                        long ListScore = long.Parse(HighScoreList[j]);
                                        HighScoreList[j] = "" + TempScore;
                                        TempScore = ListScore;
                                    }
                                }

                                // Rewrites all five lines, so the file follows the list's order.
                                try { File.WriteAllLines(HIGH_SCORE_FILE, HighScoreList); }
                                catch (Exception) { }   //the file can't be written: the list stays in memory
                            }

                            State = GameState.GameOver;
                            break;
                        }
                    }

                    for (int i = 0; i < EnemyPositions.Count; i++)
                    {
                        Vector2 Pos = EnemyPositions[i];
                        Pos.Y += ENEMY_SPEED;
                        // An enemy that passes fully below the bottom reappears at a random X
                        // between 0 and the width minus 85, and up to 400 pixels above the top.
                        // This respawn does not check for overlap the way newEnemyPosition does.
                        if (Pos.Y > graphics.PreferredBackBufferHeight + ENEMY_HEIGHT)
                        {
                            Pos.X = (float)rand.NextDouble() * (graphics.PreferredBackBufferWidth - ENEMY_WIDTH);
                            Pos.Y = -(float)rand.NextDouble() * 400;
                        }
                        // Vector2 is a struct, so the changed copy must be stored back into the
                        // list.
                        EnemyPositions[i] = Pos;
                    }

                    for (int i = 0; i < Bullets.Count; i++)
                    {
                        Vector2 Bullet = Bullets[i];
                        Bullet.Y += BULLET_SPEED;
                        // A bullet is dropped once it is fully above the top edge, at Y below -16;
                        // otherwise the moved copy is written back.
                        if (Bullet.Y < -BULLET_HEIGHT)
                        {
                            Bullets.Remove(Bullets[i]);
                            i--;
                        }
                        else Bullets[i] = Bullet;
                    }

                    // An explosion made earlier in this same Update has already been ticked to 4,
                    // so it is drawn on four frames before its fifth tick removes it.
                    for (int i = 0; i < Explosions.Count; i++)
                    {
                        Explosions[i].tick();
                        if (Explosions[i].Count == 0)
                        {
                            Explosions.Remove(Explosions[i]);
                            i--;
                        }
                    }

                    for (int i = 0; i < Islands.Count; i++)
                    {
                        Vector2 Island = Islands[i];
                        Island.Y += ISLAND_SPEED;
                        // An island wraps once it is 85 pixels below the bottom (its height 65
                        // plus 20). It restarts between 65 and 364 pixels above the top, at a
                        // random X.
                        if (Island.Y > graphics.PreferredBackBufferHeight + ISLAND_HEIGHT + 20)
                        {
                            Island.Y = -rand.Next(300) - ISLAND_HEIGHT;
                            Island.X = rand.Next(graphics.PreferredBackBufferWidth);
                        }
                        Islands[i] = Island;
                    }

                    break;
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            // Cornflower blue is the backdrop of play; the menu states clear the screen again to
            // green.
            GraphicsDevice.Clear(Color.CornflowerBlue);

            // One Begin/End pair wraps every state. Sprites are drawn in call order, so later
            // calls appear on top.
            spriteBatch.Begin();
            switch (State)
            {
                case GameState.Loading:
                    break;

                case GameState.HighScoreList:
                    GraphicsDevice.Clear(Color.Green);
                    
                    spriteBatch.DrawString(FontLarger, "High Scores",
                                           new Vector2(graphics.PreferredBackBufferWidth / 2 - 100, 60), Color.Black);

                    // Each rank is drawn 40 pixels lower, starting at 120; the hint sits 50 pixels
                    // below the last rank.
                    int ScoreLoc = 120;
                    for (int i = 0; i < HighScoreList.Count; i++)
                    {
                        spriteBatch.DrawString(Font, (i + 1) + ": " + HighScoreList[i],
                                               new Vector2(graphics.PreferredBackBufferWidth / 2 - 65, ScoreLoc), Color.Black);
                        ScoreLoc += 40;
                    }

                    spriteBatch.DrawString(Font, "Press Space or B to go back",
                                           new Vector2(graphics.PreferredBackBufferWidth / 2 - 150, ScoreLoc + 50), Color.Black);
                    break;

                case GameState.MainMenu:
                    GraphicsDevice.Clear(Color.Green);

                    spriteBatch.DrawString(FontLarger, "Main Menu",
                                           new Vector2(graphics.PreferredBackBufferWidth / 2 - 100, 60), Color.Black);

                    // The highlighted item is blue and the other black, following menuSelect.
                    Color col = menuSelect ? Color.Blue : Color.Black;
                    spriteBatch.DrawString(Font, "Play Game",
                                           new Vector2(graphics.PreferredBackBufferWidth / 2 - 70, 140), col);

                    col = menuSelect ? Color.Black : Color.Blue;
                    spriteBatch.DrawString(Font, "High Scores",
                                           new Vector2(graphics.PreferredBackBufferWidth / 2 - 70, 190), col);
                    break;

                case GameState.Playing:
                    // Islands are drawn first as the background, then explosions, enemies and
                    // bullets, with the player on top.
                    foreach (Vector2 Island in Islands)
                    {
                        spriteBatch.Draw(IslandTexture, Island, IslandRectangle, Color.White);
                    }

                    foreach (Explosion Exp in Explosions)
                    {
                        spriteBatch.Draw(ExplosionTexture, Exp.position, ExplosionRectangle, Color.White);
                    }

                    foreach (Vector2 Enemy in EnemyPositions)
                    {
                        spriteBatch.Draw(EnemyTexture, Enemy, EnemyRectangle, Color.White);
                    }

                    foreach (Vector2 Bullet in Bullets)
                    {
                        spriteBatch.Draw(BulletTexture, Bullet, BulletRectangle, Color.White);
                    }

                    spriteBatch.Draw(GoodPlaneTexture, PlayerPos, PlayerRectangle, Color.White);

                    spriteBatch.DrawString(Font, "Score: " + Score, new Vector2(graphics.PreferredBackBufferWidth - 200, 10), Color.Black);
                    break;

                // GameOver repeats the playfield without the player sprite, leaving the frozen
                // explosion where the player was, and overlays the messages.
                case GameState.GameOver:
                    foreach (Vector2 Island in Islands)
                    {
                        spriteBatch.Draw(IslandTexture, Island, IslandRectangle, Color.White);
                    }

                    foreach (Explosion Exp in Explosions)
                    {
                        spriteBatch.Draw(ExplosionTexture, Exp.position, ExplosionRectangle, Color.White);
                    }

                    foreach (Vector2 Enemy in EnemyPositions)
                    {
                        spriteBatch.Draw(EnemyTexture, Enemy, EnemyRectangle, Color.White);
                    }

                    foreach (Vector2 Bullet in Bullets)
                    {
                        spriteBatch.Draw(BulletTexture, Bullet, BulletRectangle, Color.White);
                    }

                    spriteBatch.DrawString(Font, "Score: " + Score, new Vector2(graphics.PreferredBackBufferWidth - 200, 10), Color.Black);
                    spriteBatch.DrawString(Font, "Game Over",
                                           new Vector2(graphics.PreferredBackBufferWidth / 2 - 70, graphics.PreferredBackBufferHeight / 2 - 10),
                                           Color.Red);
                    
                    // newHighScore is set only when the final score entered the list, and it is
                    // cleared by either reset.
                    if (newHighScore) spriteBatch.DrawString(Font, "New High Score: " + Score,
                                                             new Vector2(graphics.PreferredBackBufferWidth / 2 - 120, graphics.PreferredBackBufferHeight / 2 + 40),
                                                             Color.Red);

                    spriteBatch.DrawString(Font, "Press Enter or A to play again, \n   B to go to the Main Menu",
                                           new Vector2(graphics.PreferredBackBufferWidth / 2 - 185, graphics.PreferredBackBufferHeight / 2 + 90),
                                           Color.Red);
                    break;
            }
            spriteBatch.End();

            base.Draw(gameTime);
        }

        //Adds new enemies so there are numEnemies more enemies in EnemyPositions
        private void addNewEnemies(int numEnemies)
        {
            // A count of zero or less adds nothing.
            if (numEnemies <= 0) return;
            for (int i = 0; i < numEnemies; i++)
            {
                EnemyPositions.Add(newEnemyPosition());
            }
        }

        //Returns a random enemy position that is not close to any previously
        //existing enemies
        private Vector2 newEnemyPosition()
        {
            // Picks spots at random until one is clear. Each try takes an X between 0 and the
            // width minus 85 and a Y up to 400 pixels above the top, and is rejected if it lies
            // within one enemy width and height of any existing enemy. The more enemies share that
            // band, the more tries it takes.
            Vector2 Ret = new Vector2();
            Boolean notAllowed = true;
            while (notAllowed)
            {
                Ret.X = (float)rand.NextDouble() * (graphics.PreferredBackBufferWidth - ENEMY_WIDTH);
                Ret.Y = -(float)rand.NextDouble() * 400;
                notAllowed = false;
                foreach (Vector2 Enemy in EnemyPositions)
                {
                    if (Math.Abs(Enemy.X - Ret.X) < ENEMY_WIDTH &&
                        Math.Abs(Enemy.Y - Ret.Y) < ENEMY_HEIGHT) notAllowed = true;
                }
            }
            return Ret;
        }
    }
}
