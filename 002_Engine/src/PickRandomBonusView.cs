/*
 * Runs a pick-a-pot bonus. Start loads the config, builds the machine and BonusStateMachine, and
 * wires every item's click to Picked. InitWinnings supplies two queues; each pick reveals the next
 * resource from the winning queue. When that queue empties, CompletionAnimation reveals the
 * untouched items from the non-winning queue, shows the total and raises OnComplete. ready blocks
 * picks while a reveal animates, done blocks them once completion starts, and TempAssets collects
 * every spawned result so Reset can destroy them.
 */
using UnityEngine;
using System.IO;
using Engine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;

public class PickRandomBonusView : ScreenBehavior, IBonusView, IPickRandomBonusView
{
  public tk2dUIItem[] Items;
  public event System.Action OnComplete;

  public tk2dTextMesh WinningText;

  public string ConfigName;
  PickRandomConfig Config;

  public GameLogic GameLogic;

  public GameObject ResultPrefab;
  PickRandomBonusMachine Machine;

  public float RewardScale = 1.0f;

  /// <summary>
  /// Running sum of the Count of every "Credits" resource picked. It is shown in WinningText and
  /// passed to the free spin dialog.
  /// </summary>
  double WinSoFar = 0.0;

  List<GameObject> TempAssets;

  /// <summary>
  /// ready stays false until InitWinnings runs, so clicks before then are ignored.
  /// </summary>
  bool done = false;
  bool ready = false;

  Queue<Resource> Winnings;
  Queue<Resource> NonWinnings;

  /// <summary>
  /// Results of "EndBonus" picks, which pulse during the completion animation.
  /// </summary>
  List<GameObject> FailImages;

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

    Config = new PickRandomConfig(s);
    Machine = new PickRandomBonusMachine(Config);

    this.StateMachine = new BonusStateMachine(Machine, UserManager.Instance.User, this, GameLogic);

