using UnityEngine;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using Engine;
using Holoville.HOTween;

/// <summary>
/// Find-the-pair bonus screen: face-down cards; each pick turns the clicked card over to the next
/// queued prize (the queue decides, not the card), and the last one completes the pair that pays.
/// Then the unpicked cards show the prizes that were not won.
/// </summary>
public class FindPairBonusView : ScreenBehavior, IBonusView
{
	// Each card has a tk2dSprite (its back, then the prize graphic) and a child tk2dTextMesh.
	public tk2dUIItem[] Cards;
	public string CardBack = "bonus_card_back";
	public tk2dTextMesh WinningText;

	public string ConfigName;
	public GameLogic GameLogic;

	public event System.Action OnComplete;

	private FindPairConfig Config;
	private FindPairBonusMachine Machine;

	private Queue<GraphicAndResource> Content;
	private Queue<GraphicAndResource> NonWinningContent;
	// Picked cards and the prize each shows.
	private Dictionary<tk2dUIItem, GraphicAndResource> Revealed = new Dictionary<tk2dUIItem, GraphicAndResource>();
	private List<Tweener> PairPulses = new List<Tweener>();
	// Each card's text, found in Start while the screen is active.
	private tk2dTextMesh[] CardTexts;

	private bool ready = false;
	private bool done = false;

	void Start()
	{
		int experiment = UserManager.Instance.GetExperiment("E2");
		TextAsset configFile;
		if (experiment == 1 || experiment == 3)
		{
			configFile = Resources.Load("BonusConfigs/" + ConfigName + "_b") as TextAsset;
		}
		else
		{
			configFile = Resources.Load("BonusConfigs/" + ConfigName) as TextAsset;
		}
		Stream s = new MemoryStream(configFile.bytes);

		Config = new FindPairConfig(s);
		Machine = new FindPairBonusMachine(Config);

		this.StateMachine = new BonusStateMachine(Machine, UserManager.Instance.User, this, GameLogic);

		CardTexts = new tk2dTextMesh[Cards.Length];
		for (int i = 0; i < Cards.Length; i++)
		{
			CardTexts[i] = Cards[i].GetComponentInChildren<tk2dTextMesh>();
		}

		foreach (tk2dUIItem card in Cards)
		{
			// A copy per loop step so that each handler keeps its own card.
			tk2dUIItem currentCard = card;
			card.OnClick += () =>
			{
				Picked(currentCard);
			};
		}
	}

	/// <summary>
	/// content is the reveal order (its last entry completes the pair and is the prize);
	/// nonWinningContent fills the cards left unpicked. One card is dealt per entry of both queues.
	/// The queues are copied, since the state still reads content after this call.
	/// </summary>
	public void InitWinnings(Queue<GraphicAndResource> content, Queue<GraphicAndResource> nonWinningContent)
	{
		Content = new Queue<GraphicAndResource>(content);
		NonWinningContent = new Queue<GraphicAndResource>(nonWinningContent);
		Reset();
		for (int i = 0; i < Cards.Length; i++)
		{
			Cards[i].gameObject.SetActive(i < content.Count + nonWinningContent.Count);
		}
		done = false;
		ready = true;
	}

	private void Picked(tk2dUIItem card)
	{
		if (ready && !done && !Revealed.ContainsKey(card))
		{
			GraphicAndResource res = Content.Dequeue();
			Reveal(card, res);
			Revealed[card] = res;
			SlotsAudioManager.Instance.Play(Resources.Load("Audio/FarEast/AdventureSlots_FarEast_CardFlip") as AudioClip, 1, 0, -1);

			if (Content.Count == 0)
			{
				StartCoroutine(CompletionAnimation(res));
			}
		}
	}

	private void Reveal(tk2dUIItem card, GraphicAndResource res)
	{
		card.GetComponent<tk2dSprite>().SetSprite(res.Graphic);
		SetText(card, Util.CreditFormat(res.Count, false, false, Util.DecimalFormat.NoDecimals));
	}

	/// <summary>
	/// The pair pulses, the other cards show what they held, and the win dialog appears before
	/// completion is raised.
	/// </summary>
	private IEnumerator CompletionAnimation(GraphicAndResource prize)
	{
		done = true;
		ready = false;

		foreach (tk2dUIItem card in Revealed.Keys)
		{
			if (Revealed[card].Graphic == prize.Graphic)
			{
				Tweener pulse = HOTween.To(card.transform, 0.5f, new TweenParms().Prop("localScale", new Vector3(1.15f, 1.15f, 1f)).Loops(-1));
				pulse.loopType = LoopType.Yoyo;
				PairPulses.Add(pulse);
			}
		}

		WinningText.text = "Winnings: " + Util.CreditFormat(prize.Count, false, false, Util.DecimalFormat.OptionalDecimals);
		WinningText.Commit();
		SlotsAudioManager.Instance.Play(Resources.Load("Audio/FarEast/AdventureSlots_FarEast_CardSuccess") as AudioClip, 1, 0, -1);

		yield return new WaitForSeconds(1f);

		foreach (tk2dUIItem card in Cards)
		{
			if (card.gameObject.activeSelf && !Revealed.ContainsKey(card))
			{
				Reveal(card, NonWinningContent.Dequeue());
				card.GetComponent<tk2dSprite>().color = new Color(1.0f, 1.0f, 1.0f, 0.5f);
			}
		}

		yield return new WaitForSeconds(2f);

		this.GameLogic.DisplayFreeSpinDialog(prize.Count);
		yield return new WaitForSeconds(3f);
		if (OnComplete != null)
		{
			OnComplete();
		}
	}

	private void SetText(tk2dUIItem card, string text)
	{
		// Before Start (the first Reset, on the screen's first showing) there is nothing to clear.
		if (CardTexts != null)
		{
			tk2dTextMesh mesh = CardTexts[System.Array.IndexOf(Cards, card)];
			mesh.text = text;
			mesh.Commit();
		}
	}

	/*******************************************************************************************************************************************/
	/******************************************************************************/
	// For IBonusView
	/******************************************************************************/
	/*******************************************************************************************************************************************/

	public void Reset()
	{
		// Turns every card face down and stops the pair's pulse.
		foreach (Tweener pulse in PairPulses)
		{
			pulse.Kill();
		}
		PairPulses.Clear();
		Revealed.Clear();

		foreach (tk2dUIItem card in Cards)
		{
			card.transform.localScale = Vector3.one;
			tk2dSprite sprite = card.GetComponent<tk2dSprite>();
			sprite.color = Color.white;
			sprite.SetSprite(CardBack);
			SetText(card, string.Empty);
			card.gameObject.SetActive(true);
		}

		WinningText.text = "Winnings: 0";
		WinningText.Commit();
	}
}
