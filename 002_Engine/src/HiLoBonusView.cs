/*
 * Drives the Hi-Lo card bonus screen. Start loads a config asset, builds a HiLoBonusMachine and
 * hands it, together with this view, to a BonusStateMachine; the Hi and Lo buttons only forward
 * OnHiLoChoice events. The view is then steered through its IHiLoBonusView methods: Init labels
 * the reward ladder, DisplayValue deals and animates a card, UpdateRewards moves the highlight
 * frame, SetButtonState enables and pulses the buttons, and GameOver plays the ending. The card
 * and ending animations run asynchronously, so their end is reported through OnDisplayCompleted
 * and OnComplete. CurrentPlayingCard and CurrentReward carry state between these calls.
 */
using Engine;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;

public class HiLoBonusView : ScreenBehavior, IBonusView, IHiLoBonusView
{
  /// <summary>
  /// Reward ladder entries. Index i shows winTable[i] and UpdateRewards(pos) highlights entry pos,
  /// so the ladder needs at least as many entries as the win table has values.
  /// </summary>
  public GameObject[] RewardAmounts;

  public tk2dUIItem HiButton;
  public tk2dUIItem LoButton;
  public tk2dSprite HiSprite;
  public tk2dSprite LoSprite;
  public tk2dSprite RewardSprite;

  public GameObject RewardFrame;

  public PlayingCard CardPrefab;

  public string ConfigName;

  public GameLogic GameLogic;

  private HiLoConfig Config;
  private HiLoBonusMachine Machine;

  private bool ButtonsPressable;

  /// <summary>
  /// Card left on display after the last initial or successful deal. A new card destroys and
  /// replaces it only when the new card's slide-off finishes; a failed deal leaves it in place.
  /// </summary>
  private PlayingCard CurrentPlayingCard;

  /// <summary>
  /// Set by UpdateRewards and read by GameOver to choose which ladder entry to pulse.
  /// </summary>
  public int CurrentReward = 0;

  public event System.Action OnComplete;
  public event System.Action OnDisplayCompleted;
  public event System.Action<HiLoChoice> OnHiLoChoice;
  /******************************************************************************/
  // For IBonusView
  /******************************************************************************/

  void Start()
  {
    // Experiment values 1 and 3 load the config asset with a "_b" suffix, and every other value
    // loads the plain ConfigName asset. The asset must exist under Resources/BonusConfigs, or
    // configFile is null and reading its bytes throws.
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
    Config = new HiLoConfig(s);
    Machine = new HiLoBonusMachine(Config);

    // The state machine is built after Machine, so it receives a finished bonus machine and this
    // view as its display.
    this.StateMachine = new BonusStateMachine(Machine, UserManager.Instance.User, this, GameLogic);

    this.HiButton.OnClick += HiButton_OnClick;
    this.LoButton.OnClick += LoButton_OnClick;
  }

  void LoButton_OnClick()
  {
    // With no subscriber a click does nothing, so the buttons have no effect until something
    // listens to OnHiLoChoice.
    if (this.OnHiLoChoice != null)
    {
      this.OnHiLoChoice(HiLoChoice.Low);
    }
  }

  void HiButton_OnClick()
  {
    if (this.OnHiLoChoice != null)
    {
      this.OnHiLoChoice(HiLoChoice.Hi);
    }
  }

  /******************************************************************************/
  // For IHiLoBonusView
  /******************************************************************************/

  public void Init(List<double> winTable)
  {
    // Loops over the win table, not the ladder, so any extra ladder entries keep their old text.
    // Afterwards the result sprite starts hidden and the frame starts on entry 0.
    for (int i = 0; i < winTable.Count; i++)
    {
      RewardAmounts[i].GetComponentInChildren<tk2dTextMesh>().text = Util.CreditFormat(winTable[i], false, false, Util.DecimalFormat.NoDecimals);
      RewardAmounts[i].GetComponentInChildren<tk2dTextMesh>().Commit();
    }

    this.RewardSprite.gameObject.SetActive(false);
    UpdateRewards(0);
  }

  public void Reset()
  {
    if (CurrentPlayingCard != null)
    {
      Destroy(CurrentPlayingCard.gameObject);
      CurrentPlayingCard = null;
    }
    RewardSprite.gameObject.SetActive(false);
    SetButtonState(false, false, false, false);
  }

