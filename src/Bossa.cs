/*
 * Boss enemy that shoots at the player. Each update it first advances its attack cycle, then
 * attacks when the player is alive and within 400 units horizontally, and finally runs the base
 * enemy update. An attack plays a non-looping animation, fires once it reaches frame 5 and ends
 * when it finishes, followed by a 3000 ms cooldown; being hit also triggers an attack.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace TaldeRia
{
    /// <summary>
    /// Bossa malvada
    /// </summary>
    class Bossa : Enemy
    {
        protected Texture2D shotTexture;

        const int shootAtFrame = 5;

        Progress healthProgress = new Progress();

        int timeTillNextAttack = 0;
        const int TimeBetweenAttacks = 3000;

        bool readyToShot = true;

        public Bossa(
           Level level,
           Vector2 position,
           float speed,
           Vector2 size,
           string spriteSet,
           float runframeTime, int runColumnCount, int runRowCount, Point runOrigin,
           float idleframeTime, int idleColumnCount, int idleRowCount, Point idleOrigin,
           float dieframeTime, int dieColumnCount, int dieRowCount, Point dieOrigin,
           bool flipSprite = false) : base(level, position, speed, size, spriteSet,
               runframeTime, runColumnCount, runRowCount, runOrigin,
               idleframeTime, idleColumnCount, idleRowCount, idleOrigin,
               dieframeTime, dieColumnCount, dieRowCount, dieOrigin,
               flipSprite)
        {
            // Worth is tripled and maximum health multiplied by seven on top of what the base
            // enemy set, and health is copied only after scaling, so the boss starts at full
            // scaled health.
            worth *= 3;
            this.maxHealth *= 7;
            this.health = this.maxHealth;
            this.showDefeated = true;

            string addContentPath = "Sprites/" + spriteSet + "/";

            // The attack animation reuses the Idle texture with the idle timing and grid but
            // without looping, so it runs out and IsFinished can become true to end the attack.
            attackAnimation = new SpriteSheet(level.Content.Load<Texture2D>(addContentPath + "Idle"), idleframeTime, false, idleColumnCount, idleRowCount, idleOrigin);
            shotTexture = level.Content.Load<Texture2D>(addContentPath + "shot");
        }

        internal override int OnPunched(float damage)
        {
            // Hits only count while Running, so a dying or dead boss neither loses health nor
            // gives its worth again.
            if (this.State != EnemyState.Running)
                return 0;

            SetHealth(health - damage);

            float worthRemain = health / maxHealth;
            healthProgress.Set(worthRemain);

            // A surviving boss gives no points and answers the hit with an attack, which the
            // guards in AttackPlayer may still refuse; the worth is returned only on the killing
            // hit.
            if (health > 0)
            {
                this.AttackPlayer();
                return 0;
            }

            return this.worth;

        }
        protected override void OnDead()
        {
            Level.OnBossDefeated(this);
        }

        /// <summary>
        /// Updates the object.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            this.DoPunch(gameTime);
            if (Math.Abs(Global.level.GetPlayerPosition().X - this.Position.X) < 400)
            {
                if (Global.level.Player.IsAlive)
                    AttackPlayer();
            }
            base.Update(gameTime);
           // always last;
        }

        /// <summary>
        /// Draws the object.
        /// </summary>
        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            base.Draw(gameTime, spriteBatch);
            var position = this.Position;
            position.Y -= (this.Size.Y + 50);
            healthProgress.Draw(spriteBatch, position);
        }

        protected void AttackPlayer()
        {
            // Skipped while cooling down, while dead or dying, or while an attack is already in
            // progress, so an attack never restarts halfway.
            if (timeTillNextAttack > 0)
                return;

            if (this.state == EnemyState.Dead || this.state == EnemyState.Dieing)
                return;

            if (this.IsAttackingNow)
                return;

            // Atacar do ladinho do player, hum, instantaneo
            if ((Global.level.GetPlayerPosition().X < this.Position.X && this.direction == FaceDirection.Right)
                || (Global.level.GetPlayerPosition().X > this.Position.X && this.direction == FaceDirection.Left))
            {
                // Negating the integer value of direction turns the boss round to face the player
                // before the attack starts.
                this.direction = (FaceDirection)(-1 * (int)this.direction); //trocar direcao
            }

            this.IsAttackingNow = true;
            sprite.PlayAnimation(this.attackAnimation);
        }

        private void StopAttack()
        {
            if (IsPlayingAttackAnimeNow())
            {
                if (sprite.IsFinished)
                {
                    this.IsAttackingNow = false;
                }
            }
            else
            {
                IsAttackingNow = false;
            }
        }

        private void Shot()
        {
            var position = this.Position;
            // The shot starts FrameHeight - 50 units above the boss's position and 100 units ahead
            // in the facing direction.
            position.Y -= sprite.spriteSheet.FrameHeight - 50;

            position.X += (int)this.direction * 100;

            Global.level.AddEnemyShot(new Shot(Global.level, shotTexture, position, direction, 800, 1, this));
            readyToShot = false;
        }

        private void DoPunch(GameTime gameTime)
        {
            if (IsAttackingNow)
            {
                // The cooldown is held at its full 3000 ms for the whole attack and only counts
                // down once the attack has ended.
                timeTillNextAttack = TimeBetweenAttacks;

                if (!IsPlayingAttackAnimeNow()) //not anime animation
                {
                    this.readyToShot = true;
                }
                else if (sprite.IsFinished)//finished with the attack;
                {
                    this.readyToShot = true;
                }



                // Fires once the attack reaches frame 5; Shot clears readyToShot, which is set
                // again only when the attack animation is not playing or has finished, ready for
                // the next attack.
                if (readyToShot && sprite.FrameIndex >= shootAtFrame && !sprite.IsFinished)
                    this.Shot();

                if (sprite.IsFinished)// there is anime animation, but defenitely finished
                {
                    IsAttackingNow = false;
                }
            }
            else
            {
                if (timeTillNextAttack > 0)
                    timeTillNextAttack -= (int)(gameTime.ElapsedGameTime.TotalMilliseconds); //how long since last update
            }
        }


    }
}
