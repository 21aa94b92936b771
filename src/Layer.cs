/*
 * Draws one parallax background layer and the objects placed on it. The constructor loads numbered
 * textures for its layer index until a load fails. Draw tiles those textures left to right up to
 * Global.MaxX, sits them on the viewport bottom raised by bottomOffset, and shifts everything by
 * the camera position scaled by ScrollRate. Objects from GenerateRandom and AddMovingOnPathObject
 * take Y measured upward from that same bottom line, are advanced by Update and drawn inside the
 * layer's sprite batch.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace TaldeRia
{
    class Layer
    {
        /// <summary>
        /// Multiplies the camera offset: with a rate of 0.5 the layer moves half as far as the
        /// camera.
        /// </summary>
        public float ScrollRate { get; private set; }
        List<AnyObject> objects;
        List<Texture2D> Textures = new List<Texture2D>();
        int total_textures_width;
        int bottomOffset;
        ContentManager content;
        string bgBasePath;
        int layerIdx;
        internal void SetBottomOffset(int bottomOffset)
        {
            this.bottomOffset = bottomOffset;
        }

        public Layer(ContentManager content, string levelBackgroundsPath, int layerIdx, int bottomOffset, float scrollSpeed)
        {
            this.content = content;
            this.bgBasePath = levelBackgroundsPath;
            this.layerIdx = layerIdx;
            this.bottomOffset = bottomOffset;
            this.ScrollRate = scrollSpeed;
            objects = new List<AnyObject>();

            try
            {
                var basePath = levelBackgroundsPath + string.Format("Layer{0}_", layerIdx);
                int idx = 0;
                // The loop ends only through the exception from the first missing texture: with
                // Layer2_0 and Layer2_1 present and Layer2_2 absent, two textures are kept.
                while (true)
                {
                    var path = basePath + string.Format("{0}", idx);
                    Textures.Add(content.Load<Texture2D>(path));
                    total_textures_width += Textures[idx].Width;
                    ++idx;
                }
            }
            catch (Exception)
            {
                // A failure after at least one load counts as the end of the sequence; with none
                // loaded the exception is rethrown.
                if (Textures.Count <= 0)
                {
                    throw;
                }
            }
        }
        /// <summary>
        /// Fixed seed, shared by both AddMovingOnPathObject overloads, so the view choices repeat
        /// the same sequence on every run.
        /// </summary>
        private Random randomMovingOnPathObject =new Random(55555);

        public void Draw(SpriteBatch spriteBatch, Vector2 cameraPosition)
        {
            // Camera X 200 at rate 0.5 shifts the layer 100 left; the Y shift keeps the sign of
            // camera Y.
            var cameraOffsetMatrix = Matrix.CreateTranslation(-cameraPosition.X * ScrollRate,
                (cameraPosition.Y) * ScrollRate,
                0.0f);
            spriteBatch.Begin(Global.sortMode, BlendState.AlphaBlend, SamplerState.LinearClamp, DepthStencilState.Default, RasterizerState.CullNone, null, cameraOffsetMatrix);
            float viewportHeight = spriteBatch.GraphicsDevice.Viewport.Height;
            int drawIdx = 0;
            // drawX grows by each tile's width and the index wraps, so textures A, B, C repeat as
            // A B C A… until drawX reaches Global.MaxX; the last tile can extend past it.
            for (int drawX = 0; drawX < Global.MaxX; drawIdx = (drawIdx + 1) % Textures.Count)
            {
                // Bottom-aligns each tile whatever its height, lifted by bottomOffset.
                float drawY = viewportHeight - Textures[drawIdx].Height - bottomOffset;
                spriteBatch.Draw(Textures[drawIdx], new Vector2(drawX, drawY), Color.White);
                drawX += Textures[drawIdx].Width;
            }
            // Drawing inside the same Begin/End gives the objects the layer's camera transform.
            DrawObjects(spriteBatch);
            spriteBatch.End();
        }
        public void DrawObjects(SpriteBatch spriteBatch)
        {
            foreach (var obj in objects)
            {
                obj.Draw(spriteBatch);
            }
        }

        public void Update(GameTime gameTime)
        {
            foreach (var o in objects)
            {
                o.Update(gameTime);
            }
        }

        public void GenerateRandom(List<AnyView> view, uint numberOf, int yFromOffset, int yToOffset, int xFrom, int xTo, int speedMin, int speedMax)
        {
            // A new generator with the same seed on each call, so equal arguments produce the same
            // objects every time.
            Random random = new Random(55555);
            for (int i = 0; i < numberOf; i++)
            {
                float viewportHeight = Global.ViewportHeight;
                // Next excludes its upper bound, so x lies in [xFrom, xTo) and y in [yFromOffset,
                // yToOffset).
                float x = random.Next(xFrom, xTo);
                float y = random.Next(yFromOffset, yToOffset);
                // Turns height above the layer bottom into screen Y: viewport 600, bottomOffset 50
                // and y 100 give 450.
                y = viewportHeight - bottomOffset - y;
                // Uniform speed in [speedMin, speedMax), used as purely horizontal velocity.
                var speed = (double)speedMin + ( speedMax - (double)speedMin)* random.NextDouble();
                var pos = new Vector2(x, y);
                var velocity = new Vector2((float)speed, 0);
                int viewNo = random.Next(0, view.Count);
                MovingObject m = new MovingObject(pos, view[viewNo], velocity);
                objects.Add(m);
            }
        }

        internal void AddMovingOnPathObject(List<AnyView> View, int StartY, int StartX, int PathLenght, uint SpeedX)
        {
            // Same bottom-relative conversion as GenerateRandom; the path runs horizontally from
            // StartX to StartX + PathLenght at this Y.
            StartY = Global.ViewportHeight - bottomOffset - StartY;
            var speed = new Vector2(SpeedX, 0);
            var startingPoint = new Vector2(StartX, StartY);
            var endPoint = new Vector2(StartX + PathLenght, StartY);
            int viewNo = randomMovingOnPathObject.Next(0, View.Count);
            MovingOnPathObject m = new MovingOnPathObject(View[viewNo], speed, startingPoint, endPoint);
            objects.Add(m);
        }
        internal void AddMovingOnPathObject(List<SpriteSheet> View, int StartY, int StartX, int PathLenght, uint SpeedX)
        {
            StartY = Global.ViewportHeight - bottomOffset - StartY;
            var speed = new Vector2(SpeedX, 0);
            var startingPoint = new Vector2(StartX, StartY);
            var endPoint = new Vector2(StartX + PathLenght, StartY);
            int viewNo = randomMovingOnPathObject.Next(0, View.Count);
            MovingOnPathObject m = new MovingOnPathObject(View[viewNo], speed, startingPoint, endPoint);
            objects.Add(m);
        }
    }
}