  public void DisplayValue(int value, bool initial, bool success)
  {
    // value picks the face label as faceValues[value - 1]: 1 gives "?", 10 gives "10", 11 gives
    // "J" and 14 gives "A". Values outside 1 to 14 throw.
    PlayingCard newCard = Instantiate(CardPrefab) as PlayingCard;
    List<string> faceValues = new List<string>() {"?", "2","3","4","5","6","7","8","9","10","J","Q","K","A"};
    // Random.Range with integer bounds excludes the upper bound, so cardSuit is 0 to 3 and every
    // case of the switch is reachable.
    int cardSuit = UnityEngine.Random.Range(0,4);
    CardSuit suit = CardSuit.Club;
    switch (cardSuit)
    {
      case 0:
        suit = CardSuit.Club;
        break;
      case 1:
        suit = CardSuit.Diamond;
        break;
      case 2:
        suit = CardSuit.Heart;
        break;
      case 3:
        suit = CardSuit.Spade;
        break;
    }

    newCard.SetCard(faceValues[value - 1], suit);
    newCard.transform.localPosition = new Vector3(0.4401665f, 69.11105f, 1303.539f);

    // CARD FLIP, MOVE OFF CARD, END
    newCard.FlipTo(false, () => { }, true);
    newCard.FlipTo(true, () =>
    {
      // Move card Off
      Vector3 LeftPos = new Vector3(-541.6227f, 69.11105f, 1300.0f);
      // An initial deal has no result flash. The card only slides left, becomes
      // CurrentPlayingCard, and OnDisplayCompleted fires when the slide ends.
      if (initial)
      {
        HOTween.To(newCard.transform, 0.5f, new TweenParms().Prop("localPosition", LeftPos).OnComplete(() =>
        {
          if (this.CurrentPlayingCard != null)
          {
            Destroy(this.CurrentPlayingCard.gameObject);
          }
          this.CurrentPlayingCard = newCard;
          // The slide ends at a different depth than the resting spot, so the position is set
          // again once the tween completes.
          newCard.transform.localPosition = new Vector3(-541.6227f, 69.11105f, 1303.539f);
          if (OnDisplayCompleted != null)
          {
            OnDisplayCompleted();
          }
        }));
      }
      else
      {
        // A correct guess shows and hides the correct marker twice, 0.5 s each step, about 2 s in
        // all. Then the card slides left and becomes CurrentPlayingCard.
        if (success)
        {
          Sequence done = new Sequence();
          done.AppendCallback(() => { ShowResult(success); });
          done.AppendInterval(0.5f);
          done.AppendCallback(() => { HideResult(); });
          done.AppendInterval(0.5f);
          done.AppendCallback(() => { ShowResult(success); });
          done.AppendInterval(0.5f);
          done.AppendCallback(() => { HideResult(); });
          done.Append(HOTween.To(newCard.transform, 0.5f, new TweenParms().Prop("localPosition", LeftPos).OnComplete(() =>
          {
            if (this.CurrentPlayingCard != null)
            {
              Destroy(this.CurrentPlayingCard.gameObject);
            }
            this.CurrentPlayingCard = newCard;
            newCard.transform.localPosition = new Vector3(-541.6227f, 69.11105f, 1303.539f);
            if (OnDisplayCompleted != null)
            {
              OnDisplayCompleted();
            }
          })));
          done.Play();

          // The sound plays as soon as the sequence starts, not when the flashes end.
          SlotsAudioManager.Instance.Play(Resources.Load("Audio/FarEast/AdventureSlots_FarEast_CardSuccess") as AudioClip, 1, 0, -1);
        }
        else
        {
          // A wrong guess flashes the wrong marker the same way, then turns the card by a relative
          // 50 degrees while dropping it over 1.5 s, and destroys it. CurrentPlayingCard is not
          // changed, so the previous card stays shown.
          Sequence done = new Sequence();
          done.AppendCallback(() => { ShowResult(success); });
          done.AppendInterval(0.5f);
          done.AppendCallback(() => { HideResult(); });
          done.AppendInterval(0.5f);
          done.AppendCallback(() => { ShowResult(success); });
          done.AppendInterval(0.5f);
          done.AppendCallback(() => { HideResult(); });
          done.Append(HOTween.To(newCard.transform, 1.5f, new TweenParms().Prop("localRotation", Quaternion.Euler(0f, 0f, 50f), true).Prop("localPosition", new Vector3(0.4401665f, -1500.1111f, 1303.539f))));
          done.AppendCallback(() =>
          {
            Destroy(newCard.gameObject);
            if (OnDisplayCompleted != null)
            {
              OnDisplayCompleted();
            }
          });
          done.Play();

          SlotsAudioManager.Instance.Play(Resources.Load("Audio/AdventureSlots_Pot_Skull") as AudioClip, 1, 0, -1);
        }
      }
    }, false);
  }

  /// <summary>
  /// Swaps the result sprite to the correct or wrong image and shows it. HideResult only hides it,
  /// so the two alternate in DisplayValue's flashes.
  /// </summary>
  public void ShowResult(bool success)
  {
    if (success)
    {
      RewardSprite.SetSprite("choice_correct");
    }
    else
    {
      RewardSprite.SetSprite("choice_wrong");   
    }
    RewardSprite.gameObject.SetActive(true);
  }

