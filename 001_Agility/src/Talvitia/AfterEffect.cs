using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Talvitia
{
	/// <summary>
	/// Abstract class for creating post-processing per-tile effects that are applied on a per tile basis. To add an effect, you must edit the appropiate value in AGTalvitia.Properties.
	/// </summary>
	public abstract class AfterEffect
	{
		/// <summary>
		/// Apply the specified effect on a texture2d and it's color data. All drawing related effects must overwrite this method.
		/// </summary>
		/// <returns>The new array of colors.</returns>
		/// <param name="texture">The texture tile.</param>
		/// <param name="colors">The color array of the texture tile.</param>
		public abstract Color[] Apply(Texture2D texture, Color[] colors);
	}
}