    foreach (tk2dUIItem item in Items)
    {
      // Each handler captures its own copy of the loop item, so the closure refers to the item
      // that was clicked.
      tk2dUIItem currentItem = item;
      item.OnClick += () =>
      {
        Picked(currentItem);
      };
    }
  }

  public void InitWinnings(Queue<Resource> winnings, Queue<Resource> nonWinnings)
  {
    this.FailImages = new List<GameObject>();
    Winnings = winnings;
    this.NonWinnings = nonWinnings;
    done = false;
    ready = true;
    foreach (tk2dUIItem item in Items)
    {
      item.gameObject.SetActive(true);
    }
    TempAssets = new List<GameObject>();
    WinSoFar = 0;
    WinningText.text = "Winnings: 0";
    WinningText.Commit();
  }

  private void Picked(tk2dUIItem item)
  {
    if (ready && !done)
    {
      ready = false;
      // InitWinnings must supply a non-empty queue, since Dequeue on an empty queue throws. The
      // number of picks equals the queue's length.
      Resource res = Winnings.Dequeue();
      GameObject result = Instantiate(ResultPrefab, Vector3.zero, Quaternion.identity) as GameObject;

      result.transform.parent = item.transform.parent;
      result.transform.localPosition = new Vector3(item.transform.localPosition.x, item.transform.localPosition.y, item.transform.localPosition.z + 1.0f);
      TempAssets.Add(result);

      Color flash, transparent;
      // "Credits" shows its count on a coin pile and adds to the total, while "EndBonus" shows a
      // skull and adds nothing. Any other name keeps the prefab's default look and gets a plain
      // white flash.
      if (res.Name == "Credits")
      {
        result.GetComponentInChildren<tk2dTextMesh>().text = res.Count.ToString();
        result.GetComponentInChildren<tk2dSprite>().SetSprite("bonus_item_coinpile");
        SlotsAudioManager.Instance.Play(Resources.Load("Audio/AdventureSlots_Pot_Coin") as AudioClip, 1, 0, -1);
        WinSoFar += res.Count;

        flash = new Color(0f, 1f, 0f);
        transparent = new Color(0f, 1f, 0f, 0f);
      }
      else if (res.Name == "EndBonus")
      {
        result.GetComponentInChildren<tk2dSprite>().SetSprite("bonus_item_skull");
        result.GetComponentInChildren<tk2dTextMesh>().text = string.Empty;
        SlotsAudioManager.Instance.Play(Resources.Load("Audio/AdventureSlots_Pot_Skull") as AudioClip, 1, 0, -1);
        FailImages.Add(result);

        flash = new Color(1f, 0f, 0f);
        transparent = new Color(1f, 0f, 0f, 0f);
      }
      else
      {
        transparent = new Color(1f, 1f, 1f);
        flash = transparent;
      }
      result.GetComponentInChildren<tk2dTextMesh>().Commit();
      result.transform.localScale = new Vector3(RewardScale, RewardScale, RewardScale);
      

      Sequence sequence = new Sequence();

      // The item flashes for 0.2 s, fades over 0.5 s, then hides and allows the next pick, so
      // picks are at least 0.7 s apart.
      sequence.Append(HOTween.To(item.GetComponent<tk2dSprite>(), 0.2f, new TweenParms().Prop("color", flash)));
      sequence.Append(HOTween.To(item.GetComponent<tk2dSprite>(), 0.5f, new TweenParms().Prop("color", transparent)));
      sequence.AppendCallback(() =>
      {
        item.gameObject.SetActive(false);
        ready = true;
      });

      sequence.Play();

      // Update the text
      WinningText.text = "Winnings: " + Util.CreditFormat(WinSoFar, false, false, Util.DecimalFormat.OptionalDecimals);
      WinningText.Commit();

      // CompletionAnimation sets done before its first yield, so the ready = true set later by
      // this pick's sequence cannot reopen picking.
      if (Winnings.Count == 0)
      {
        StartCoroutine(CompletionAnimation());
      }

      // Each pick in the config named "Jungle" adds one to that quest resource.
      if (Config.Name == "Jungle")
      {
        UserManager.Instance.SetQuestResource("Jungle_Bonus_Pots", 1, true);
      }
    }
  }

  /// <summary>
  /// Dims every item and, for each item still active, dequeues a non-winning resource and shows its
  /// Count on a coin pile. NonWinnings needs at least one entry per unpicked item. The last picked
  /// item is already hidden, because its 0.7 s sequence ends before the 1 s wait that precedes this
  /// call.
  /// </summary>
  private void DisplayHidden()
  {
    foreach (tk2dUIItem item in Items)
    {
      item.GetComponent<tk2dSprite>().color = new Color(1.0f, 1.0f, 1.0f, 0.5f);

      if (item.gameObject.activeSelf)
      {
        Resource res = NonWinnings.Dequeue();
        GameObject result = Instantiate(ResultPrefab, Vector3.zero, Quaternion.identity) as GameObject;

        result.transform.parent = item.transform.parent;
        result.transform.localPosition = new Vector3(item.transform.localPosition.x, item.transform.localPosition.y, item.transform.localPosition.z + 1.0f);
        TempAssets.Add(result);
        result.GetComponentInChildren<tk2dTextMesh>().text = res.Count.ToString();
        result.GetComponentInChildren<tk2dSprite>().SetSprite("bonus_item_coinpile");
        result.GetComponentInChildren<tk2dTextMesh>().Commit();
      }
    }
  }

  /// <summary>
  /// Timeline: wait 1 s, pulse the skulls endlessly and reveal the rest, wait 3 s, stop the pulses,
  /// open the free spin dialog with WinSoFar, wait 3 s, then raise OnComplete.
  /// </summary>
  private IEnumerator CompletionAnimation()
  {
    done = true;
    ready = false;

    yield return new WaitForSeconds(1f);

    foreach (GameObject fail in this.FailImages)
    {
      Tweener failLoop = HOTween.To(fail.transform, 1f, new TweenParms().Prop("localScale", new Vector3(1.2f, 1.2f, 1.2f)).Loops(-1));
      failLoop.loopType = LoopType.Yoyo;
    }

    DisplayHidden();

    yield return new WaitForSeconds(3f);

    foreach (GameObject fail in this.FailImages)
    {
      HOTween.Kill(fail.transform);
    }

    this.GameLogic.DisplayFreeSpinDialog(WinSoFar);
    yield return new WaitForSeconds(3f);
    RaiseComplete();
    yield return null;
  }

  /*******************************************************************************************************************************************/
  /******************************************************************************/
  // For IBonusView
  /******************************************************************************/
  /*******************************************************************************************************************************************/

  public void Reset()
  {
    // TempAssets is set to null here and rebuilt by InitWinnings. Every item returns to full white
    // and active.
    if (this.TempAssets != null)
    {
      this.TempAssets.ForEach(t =>
      {
        Destroy(t);
      });
      this.TempAssets = null;
    }
    foreach (tk2dUIItem item in Items)
    {
      item.GetComponent<tk2dSprite>().color = Color.white;
      item.gameObject.SetActive(true);
    }

    WinningText.text = "Winnings: 0";
    WinningText.Commit();
  }

  private void RaiseComplete()
  {
    if (this.OnComplete != null)
    {
      this.OnComplete();
    }
  }
}
