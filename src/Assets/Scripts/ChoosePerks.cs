/*
 * Fills the perk screen's TextMesh once at start with fixed colour and perk lines, a note that
 * perks are coming, and a larger "Accept" label.
 */
using UnityEngine;

public class ChoosePerks : MonoBehaviour {

	public TextMesh _Text;
	public Transform _BG;
	
	private void Start () 
	{
		string LocalString = string.Empty;

		LocalString = "< Color: 55 >";

		LocalString += "\n< Perk: None >";

		LocalString += "<size=18>";
		LocalString += "\nPerks will be added\nto the game soon!";
		LocalString += "</size>";
		LocalString += "\n";

		LocalString += "<size=30>";
		LocalString += "Accept";
		LocalString += "</size>";
		
		_Text.text = LocalString;
	}
	
	private void Update () 
	{
		
	}
}
