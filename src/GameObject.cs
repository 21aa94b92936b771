using Microsoft.Xna.Framework;

namespace TaldeRia
{
    /// <summary>
    /// A character of the level that can speak in a conversation.
    /// </summary>
    abstract class GameObject
    {
        /// <summary>
        /// The point a speech bubble points at.
        /// </summary>
        public abstract Vector2 Speaker();
    }
}
