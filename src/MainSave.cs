/*
 * A serializable snapshot of a game in progress: score, multiplier, counters, level, XP, four
 * board slots, two spawn entries and power-up points. GetEmptySave builds the state for a fresh
 * game.
 */
using System;

[Serializable]
public class MainSave : SaveGame 
{
    public int score { get; set; }
    public int multiplier { get; set; }
    public int hCCounter { get; set; }
	public int discard { get; set; }
	public int UndoCount { get; set; }

	public int CurrentLevel { get; set; }
	public int XPCount { get; set; }


	public string[] slots = new string[4];
	public string[] SlotsCardTypes = new string[4];
	public string[] spawn = new string[2];
	public string SpawnCardTypes;

	/// <summary>
	/// GetEmptySave leaves these at their default zeros.
	/// </summary>
	public int[] PowerupPoints = new int[5];

	public int Version;

	public static MainSave GetEmptySave()
	{
        MainSave save = new MainSave();

        save.score = 0;
        save.hCCounter = 0;

		save.CurrentLevel = 1;
		save.XPCount = 0;

		save.Version = 0;

		// A fresh game starts at multiplier 1 and level 1, unlike the other counters.
		save.multiplier = 1;
		save.discard = 0;

		save.UndoCount = 0;

		for (int i = 0; i < save.spawn.Length; i++)
		{
			save.spawn[i] = "1";
		}

		save.SpawnCardTypes = ",-1,-1";

		for (int i = 0; i < save.slots.Length; i++)
		{
			save.slots[i] = ",";
			save.SlotsCardTypes[i] = ",";
		}

		return save;
	}
}
