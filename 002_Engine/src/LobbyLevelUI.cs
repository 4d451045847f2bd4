/*
 * Shows the player's level as one to three digit sprites, derived from an experience value each
 * time Exp is assigned.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core.Easing;
using Engine;

public class LobbyLevelUI : MonoBehaviour {

	public tk2dSprite LevelHundreds;
	public tk2dSprite LevelTens;
	public tk2dSprite LevelOnes;

	private double exp;

	public double Exp
	{
		get
		{
			return this.exp;
		}
		set
		{
			// The raw experience is stored only for the getter; the display uses just the level
			// number from the calculation.
			this.exp = value;

			LevelWithPercentage lp = GameConfig.Instance.CalculateLevelForExp(value);
		
			// Unused slots are hidden, so level 42 shows "text_4" in LevelHundreds and "text_2" in
			// LevelTens, while level 7 shows only LevelHundreds.
			if (lp.Level.LevelNum < 10){
				LevelHundreds.SetSprite("text_" + lp.Level.LevelNum);
				LevelHundreds.gameObject.SetActive(true);
				LevelTens.gameObject.SetActive(false);
				LevelOnes.gameObject.SetActive(false);
			} else if (lp.Level.LevelNum < 100){
				int digit = lp.Level.LevelNum / 10;
				LevelHundreds.SetSprite("text_" + digit);
				digit = lp.Level.LevelNum % 10;
				LevelTens.SetSprite("text_" + digit);
				LevelHundreds.gameObject.SetActive(true);
				LevelTens.gameObject.SetActive(true);
				LevelOnes.gameObject.SetActive(false);
			} else {
				int digit = lp.Level.LevelNum / 100;
				LevelHundreds.SetSprite("text_" + digit);
				digit = (lp.Level.LevelNum % 100) / 10;
				LevelTens.SetSprite("text_" + digit);
				digit = lp.Level.LevelNum % 10;
				LevelOnes.SetSprite("text_" + digit);
				LevelHundreds.gameObject.SetActive(true);
				LevelTens.gameObject.SetActive(true);
				LevelOnes.gameObject.SetActive(true);
			}
		}
	}
}
