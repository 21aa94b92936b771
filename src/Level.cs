/*
 * Builds one playable level from a character tile map and a layout file, then advances and draws
 * it every frame. The constructor reads the map first: it fills the tile grid, creates the player,
 * gems, enemies and wooden platforms, and finds the ground row. It then reads layout.txt for
 * background layers, the time limit and moving background objects, some of which use the static
 * view lists that LoadCommon must fill beforehand. Update runs dialogue, shots, contacts, the time
 * limit and the end-of-level bonus. Draw scrolls the camera and paints back layers, the world,
 * front layers, any dialogue and the UI, in that order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace TaldeRia
{
	/// <summary>
	/// Owns a per-level ContentManager. Dispose unloads it but leaves the static common views
	/// alone.
	/// </summary>
	class Level : IDisposable
	{
		/// <summary>
		/// Background layers in load order. Their index is the number used by the layout's onplane
		/// and infrontplane settings.
		/// </summary>
		List<Layer> layers = new List<Layer>();
		/// <summary>
		/// Layers with an index below this value are drawn behind the world objects, and the rest
		/// in front of them. int.MaxValue puts every layer behind.
		/// </summary>
		uint InFrontLayer = int.MaxValue;

		/// <summary>
		/// Loads name1, name2, … from Objects/Common/ until a load throws, appending each texture
		/// as a view. For example, with cloud1 to cloud3 present it adds three views. The list is
		/// not cleared, so a second call appends the same textures again.
		/// </summary>
		public static void LoadVarietyAsset(ContentManager commonContentManager, string name, List<AnyView> array)
		{
			string basename = "Objects/Common/" + name;
			try {
				int i = 1;
				while (true) {
					string assetName = basename + i.ToString();
					AnyView view = new AnyView(commonContentManager.Load<Texture2D>(assetName));
					array.Add(view);
					i++;
				};
			} catch(Exception ex) {
				// assume we have enough assets now
				var message = ex.Message;
			}

			// Counts the whole list, including entries that were already in it before this call.
			if (array.Count < 1) {
				throw new Exception("add asset and set to Content - " + name);
			}
		}

		/// <summary>
		/// Same numbered-asset loop as above, but every sheet shares the given frame time, looping
		/// flag, grid size and origin.
		/// </summary>
		public static void LoadVarietyAsset(ContentManager commonContentManager,string name,List<SpriteSheet>array,float frameTime,bool isLooping,int columnCount,int rowCount,Point origin  )
		{
			string basename = "Objects/Common/"+name;
			try {
				int i = 1;
				while (true) {
					string assetName = basename + i.ToString();
					SpriteSheet view = new SpriteSheet(commonContentManager.Load<Texture2D>(assetName),frameTime, isLooping,
												   columnCount, rowCount,origin);
					array.Add(view);
					i++;
				};
			} catch {
				// assume we have enough assets now
			}
			if (array.Count < 1) {
				throw new Exception("add asset and set to Content - " + name);
			}
		}

		/// <summary>
		/// Sentinel for exitTileXY, meaning no exit cell has been read yet.
		/// </summary>
		static readonly Point InvalidPosition = new Point(-1, -1);
		/// <summary>
		/// Static, so these views are shared by every level once LoadCommon has filled them.
		/// </summary>
		static List<AnyView> lightClouds = new List<AnyView>();
		static List<SpriteSheet> fins = new List<SpriteSheet>();

		/// <summary>
		/// Must run before any level whose layout names view lightClouds or animeview fins. Calling
		/// it again appends duplicate views, because the static lists are never cleared.
		/// </summary>
		public static void LoadCommon(ContentManager commonContentManager)
		{
			LoadVarietyAsset(commonContentManager, "cloud", lightClouds);
			float frameTime = 0.14f;
			bool isLooping = true;
			int columnCount = 6;
			int rowCount = 1;
			Point origin = Point.Zero;
			// Each fin sheet is a single row of 6 frames at 0.14 s per frame, looping.
			LoadVarietyAsset(commonContentManager, "fin", fins, frameTime, isLooping,columnCount,rowCount, origin);

			Conversation.LoadCommon(commonContentManager);
			Progress.LoadCommon(commonContentManager);
			UI.LoadCommonContent(commonContentManager);
		}

		/// <summary>
		/// Maps a layout value to a static list. The lookup is case-sensitive, because LoadObject
		/// lowercases only the keyword and not its value.
		/// </summary>
		public static List<AnyView> GetCommonView(string name)
		{
			if (name == "lightClouds")
				return lightClouds;
			throw new Exception("unknown View name");
		}

		public static List<SpriteSheet> GetCommonAnimeView(string name)
		{
			if (name == "fins")
				return fins;

			throw new Exception("unknown View name");
		}

		/// <summary>
		/// Set only by LoadStartTile while the map loads.
		/// </summary>
		public Player Player {
			get {
				return player;
			}
		}
		/// <summary>
		/// Gems still lying on the map. Collected ones move to followingGems, and reaching zero
		/// passes the level.
		/// </summary>
		public int CollectableCount
		{
			get
			{
				return gems.Count;
			}
		}
		/// <summary>
		/// Forwards to Score. The private setter exists so OnGemCollected can use ++.
		/// </summary>
		public long CoinsCollected {
			get {
				return Score.CoinsCollected;
			}
			private set {
				Score.CoinsCollected = value;
			}
		}
		public long GemsCollected {
			get {
				return Score.GemsCollected;
			}
			private set {
				Score.GemsCollected = value;
			}
		}
		public long PerlsCollected {
			get {
				return Score.PerlsCollected;
			}
			private set {
				Score.PerlsCollected = value;
			}
		}
		public Score Score { get; private set; }= new Score {Artifacts= new List<long>(),PointsPerLevel= new List<long>()};
		/// <summary>
		/// With no time limit, the end-of-level bonus counts TimeElapsed up to this 5-minute mark.
		/// </summary>
		readonly TimeSpan DefaultTime = TimeSpan.FromMinutes(5.0);
		/// <summary>
		/// Replaced by SetTime when the layout gives a time. SetDesignMode restores TimeRemaining
		/// from it.
		/// </summary>
		TimeSpan givenTime = TimeSpan.FromMinutes(5.0);
		public TimeSpan TimeRemaining { get; private set; }
		public TimeSpan TimeElapsed { get; private set; } = TimeSpan.Zero;
		/// <summary>
		/// Works because Update clamps TimeRemaining at zero, so an overshoot still compares equal.
		/// </summary>
		public bool LevelTimedOut { get { return !noTimeLimit && TimeRemaining == TimeSpan.Zero; } }
		public bool noTimeLimit = true;

		public bool ReachedExit => reachedExit;

		public ContentManager Content { get; private set; }

		/// <summary>
		/// A fixed seed, so each load of the same map picks the same sequence of tile variants.
		/// </summary>
		Random random = new Random(354668); 

		/// <summary>
		/// X is the horizontal scroll. Y is a downward shift of the world, applied with a positive
		/// sign in Draw's translation.
		/// </summary>
		public Vector2 cameraPosition = Vector2.Zero;
		/// <summary>
		/// Row of the lowest Ground cell in column 0. It stays -1 until GetGroundLine runs.
		/// </summary>
		int groundLineY = -1;
		Point exitTileXY = InvalidPosition;
		int PointsPerSecond;
		Tile[,] tiles;
		Tile exitTile;
		List<Enemy> enemies = new List<Enemy>();
		List<Platform> platforms = new List<Platform>();

		/// <summary>
		/// Parses minutes with Global.culture. With "2.5" the level gets 150 seconds, and "0" turns
		/// the limit off. AllowDecimalPoint rejects signs and spaces, and an unparsable value
		/// leaves the earlier time unchanged.
		/// </summary>
		void SetTime(string strTime)
		{
			double n;
			
			if (double.TryParse(strTime, NumberStyles.AllowDecimalPoint,Global.culture, out n)) {
				givenTime = TimeSpan.FromMinutes(n);
				TimeRemaining = givenTime;
				noTimeLimit = TimeRemaining == TimeSpan.Zero;
			}
		}

		/// <summary>
		/// Reads the tokens after the keyword as pairs of y and mass. Each pair makes a Layer with
		/// the next index from 0. For example, "planes 0 0.5 100 1" gives layers 0 and 1. Parsing
		/// stops quietly at the first pair that does not parse. A lone trailing token indexes past
		/// the array, which lands in the catch and is rethrown. A second planes line appends layers
		/// but restarts its indices at 0.
		/// </summary>
		void LoadPlanes(string levelBackgroundsPath, string[] tokens)
		{
			try {
				int i = 1;
				int y;
				float mass;
				int index = 0;
				while (i < tokens.Length) {
					if (!int.TryParse(tokens[i++], out y)) {
						break;
					}
					if (!float.TryParse(tokens[i++], NumberStyles.AllowDecimalPoint, Global.culture, out mass)) {
						break;
					}
					layers.Add(new Layer(Content, levelBackgroundsPath, index, y, mass));
					index++;
				}
			} catch (Exception) {
				throw new Exception("Error while loading planes from " + levelBackgroundsPath);
			}
		}

		/// <summary>
		/// Reads keyword and value options in any order, and throws on an unknown keyword. Only
		/// objects marked moving are placed. Without a pathlenght value they are scattered randomly
		/// over 0 to Global.MaxX, between offsetfromplanebottom and that offset plus dropareahigh.
		/// With a pathlenght value a single path object is added, using view if it was given and
		/// animeview otherwise.
		/// </summary>
		void LoadObject(string levelBackgroundsPath, string[] tokens)
		{
			// A moving object needs onplane to name a layer that an earlier planes line created.
			// This default is outside any list, so the layers indexer throws.
			uint onPlaneindex = int.MaxValue;
			bool moving = false;
			uint quantity = 1;
			List<AnyView> viewArray = null;
			List<SpriteSheet> animeViewArray = null;
			int offsetFromPlaneBottom = 0;
			uint dropRandom = 0;
			int speedMinx = 0;
			int speedMaxX = 0;
			int startY = 0;
			int startX = 0;
			int pathlength = -1;
			uint Speed = 0;

			for (int i = 1; i < tokens.Length; i++) {
				switch (tokens[i].ToLower()) 
				{
					case "allowselfoverlap":
						break;
					case "onplane":
						onPlaneindex = uint.Parse(tokens[++i]);
						break;
					case "moving":
						moving = true;
						break;
					case "quantity":
						quantity = uint.Parse(tokens[++i]);
						break;
					case "view":
						viewArray = GetCommonView(tokens[++i]);
						break;
					case "animeview":
						animeViewArray = GetCommonAnimeView(tokens[++i]);
						break;
					case "offsetfromplanebottom":
						offsetFromPlaneBottom = int.Parse(tokens[++i]);
						break;
					case "dropareahigh":
						dropRandom = uint.Parse(tokens[++i]);
						break;
					case "speedminx":
						speedMinx = int.Parse(tokens[++i]);
						break;
					case "speedmaxx":
						speedMaxX = int.Parse(tokens[++i]);
						break;
					case "starty":
						startY = int.Parse(tokens[++i]);
						break;
					case "startx":
						startX = int.Parse(tokens[++i]);
						break;
					case "pathlenght":
						pathlength = int.Parse(tokens[++i]);
						break;
					case "speedx":
						Speed = uint.Parse(tokens[++i]);
						break;
					default:
						throw new Exception("add code for this setting");
				}
			}
			if (moving) {
				if (pathlength == -1) {
					layers[(int)onPlaneindex].GenerateRandom(
						viewArray, quantity,
						offsetFromPlaneBottom,
						offsetFromPlaneBottom + (int)dropRandom,
						0, Global.MaxX,
						speedMinx,
						speedMaxX);
				} else {
					if (viewArray != null) {
						layers[(int)onPlaneindex].AddMovingOnPathObject(viewArray, startY, startX, pathlength, Speed);
					} else {
						layers[(int)onPlaneindex].AddMovingOnPathObject(animeViewArray, startY, startX, pathlength, Speed);
					}
				}
			}
		}

		/// <summary>
		/// Order matters here. Content must exist before the sound and tiles load, and the map must
		/// load before the layout, because layout objects attach to layers. "easy" mode earns 5
		/// points per bonus second, and any other mode earns 10.
		/// </summary>
		public Level(IServiceProvider serviceProvider, string folderpath, int levelIndex,string mode)
		{
			Global.level = this;
			thisIdx = levelIndex;

			// Create a new content manager to load content used just by this level.
			Content = new ContentManager(serviceProvider, "Content");

			TimeElapsed = TimeSpan.Zero;
			// Starts at the 5-minute default. A time or easytime line in the layout replaces it.
			TimeRemaining = givenTime;
			if (mode == "easy") {
				PointsPerSecond = 5;
			} else
				PointsPerSecond = 10;

			exitReachedSound = Content.Load<SoundEffect>("Sounds/exitreached");

			// The map path is used as given. For example, folderpath "Content/Levels/" with index
			// 3 reads "Content/Levels/3.txt", whereas the layout path gets "Content/" prepended
			// below.
			string path = folderpath + levelIndex.ToString() + ".txt";
			LoadTiles(path);
			string levelBackgroundsPath = string.Format("Backgrounds/{0}/", levelIndex);
			string layoutPath = levelBackgroundsPath + "layout.txt";
			using (StreamReader reader = new StreamReader(TitleContainer.OpenStream("Content/" + layoutPath))) {
				string line = reader.ReadLine();
				while (line != null) {
					line = line.Trim();
					// Skips blank lines and lines starting with #. The extra ReadLine is needed
					// because the loop's normal read is at the bottom, past the continue.
					if (line.Length <= 0 || line[0] == '#') {
						line = reader.ReadLine();
						continue;
					}
					// Tokens are separated by single spaces. A doubled space yields an empty
					// token, which stops LoadPlanes or makes the keyword switches throw.
					string[] tokens = line.Split(new char[] { ' ' });
					switch (tokens [0].ToLower ()) {
					case "landscape":
						break;
					case "portrait":
						break;
					case "planes":
						LoadPlanes(levelBackgroundsPath, tokens);
						break;
					// 0 keeps every layer behind the world. Any other N draws layers N and above
					// in front. A negative or non-numeric value throws.
					case "infrontplane":
						uint width;
						if (!uint.TryParse(tokens [1], out width)) {
							throw new Exception("Invalid InFrontPlane number in " + layoutPath);
						}
						if (width < 1) {
							InFrontLayer = int.MaxValue;
						} else {
							InFrontLayer = width;
						}
						break;
					// easytime counts only in easy mode and time only in other modes. If a line
					// repeats, the last one read wins.
					case	"easytime":
						if(mode=="easy")
							SetTime(tokens[1]);
						break;
					case	"time":
						if(mode!="easy")
							SetTime(tokens[1]);
						break;
					case "object":
						LoadObject(levelBackgroundsPath, tokens);
						break;
					default:
						throw new Exception(string.Format("Unknown setting - {0} - in level layout file {1}", tokens [0], layoutPath));
					}
					line = reader.ReadLine();
				}
			}
			// A layout with no planes line leaves the list empty, so the level cannot be built.
			if (layers.Count <= 0)
				throw new Exception("No layers specified for level " + levelIndex.ToString());

			// Levels 0 and 4 open with a dialogue. Level 4 also hides its exit until
			// OnBossDefeated reveals it.
			if (levelIndex == 0)
				PlayStartDialog();
			else if (levelIndex== 4)
				PlayStartDialog4();
			else if (levelIndex == 1)
				PlayStartDialog1();
			if (levelIndex== 4)
				exitHidden = true;
		}

		/// <summary>
		/// Every map line must have the width of the first line, and an empty file fails at the
		/// first line.Length. The grid is indexed [x, y], with y = 0 as the file's first line. A
		/// multi-cell tile stores the same Tile object in every cell it covers, and startX and
		/// startY record its top-left cell. For example, 'R' read at (4,2) fills x = 4..5 and y =
		/// 2..4.
		/// </summary>
		void LoadTiles(string path)
		{
			// Load the level and ensure all of the lines are the same length.
			int width;
			List<string> lines = new List<string>();
			using (StreamReader reader = new StreamReader(TitleContainer.OpenStream(path))) {
				string line = reader.ReadLine();
				width = line.Length;
				while (line != null) {
					lines.Add(line);
					if (line.Length != width)
						throw new Exception(string.Format("The length of line {0} is different from all preceeding lines.", lines.Count));
					line = reader.ReadLine();
				}
			}
			// Allocate the tile grid.
			tiles = new Tile[width, lines.Count];
			// Loop over every tile position,
			for (int y = 0; y < Height; ++y) {
				for (int x = 0; x < Width; ++x) {
					// Cells already filled by a multi-cell tile from an earlier row are skipped,
					// so the map characters under them are ignored.
					if (tiles [x, y] != null)
						continue;
					// to load each tile.
					char tileType = lines [y] [x];
					tiles [x, y] = LoadTile(tileType, x, y);
					tiles [x, y].startX = x;
					tiles [x, y].startY = y;
					var	tile = tiles [x, y];
					// Fills columns x to x+h-1 of rows y to y+v-1. A multi-cell tile must fit
					// inside the map, or the indexing throws.
					for (int tmpY = y; tmpY <= y+ tile.v - 1; ++tmpY) {
						for (int tmpX = x; tmpX <= x + tile.h-1; ++tmpX) {
							tiles [tmpX, tmpY] = tile;
						}
					}
					// Jumps past the rest of this tile's width in the current row.
					x += tile.h - 1;
				}
			}
			// Verify that the level has a starting point.
			if (Player == null)
				throw new NotSupportedException("A level must have a starting point.");
			// Must follow the grid fill, because it reads collisions from the tiles.
			GetGroundLine();
		}

		/// <summary>
		/// Top pixel edge of the ground row found in column 0.
		/// </summary>
		internal float groundLine { get {
				return GetBounds(0, groundLineY).Top;
			}
		}

		/// <summary>
		/// Scans column 0 from the bottom up and keeps the first Ground cell, which is the lowest
		/// one. Only '_' yields Ground collision, so column 0 must contain at least one '_'.
		/// </summary>
		void GetGroundLine()
		{
			for (int y = Height - 1; y >= 0; --y) {
				if (TileCollision.Ground == GetCollision(0, y)) {
					groundLineY = y;
					break;
				}
			}
			if (groundLineY == -1)
				throw new Exception("No ground?");
		}

		/// <summary>
		/// Maps each map character to a tile and may also create a gem, enemy, platform or start
		/// point as a side effect. Object cells return an empty tile with the collision that is
		/// stored in the grid.
		/// </summary>
		Tile LoadTile(char tileType, int x, int y)
		{
			switch (tileType) {
				// Blank space
				case '.':
					return new Tile(null, TileCollision.Passable);
				// Exit
				case 'X':
					return LoadExitTile(x, y);
				// Gem
				case 'G':
					// Arguments are the point value, the sprite, and an optional sparkle sprite.
					return LoadGemTile(x, y, 30, "Sprites/gems/coin64");
				case 'Q':
					return LoadGemTile(x, y, 1000, "Sprites/gems/rakushka"); //conch 1000
				case 'I':
					return LoadGemTile(x, y, 1000, "Sprites/gems/gema21","Sprites/gems/supernova2animex200"); //diamond1 yellow
				case 'F':
					return LoadGemTile(x, y, 1000, "Sprites/gems/gemb41","Sprites/gems/supernova4animex200"); // diamond3 green
				case 'K':
					return LoadGemTile(x, y, 1000, "Sprites/gems/gemc72","Sprites/gems/supernova3animex200");// diamond2 blue
				case 'L':
					return LoadGemTile(x, y, 1000, "Sprites/gems/bluemarble"); //marble 
				case 'g':
					return new Tile(null, TileCollision.Passable);
				case 'A':
					// Enemy arguments are speed, size and sprite set, then frame time, columns,
					// rows and origin for the run, idle and die animations, then the flip flag.
					return LoadEnemyTile(x, y, 160f,new Vector2(54,159),
						"MonsterA",0.07f,4,4,new Point(91,180), 
						                     0.15f,4,1,new Point(93,160),
						                     0.15f, 4, 4, new Point(227, 160),
						                     false);
				case	'B':
					return LoadEnemyTile(x, y, 120f,new Vector2(47,142),
						"MonsterB",0.07f,4,3,new Point(79,138), 
						0.15f,3,1,new Point(141,175),
						0.15f, 5, 4, new Point(144, 170),
						false);
				case 'C':
					return LoadCannon(x, y);
				case	'D':
					return LoadEnemyTile(x,y,100f,new Vector2(58,183),
						"MonsterD", 0.07f,4,4,new Point(73,180), 
						0.15f,4,4,new Point(114,180),
						0.07f, 5, 5, new Point(140, 178),
						false);
				// The only boss. OnBossDefeated matches its sprite set "E" to play the map-piece
				// dialogue.
				case 'J':
					return LoadEnemyTile(x,y,160f,new Vector2(33,180),
						"E", 0.025f,6,4,new Point(63,195), 
						0.1f,7,1,new Point(63,195),
						0.2f, 3, 5, new Point(63, 195),
						true, true);
				// Player 1 start point
				case '1':
					return LoadStartTile(x, y);
				case	'_':
					return LoadTile("Path", TileCollision.Ground);

				// Random variant 1 to 10, spanning 2 by 3 cells and drawn shifted by the offset in
				// pixels.
				case	'R':// barrel
					Tile barrel=LoadVarietyTile("barrel", 10, TileCollision.Platform);
					barrel.h = 2;
					barrel.v = 3;
					barrel.offset= new Vector2(-10, -12);
					return barrel;				
				case	'E':
					Tile chest=LoadVarietyTile("chest", 5, TileCollision.Platform);
					chest.h = 3;
					chest.v = 3;
					chest.offset= new Vector2(-20, -5);
					return chest;
				// 'T' and 't' share the same art and size. Only 'T' can be stood on as a Platform.
				case	'T':
					Tile table =LoadVarietyTile("table", 8, TileCollision.Platform);
					table.h = 8;
					table.v = 4;
					table.offset= new Vector2(-25, -25);
					return table;
				case	't':
					Tile table2 =LoadVarietyTile("table", 8, TileCollision.Passable);
					table2.h = 8;
					table2.v = 4;
					table2.offset= new Vector2(-25, -25);
					return table2;
				// A single fixed texture, unlike the randomised variety tiles.
				case	'O':
					Tile box =LoadTile("BarrelsAndBox", TileCollision.Impassable);
					box.h = 3;
					box.v = 6;
					box.offset= new Vector2(-45, -10);
					return box;
				case	'S':
					Tile stack=LoadVarietyTile("SackStack", 6, TileCollision.Impassable);
					stack.h=7;
					stack.v=5;
					stack.offset=new Vector2(-55, -20);
					return stack;
				case	'W':
					Tile woodStock=LoadVarietyTile("WoodStock", 3, TileCollision.Platform);
					woodStock.h=7;
					woodStock.v=6;
					woodStock.offset=new Vector2(-40, -2);
					return woodStock;
				// Adds a moving platform object. The cell itself gets PlatformPath collision.
				case 'H':
					return LoadWoodenPlatformTile(x, y);
				case ',':
					return new Tile(null, TileCollision.PlatformPath);
				// Unknown tile type character
				default:
					throw new NotSupportedException(string.Format("Unsupported tile type character '{0}' at position {1}, {2}.", tileType, x, y));
			}
		}

		/// <summary>
		/// Wraps a stationary (speed 0) MonsterC enemy inside a Cannon and places it at the bottom
		/// centre of the cell.
		/// </summary>
		Tile LoadCannon(int x, int y)
		{
			var pos = GetBounds(x, y).GetBottomCenter();
			
			Enemy cannon=new Cannon(new Enemy(this,pos,0f,new Vector2(50,104),"MonsterC",0.05f,1,1,new Point(32,106),
				0.05f,1,1,new Point(32,106),
				0.07f,3, 3,new Point(32,106),  true),
				"cannon", 0.05f, 7, 2, new Point(50, 89));
			enemies.Add(cannon);
			return new Tile(null,TileCollision.Passable);
		}
		/// <summary>
		/// Loaded through the per-level Content, so Dispose frees these textures.
		/// </summary>
		Tile LoadTile(string name, TileCollision collision)
		{
			return new Tile(Content.Load<Texture2D>("Tiles/" + name), collision);
		}
		/// <summary>
		/// Random.Next excludes its upper bound, so adding 1 gives 1 to variationCount. For
		/// example, "barrel" with 10 picks barrel1 to barrel10.
		/// </summary>
		Tile LoadVarietyTile(string baseName, int variationCount, TileCollision collision)
		{
			int n = random.Next(1, variationCount + 1);
			return LoadTile(baseName + n.ToString(), collision);
		}
		Vector2 start;
		Player player;
		/// <summary>
		/// Keeps the start position for StartNewLife. designMode is still false at this point,
		/// because SetDesignMode can only run after construction.
		/// </summary>
		Tile LoadStartTile(int x, int y)
		{
			if (Player != null)
				throw new NotSupportedException("A level may only have one starting point.");
			start = GetBounds(x, y).GetBottomCenter();
			player = new Player(this, start,new Vector2(48,138));
			player.SetDesignMode( designMode);
			return new Tile(null, TileCollision.Passable);
		}

		/// <summary>
		/// Exit bounds with a 100-pixel margin on every side, so the exit triggers before the
		/// player touches the tile. The map must contain an 'X', or GetBounds indexes column -1.
		/// </summary>
		Rectangle exitRect {
			get {
				Rectangle r = GetBounds(exitTileXY.X, exitTileXY.Y);
				r.Inflate(100, 100);
				return r;
			}
		}

		Tile LoadExitTile(int x, int y)
		{
			if (exitTileXY != InvalidPosition)
				throw new NotSupportedException("A level may only have one exit.");
			exitTileXY.X = x;
			exitTileXY.Y = y;
			exitTile = LoadTile("exit", TileCollision.Passable);
			return exitTile;
		}

		Tile LoadEnemyTile(int x, int y,float speed,Vector2 size,string spriteSet,
			float runframeTime,
			int runColumnCount,
			int runRowCount,
			Point runOrigin,
			float idleframeTime,
			int idleColumnCount,
			int idleRowCount,
			Point idleOrigin,
			float dieframeTime,
			int dieColumnCount,
			int dieRowCount,
			Point dieOrigin,
			bool flipSprite=false,
			bool boss=false
		)
		{
			Vector2 position = GetBounds(x, y).GetBottomCenter();
			Enemy enemy;
			if(boss)
				enemy= new Bossa(this, position,speed,size,
				spriteSet,
				runframeTime, runColumnCount, runRowCount, runOrigin,
				idleframeTime, idleColumnCount, idleRowCount, idleOrigin,
				dieframeTime, dieColumnCount, dieRowCount, dieOrigin,
				flipSprite);
			else
				enemy= new Enemy(this, position,speed,size,
				spriteSet,
				runframeTime, runColumnCount, runRowCount, runOrigin,
				idleframeTime, idleColumnCount, idleRowCount, idleOrigin,
				dieframeTime, dieColumnCount, dieRowCount, dieOrigin,
				flipSprite);
			enemies.Add(enemy);
			return new Tile(null, TileCollision.Passable);
		}

		/// <summary>
		/// Gem takes the row before the column.
		/// </summary>
		Tile LoadGemTile(int x, int y,int price,string spriteName,string sparkleSprite=null)
		{
			gems.Add(new Gem(this, y, x,price, spriteName,sparkleSprite));
			return new Tile(null, TileCollision.Passable);
		}

		/// <summary>
		/// Platforms are updated and drawn every frame and searched by GetCollidingPlatform in
		/// map-scan order: top row first, then left to right.
		/// </summary>
		Tile LoadWoodenPlatformTile(int x, int y)
		{
			Vector2 size = new Vector2(294, 405);
			platforms.Add(new WoodenPlatform(
					this, x, y, 400,
					Content.Load<Texture2D>("Tiles/WoodenPlatform"),
					Content.Load<Texture2D>("Tiles/WoodenPlatform_Posts"),
					size,
					true));
			return new Tile(null, TileCollision.PlatformPath);
		}
		public void Dispose()
		{
			Content.Unload();
		}

		/// <summary>
		/// Returns the first platform that overlaps the player, or null if none does.
		/// </summary>
		public Platform GetCollidingPlatform()
		{
			foreach (var platform in platforms) {
				if (Player.BoundingRectangle.Intersects(platform.BoundingRectangle))
					return platform;
			}
			return null;
		}

		public Platform GetCollidingPlatform(int tileX,int tileY)
		{
			Rectangle bounds = GetBounds(tileX,tileY);
			foreach (var platform in platforms) {
				if (bounds.Intersects(platform.BoundingRectangle))
					return platform;
			}
			return null;
		}

		/// <summary>
		/// The position is truncated to whole pixels before the containment test.
		/// </summary>
		public Platform GetCollidingPlatform(Vector2 worldPos)
		{
			Point p = new Point((int)worldPos.X , (int)worldPos.Y );
			foreach (var platform in platforms) {
				if (platform.BoundingRectangle.Contains(p))
					return platform;
			}
			return null;
		}

		/// <summary>
		/// Returns 0 when no platform is under the point.
		/// </summary>
		internal float GetPlatformSpeed(Vector2 worldPos)
		{
			var platform = GetCollidingPlatform(worldPos);
			if (platform == null)
				return 0f;
			return platform.GetSpeed();
		}

		internal float GetPlatformSpeed(int tileX, int tileY)
		{
			var platform = GetCollidingPlatform(tileX,tileY);
			if (platform == null)
				return 0f;
			return platform.GetSpeed();
		}

		/// <summary>
		/// Outside the left or right edge counts as a wall. Above or below the map is open, so the
		/// player can rise past the top or fall off the bottom. For example, (-1, 0) is Impassable
		/// and (0, Height) is Passable.
		/// </summary>
		public TileCollision GetCollision(int x, int y)
		{
			if (x < 0 || x >= Width)
				return TileCollision.Impassable;
			if (y < 0 || y >= Height)
				return TileCollision.Passable;
			return tiles [x, y].Collision;
		}
		/// <summary>
		/// y is clamped into the map, but x is not. A cell of a multi-cell tile returns the whole
		/// tile's rectangle from its top-left cell. The bottom row sits on the viewport's bottom
		/// edge: with Height 10, row 9's top is ViewportHeight - Tile.Height. During LoadTiles the
		/// current cell is still null, so spawn positions use the single-cell branch.
		/// </summary>
		public Rectangle GetBounds(int x, int y)
		{
			if (y < 0)
				y = 0;
			if (y >= Height)
				y = Height - 1;
			if(tiles[x,y]!=null)
				return new Rectangle(tiles [x, y].startX * Tile.Width, Global.ViewportHeight - (Height - tiles [x, y].startY) * Tile.Height, Tile.Width*tiles[x,y].h,Tile.Height*tiles[x,y].v);
			else
				return new Rectangle(x * Tile.Width, Global.ViewportHeight - (Height - y) * Tile.Height, Tile.Width, Tile.Height);
		}

		/// <summary>
		/// Inverse of the single-cell rectangle formula. Ceiling assigns a row's top edge to that
		/// row and its bottom edge to the row below. The result is not clamped, which GetCollision
		/// tolerates.
		/// </summary>
		public Point GetTile(Vector2 pos)
		{
			int x = (int)Math.Floor(pos.X / (double)Tile.Width);
			int tmpy = (int)Math.Ceiling((Global.ViewportHeight - pos.Y) / (double)Tile.Height);
			int y = Height - tmpy;
			return new Point(x, y);
		}

		public int Width {
			get { return tiles.GetLength(0); }
		}
		public int Height {
			get { return tiles.GetLength(1); }
		}
		public int WorldWidth {
			get { return Width * Tile.Width; }
		}
		public int WorldHeight {
			get { return Height * Tile.Height; }
		}

		/// <summary>
		/// True once the exit bonus has been fully counted: TimeElapsed reaches DefaultTime with no
		/// limit, or TimeRemaining reaches zero with a limit.
		/// </summary>
		public bool LevelPassedAnimationFinished {
			get {
				if (!ReachedExit)
					return false;
				if (noTimeLimit) {
					return TimeElapsed >= DefaultTime;
				}
				return TimeRemaining == TimeSpan.Zero;
			}
		}

		/// <summary>
		/// Inflate adds the amounts to each side. A 48×138 box becomes 432×276, which is 9 times as
		/// wide and twice as tall.
		/// </summary>
		internal Rectangle CharacterArea()
		{
			Rectangle area = Player.BoundingRectangle;
			area.Inflate(area.Width * 4, area.Height / 2);
			return area;
		}

		/// <summary>
		/// Runs dialogue, layers and player shots every frame. After the exit is reached and no
		/// dialogue is open it only counts the bonus. Otherwise it runs the clock, player, gems,
		/// enemies, platforms and exit test.
		/// </summary>
		public void Update(GameTime gameTime)
		{
			if (currentTalk != null) {
				currentTalk.Update(gameTime);
				if (currentTalk.Finished)
					currentTalk = null;
			}

			foreach (var l in layers) {
				l.Update(gameTime);
			}
			foreach (var shot in player_shots) {
				shot.Update(gameTime);
			}
			// Shots inside impassable cells are hit here. The loop below removes them once they
			// are inactive.
			foreach (var shot in player_shots) {
				Point tileposition = GetTile(shot.position);
				if (GetCollision(tileposition.X, tileposition.Y) == TileCollision.Impassable)
					shot.OnHit();
			}
			{// remove shots that moved off screen
				// The scan restarts after each RemoveAt so indices stay valid, removing one shot
				// per pass.
				bool removedSomeShot;
				Rectangle screenRect = new Rectangle(0, 0, WorldWidth, Math.Max(WorldHeight, Global.ViewportHeight));
				do {
					removedSomeShot = false;
					for (int n = 0; n < player_shots.Count; ++n) {
						var	s = player_shots [n];
						// A shot goes when it is inactive, below the bottom, left of 0, or past
						// the world width. Nothing is culled above the top.
						if (!s.Active || s.ObjectRectangle.Top > screenRect.Bottom ||
						    s.ObjectRectangle.Right < 0 ||
						    s.ObjectRectangle.Left > screenRect.Width) {
							player_shots.RemoveAt(n);
							removedSomeShot = true;
							break;
						}
					}
				} while(removedSomeShot);
			}
			// Applies at most one enemy shot per frame. The break also avoids continuing a foreach
			// over a list that was just modified, which would throw.
			foreach (var s in enemy_shots) {
				if (Player.BoundingRectangle.Intersects(s.ObjectRectangle)) {
					if (Player.IsAlive) {
						OnContact(s);
						enemy_shots.Remove(s);
						break;
					}
				}
			}
			// Turns leftover time into points, in whole seconds per frame. At 60 fps, 0.0167 s ×
			// 100 rounds to 2, so 2 seconds are counted per frame, capped at what is left. Each
			// second is worth PointsPerSecond.
			if (reachedExit &&(currentTalk==null)) {
				UI.GetInput();
				int updateGameTime = (int)Math.Round(gameTime.ElapsedGameTime.TotalSeconds * 100);
				if (noTimeLimit) {//until the end of animation				
					if (TimeElapsed < DefaultTime) {
						TimeSpan TimeLeft = DefaultTime - TimeElapsed;
						// Ceiling makes a fraction count fully. For example, 0.4 s left still adds
						// 1 second.
						updateGameTime = Math.Min(updateGameTime, (int)Math.Ceiling(TimeLeft.TotalSeconds));

						TimeElapsed += TimeSpan.FromSeconds(updateGameTime);
						Score.CurrentPoints += updateGameTime * PointsPerSecond;
					}
				} else {
					// when the time runs before animation ends
					if (TimeRemaining > TimeSpan.Zero) {
						updateGameTime = Math.Min(updateGameTime, (int)Math.Ceiling(TimeRemaining.TotalSeconds));
						TimeRemaining -= TimeSpan.FromSeconds(updateGameTime);
						Score.CurrentPoints += updateGameTime * PointsPerSecond;
					}
				}
			} else {
				// The clock runs only while the player is alive and no dialogue is open. Design
				// mode counts up as if there were no limit.
				if (Player.IsAlive&&(currentTalk == null)) {
					if (noTimeLimit || designMode) {
						TimeElapsed += gameTime.ElapsedGameTime;
					} else
						TimeRemaining -= gameTime.ElapsedGameTime;

					if (!noTimeLimit && !designMode) {
						if (TimeRemaining < TimeSpan.Zero) {
							OnTimeOut(null);
						}
					}
				}
				// From here on, the objects update even while a dialogue is open.
				Player.Update(gameTime);

				UpdateGems(gameTime);
				UpdateEnemies(gameTime);
				foreach (Platform p in platforms)
					p.Update(gameTime);
				if (Player.BoundingRectangle.Intersects(exitRect) && !exitHidden && currentTalk == null) {
					OnExitReached();
				}
			}
			// Clamps the clocks so LevelTimedOut and the bonus logic see exactly zero after an
			// overshoot.
			if (TimeRemaining < TimeSpan.Zero)
				TimeRemaining = TimeSpan.Zero;
			if (TimeElapsed < TimeSpan.Zero)
				TimeElapsed = TimeSpan.Zero;
		}

		private void OnTimeOut(object p)
		{
		}

		/// <summary>
		/// A touched gem moves from gems to followingGems, where it keeps updating and drawing
		/// until Accepted. i-- after RemoveAt keeps the next element from being skipped.
		/// </summary>
		void UpdateGems(GameTime gameTime)
		{
			for (int i = 0; i < gems.Count; ++i) {
				Gem gem = gems [i];
				gem.Update(gameTime);
				if (gem.BoundingRectangle.Intersects(Player.BoundingRectangle)) {
					// Removed first, so CollectableCount already excludes this gem when
					// OnGemCollected checks it.
					gems.RemoveAt(i--);
					OnGemCollected(gem, Player);
					followingGems.Add(gem);
				}
			}
			for (int i = 0; i < followingGems.Count; ++i) {
				IFollower gem = followingGems [i];
				gem.Update(gameTime);
				if (gem.Accepted) {
					followingGems.RemoveAt(i--);
				}
			}
		}

		List<Gem> gems = new List<Gem>();
		List<IFollower> followingGems = new List<IFollower>();

		/// <summary>
		/// Moves and culls enemy shots the same way as player shots, without the Active test. Each
		/// alive or invulnerable enemy consumes the first player shot overlapping it. Invulnerable
		/// enemies absorb the shot without scoring. Player overlaps are collected and applied once
		/// by ApplyAllContacts.
		/// </summary>
		void UpdateEnemies(GameTime gameTime)
		{
			foreach (var s in enemy_shots) {
				s.Update(gameTime);
			}
			{
				bool removedSomeShot;
				Rectangle screenRect = new Rectangle(0, 0, WorldWidth, Math.Max(WorldHeight, Global.ViewportHeight));
				do {
					removedSomeShot = false;
					for (int n = 0; n < enemy_shots.Count; ++n) {
						if (enemy_shots[n].ObjectRectangle.Top <= screenRect.Bottom &&
							enemy_shots[n].ObjectRectangle.Right >= 0 &&
							enemy_shots[n].ObjectRectangle.Left <= screenRect.Width)
							continue;
						enemy_shots.RemoveAt(n);
						removedSomeShot = true;
						break;
					}
				} while(removedSomeShot);
			}
			foreach (var enemy in enemies) {
				enemy.Update(gameTime);
				if (enemy.State == Enemy.EnemyState.Alive || enemy.State == Enemy.EnemyState.Invulnerable) {
					foreach (var shot in player_shots) {
						if (enemy.BoundingRectangle.Intersects(shot.ObjectRectangle)) {
							if (enemy.State != Enemy.EnemyState.Invulnerable)
								Score.CurrentPoints += enemy.OnPunched(shot.Damage);
							// The break that follows avoids continuing the foreach over the list
							// this line just changed.
							player_shots.Remove(shot);
							break;
						}
					}
				}
				if (enemy.State == Enemy.EnemyState.Alive || enemy.State == Enemy.EnemyState.Invulnerable) {
					if (enemy.BoundingRectangle.Intersects(Player.BoundingRectangle)) {
						nowInContact.Add(enemy);
					}
				}
			}
			ApplyAllContacts();
		}

		/// <summary>
		/// Contact edge detection: an enemy that keeps overlapping punches only on the frame the
		/// overlap starts. For example, an enemy overlapping in frames 1 to 3 and again in frame 5
		/// punches in frames 1 and 5.
		/// </summary>
		List<Enemy> prevInContact = new List<Enemy>();
		List<Enemy> nowInContact = new List<Enemy>();

		List<Shot> player_shots = new List<Shot>();
		List<Shot> enemy_shots = new List<Shot>();

		void ApplyAllContacts()
		{
			// apply contacts to player starting from being not in contact state
			foreach (var e in nowInContact) {
				if (!prevInContact.Contains(e)) {
					OnContact(e);
				}
			}
			{ //Swap
				// Swaps the lists instead of allocating. The old previous list becomes
				// nowInContact and is cleared for the next frame.
				var tmp = prevInContact;
				prevInContact = nowInContact;
				nowInContact = tmp;
			}
			nowInContact.Clear();
		}

		/// <summary>
		/// Adds the points and increments the counter for the gem's kind, throwing on any other
		/// kind. Taking the last gem passes the level just like reaching the exit.
		/// </summary>
		void OnGemCollected(Gem gem, Player collectedBy)
		{
			// Add the score.
			Score.CurrentPoints += gem.PointValue;
			switch (gem.GemKind) {
				case Gem.GemType.Perl:
					++PerlsCollected;
					break;
				case Gem.GemType.Gem:
					++GemsCollected;
					break;
				case Gem.GemType.Coin:
					++CoinsCollected;
					break;
				default:
					throw new NotImplementedException();
			}
			gem.OnCollected(collectedBy);

			if (CollectableCount <= 0) {
				OnLevelPassed();
			}
		}

		void OnContact(Enemy enemy)
		{
			if (Player.IsAlive) {
				OnPlayerPunched(enemy);
			}
		}

		void OnPlayerPunched(Enemy enemy)
		{
			Player.OnPunched(enemy);
		}

		/// <summary>
		/// A shot pushes the player using its mass and velocity.
		/// </summary>
		void OnContact(Shot shot)
		{
			if (Player.IsAlive) {
				Player.OnImpact(shot.Mass, shot.Velocity);
			}
		}

		void OnPlayerKilled(Enemy killedBy)
		{
		}

		SoundEffect exitReachedSound;

		bool reachedExit = false;

		void OnExitReached()
		{
			Player.OnReachedExit();
			exitReachedSound.Play();
			reachedExit = true;
		}

		/// <summary>
		/// Passing by gems reuses the exit path, so the bonus counting starts in the same way.
		/// </summary>
		void OnLevelPassed()
		{
			OnExitReached();
		}

		/// <summary>
		/// Resets the player to the bottom centre of the '1' cell.
		/// </summary>
		public void StartNewLife()
		{
			Player.Reset(start);
		}

		/// <summary>
		/// Draws the back layers, then one camera-translated batch with platforms, tiles, gems,
		/// followers, shots, the player and enemies. Then it draws the front layers, a second
		/// translated batch for dialogue, and finally the UI.
		/// </summary>
		public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
		{
			ScrollCamera(spriteBatch.GraphicsDevice.Viewport);
			for (int i = 0; i < layers.Count && i < InFrontLayer; ++i) {
				layers [i].Draw(spriteBatch, cameraPosition);
			}
			// X is negated so the world moves left as the camera moves right. Y is positive, which
			// pushes the world down.
			Matrix tr = Matrix.CreateTranslation(new Vector3(-cameraPosition.X, cameraPosition.Y, 0.0f));
			spriteBatch.Begin(Global.sortMode,BlendState.AlphaBlend,SamplerState.LinearClamp,DepthStencilState.Default,RasterizerState.CullNone,null, tr);
			foreach (Platform p in platforms)
				p.Draw(spriteBatch);
			DrawTiles(spriteBatch);
			foreach (var gem in gems) {
				gem.Draw(gameTime, spriteBatch);
			}
			foreach (var gem in followingGems) {
				(gem as Gem).Draw(gameTime, spriteBatch);
			}
			foreach (var s in player_shots) {
				s.Draw(gameTime, spriteBatch);
			}
			Player.Draw(gameTime, spriteBatch, cameraPosition);
			foreach (var s in enemy_shots) {
				s.Draw(gameTime, spriteBatch);
			}
			foreach (var enemy in enemies) {
				enemy.Draw(gameTime, spriteBatch);
			}
			spriteBatch.End();
			// With InFrontLayer at int.MaxValue this loop draws nothing.
			for (int i = (int)InFrontLayer; i < layers.Count; ++i) {
				layers [i].Draw(spriteBatch, cameraPosition);
			}
			spriteBatch.Begin(Global.sortMode,BlendState.AlphaBlend,SamplerState.LinearClamp,DepthStencilState.Default,RasterizerState.CullNone,null, tr);
			if (currentTalk != null)
				currentTalk.Draw(spriteBatch);


			spriteBatch.End();
			UI.Draw(spriteBatch);
		}

		/// <summary>
		/// The camera moves only when the player leaves the middle 10% of the screen width. For
		/// example, with width 1000 and the camera at 0 the band is 450 to 550, and a player at 600
		/// moves the camera to 50. The result is clamped to the world width.
		/// </summary>
		void ScrollCamera(Viewport viewport)
		{
			float X = viewport.Width * 0.45f;
			float a = cameraPosition.X + X;		// dont move to the edge
			float b = cameraPosition.X + viewport.Width - X;
			float h = 0;
			if (Player.Position.X < a) {
				h = Player.Position.X - a;
			} else if (Player.Position.X > b) {
				h = Player.Position.X - b;
			}
			float maximumCameraPositionX = WorldWidth - viewport.Width;
			cameraPosition.X = MathHelper.Clamp(cameraPosition.X + h, 0.0f, maximumCameraPositionX);
			// Vertical shift is twice the scaled player height minus the player's Y, floored at 0.
			// For example, with height 138, scale 1 and Y 100 the shift is 176.
			float Y = Player.Size.Y * Global.CurrentCharacterScale *2 - Player.Position.Y;
			cameraPosition.Y = MathHelper.Clamp(Y, 0.0f, float.MaxValue);
		}

		/// <summary>
		/// Draws columns in view plus 5 on each side, so wide tiles starting off-screen still
		/// appear. Rows are drawn bottom first. Each tile is drawn once, in its top row, and the
		/// exit is skipped while hidden.
		/// </summary>
		void DrawTiles(SpriteBatch spriteBatch)
		{
			// Calculate the visible range of tiles.
			int left = (int)Math.Floor(cameraPosition.X / Tile.Width);
			int right = left + spriteBatch.GraphicsDevice.Viewport.Width / Tile.Width;
			left -= 5;
			if (left < 0)
				left = 0;
			right += 5;
			if (right > Width - 1)
				right = Width - 1;
			// For each tile position
			for (int y = Height - 1; y >= 0; --y) {
				for (int x = left; x <= right; ++x) {
					// If there is a visible tile in that position
					Tile tile = tiles [x, y];
					if (tile.Texture != null) {
						if ((tile != exitTile) || !exitHidden) {
							if (y == tile.startY) {
								// Draw it in screen space.
								Vector2 pos = new Vector2(tile.startX * Tile.Size.X, spriteBatch.GraphicsDevice.Viewport.Height - (Height - tile.startY) * Tile.Size.Y);
								pos += tile.offset;

								spriteBatch.Draw(tile.Texture, pos, Color.White);

								// Skips the remaining columns of this tile so it is not drawn
								// again in the same row.
								x = tile.startX + tile.h - 1;
							}
						}
					}
				}
			}
		}

		internal void AddPlayerShot(Shot shot)
		{
			player_shots.Add(shot);
		}

		internal void AddEnemyShot(Shot shot)
		{
			enemy_shots.Add(shot);
		}

		internal Vector2 GetPlayerPosition()
		{
			if (player != null)
				return player.Position;
			// Returns Vector2.Zero when no player exists yet.
			return Vector2.Zero;
		}

		internal void SetPlayerPosition(Vector2  pos)
		{
			// Vector2.Zero is treated as "no position" and ignored, matching what
			// GetPlayerPosition returns without a player.
			if(pos!=Vector2.Zero)
				player.Position=pos;
		}

		bool designMode = false;
		/// <summary>
		/// Switches the clock to count up, as Update does in design mode, and sets TimeRemaining to
		/// one second. Leaving design mode restores givenTime.
		/// </summary>
		internal void SetDesignMode(bool designMode)
		{
			this.designMode = designMode;
			player.SetDesignMode(designMode);
			TimeRemaining = designMode?TimeSpan.FromSeconds(1.0):givenTime;
		}

		/// <summary>
		/// While this is set, the clock and the exit test are paused, and Draw renders the
		/// dialogue.
		/// </summary>
		Conversation currentTalk;

		void PlayStartDialog()
		{
			currentTalk = new Conversation();
			currentTalk.Say(null, "Meet the famous pirates hunter! She hunts pirates for bounty");
			currentTalk.Say(player, "Who are you kidding... I hunt them for fun!");
			currentTalk.StartConversation();
		}

		void PlayStartDialog4()
		{
			currentTalk = new Conversation();
			currentTalk.Say(null, "BOSSA, BOSSA!");
			currentTalk.Say(player, "I have never fought such cute pirate... yet");
			currentTalk.StartConversation();
		}

		void PlayStartDialog1()
		{

		}

		/// <summary>
		/// The map-piece picture loads through the per-level Content, so Dispose frees it.
		/// </summary>
		void PlayBoss1DefeatedDialog(Bossa bossa)
		{
			currentTalk = new Conversation();
			currentTalk.Say(bossa, "Please, please, don't hurt me! I will never be pirate again");
			currentTalk.Say(player, "You should have thought about it earlier!");
			currentTalk.Say(bossa, "I'll give you Old Salt Cap'n legendary treasure map");
			currentTalk.Say(bossa, "Captain splitted map into pieces and gave to his friends...");
			currentTalk.Say(bossa, "I inherited one piece from my father");
			currentTalk.Say(player, "Alright... Keep your life, pirate boy. Give me that map!");
			string uri = "Objects/Common/";
			uri+="mappiece1";
			var	pic = Content.Load<Texture2D>(uri);
			currentTalk.Show(null,null,pic);
			currentTalk.Say(player, "I must find all the pieces... My adventure just begins now!");
			currentTalk.StartConversation();
		}

		/// <summary>
		/// Any boss reveals the exit. Only the boss with sprite set "E" plays the map-piece
		/// dialogue.
		/// </summary>
		internal void OnBossDefeated(Bossa bossa)
		{
			if (bossa.SpriteSet=="E")
				PlayBoss1DefeatedDialog(bossa);

			exitHidden = false;
		}

		/// <summary>
		/// True only on level 4 until a boss is defeated. It hides the exit tile and disables the
		/// exit test.
		/// </summary>
		bool exitHidden = false;
		int thisIdx = -1;
	}
}
