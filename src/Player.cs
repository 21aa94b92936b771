/*
 * Controls the player character. Each frame it reads input from the gamepad, keyboard and
 * on-screen UI, turns it into movement, jump and attack requests, and integrates velocity with
 * gravity, drag and a timed jump curve. It then settles the result against moving platforms, level
 * tiles and the ground line. Update sets the order: advance the sprite, read input, run the attack
 * logic, apply physics, pick the run or idle animation, then clear the per-frame input. Health
 * changes go through SetHealth, which updates the health bar and triggers death at zero. After
 * death only physics and the angel object keep updating.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace TaldeRia;

internal class Player : GameObject, IConsumer
{
	private SpriteSheet idleAnimation;

	private SpriteSheet runAnimation;

	private SpriteSheet jumpAnimation;

	private SpriteSheet attackAnimation;

	private SpriteSheet attackRunningAnimation;

	private SpriteSheet jumpKickAnimation;

	private SpriteSheet celebrateAnimation;

	private SpriteSheet dieAnimation;

	private AnimationPlayer sprite;

	private MovingObject angel;

	private SoundEffect killedSound;

	private SoundEffect jumpSound;

	private SoundEffect bumSound;

	private SoundEffect jumpKickSound;

	private SoundEffect fallSound;

	private Platform platform;

	/// <summary>
	/// Reference mass in OnImpact: an object of this mass gets a knockback ratio of 1.
	/// </summary>
	private const int Mass = 50;

	private Progress healthProgress = new Progress();

	private Level level;

	private bool isAlive;

	private Vector2 position;

	private float previousBottom;

	private Vector2 velocity;

	private bool isOnGround;

	private const float max_movement_value = 1f;

	private float movement;

	private bool isJumping;

	private bool wasJumping;

	private float jumpTime;

	private FaceDirection direction = FaceDirection.Right;

	/// <summary>
	/// Milliseconds. Reset to TimeBetweenAttacks on every frame with an attack held, and counted
	/// down by elapsed time on frames without one.
	/// </summary>
	private int timeTillNextAttack;

	private const int TimeBetweenAttacks = 700;

	/// <summary>
	/// Allows one shot per pass of the attack animation. Shot clears it, and DoPunch sets it again
	/// when the attack animation starts or restarts.
	/// </summary>
	private bool readyToShot = true;

	private Texture2D shotTexture;

	public const bool useRangedWeapon = true;

	/// <summary>
	/// Frame index of the attack animation at which the projectile is fired.
	/// </summary>
	private const int shootAtFrame = 6;

	/// <summary>
	/// Unscaled collision box size. BoundingRectangle multiplies it by
	/// Global.CurrentCharacterScale.
	/// </summary>
	protected Vector2 size;

	private const float ShipSizeX = 10f;

	private const float ShipSizeY = 15f;

	private const float ShipCutoutSize = 5f;

	public float Damage { get; private set; } = 500f;

	protected const float maxHealth = 1001f;

	protected float health = maxHealth;

	public bool IsInvulnerable { get; private set; }

	private const float MoveAcceleration = 14000f;

	private const float InitialMoveInAirAcceleration = 14000f;

	private const float AirDragFactor = 0.9888f;

	private const float GroundDragFactor = 0.58f;

	private const float PlatformDragFactor = 0.5f;

	private const float DeadDragFactor = 0.8f;

	/// <summary>
	/// Decays while airborne down to a floor of 2000. It returns to the initial value when
	/// IsOnGround becomes true or a jump starts from the ground.
	/// </summary>
	private float MoveInAirAcceleration = InitialMoveInAirAcceleration;

	private float MaxMoveSpeed = 400f;

	/// <summary>
	/// Seconds a held jump keeps lifting. DoJump uses it together with JumpLaunchVelocity and
	/// JumpControlPower to shape the rise.
	/// </summary>
	private const float MaxJumpTime = 0.4f;

	private const float JumpLaunchVelocity = -4000f;

	private const float GravityAcceleration = 3500f;

	private const float MaxFallSpeed = 600f;

	private const float JumpControlPower = 0.14f;

	private const float MoveStickScale = 1f;

	private const Buttons JumpButton = Buttons.A;

	public bool ghostMode { get; set; }

	/// <summary>
	/// Damage is kinetic energy, speed squared times mass over two. Example: mass 10 and speed
	/// (3,4) give 25*10/2 = 125 damage, a mass ratio of 0.2 and a knockback of (3,4)*40*0.2 =
	/// (24,32). Knockback applies even when invulnerable.
	/// </summary>
	internal void OnImpact(int objectMass, Vector2 objectSpeed)
	{
		float damage = objectSpeed.LengthSquared() * objectMass / 2f;
		float massRatio = (float)objectMass / Mass;
		float knockbackScale = 40f;
		Vector2 knockback = objectSpeed * knockbackScale * massRatio;
		velocity += knockback;
		if (!IsInvulnerable)
		{
			SetHealth(health - damage);
		}
	}

	public Level Level => level;

	public bool IsAlive => isAlive;

	/// <summary>
	/// Becomes true only after the death animation finishes, so for a while the player is neither
	/// alive nor dead.
	/// </summary>
	public bool IsDead => !IsAlive && sprite.IsFinished;

	public Vector2 Position
	{
		get
		{
			return position;
		}
		set
		{
			position = value;
		}
	}

	/// <summary>
	/// Position is the bottom centre of the character, so this point sits 80% of the scaled frame
	/// height above the feet.
	/// </summary>
	public override Vector2 Speaker()
	{
		Vector2 position = Position;
		position.Y -= CurrentFrameHeight * Global.CurrentCharacterScale * 0.8f;
		return position;
	}

	public bool IsOnGround
	{
		get
		{
			return isOnGround;
		}
		// Landing restores full air control for the next jump.
		private set
		{
			isOnGround = value;
			if (isOnGround)
			{
				MoveInAirAcceleration = InitialMoveInAirAcceleration;
			}
		}
	}

	/// <summary>
	/// Reset sets this back to Point.Zero.
	/// </summary>
	public Point deadlyTileCoord = Point.Zero;

	public void Jump()
	{
		isJumping = true;
	}

	public void Attack()
	{
		IsAttackingNow = true;
	}

	/// <summary>
	/// Plays the sound at full volume, lowest pitch and centre pan.
	/// </summary>
	public void JumpKick()
	{
		IsJumpKickingNow = true;
		jumpKickSound.Play(1f, -1f, 0f);
	}

	/// <summary>
	/// Runs when attack input is released. A playing attack animation finishes before the flag
	/// clears, so a swing is not cut off.
	/// </summary>
	private void StopAttack()
	{
		if (IsPlayingAttackAnimeNow())
		{
			if (sprite.IsFinished)
			{
				IsAttackingNow = false;
			}
		}
		else
		{
			IsAttackingNow = false;
		}
	}

	private void StopJumpKick()
	{
		if (IsPlayingJumpKickAnimeNow())
		{
			if (sprite.IsFinished)
			{
				IsJumpKickingNow = false;
			}
		}
		else
		{
			IsJumpKickingNow = false;
		}
	}

	/// <summary>
	/// Places the projectile ahead of the player by (int)direction times 100 scaled units, and
	/// raises it by the frame height minus 50. Then it disarms readyToShot until the next attack
	/// cycle.
	/// </summary>
	private void Shot()
	{
		Vector2 position = Position;
		position.Y -= (sprite.spriteSheet.FrameHeight - 50) * Global.CurrentCharacterScale;
		position.X += (int)direction * 100 * Global.CurrentCharacterScale;
		level.AddPlayerShot(new Shot(level, shotTexture, position, direction, 1200f, 1, this));
		readyToShot = false;
		bumSound.Play();
	}

	private int CurrentFrameWidth => sprite.spriteSheet.FrameWidth;

	private int CurrentFrameHeight => sprite.spriteSheet.FrameHeight;

	/// <summary>
	/// Centred horizontally on position, with its bottom edge at position.Y. Example: size
	/// (40,100), scale 1 and position (200,500) give x=180, y=400, width 40, height 100.
	/// </summary>
	public Rectangle BoundingRectangle
	{
		get
		{
			int x = (int)Math.Round(position.X - size.X * Global.CurrentCharacterScale / 2f);
			int y = (int)Math.Round(position.Y - size.Y * Global.CurrentCharacterScale);
			return new Rectangle(x, y, (int)(size.X * Global.CurrentCharacterScale), (int)(size.Y * Global.CurrentCharacterScale));
		}
	}

	public void ForceRunAnimation()
	{
		SetCurrentAnimation(runAnimation);
	}

	internal void ForceIdleAnimation()
	{
		sprite.PlayAnimation(idleAnimation);
	}

	/// <summary>
	/// Ignores animation requests while an attack or jump kick is in progress. ForceIdleAnimation
	/// skips this guard.
	/// </summary>
	private void SetCurrentAnimation(SpriteSheet anime)
	{
		if (!IsAttackingNow && !IsJumpKickingNow)
		{
			sprite.PlayAnimation(anime);
		}
	}

	public bool IsAttackingNow { get; private set; }

	public bool IsJumpKickingNow { get; private set; }

	private bool IsPlayingAttackAnimeNow()
	{
		return sprite.spriteSheet == attackAnimation || sprite.spriteSheet == attackRunningAnimation;
	}

	private bool IsPlayingJumpKickAnimeNow()
	{
		return sprite.spriteSheet == jumpKickAnimation;
	}

	/// <summary>
	/// A jump kick takes precedence over attacking. While attacking, a finished attack animation is
	/// reset and rearmed, so holding attack loops the swing. An attack animation already playing
	/// swaps between the standing and running sheets with SwitchAnimation, and otherwise one starts
	/// with PlayAnimation. The shot fires once the frame index reaches shootAtFrame.
	/// </summary>
	private void DoPunch(GameTime gameTime)
	{
		if (IsJumpKickingNow)
		{
			BeginContinueFinishJumpKick();
			return;
		}
		if (IsAttackingNow)
		{
			timeTillNextAttack = TimeBetweenAttacks;
			// Entering the attack from another animation rearms the shot.
			if (!IsPlayingAttackAnimeNow())
			{
				readyToShot = true;
			}
			else if (sprite.IsFinished)
			{
				sprite.Reset();
				readyToShot = true;
			}
			if (IsPlayingAttackAnimeNow())
			{
				sprite.SwitchAnimation((movement != 0f) ? attackRunningAnimation : attackAnimation);
			}
			else
			{
				sprite.PlayAnimation((movement != 0f) ? attackRunningAnimation : attackAnimation);
			}
			if (readyToShot && sprite.FrameIndex >= shootAtFrame)
			{
				Shot();
			}
		}
		else if (timeTillNextAttack > 0)
		{
			timeTillNextAttack -= (int)gameTime.ElapsedGameTime.TotalMilliseconds;
		}
	}

	/// <summary>
	/// Starts the jump-kick animation with an extra argument of 0.4, and clears the flag once that
	/// animation has finished.
	/// </summary>
	private void BeginContinueFinishJumpKick()
	{
		if (!IsPlayingJumpKickAnimeNow())
		{
			sprite.PlayAnimation(jumpKickAnimation, 0.4);
		}
		else if (sprite.IsFinished)
		{
			IsJumpKickingNow = false;
		}
	}

	/// <summary>
	/// level and size must be set before LoadContent, which reads Level.Content. Reset comes last
	/// to place the player and fill health.
	/// </summary>
	public Player(Level level, Vector2 position, Vector2 size)
	{
		this.level = level;
		this.size = size;
		LoadContent();
		Reset(position);
	}

	public Vector2 Size => size;

	public void SetDesignMode(bool designMode)
	{
		IsInvulnerable = designMode;
	}

	public void LoadContent()
	{
		LoadContentGirl();
	}

	public void LoadContentGirl()
	{
		angel = new MovingObject(Position, new AnyView(Level.Content.Load<Texture2D>("Sprites/Player/girl142/angel")), new Vector2(0f, -25f));
		idleAnimation = new SpriteSheet(Level.Content.Load<Texture2D>("Sprites/Player/girl142/Idle"), 0.1f, loop: true, 1, 1, new Point(29, 144));
		runAnimation = new SpriteSheet(Level.Content.Load<Texture2D>("Sprites/Player/girl142/Run"), 0.04f, loop: true, 11, 2, new Point(75, 145));
		jumpAnimation = new SpriteSheet(Level.Content.Load<Texture2D>("Sprites/Player/girl142/Jump"), 0.1f, loop: false, 5, 1, new Point(75, 145));
		attackAnimation = new SpriteSheet(Level.Content.Load<Texture2D>("Sprites/Player/girl142/Attack"), 0.0275f, loop: false, 7, 4, new Point(28, 144));
		attackRunningAnimation = new SpriteSheet(Level.Content.Load<Texture2D>("Sprites/Player/girl142/AttackRunning"), 0.035f, loop: false, 2, 11, new Point(70, 146));
		// The celebrate and jump-kick sheets load the same texture with the same settings.
		celebrateAnimation = new SpriteSheet(Level.Content.Load<Texture2D>("Sprites/Player/girl142/jumpkick"), 0.1f, loop: false, 1, 1, new Point(64, 144));
		jumpKickAnimation = new SpriteSheet(Level.Content.Load<Texture2D>("Sprites/Player/girl142/jumpkick"), 0.1f, loop: false, 1, 1, new Point(64, 144));
		dieAnimation = new SpriteSheet(Level.Content.Load<Texture2D>("Sprites/Player/girl142/Die"), 0.1f, loop: false, 3, 3, new Point(195, 147));
		shotTexture = level.Content.Load<Texture2D>("Sprites/Player/girl142/Shot");
		killedSound = Level.Content.Load<SoundEffect>("Sounds/playerkilled");
		jumpSound = Level.Content.Load<SoundEffect>("Sounds/playerjump");
		bumSound = Level.Content.Load<SoundEffect>("Sounds/pistolboom");
		jumpKickSound = Level.Content.Load<SoundEffect>("Sounds/pistolboom");
		fallSound = Level.Content.Load<SoundEffect>("Sounds/playerfall");
	}

	/// <summary>
	/// Sets a different sprite and sound set under a second asset folder. The girl set's angel and
	/// jumpKickAnimation are not assigned here.
	/// </summary>
	public void LoadContentBoy165()
	{
		idleAnimation = new SpriteSheet(Level.Content.Load<Texture2D>("Sprites/Player/boy165/Idle"), 0.1f, loop: true, 1, 1, new Point(48, 156));
		runAnimation = new SpriteSheet(Level.Content.Load<Texture2D>("Sprites/Player/boy165/Run"), 0.04f, loop: true, 6, 4, new Point(48, 152));
		jumpAnimation = new SpriteSheet(Level.Content.Load<Texture2D>("Sprites/Player/boy165/Jump"), 0.05f, loop: false, 7, 1, new Point(49, 156));
		attackAnimation = new SpriteSheet(Level.Content.Load<Texture2D>("Sprites/Player/boy165/Attack"), 0.035f, loop: false, 7, 2, new Point(43, 154));
		attackRunningAnimation = new SpriteSheet(Level.Content.Load<Texture2D>("Sprites/Player/boy165/AttackRunning"), 0.035f, loop: false, 7, 2, new Point(43, 154));
		celebrateAnimation = new SpriteSheet(Level.Content.Load<Texture2D>("Sprites/Player/boy165/Celebrate"), 0.1f, loop: false, 1, 1, new Point(48, 156));
		dieAnimation = new SpriteSheet(Level.Content.Load<Texture2D>("Sprites/Player/boy165/Die"), 0.1f, loop: false, 3, 3, new Point(44, 155));
		shotTexture = level.Content.Load<Texture2D>("Sprites/Player/boy165/shot");
		killedSound = Level.Content.Load<SoundEffect>("Sounds/playerkilled");
		jumpSound = Level.Content.Load<SoundEffect>("Sounds/playerjump");
		bumSound = Level.Content.Load<SoundEffect>("Sounds/pistolboom");
		fallSound = Level.Content.Load<SoundEffect>("Sounds/playerfall");
	}

	/// <summary>
	/// Acts only while alive or after the death animation has finished, so a respawn request during
	/// the death animation does nothing. Health is refilled through SetHealth, which also resets
	/// the health bar.
	/// </summary>
	public void Reset(Vector2 position)
	{
		if (isAlive || sprite.IsFinished)
		{
			Position = position;
			velocity = Vector2.Zero;
			isAlive = true;
			SetCurrentAnimation(idleAnimation);
			deadlyTileCoord = Point.Zero;
			SetHealth(maxHealth);
		}
	}

	/// <summary>
	/// A dead player still runs physics, so the body slides to a stop under DeadDragFactor. UI
	/// input is still polled.
	/// </summary>
	public void Update(GameTime gameTime)
	{
		sprite.Update(gameTime);
		if (!isAlive)
		{
			ApplyPhysics(gameTime);
			angel.Update(gameTime);
			UI.GetInput();
			return;
		}
		GetInput(gameTime);
		DoPunch(gameTime);
		ApplyPhysics(gameTime);
		if (IsAlive && IsOnGround)
		{
			if (movement != 0f)
			{
				SetCurrentAnimation(runAnimation);
			}
			else
			{
				SetCurrentAnimation(idleAnimation);
			}
		}
		// Input is read again every frame, so the movement and jump requests are cleared once they
		// have been used.
		movement = 0f;
		isJumping = false;
	}

	/// <summary>
	/// The stick has a dead zone of 0.5. Digital left or right overrides the stick with a full ±1,
	/// and left wins if both are held. Facing changes only when movement is nonzero, so the last
	/// direction is kept while standing still.
	/// </summary>
	private void GetInput(GameTime gameTime)
	{
		UI.GetInput();
		movement = Global.currentGamePadState.ThumbSticks.Left.X * MoveStickScale;
		if (Math.Abs(movement) < 0.5f)
		{
			movement = 0f;
		}
		if (Global.currentGamePadState.IsButtonDown(Buttons.DPadLeft) || Global.currentKeyboardState.IsKeyDown(Keys.Left) || Global.currentKeyboardState.IsKeyDown(Keys.A) || UI.MoveLeft)
		{
			movement = -1f;
		}
		else if (Global.currentGamePadState.IsButtonDown(Buttons.DPadRight) || Global.currentKeyboardState.IsKeyDown(Keys.Right) || Global.currentKeyboardState.IsKeyDown(Keys.D) || UI.MoveRight)
		{
			movement = 1f;
		}
		if (Global.currentKeyboardState.IsKeyDown(Keys.RightControl) || Global.currentKeyboardState.IsKeyDown(Keys.LeftControl) || UI.Attack)
		{
			Attack();
		}
		else
		{
			StopAttack();
		}
		isJumping = Global.currentGamePadState.IsButtonDown(JumpButton) || Global.currentKeyboardState.IsKeyDown(Keys.Space) || Global.currentKeyboardState.IsKeyDown(Keys.Up) || Global.currentKeyboardState.IsKeyDown(Keys.W) || UI.Jump;
		if (movement > 0f)
		{
			direction = FaceDirection.Right;
		}
		else if (movement < 0f)
		{
			direction = FaceDirection.Left;
		}
	}

	/// <summary>
	/// Never lets the feet reach the level's ground line. The player is kept one unit above it and
	/// marked as grounded.
	/// </summary>
	private void DontFallThroughGround()
	{
		if (Position.Y >= level.groundLine)
		{
			Position = new Vector2(Position.X, level.groundLine - 1f);
			IsOnGround = true;
		}
	}

	/// <summary>
	/// A jump starts only on the first frame the button is down while grounded. jumpTime then grows
	/// while the button is held, and vertical velocity is
	/// JumpLaunchVelocity*(1-(t/MaxJumpTime)^(JumpControlPower/scale)). Example at scale 1 and
	/// t=0.2: 0.5^0.14≈0.907, so velocity≈-4000*0.093≈-370. After MaxJumpTime, or on release,
	/// jumpTime resets and gravity takes over.
	/// </summary>
	private float DoJump(float velocityY, GameTime gameTime)
	{
		if (isJumping)
		{
			if (!wasJumping && IsOnGround)
			{
				MoveInAirAcceleration = InitialMoveInAirAcceleration;
			}
			if ((!wasJumping && IsOnGround) || jumpTime > 0f)
			{
				// Time is added before the range check, so the first jump frame already has t>0
				// and lifts.
				jumpTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
				SetCurrentAnimation(jumpAnimation);
			}
			if (0f < jumpTime && jumpTime <= MaxJumpTime)
			{
				velocityY = JumpLaunchVelocity * (1f - (float)Math.Pow(jumpTime / MaxJumpTime, JumpControlPower / Global.CurrentCharacterScale));
			}
			else
			{
				jumpTime = 0f;
			}
		}
		else
		{
			jumpTime = 0f;
		}
		wasJumping = isJumping;
		return velocityY;
	}

	/// <summary>
	/// The collision box is mapped to tile columns and rows. Row indices are counted up from the
	/// viewport bottom, then mirrored into level rows with level.Height-1-row. IsOnGround starts
	/// false and is set only by a landing contact, the ground line, or a platform in ApplyPhysics.
	/// previousBottom is stored for the next frame's landing test.
	/// </summary>
	private void HandleCollisions()
	{
		Rectangle boundingRectangle = BoundingRectangle;
		int leftColumn = (int)Math.Floor((float)boundingRectangle.Left / Tile.Width);
		int rightColumn = (int)Math.Ceiling((float)boundingRectangle.Right / Tile.Width) - 1;
		int topRow = (int)Math.Floor((float)(Global.ViewportHeight - boundingRectangle.Top) / Tile.Height);
		int bottomRow = (int)Math.Ceiling((float)(Global.ViewportHeight - boundingRectangle.Bottom) / Tile.Height) - 1;
		topRow = level.Height - 1 - topRow;
		bottomRow = level.Height - 1 - bottomRow;
		IsOnGround = false;
		for (int i = topRow; i <= bottomRow; i++)
		{
			for (int j = leftColumn; j <= rightColumn; j++)
			{
				TileCollision collision = level.GetCollision(j, i);
				// A dead body collides only with impassable tiles.
				if (!IsAlive && collision != TileCollision.Impassable)
				{
					collision = TileCollision.Passable;
				}
				switch (collision)
				{
				case TileCollision.Passable:
				case TileCollision.PlatformPath:
					continue;
				}
				Rectangle bounds = level.GetBounds(j, i);
				Vector2 intersectionDepth = boundingRectangle.GetIntersectionDepth(bounds);
				if (intersectionDepth != Vector2.Zero)
				{
					float absDepthX = Math.Abs(intersectionDepth.X);
					float absDepthY = Math.Abs(intersectionDepth.Y);
					// Each overlap is settled along its shallower axis, except platform tiles,
					// which are always settled vertically.
					if (absDepthY < absDepthX || collision == TileCollision.Platform)
					{
						// Landing counts only if the feet were at or above the tile top last
						// frame, so platform tiles can be passed from below.
						if (previousBottom <= bounds.Top)
						{
							IsOnGround = true;
						}
						if (collision == TileCollision.Impassable || IsOnGround)
						{
							// In ghost mode only upward pushes are applied, and horizontal pushes
							// are skipped as well.
							if (intersectionDepth.Y < 0f || !ghostMode)
							{
								Position = new Vector2(Position.X, Position.Y + intersectionDepth.Y);
							}
							// The box is recomputed after each push so later tiles are tested
							// against the corrected position.
							boundingRectangle = BoundingRectangle;
						}
					}
					else if (collision == TileCollision.Impassable && !ghostMode)
					{
						Position = new Vector2(Position.X + intersectionDepth.X, Position.Y);
						boundingRectangle = BoundingRectangle;
					}
					// Falling below the viewport starts a new life.
					if (BoundingRectangle.Top >= Global.ViewportHeight)
					{
						level.StartNewLife();
					}
				}
			}
		}
		DontFallThroughGround();
		previousBottom = boundingRectangle.Bottom;
	}

	/// <summary>
	/// While the player still overlaps the current platform, the feet are snapped to its top.
	/// Otherwise the platform the level reports is picked up only if the player is falling, the
	/// player's top is above the platform top and the feet are within the platform's vertical span.
	/// Returns whether a platform is attached.
	/// </summary>
	private bool CheckPlatforms()
	{
		Rectangle boundingRectangle = BoundingRectangle;
		if (!IsAlive)
		{
			platform = null;
		}
		else
		{
			if (platform != null)
			{
				Rectangle platformRectangle = platform.BoundingRectangle;
				if (boundingRectangle.Intersects(platformRectangle))
				{
					Position = new Vector2(Position.X, platformRectangle.Top);
				}
				else
				{
					platform = null;
				}
			}
			if (platform == null)
			{
				Platform collidingPlatform = level.GetCollidingPlatform();
				if (collidingPlatform != null)
				{
					Rectangle collidingRectangle = collidingPlatform.BoundingRectangle;
					if (velocity.Y > 0f && boundingRectangle.Top < collidingRectangle.Top && boundingRectangle.GetIntersectionDepth(collidingRectangle) != Vector2.Zero && boundingRectangle.Bottom >= collidingRectangle.Top && boundingRectangle.Bottom <= collidingRectangle.Bottom)
					{
						Position = new Vector2(Position.X, collidingRectangle.Top);
						platform = collidingPlatform;
					}
				}
			}
		}
		return platform != null;
	}

	/// <summary>
	/// The isAlive guard makes repeated calls harmless. SetHealth passes null, so a health death
	/// plays the fall sound. The angel starts from the spot where the player died.
	/// </summary>
	private void OnKilled(Enemy killedBy)
	{
		if (isAlive)
		{
			angel.SetPosition(Position);
			isAlive = false;
			if (killedBy != null)
			{
				killedSound.Play();
			}
			else
			{
				fallSound.Play();
			}
			sprite.PlayAnimation(dieAnimation);
		}
	}

	public void OnReachedExit()
	{
		sprite.PlayAnimation(celebrateAnimation);
	}

	/// <summary>
	/// The sprite is flipped when facing left. The health bar sits 50 units above the unscaled
	/// Size.Y measured from the feet, and the angel is drawn only while dead.
	/// </summary>
	public void Draw(GameTime gameTime, SpriteBatch spriteBatch, Vector2 cameraPosition)
	{
		sprite.Draw(spriteBatch, Position, (direction == FaceDirection.Right) ? SpriteEffects.None : SpriteEffects.FlipHorizontally);
		Vector2 healthBarPosition = Position;
		healthBarPosition.Y -= Size.Y + 50f;
		healthProgress.Draw(spriteBatch, healthBarPosition);
		if (!IsAlive)
		{
			angel.Draw(spriteBatch);
		}
	}

	private PrimitiveBatch primitiveBatch => Global.primitiveBatch;

	/// <summary>
	/// Outlines the rectangle as four line segments, each given as a vertex pair in the line list.
	/// </summary>
	private void DrawBoxAround(Vector2 where, Rectangle BoundingRectangle)
	{
		primitiveBatch.Begin(PrimitiveType.LineList);
		primitiveBatch.AddVertex(new Vector2(BoundingRectangle.Left, BoundingRectangle.Top), Color.White);
		primitiveBatch.AddVertex(new Vector2(BoundingRectangle.Right, BoundingRectangle.Top), Color.White);
		primitiveBatch.AddVertex(new Vector2(BoundingRectangle.Right, BoundingRectangle.Top), Color.White);
		primitiveBatch.AddVertex(new Vector2(BoundingRectangle.Right, BoundingRectangle.Bottom), Color.White);
		primitiveBatch.AddVertex(new Vector2(BoundingRectangle.Right, BoundingRectangle.Bottom), Color.White);
		primitiveBatch.AddVertex(new Vector2(BoundingRectangle.Left, BoundingRectangle.Bottom), Color.White);
		primitiveBatch.AddVertex(new Vector2(BoundingRectangle.Left, BoundingRectangle.Bottom), Color.White);
		primitiveBatch.AddVertex(new Vector2(BoundingRectangle.Left, BoundingRectangle.Top), Color.White);
		primitiveBatch.End();
	}

	/// <summary>
	/// Draws an arrowhead around where, using the ShipSize constants: tip at (0,-15), back corners
	/// at (±10,15) and a notch at (0,10).
	/// </summary>
	private void DrawBox(Vector2 where, SpriteBatch spriteBatch)
	{
		primitiveBatch.Begin(PrimitiveType.LineList);
		primitiveBatch.AddVertex(where + new Vector2(0f, -ShipSizeY), Color.White);
		primitiveBatch.AddVertex(where + new Vector2(-ShipSizeX, ShipSizeY), Color.White);
		primitiveBatch.AddVertex(where + new Vector2(-ShipSizeX, ShipSizeY), Color.White);
		primitiveBatch.AddVertex(where + new Vector2(0f, ShipSizeY - ShipCutoutSize), Color.White);
		primitiveBatch.AddVertex(where + new Vector2(0f, ShipSizeY - ShipCutoutSize), Color.White);
		primitiveBatch.AddVertex(where + new Vector2(ShipSizeX, ShipSizeY), Color.White);
		primitiveBatch.AddVertex(where + new Vector2(ShipSizeX, ShipSizeY), Color.White);
		primitiveBatch.AddVertex(where + new Vector2(0f, -ShipSizeY), Color.White);
		primitiveBatch.End();
	}

	/// <summary>
	/// Health is clamped at zero, and the bar shows health/maxHealth. Example: 300 health minus 500
	/// damage gives 0, an empty bar and OnKilled.
	/// </summary>
	private void SetHealth(float v)
	{
		health = ((v < 0f) ? 0f : v);
		healthProgress.Set(health / maxHealth);
		if (health <= 0f)
		{
			OnKilled(null);
		}
	}

	/// <summary>
	/// Only live enemies count. The player always hits back, damaging the enemy and starting a jump
	/// kick, even when invulnerable. Health loss is what invulnerability blocks.
	/// </summary>
	internal void OnPunched(Enemy enemy)
	{
		if (enemy.State == Enemy.EnemyState.Alive)
		{
			PunchBack(enemy);
			if (!IsInvulnerable)
			{
				SetHealth(health - enemy.Damage);
			}
		}
	}

	private void PunchBack(Enemy enemy)
	{
		enemy.OnPunched(Damage);
		JumpKick();
	}

	/// <summary>
	/// Target point for followers: 10 units left of the feet and half the unscaled height up.
	/// </summary>
	Vector2 IConsumer.Position => new Vector2(Position.X - 10f, Position.Y - Size.Y / 2f - 0f);

	/// <summary>
	/// Every follower is accepted.
	/// </summary>
	bool IConsumer.Accept(IFollower follower)
	{
		return true;
	}

	/// <summary>
	/// Ground acceleration is movement*14000*dt. Air acceleration decays by 28000 per second to its
	/// 2000 floor, in about 0.43 s. With full input at dt=1/60 on the ground, velocity settles
	/// where v=(v+233)*0.58, about 322, below MaxMoveSpeed.
	/// </summary>
	public void ApplyPhysics(GameTime gameTime)
	{
		float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
		Vector2 previousPosition = Position;
		if (IsOnGround)
		{
			velocity.X += movement * MoveAcceleration * elapsed;
		}
		else
		{
			MoveInAirAcceleration -= InitialMoveInAirAcceleration * elapsed * 2f;
			if (MoveInAirAcceleration < 2000f)
			{
				MoveInAirAcceleration = 2000f;
			}
			velocity.X += movement * MoveInAirAcceleration * elapsed;
		}
		float newSpeedScale = Math.Abs(movement) / max_movement_value;
		// The run animation's frame time scales with the input magnitude.
		runAnimation.ScaleFrameTime(newSpeedScale);
		// Gravity is applied and capped at ±MaxFallSpeed before DoJump, which replaces the value
		// while a jump is rising.
		velocity.Y = MathHelper.Clamp(velocity.Y + GravityAcceleration * elapsed, -MaxFallSpeed, MaxFallSpeed);
		velocity.Y = DoJump(velocity.Y, gameTime);
		// Drag is chosen by priority: dead, then on a platform, then grounded, then airborne.
		if (!IsAlive)
		{
			velocity.X *= DeadDragFactor;
		}
		else if (platform != null)
		{
			velocity.X *= PlatformDragFactor;
		}
		else if (IsOnGround)
		{
			velocity.X *= GroundDragFactor;
		}
		else
		{
			velocity.X *= AirDragFactor;
		}
		if (IsAlive)
		{
			velocity.X = MathHelper.Clamp(velocity.X, -MaxMoveSpeed, MaxMoveSpeed);
		}
		Vector2 frameVelocity = velocity;
		if (ghostMode && (Global.currentKeyboardState.IsKeyDown(Keys.LeftAlt) || Global.currentKeyboardState.IsKeyDown(Keys.RightAlt)))
		{
			frameVelocity.X *= 3f;
		}
		// Platform speed is added only to this frame's displacement, not to the stored velocity.
		if (platform != null)
		{
			frameVelocity.X += platform.GetSpeed();
		}
		Position += frameVelocity * elapsed;
		// Position is rounded to whole units, and the box is then kept inside the range 0 to
		// WorldWidth.
		Position = new Vector2((float)Math.Round(Position.X), (float)Math.Round(Position.Y));
		Rectangle boundingRectangle = BoundingRectangle;
		if (boundingRectangle.Left < 0)
		{
			position.X -= boundingRectangle.Left;
		}
		else if (boundingRectangle.Right >= level.WorldWidth)
		{
			position.X -= boundingRectangle.Right - level.WorldWidth + 1;
		}
		// Platforms are checked before tiles, so a tile push can still correct a platform snap.
		CheckPlatforms();
		HandleCollisions();
		// An axis that did not move, for example one blocked by a wall, loses its velocity, so
		// speed does not build up against obstacles.
		if (Position.X == previousPosition.X)
		{
			velocity.X = 0f;
		}
		if (Position.Y == previousPosition.Y)
		{
			velocity.Y = 0f;
		}
		if (platform != null)
		{
			IsOnGround = true;
		}
	}
}
