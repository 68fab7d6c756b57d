// Stand-in for the Etcetera Android plug-in: "saving to the phone's gallery" copies the image into a Gallery folder.
using System.IO;
using UnityEngine;

public class EtceteraAndroid
{
	// Copies the file to persistentDataPath/Gallery/<title>.png; false if there is no such file.
	public static bool saveImageToGallery(string pathToPhoto, string title)
	{
		if (!File.Exists(pathToPhoto)) return false;
		string dir = Path.Combine(Application.persistentDataPath, "Gallery");
		Directory.CreateDirectory(dir);
		File.Copy(pathToPhoto, Path.Combine(dir, title + ".png"), true);
		return true;
	}
}