  public void HideResult()
  {
    RewardSprite.gameObject.SetActive(false);
  }

  public void GameOver(double amount)
  {
    // Pulses the current reward's text to scale 20 in four yoyo loops of 0.5 s, taking 2 s. After
    // a further 1.5 s the free spin dialog opens with amount, and 2 s later OnComplete fires,
    // about 5.5 s in all.
    Tweener pulseTween = HOTween.To(RewardAmounts[CurrentReward].GetComponentInChildren<tk2dTextMesh>(), 0.5f, new TweenParms().Prop("scale", new Vector3(20,20,20), false).Loops(4));
    pulseTween.loopType = LoopType.Yoyo;

    Sequence seq = new Sequence();
    seq.Append(pulseTween);
    seq.AppendInterval(1.5f);
    seq.AppendCallback(() =>
    {
      GameLogic.DisplayFreeSpinDialog(amount);
    });
    seq.AppendInterval(2f);
    seq.AppendCallback(() =>
    {
      if (OnComplete != null)
      {
        OnComplete();
      }
    });
    seq.Play();


  }

  public void UpdateRewards(int pos)
  {
    // CurrentReward changes at once, while the frame glides for 1 s and the ladder is recolored
    // only when that tween completes.
    CurrentReward = pos;
    HOTween.To(RewardFrame.transform, 1.0f, new TweenParms().Prop("localPosition", RewardAmounts[pos].transform.localPosition + new Vector3(0, 0, -1)).OnComplete(() =>
    {
      for (int i = 0; i < RewardAmounts.Length; i++)
      {
        // Entries below pos and entries above pos get two different dimmed colors. Entry pos gets
        // the highlight color with white text, and every other text turns gray.
        if (i < pos)
        {
          RewardAmounts[i].GetComponentInChildren<tk2dSprite>().color = new Color(0.5f, 0.37f, 0.235f, 0.69f);
        }
        else if (i > pos)
        {
          RewardAmounts[i].GetComponentInChildren<tk2dSprite>().color = new Color(0.0f, 0.0f, 0.00f, 0.69f);
        }
        if (pos == i)
        {
          RewardAmounts[i].GetComponentInChildren<tk2dTextMesh>().color = Color.white;
          RewardAmounts[i].GetComponentInChildren<tk2dSprite>().color = new Color(1.0f, 0.76f, 0.0f, 0.69f);
        }
        else
        {
          RewardAmounts[i].GetComponentInChildren<tk2dTextMesh>().color = Color.gray;
        }
        // Every label is reset to scale 15 before Commit applies the new color and scale.
        RewardAmounts[i].GetComponentInChildren<tk2dTextMesh>().scale = new Vector3(15,15,15);
        RewardAmounts[i].GetComponentInChildren<tk2dTextMesh>().Commit();
      }
    }));
  }

  /// <summary>
  /// Endless pulse tweens on the Hi and Lo sprites, kept so SetButtonState can kill them before
  /// starting new ones.
  /// </summary>
  Tweener highButton, lowButton;

  public void SetButtonState(bool higher, bool lower, bool highSelected, bool lowSelected)
  {
    // Running pulses are killed before the scale is reset, because a live tween would keep writing
    // its own scale over the reset.
    if (highButton != null)
    {
      highButton.Kill();
      highButton = null;
    }
    if (lowButton != null)
    {
      lowButton.Kill();
      lowButton = null;
    }

    HiSprite.scale = Vector3.one;
    LoSprite.scale = Vector3.one;
    HiSprite.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    LoSprite.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);

    // An enabled button pulses between scale 1 and 1.1 forever. A disabled button turns half
    // transparent unless it is the selected choice, which stays opaque. Reset passes all false, so
    // both buttons end up disabled and dimmed.
    if (higher)
    {
      this.highButton = HOTween.To(HiSprite, 0.5f, new TweenParms().Prop("scale", new Vector3(1.1f, 1.1f, 1.1f), false).Loops(-1));
      highButton.loopType = LoopType.Yoyo;
      HiButton.enabled = true;
    }
    else
    {
      HiButton.enabled = false;
      if (!highSelected)
      {
        HiSprite.color = new Color(1.0f, 1.0f, 1.0f, 0.5f);
      }
    }

    if (lower)
    {
      lowButton = HOTween.To(LoSprite, 0.5f, new TweenParms().Prop("scale", new Vector3(1.1f, 1.1f, 1.1f), false).Loops(-1));
      lowButton.loopType = LoopType.Yoyo;
      LoButton.enabled = true;
    }
    else
    {
      LoButton.enabled = false;
      if (!lowSelected)
      {
        LoSprite.color = new Color(1.0f, 1.0f, 1.0f, 0.5f);
      }
    }
  }
}
