/*
 * Moves an object toward a consumer with growing speed and hands it over on arrival.
 * StartFollowing must run before Update, since it sets Consumer and the starting offset that
 * DistancePartRemaining divides by. Each Update steers straight at the consumer's current position
 * and either steps forward or asks Consumer.Accept to take the object; a true answer sets Accepted
 * and stops all later updates.
 */
using Microsoft.Xna.Framework;

namespace TaldeRia
{
    interface IFollower
    {
        public static readonly float acceleration = 1000;
        public IConsumer Consumer { get; set; }
        public Vector2 InitialPathToTarget { get; set; }
        public event RichedEvent OnRiched;
        public event AcceptedEvent OnAccepted;
        public Vector2 Position { get; set; }
        public Vector2 Velocity { get; set; }
        public bool Accepted { get; set; }
        public float DistancePartRemaining
        {
            get
            {
                Vector2 path = new Vector2(Consumer.Position.X - Position.X, Consumer.Position.Y - Position.Y);
                // Fraction of the starting distance still left, 1 at the start and 0 on the
                // target: 30 units left of an initial 120 gives 0.25.
                return path.Length() / InitialPathToTarget.Length();
            }
        }
        public void StartFollowing(IConsumer consumer)
        {
            Consumer = consumer;
            InitialPathToTarget = new Vector2(Consumer.Position.X - Position.X, Consumer.Position.Y - Position.Y);
        }

        public sealed void Update(GameTime gameTime)
        {
            if (Accepted)
            {
                return;
            }

            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
            float dV = acceleration * elapsed;
            // Speed builds on the previous magnitude, so turning never loses speed; at 1000
            // units/s² and 0.016 s per frame each frame adds 16.
            float forwardV = Velocity.Length() + dV;
            Vector2 path = new Vector2(Consumer.Position.X - Position.X, Consumer.Position.Y - Position.Y);
            Vector2 dirV = path;
            // A zero path, a follower sitting exactly on the target, has no direction: normalizing
            // it would give NaN.
            if (path != Vector2.Zero)
                dirV.Normalize();
            Velocity = dirV * forwardV;
            Vector2 newPosition = Position + Velocity * elapsed;
            var deltaPath = new Vector2(Consumer.Position.X - newPosition.X, Consumer.Position.Y - newPosition.Y);
            // Check if the object reached target, or sits on it already
            if (path == Vector2.Zero || deltaPath.Length() > path.Length())
            {
                Accepted = Consumer.Accept(this);
            }
            else
            {
                Position = newPosition;
            }
        }
    }

}
