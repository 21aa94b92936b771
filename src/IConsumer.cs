/*
 * Contract for an object at a position that can accept or refuse a follower.
 */
using Microsoft.Xna.Framework;

namespace TaldeRia
{
    internal interface IConsumer
    {
        Vector2 Position { get; }

        bool Accept(IFollower follower);
    }
}
