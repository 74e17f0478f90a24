using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Talvitia
{
	/// <summary>
	/// Abstract class for creating a post-processing effect which works layer by layer. To add an effect, you must edit the appropiate value in AGTalvitia.Properties.
	/// </summary>
	public abstract class AfterEffectLayers
	{
		/// <summary>
		/// Apply the specified effect using an array of layers. Must overwrite the function.
		/// </summary>
		/// <param name="layers">Layers.</param>
		public abstract void Apply(Layer[] layers);
	}
}
