/*
 * Saves and loads plain-text files whose name is a caller-supplied key plus .txt, in a folder
 * chosen per platform. Each call opens and closes its own stream. The writers replace or append
 * depending on the flag and end every string with a newline.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using Object = System.Object;

public class HandleTextFile {


	public static void WriteString(string name, string text, bool append) {
		Debug.Log ("Data path: " + HandleTextFile.GetPathBasedOnOS ());
		string path = HandleTextFile.GetPathBasedOnOS() + "" + name + ".txt";
		StreamWriter writer = new StreamWriter(path, append);
		writer.WriteLine(text);
		writer.Close();
    }

	public static void WriteString(string name, List<string> text, bool append) {
		Debug.Log ("Data path: " + HandleTextFile.GetPathBasedOnOS ());
		string path = HandleTextFile.GetPathBasedOnOS() + "" + name + ".txt";
		StreamWriter writer = new StreamWriter(path, append);
		for (int i = 0; i < text.Count; i++)
		{
			writer.WriteLine(text[i]);
		}
		writer.Close();
	}

	//Read string from txt
	public static string ReadString(string name) {

		Debug.Log ("Data path: " + HandleTextFile.GetPathBasedOnOS ());

		// A missing file raises FileNotFoundException, which is an IOException, so it yields
		// string.Empty; other exception types still propagate.
		try
		{
			string retString = "empty";
			//Read text from file
			string path = HandleTextFile.GetPathBasedOnOS()  + "" + name + ".txt";
			StreamReader reader = new StreamReader(path);
			retString = reader.ReadToEnd();
			reader.Close();
			return retString;
		}
		catch (System.IO.IOException) { return string.Empty; }
		

	}

	/// <summary>
	/// The editor and every non-WebGL player use persistentDataPath. A WebGL build uses the folder
	/// of the page URL, with backslashes turned into slashes.
	/// </summary>
	private static string GetPathBasedOnOS ()
	{
		if (Application.isEditor)
		{
			return Application.persistentDataPath + "/";
		}
		
		if (Application.platform == RuntimePlatform.WebGLPlayer)
		{
			return System.IO.Path.GetDirectoryName(Application.absoluteURL).Replace("\\", "/") + "/";
		}
		else if (Application.isMobilePlatform || Application.isConsolePlatform)
		{
			return Application.persistentDataPath + "/";
		}
		else // For standalone player.
		{
			return Application.persistentDataPath + "/";
		}

	}
	
}
