/// <summary>
/// Holds a player's health, which Player copies from the room properties.
/// </summary>
public class PlayerStats
{
	public int Health;
}
