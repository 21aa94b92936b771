/*
 * Models a platform on a fixed tile row. X is stored and Y is always taken from the bottom of row
 * tileY, so drawing and collision follow the level's row.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TaldeRia;

internal class Platform
{
	public Texture2D Texture;

	protected float waitTime;

	protected float MaxWaitTime = 1.5f;

	protected float MoveSpeed = 64f;

	protected int length;

	protected Level level;

	protected int tileY;

	private Vector2 position;

	protected FaceDirection direction = FaceDirection.Left;

	/// <summary>
	/// Reads level, so level must be assigned before Position, Draw or BoundingRectangle is used.
	/// </summary>
	protected Vector2 Position
	{
		get
		{
			position.Y = level.GetBounds(0, tileY).Bottom;
			return position;
		}
		set
		{
			position.X = value.X;
			position.Y = level.GetBounds(0, tileY).Bottom;
		}
	}

	public Platform(Texture2D texture, int length)
	{
		Texture = texture;
		this.length = length;
	}

	public virtual void Draw(SpriteBatch spriteBatch)
	{
		SpriteEffects effects = SpriteEffects.None;
		spriteBatch.Draw(Texture, Position, null, Color.White, 0f, new Vector2(Texture.Width / 2, Texture.Height), 1f, effects, 0f);
	}

	public virtual void Update(GameTime gameTime)
	{
	}

	/// <summary>
	/// A strip length wide and 25 pixels tall, centred on X, with its bottom at Position.Y.
	/// </summary>
	public Rectangle BoundingRectangle => new Rectangle((int)Position.X - length / 2, (int)Position.Y - 25, length, 25);

	internal float GetSpeed()
	{
		// While waiting, the platform reports zero speed.
		if (waitTime > 0f)
		{
			return 0f;
		}
		return MoveSpeed * (float)direction;
	}
}
