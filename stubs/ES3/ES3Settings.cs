// Stand-in for Easy Save 3's ES3Settings: names the save file under Application.persistentDataPath.
using System.IO;
using UnityEngine;

public class ES3Settings
{
	string path;

	public ES3Settings (string path)
	{
		this.path = path;
	}

	internal string FullPath
	{
		get { return Path.Combine(Application.persistentDataPath, path); }
	}
}
