/*
 * Gives fixed integer values to five placement names: top, bottom, left, right and horizontal
 * centre.
 */
namespace GooglePlayGames.BasicApi
{
  public enum Gravity {
		TOP = 48,
		BOTTOM = 80,
		LEFT = 3,
		RIGHT = 5,
		CENTER_HORIZONTAL = 1
  }
}
