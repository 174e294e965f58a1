/*
 * Pairs a line of text with an animation name.
 */
namespace MyFunctions
{
	public class VillainText
	{
		public string Text;
		public string Anim;

		public VillainText(string _Text, string _Anim)
		{
			Text = _Text;
			Anim = _Anim;
		}
	}
}
