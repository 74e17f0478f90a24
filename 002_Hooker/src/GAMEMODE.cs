/*
 * Declares the four game modes: play, pause, transitioning and title.
 */
namespace Hooker{
	public enum GAMEMODE{
		play,
		pause,
		transitioning,
		title
	}
}
