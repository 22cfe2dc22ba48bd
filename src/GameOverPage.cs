/*
 * Shows the game-over result: index 1 activates winnerGO[0], 0 activates winnerGO[1] for a draw,
 * and any other value activates winnerGO[2].
 */
using UnityEngine;

public class GameOverPage : Page 
{

	public GameObject[] winnerGO;

	public override void Open (int index)
	{
		bool isWinner = (index == 1);
		bool isDraw = (index == 0);
		
		winnerGO[0].SetActive(isWinner);
		winnerGO[2].SetActive(!isWinner && !isDraw);
		winnerGO[1].SetActive(isDraw);
		gameObject.SetActive(true);
	}
	
	public override void Close ()
	{
		gameObject.SetActive(false);
	}
}
