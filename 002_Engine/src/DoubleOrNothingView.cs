using UnityEngine;
using System.Collections;
using Engine;
using Holoville.HOTween;

/// <summary>
/// Double-or-nothing screen: the player bets the winnings on the card's colour (pays x2) or suit
/// (pays x4), or takes them. Each bet turns the card over; OnDisplayCompleted follows once the
/// result has been shown.
/// </summary>
public class DoubleOrNothingView : ScreenBehavior, IBonusView
{
	public tk2dUIItem RedButton;
	public tk2dUIItem BlackButton;
	public tk2dUIItem HeartButton;
	public tk2dUIItem DiamondButton;
	public tk2dUIItem ClubButton;
	public tk2dUIItem SpadeButton;
	public tk2dUIItem TakeButton;

	public PlayingCard Card;

	public tk2dTextMesh WinningsText;
	public tk2dTextMesh DoubleText;
	public tk2dTextMesh QuadText;
	public tk2dTextMesh ResultText;

	public event System.Action OnComplete;
	public event System.Action<DoubleOrNothingAction> OnAction;
	public event System.Action OnDisplayCompleted;

	private DoubleOrNothingMachine Machine;
	private GameLogic GameLogic;
	private double Winnings;

	void Start()
	{
		// This screen is instantiated from a prefab by GameLogic, so it finds GameLogic itself.
		GameLogic = (GameLogic)FindObjectOfType(typeof(GameLogic));
		Machine = new DoubleOrNothingMachine();

		this.StateMachine = new BonusStateMachine(Machine, UserManager.Instance.User, this, GameLogic);

		RedButton.OnClick += () => { Choose(DoubleOrNothingColor.Red, DoubleOrNothingCard.None, false); };
		BlackButton.OnClick += () => { Choose(DoubleOrNothingColor.Black, DoubleOrNothingCard.None, false); };
		HeartButton.OnClick += () => { Choose(DoubleOrNothingColor.None, DoubleOrNothingCard.Heart, false); };
		DiamondButton.OnClick += () => { Choose(DoubleOrNothingColor.None, DoubleOrNothingCard.Diamond, false); };
		ClubButton.OnClick += () => { Choose(DoubleOrNothingColor.None, DoubleOrNothingCard.Club, false); };
		SpadeButton.OnClick += () => { Choose(DoubleOrNothingColor.None, DoubleOrNothingCard.Spade, false); };
		TakeButton.OnClick += () => { Choose(DoubleOrNothingColor.None, DoubleOrNothingCard.None, true); };
	}

	private void Choose(DoubleOrNothingColor color, DoubleOrNothingCard suit, bool take)
	{
		// A bet is taken only once DoubleOrNothingChoiceState listens (not while the screen fades in).
		// The buttons come back with the next UpdatePrompts, so a bet is placed only once.
		if (OnAction != null)
		{
			SetButtons(false);
			OnAction(new DoubleOrNothingAction() { DoubleSelection = color, QuadSelection = suit, TakeWinnings = take });
		}
	}

	/// <summary>
	/// Turns the card face up on the drawn suit (the rank is only for show) and shows won or lost.
	/// </summary>
	public void DisplayValue(DoubleOrNothingCard card, bool lost)
	{
		CardSuit suit = CardSuit.Heart;
		switch (card)
		{
			case DoubleOrNothingCard.Heart:
				suit = CardSuit.Heart;
				break;
			case DoubleOrNothingCard.Diamond:
				suit = CardSuit.Diamond;
				break;
			case DoubleOrNothingCard.Club:
				suit = CardSuit.Club;
				break;
			case DoubleOrNothingCard.Spade:
				suit = CardSuit.Spade;
				break;
		}
		string[] faceValues = new string[] {"2","3","4","5","6","7","8","9","10","J","Q","K","A"};

		ResultText.text = string.Empty;
		ResultText.Commit();

		Card.FlipTo(false, () => { }, true);
		Card.SetCard(faceValues[UnityEngine.Random.Range(0, faceValues.Length)], suit);
		Card.FlipTo(true, () =>
		{
			ResultText.text = lost ? "LOSE" : "WIN";
			ResultText.Commit();
			SlotsAudioManager.Instance.Play(Resources.Load(lost ? "Audio/AdventureSlots_Pot_Skull" : "Audio/FarEast/AdventureSlots_FarEast_CardSuccess") as AudioClip, 1, 0, -1);

			Sequence shown = new Sequence();
			shown.AppendInterval(1f);
			shown.AppendCallback(() =>
			{
				if (OnDisplayCompleted != null)
				{
					OnDisplayCompleted();
				}
			});
			shown.Play();
		}, false);
	}

	/// <summary>
	/// Shows the current stake and what a colour or a suit would pay. Also called before the
	/// screen is first shown.
	/// </summary>
	public void UpdatePrompts(double winnings)
	{
		Winnings = winnings;
		WinningsText.text = Util.CreditFormat(winnings, false, false, Util.DecimalFormat.OptionalDecimals);
		WinningsText.Commit();
		DoubleText.text = Util.CreditFormat(winnings * 2, false, false, Util.DecimalFormat.OptionalDecimals);
		DoubleText.Commit();
		QuadText.text = Util.CreditFormat(winnings * 4, false, false, Util.DecimalFormat.OptionalDecimals);
		QuadText.Commit();
		SetButtons(winnings > 0);
	}

	public void GameOver(bool lost)
	{
		SetButtons(false);
		ResultText.text = lost ? "You lost" : "You won " + Util.CreditFormat(Winnings, false, false, Util.DecimalFormat.OptionalDecimals);
		ResultText.Commit();
		StartCoroutine(CompletionAnimation());
	}

	private IEnumerator CompletionAnimation()
	{
		yield return new WaitForSeconds(2f);
		if (OnComplete != null)
		{
			OnComplete();
		}
	}

	private void SetButtons(bool active)
	{
		RedButton.gameObject.SetActive(active);
		BlackButton.gameObject.SetActive(active);
		HeartButton.gameObject.SetActive(active);
		DiamondButton.gameObject.SetActive(active);
		ClubButton.gameObject.SetActive(active);
		SpadeButton.gameObject.SetActive(active);
		TakeButton.gameObject.SetActive(active);
	}

	/*******************************************************************************************************************************************/
	/******************************************************************************/
	// For IBonusView
	/******************************************************************************/
	/*******************************************************************************************************************************************/

	public void Reset()
	{
		// Called when the screen is shown: the card lies face down and the bets are open again.
		Card.FlipTo(false, () => { }, true);
		ResultText.text = string.Empty;
		ResultText.Commit();
		SetButtons(Winnings > 0);
	}
}
