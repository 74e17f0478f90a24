/*
 * A sprite is a texture sheet cut into equal frames laid out left to right in rows. Textures,
 * their mirrored copies and per-texel collision maps sit in static dictionaries keyed by texture
 * path or identifier, so every Sprite with the same key shares them. The constructors fill or
 * replace those caches and work out the frame size. GetFrame turns a frame number into a source
 * rectangle, and GetCollisionMap uses that rectangle to copy one frame out of the cached
 * whole-texture map. The draw methods wrap the frame number, default the color to white and pass
 * the sprite to a room layer or to the GUI layer.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace Talvitia
{
	public class Sprite
	{
        /// <summary>
        /// Filled once per path, and every sprite reads its texture from here on each access
        /// instead of holding its own reference.
        /// </summary>
        public static Dictionary<string, Texture2D> textures = new Dictionary<string, Texture2D>();
		/// <summary>
		/// Built lazily by GetCollisionMap, with one entry per texel of the whole texture, true
		/// where alpha is above zero.
		/// </summary>
		public static Dictionary<string, bool[]> collisionMaps = new Dictionary<string, bool[]>();

		/// <summary>
		/// Entries appear only when a flippable sprite is created, so the flipped property needs
		/// some flippable sprite to have cached this path first.
		/// </summary>
		public static Dictionary<string, Texture2D> flippedTextures = new Dictionary<string, Texture2D>();
		public static Dictionary<string, bool[]> flippedCollisionMaps = new Dictionary<string, bool[]>();

		public int index { get; }
		/// <summary>
		/// The setters are public, but the values are read through GetOrigin and GetRotationOrigin,
		/// which mirror them for flipped drawing.
		/// </summary>
		public Point rotationOrigin { private get; set; }
		public Point origin { private get; set; }
		public int frames { get; }
		public int framesPerRow { get; }
		public int rows { get; }
		public int height { get; }
		public int width { get; }
		public bool flippable { get; }

		public Texture2D texture => textures[texturePath];
		public Texture2D flipped => flippedTextures[texturePath];

		public string texturePath { get; }

		public Sprite(string texturePath, Point origin, int frames = 1, int framesPerRow = 1, bool flippable = false)
		{
			this.flippable = flippable;

			this.texturePath = texturePath;
			// Only the first sprite with a given path loads content, and later ones reuse the
			// cached texture.
			if (!textures.ContainsKey(texturePath))
				textures.Add(texturePath, AGTalvitia.talvitia.Content.Load<Texture2D>(texturePath));
			// A path first loaded as non-flippable still gets its mirror later, when a flippable
			// sprite with that path is created.
			if (flippable && !flippedTextures.ContainsKey(texturePath))
				flippedTextures.Add(texturePath, FlipTexture(texture));

			this.rotationOrigin = origin;
			this.origin = origin;

			this.frames = frames;
			this.framesPerRow = framesPerRow;

			// Frame counts below one are rejected here, before they reach the divisions below.
			if (frames < 1 || framesPerRow < 1)
				throw new System.Exception("SPRITES CANT HAVE ZERO TILES YOU FUCKING NIMROD");

			// Example: 10 frames at 4 per row gives 3 rows, so a 64x48 texture yields 16x16
			// frames.
			rows = (int)System.Math.Ceiling((float)frames / framesPerRow);
			height = texture.Height / rows;
			width = texture.Width / framesPerRow;
		}

		/// <summary>
		/// Mirrors the texture horizontally, so the texel in column x moves to column Width-1-x of
		/// the same row. The result is returned without being cached, and the callers store it.
		/// </summary>
		public Texture2D FlipTexture(Texture2D texture)
		{
			Color[] data = new Color[texture.Width * texture.Height];
			texture.GetData(data);

			Color[] flippedData = new Color[texture.Width * texture.Height];
			for (int x = 0; x < texture.Width; x++)
			{
				for (int y = 0; y < texture.Height; y++)
				{
					int originalIndex = y * texture.Width + x;
					// This equals y*Width + (Width-1-x); with Width 4, texel (0,y) lands at y*4+3.
					int flippedIndex = (y + 1) * texture.Width - x - 1;
					flippedData[flippedIndex] = data[originalIndex];
				}
			}

			Texture2D flippedTexture = new Texture2D(AGTalvitia.talvitia.GraphicsDevice, texture.Width, texture.Height);
			flippedTexture.SetData(flippedData);
			return flippedTexture;
		}

		/// <summary>
		/// Snapshots a render target into a new texture stored under identifier, replacing any
		/// texture already cached there, then sets up frames as the path constructor does.
		/// </summary>
		public Sprite(RenderTarget2D renderTarget, string identifier, Point origin, int frames = 1, int framesPerRow = 1, bool flippable = false)
		{
			texturePath = identifier;

            //Get color data from the rendertarget and turn it into an already loaded texture.
            Color[] data = new Color[renderTarget.Width * renderTarget.Height];
            renderTarget.GetData(data);
            Texture2D texture = new Texture2D(AGTalvitia.talvitia.GraphicsDevice, renderTarget.Width, renderTarget.Height);
            texture.SetData(data);

            // Collision maps cached for this identifier belong to the old image, so they are
            // dropped and built again from the new one on request.
            collisionMaps.Remove(identifier);
            flippedCollisionMaps.Remove(identifier);
            if (textures.ContainsKey(identifier))
            {
                // The old texture is released. Sprites already holding this identifier see the new
                // image, because the texture property looks it up by key.
                textures[identifier].Dispose();
                textures.Remove(identifier);
            }
            textures.Add(identifier, texture);

			if (flippable)
			{
				if (flippedTextures.ContainsKey(identifier))
				{
					flippedTextures[identifier].Dispose();
					flippedTextures.Remove(identifier);
				}
				// The mirror is rebuilt from the new texture so that both directions show the same
				// image.
				flippedTextures.Add(identifier, FlipTexture(texture));
			}

			this.rotationOrigin = origin;
			this.origin = origin;

			this.frames = frames;
			this.framesPerRow = framesPerRow;
			this.flippable = flippable;

			if (frames < 1 || framesPerRow < 1)
				throw new System.Exception("SPRITES CANT HAVE ZERO TILES YOU FUCKING NIMROD");

			rows = (int)System.Math.Ceiling((float)frames / framesPerRow);
			height = texture.Height / rows;
			width = texture.Width / framesPerRow;
		}

		/// <summary>
		/// For a flipped, flippable sprite the X origin is measured from the other edge, so width
		/// 32 and origin (10,5) give (22,5).
		/// </summary>
		public Point GetOrigin(bool flipped = false)
		{
			Point origin = this.origin;

			if (flipped && flippable)
				origin = new Point(this.width - this.origin.X, this.origin.Y);

			return origin;
		}

		/// <summary>
		/// Copies one frame's collision data into the caller's array, row-major with the frame's
		/// width, so the array should hold width*height entries. Indices outside either array are
		/// skipped.
		/// </summary>
		public void GetCollisionMap(int frame, ref bool[] map, bool doFlip = false)
        {
			if (!flippable || !doFlip)
			{
				if (!collisionMaps.ContainsKey(texturePath))
				{
					// The map covers the whole texture and is built only once per path.
					var collisionMap = new bool[texture.Height * texture.Width];
					texture.GetCollisionMap(ref collisionMap);
					collisionMaps.Add(texturePath, collisionMap);
				}

				var theCollisionMap = collisionMaps[texturePath];
				var theFrame = GetFrame(frame);

				for (int x = theFrame.X; x < theFrame.X + theFrame.Width; x++)
				{
					for (int y = theFrame.Y; y < theFrame.Y + theFrame.Height; y++)
					{
						// For frame (16,0,16,16) on a 64-wide texture, texel (18,3) reads index
						// 3*64+18=210 and writes mapIndex 3*16+2=50.
						var index = y * texture.Width + x;
						var mapIndex = (y - theFrame.Y) * theFrame.Width + (x - theFrame.X);
						if (index < theCollisionMap.Length && mapIndex < map.Length)
							map[mapIndex] = theCollisionMap[index];
					}
				}
			}
			else
			{
				if (!flippedCollisionMaps.ContainsKey(texturePath))
				{
					var collisionMap = new bool[texture.Height * texture.Width];
					flipped.GetCollisionMap(ref collisionMap);
					flippedCollisionMaps.Add(texturePath, collisionMap);
				}

				var theCollisionMap = flippedCollisionMaps[texturePath];
				// The frame rectangle is mirrored across the texture to match the flipped image.
				var theFrame = GetFrame(frame, true);

				for (int x = theFrame.X; x < theFrame.X + theFrame.Width; x++)
				{
					for (int y = theFrame.Y; y < theFrame.Y + theFrame.Height; y++)
					{
						var index = y * texture.Width + x;
						var mapIndex = (y - theFrame.Y) * theFrame.Width + (x - theFrame.X);
						// This branch only writes true entries, so the caller's array must start
						// all false.
						if (index < theCollisionMap.Length && mapIndex < map.Length)
							if (theCollisionMap[index])
								map[mapIndex] = true;
					}
				}
			}
			
		}

		/// <summary>
		/// Mirrors the rotation origin the same way GetOrigin mirrors the draw origin.
		/// </summary>
		public Point GetRotationOrigin(bool flipped = false)
		{
			Point origin = rotationOrigin;

			if (flipped && flippable)
				origin = new Point(width - rotationOrigin.X, rotationOrigin.Y);

			return origin;
		}

		public void Draw(Point position, int frame = 0, int layer = -1, Color? color = null, bool flipped = false, int depth = 0)
		{
			// The frame number wraps, so with 4 frames, frame 6 draws frame 2.
			frame %= frames;

			if (color == null)
				color = Color.White;

			LayerSprite toDrawTo;

			// Out-of-range layer numbers fall back to the room's default sprite layer. The chosen
			// layer must be a LayerSprite, or the cast throws.
			if (layer < 0 || layer >= Room.current.layers.Length)
				toDrawTo = (LayerSprite)Room.current.layers[Room.current.defaultSpriteLayer];
			else
				toDrawTo = (LayerSprite)Room.current.layers[layer];

			toDrawTo.AddSprite(this, frame, position, color.Value, flipped, depth);
		}

		/// <summary>
		/// Queues the sprite on the game's GUI layer rather than on a room layer.
		/// </summary>
		public void DrawGui(Point position, int frame = 0, int layer = -1, Color? color = null, bool flipped = false, int depth = 0)
		{
			frame %= frames;

			if (color == null)
				color = Color.White;

			AGTalvitia.talvitia.guiLayer.AddSprite(this, frame, position, color.Value, flipped, depth);
		}

		public void DrawRectangle(Point position, Point position2, int frame = 0, int layer = -1, Color? color = null, bool flipped = false, int depth = 0)
		{
			frame %= frames;

			if (color == null)
				color = Color.White;

			LayerSprite toDrawTo;

			if (layer < 0 || layer >= Room.current.layers.Length)
				toDrawTo = (LayerSprite)Room.current.layers[Room.current.defaultSpriteLayer];
			else
				toDrawTo = (LayerSprite)Room.current.layers[layer];

			// The second point is turned into a size, so (10,10) and (42,26) give a 32x16 target.
			toDrawTo.AddSprite(this, frame, position, color.Value, flipped, depth, position2 - position);
		}

		public void DrawRectangleGui(Point position, Point position2, int frame = 0, int layer = -1, Color? color = null, bool flipped = false, int depth = 0)
		{
			frame %= frames;

			if (color == null)
				color = Color.White;

			AGTalvitia.talvitia.guiLayer.AddSprite(this, frame, position, color.Value, flipped, depth, position2 - position);
		}

		public void DrawRotatedScaled(Point position, Vector2 scales, float rotation, int frame = 0, int layer = -1, Color? color = null, bool flipped = false, int depth = 0)
		{
			frame %= frames;

			if (color == null)
				color = Color.White;

			LayerSprite toDrawTo;

			if (layer < 0 || layer >= Room.current.layers.Length)
				toDrawTo = (LayerSprite)Room.current.layers[Room.current.defaultSpriteLayer];
			else
				toDrawTo = (LayerSprite)Room.current.layers[layer];

			toDrawTo.AddSprite(this, frame, position, color.Value, flipped, depth, rotation, scales);
		}

		public void DrawRotatedScaledGui(Point position, Vector2 scales, float rotation, int frame = 0, int layer = -1, Color? color = null, bool flipped = false, int depth = 0)
		{
			frame %= frames;

			if (color == null)
				color = Color.White;

			AGTalvitia.talvitia.guiLayer.AddSprite(this, frame, position, color.Value, flipped, depth, rotation, scales);
		}

		public void DrawRotated(Point position, float rotation, int frame = 0, int layer = -1, Color? color = null, bool flipped = false, int depth = 0)
		{
			frame %= frames;

			if (color == null)
				color = Color.White;

			LayerSprite toDrawTo;

			if (layer < 0 || layer >= Room.current.layers.Length)
				toDrawTo = (LayerSprite)Room.current.layers[Room.current.defaultSpriteLayer];
			else
				toDrawTo = (LayerSprite)Room.current.layers[layer];

			// Rotation uses the same layer call as the scaled version, with a unit scale.
			toDrawTo.AddSprite(this, frame, position, color.Value, flipped, depth, rotation, new Vector2(1f));
		}

		public void DrawRotatedGui(Point position, float rotation, int frame = 0, int layer = -1, Color? color = null, bool flipped = false, int depth = 0)
		{
			frame %= frames;

			if (color == null)
				color = Color.White;

			AGTalvitia.talvitia.guiLayer.AddSprite(this, frame, position, color.Value, flipped, depth, rotation, new Vector2(1f));
		}

		/// <summary>
		/// Frames are numbered row by row. With 4 per row and 16x16 frames, frame 6 is
		/// (32,16,16,16). Flipped on a 64-wide texture, its X becomes 64-48=16.
		/// </summary>
		public Rectangle GetFrame(int frame, bool flipped = false)
		{
			var output = new Rectangle(width * (frame % framesPerRow), height * (frame / framesPerRow), width, height);

			if (flipped)
				output = new Rectangle(
					texture.Width - output.Right, output.Top, output.Width, output.Height	
				);

			return output;
		}


	}
}
