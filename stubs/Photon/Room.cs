// Stand-in for Photon PUN 1's Room: the offline room's custom properties, set at once.
using ExitGames.Client.Photon;

public class Room
{
	public Hashtable CustomProperties { get; private set; }

	internal Room ()
	{
		CustomProperties = new Hashtable();
	}

	public void SetCustomProperties (Hashtable propertiesToSet, Hashtable expectedValues = null, bool webForward = false)
	{
		foreach (var pair in propertiesToSet)
		{
			if (pair.Value == null)
			{
				CustomProperties.Remove(pair.Key);
			}
			else
			{
				CustomProperties[pair.Key] = pair.Value;
			}
		}
	}
}
