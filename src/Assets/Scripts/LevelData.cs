/*
 * Holds a list of MyFunctions.Entity values for one level; each LevelSettings owns one.
 */
using System.Collections.Generic;

public class LevelData
{
	public List<MyFunctions.Entity> _Entities = new List<MyFunctions.Entity>();
}
