using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TaldeRia
{
    internal delegate void AcceptedEvent();
    internal delegate void RichedEvent();

    internal enum TileCollision
    {
        /// <summary>
        /// A passable tile is one which does not hinder player motion at all.
        /// </summary>
        Passable = 0,

        /// <summary>
        /// An impassable tile is one which does not allow the player to move through
        /// it at all. It is completely solid.
        /// </summary>
        Impassable = 1,

        /// <summary>
        /// A platform tile is one which behaves like a passable tile except when the
        /// player is above it. A player can jump up through a platform as well as move
        /// past it to the left and right, but can not fall down through the top of it.
        /// </summary>
        Platform = 2,

        /// <summary>
        /// PlatformPath marks the tiles a moving platform may travel along; WoodenPlatform turns
        /// around when it leaves them.
        /// </summary>
        PlatformPath = 3,

        Ground = 4
    }

    internal class Tile
    {
        public Texture2D Texture;

        public TileCollision Collision;

        //height and width in pixel of sprites
        public const int Width = 25;
        public const int Height = 25;

        public Vector2 offset;

        /// <summary>
        /// number of repetition on the h axis
        /// </summary>
        public int h;

        /// <summary>
        /// number of repetition on the v ais
        /// </summary>
        public int v;

        /// <summary>
        /// -1 means no start position has been set.
        /// </summary>
        public int startX;
        public int startY;


        public static readonly Vector2 Size = new Vector2(Width, Height);

        public Tile(Texture2D texture, TileCollision collision)
        {
            this.Texture = texture;
            this.Collision = collision;
            this.offset = Vector2.Zero;
            this.h = 1;
            this.v = 1;
            // Starts with one repetition in each direction and no start position.
            this.startX = -1;
            this.startY = -1;
        }

    }
}
