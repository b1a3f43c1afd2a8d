/*
 * A debug check of Unity's seeded random generator. Pressing P or G reseeds with a fixed constant
 * and spawns 20 cubes whose heights show each roll from 0 to 5. The rolls are tallied in the
 * inspector arrays.
 */
using UnityEngine;

public class RandomTest : MonoBehaviour 
{
    private const int pi = 314159265;
    private const int goldenNumber = 161803398;

	public GameObject Cube;

	public int[] PiCounts = new int[6];
	public int[] GoldenCounts = new int[6];

	/// <summary>
	/// Starting at -25 places cubes from x = -2.5 in 0.1 steps, and each press continues from the
	/// last. For example, a second P press starts at x = -0.5.
	/// </summary>
	private int piCount = -25;
	private int goldenCount = -25;

	private void Start()
	{
	}

	private void Update()
	{
        if(Input.GetKeyDown(KeyCode.P))
		{
			Random.InitState(pi);

			for (int i = 0; i < 20; i++)
			{
				int rand = Random.Range(0, 6);
				PiCounts[rand]++;
				Instantiate(Cube, new Vector3(piCount*0.1f, rand*0.1f, 0), Quaternion.identity);
				piCount++;
			}
		}

		if(Input.GetKeyDown(KeyCode.G))
		{
			Random.InitState(goldenNumber);

			for (int i = 0; i < 20; i++)
			{
				int rand = Random.Range(0, 6);
				GoldenCounts[rand]++;
				// The +2 offset keeps the G row above the P row.
				Instantiate(Cube, new Vector3(goldenCount*0.1f, rand * 0.1f + 2, 0), Quaternion.identity);
				goldenCount++;
			}		
		}
	}
}
