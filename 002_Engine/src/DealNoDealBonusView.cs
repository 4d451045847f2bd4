/*
 * Loads the bonus config, builds a DealNoDealBonusMachine on it, and hands that machine, the user,
 * this view and GameLogic to a BonusStateMachine. The public methods draw each step: SetOfferInfo
 * shows the range and the Begin button, SetCurrentOffer shows one offer with its buttons, and
 * CompleteBonus shows the accepted amount and finishes the round. Taps come back out as the events
 * OnBegin, OnTakeDeal and OnPassDeal. Each tap hides its own buttons first, so only the next
 * drawing call offers a new choice.
 */
using UnityEngine;
using System.IO;
using System.Collections;
using Engine;

/// <summary>
/// Deal-or-no-deal bonus screen: shows the offer range, then one offer at a time with Deal and No
/// Deal buttons. RemainingTries counts the offers still to come including the current one, so the
/// last offer (one try left) can only be taken.
/// </summary>
public class DealNoDealBonusView : ScreenBehavior, IBonusView
{
	public tk2dUIItem BeginButton;
	public tk2dUIItem DealButton;
	public tk2dUIItem NoDealButton;
	public tk2dTextMesh InfoText;
	public tk2dTextMesh OfferText;
	public tk2dTextMesh TriesText;

	public string ConfigName;
	public GameLogic GameLogic;

	public event System.Action OnComplete;
	public event System.Action OnBegin;
	public event System.Action OnTakeDeal;
	public event System.Action OnPassDeal;

	private DealNoDealConfig Config;
	private DealNoDealBonusMachine Machine;

	void Start()
	{
		// Experiment "E2" variants 1 and 3 load the asset with "_b" appended to ConfigName; any
		// other value loads ConfigName itself. The asset must exist under Resources/BonusConfigs.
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

		Config = new DealNoDealConfig(s);
		Machine = new DealNoDealBonusMachine(Config);

		this.StateMachine = new BonusStateMachine(Machine, UserManager.Instance.User, this, GameLogic);

		BeginButton.OnClick += BeginButton_OnClick;
		DealButton.OnClick += DealButton_OnClick;
		NoDealButton.OnClick += NoDealButton_OnClick;
	}

	void BeginButton_OnClick()
	{
		// Hiding Begin means one tap starts the bonus once; only SetOfferInfo shows it again.
		BeginButton.gameObject.SetActive(false);
		if (OnBegin != null)
		{
			OnBegin();
		}
	}

	void DealButton_OnClick()
	{
		// Both choices are hidden before the event is raised, so a second tap cannot send a second
		// answer. SetCurrentOffer brings them back for the next offer.
		ShowChoices(false, false);
		if (OnTakeDeal != null)
		{
			OnTakeDeal();
		}
	}

	void NoDealButton_OnClick()
	{
		ShowChoices(false, false);
		if (OnPassDeal != null)
		{
			OnPassDeal();
		}
	}

	public void SetOfferInfo(double minOffer, double maxOffer, int numPicks)
	{
		SetText(InfoText, "Offers from " + Util.CreditFormat(minOffer, false, false, Util.DecimalFormat.NoDecimals)
			+ " to " + Util.CreditFormat(maxOffer, false, false, Util.DecimalFormat.NoDecimals)
			+ "\n" + numPicks + " offers");
		SetText(OfferText, string.Empty);
		SetText(TriesText, string.Empty);
		ShowChoices(false, false);
		BeginButton.gameObject.SetActive(true);
	}

	public void SetCurrentOffer(double amount, int remainingTries)
	{
		SetText(OfferText, Util.CreditFormat(amount, false, false, Util.DecimalFormat.NoDecimals));
		// For example, remainingTries 3 shows "2 more offers" with both buttons, while 1 shows
		// "Final offer" with only Deal.
		SetText(TriesText, remainingTries > 1 ? (remainingTries - 1) + " more offers" : "Final offer");
		ShowChoices(true, remainingTries > 1);
	}

	public void CompleteBonus(double amount)
	{
		ShowChoices(false, false);
		SetText(OfferText, "Deal! " + Util.CreditFormat(amount, false, false, Util.DecimalFormat.NoDecimals));
		SetText(TriesText, string.Empty);
		StartCoroutine(CompletionAnimation(amount));
	}

	private IEnumerator CompletionAnimation(double amount)
	{
		// The win dialog appears 1 s after CompleteBonus, and OnComplete follows 3 s later, about
		// 4 s in all.
		yield return new WaitForSeconds(1f);
		this.GameLogic.DisplayFreeSpinDialog(amount);
		yield return new WaitForSeconds(3f);
		if (OnComplete != null)
		{
			OnComplete();
		}
	}

	private void ShowChoices(bool deal, bool noDeal)
	{
		DealButton.gameObject.SetActive(deal);
		NoDealButton.gameObject.SetActive(noDeal);
	}

	private void SetText(tk2dTextMesh mesh, string text)
	{
		mesh.text = text;
		mesh.Commit();
	}

	/*******************************************************************************************************************************************/
	/******************************************************************************/
	// For IBonusView
	/******************************************************************************/
	/*******************************************************************************************************************************************/

	public void Reset()
	{
		// Reset hides every button and blanks all three texts; only SetOfferInfo fills the screen
		// again.
		BeginButton.gameObject.SetActive(false);
		ShowChoices(false, false);
		SetText(InfoText, string.Empty);
		SetText(OfferText, string.Empty);
		SetText(TriesText, string.Empty);
	}
}
