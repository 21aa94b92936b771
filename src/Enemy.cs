/*
 * Runs one patrolling enemy. Each Update advances its animation, walks it along its row at speed
 * px/s, and pauses for MaxWaitTime before turning at a wall or a drop. After a killing hit it
 * plays the die animation once and then becomes Dead. Hits come in through OnPunched, which lowers
 * health via SetHealth; SetHealth is where dying starts. Subclasses may set attackAnimation and
 * IsAttackingNow, and while an attack runs, Update leaves the enemy to them.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TaldeRia
{
    /// <summary>
    /// A monster that patrols its row, hurts the player on contact and dies from shots and
    /// punches.
    /// </summary>
    class Enemy : GameObject
    {
        /// <summary>
        /// Running is the living state under another name.
        /// </summary>
        public enum EnemyState
        {
            Alive,
            /// <summary>
            /// Running shares Alive's value, so a check for Alive also matches Running.
            /// Invulnerable makes OnPunched ignore hits, because OnPunched needs Alive.
            /// </summary>
            Running = Alive,
            Invulnerable,
            Dieing,
            Dead
        }

        /// <summary>
        /// Seconds the enemy stands idle at a wall or edge before it turns.
        /// </summary>
        const float MaxWaitTime = 0.5f;

        Level level;
        Vector2 position;
        Vector2 size;
        float speed;
        string spriteSet;
        bool flipSprite;
        float waitTime;

        SpriteSheet runAnimation;
        SpriteSheet idleAnimation;
        SpriteSheet dieAnimation;

        protected EnemyState state = EnemyState.Alive;
        /// <summary>
        /// Health starts at maxHealth, so with these defaults a 500 hit leaves 500, and a second
        /// one kills for 100 points.
        /// </summary>
        protected int worth = 100;
        protected float maxHealth = 1000f;
        protected float health;
        protected bool showDefeated = false;
        protected SpriteSheet attackAnimation;
        protected AnimationPlayer sprite;
        protected FaceDirection direction = FaceDirection.Left;

        public Enemy(Level level, Vector2 position, float speed, Vector2 size, string spriteSet,
            float runframeTime, int runColumnCount, int runRowCount, Point runOrigin,
            float idleframeTime, int idleColumnCount, int idleRowCount, Point idleOrigin,
            float dieframeTime, int dieColumnCount, int dieRowCount, Point dieOrigin,
            bool flipSprite = false)
        {
            this.level = level;
            this.position = position;
            this.speed = speed;
            this.size = size;
            this.spriteSet = spriteSet;
            this.flipSprite = flipSprite;
            health = maxHealth;

            string path = "Sprites/" + spriteSet + "/";
            runAnimation = new SpriteSheet(level.Content.Load<Texture2D>(path + "Run"), runframeTime, true, runColumnCount, runRowCount, runOrigin);
            idleAnimation = new SpriteSheet(level.Content.Load<Texture2D>(path + "Idle"), idleframeTime, true, idleColumnCount, idleRowCount, idleOrigin);
            // Run and idle loop, while the die sheet is loaded non-looping (third argument false).
            // That is what lets Update see IsFinished and move on to Dead.
            dieAnimation = new SpriteSheet(level.Content.Load<Texture2D>(path + "Die"), dieframeTime, false, dieColumnCount, dieRowCount, dieOrigin);
            // Starts idle; Update switches to the run sheet on its first moving frame.
            sprite.PlayAnimation(idleAnimation);
        }

        /// <summary>
        /// The same enemy without animations of its own, for a class that plays its own.
        /// </summary>
        public Enemy(Enemy other)
        {
            // Health is copied as it is, not reset to maxHealth. State, direction, waitTime,
            // attackAnimation and sprite are not copied and start from their field defaults.
            level = other.level;
            position = other.position;
            speed = other.speed;
            size = other.size;
            spriteSet = other.spriteSet;
            flipSprite = other.flipSprite;
            worth = other.worth;
            maxHealth = other.maxHealth;
            health = other.health;
            Damage = other.Damage;
        }

        public EnemyState State { get { return state; } }
        public Vector2 Position { get { return position; } set { position = value; } }
        public Vector2 Size { get { return size; } }
        public Level Level { get { return level; } }
        public string SpriteSet { get { return spriteSet; } }
        /// <summary>
        /// What a contact takes from the player's health.
        /// </summary>
        public float Damage { get; private set; } = 250f;
        public bool IsAttackingNow { get; protected set; }

        /// <summary>
        /// Anchored at the bottom centre, like the player's.
        /// </summary>
        public Rectangle BoundingRectangle
        {
            get
            {
                // Example with scale 1, size 54x60 and position (100, 200): x = 73 and y = 140, a
                // 54x60 box whose bottom edge lies on position.Y. Width and height are truncated,
                // while x and y are rounded.
                int x = (int)Math.Round(position.X - size.X * Global.CurrentCharacterScale / 2f);
                int y = (int)Math.Round(position.Y - size.Y * Global.CurrentCharacterScale);
                return new Rectangle(x, y, (int)(size.X * Global.CurrentCharacterScale), (int)(size.Y * Global.CurrentCharacterScale));
            }
        }

        public override Vector2 Speaker()
        {
            // The top centre of the scaled box.
            return new Vector2(position.X, position.Y - size.Y * Global.CurrentCharacterScale);
        }

        protected void SetHealth(float value)
        {
            // Negative health is clamped to 0, so an overkill still reads 0.
            health = value < 0 ? 0 : value;
            // The state check makes dying start once: later calls at zero health neither restart
            // the die animation nor undo Dead.
            if (health <= 0 && state != EnemyState.Dieing && state != EnemyState.Dead)
            {
                state = EnemyState.Dieing;
                IsAttackingNow = false;
                sprite.PlayAnimation(dieAnimation);
            }
        }

        protected bool IsPlayingAttackAnimeNow()
        {
            return attackAnimation != null && sprite.spriteSheet == attackAnimation;
        }

        /// <summary>
        /// Returns the points the hit is worth: the enemy's worth when it kills, else 0.
        /// </summary>
        internal virtual int OnPunched(float damage)
        {
            // Dieing, Dead and Invulnerable enemies take no damage and score nothing, so only the
            // hit that empties health returns worth.
            if (state != EnemyState.Alive)
                return 0;
            SetHealth(health - damage);
            return health <= 0 ? worth : 0;
        }

        protected virtual void OnDead()
        {
        }

        public virtual void Update(GameTime gameTime)
        {
            // The sprite advances every frame, even when dead, before any state logic runs.
            sprite.Update(gameTime);
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (state == EnemyState.Dieing)
            {
                // IsFinished can turn true only because the die sheet doesn't loop. OnDead runs
                // once, on the frame that sets Dead.
                if (sprite.IsFinished)
                {
                    state = EnemyState.Dead;
                    OnDead();
                }
                return;
            }
            // While an attack runs, the enemy neither moves nor changes animation here. SetHealth
            // clears IsAttackingNow on death; otherwise whatever set it has to clear it.
            if (state == EnemyState.Dead || IsAttackingNow)
                return;

            // A speed of 0 keeps the enemy idle in place for good: waitTime stays 0 and it never
            // turns.
            if (waitTime > 0 || speed == 0)
            {
                sprite.PlayAnimation(idleAnimation);
                // Counts down and never goes below 0. On the frame it reaches 0, the direction
                // flips by negating its integer value, the same value that signs the step below,
                // and the next frame walks the new way.
                waitTime = Math.Max(0f, waitTime - elapsed);
                // Then turn around.
                if (waitTime <= 0 && speed != 0)
                    direction = (FaceDirection)(-(int)direction);
                return;
            }

            // Wait and turn at a wall ahead, or where the cell ahead has nothing to stand on.
            Point ahead = level.GetTile(new Vector2(position.X + (int)direction * BoundingRectangle.Width / 2f, position.Y - 1));
            // The probe point is half the box width ahead of the centre and 1 px above the feet.
            // So ahead is the cell the enemy walks into, and ahead.Y + 1 is the ground under it.
            // With a 54 px box, the centre stops 27 px short of a wall.
            TileCollision below = level.GetCollision(ahead.X, ahead.Y + 1);
            if (level.GetCollision(ahead.X, ahead.Y) == TileCollision.Impassable || below == TileCollision.Passable || below == TileCollision.PlatformPath)
            {
                // Only the countdown starts here; the turn happens when the countdown above ends.
                waitTime = MaxWaitTime;
                sprite.PlayAnimation(idleAnimation);
                return;
            }
            // The integer value of direction gives the sign, e.g. speed 60 at 1/60 s moves 1 px a
            // frame.
            position.X += (int)direction * speed * elapsed;
            sprite.PlayAnimation(runAnimation);
        }

        public virtual void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // Dead enemies are drawn only when showDefeated is set, and Draw touches nothing
            // before this check.
            if (state == EnemyState.Dead && !showDefeated)
                return;
            // The art faces right unless flipSprite says it faces left.
            bool mirror = (direction == FaceDirection.Left) != flipSprite;
            sprite.Draw(spriteBatch, position, mirror ? SpriteEffects.FlipHorizontally : SpriteEffects.None);
        }
    }
}
