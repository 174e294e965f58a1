/*
 * Plain data record for a challenge: a name, a description, an unlock type and an unlock value,
 * all set once by the constructor.
 */
namespace MyFunctions
{
	public class ChallengeInfo
	{
		public string Name;
		public string Description;
		public string UnlockType;
		public string Unlock;

		public ChallengeInfo(string _Name, string _Description, string _UnlockType, string _Unlock)
		{
			Name = _Name;
			Description = _Description;
			UnlockType = _UnlockType;
			Unlock = _Unlock;
		}
	}
}
