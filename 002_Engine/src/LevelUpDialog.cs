/*
 * Shows the level-up popup for a new level. DisplayLevelUp activates the dialog, picks a reward
 * picture and message from the level's DialogType, spells the level number with up to three digit
 * sprites, and starts the entrance tweens and a sting sound. OK fires the after_level_up ad hook
 * and OnComplete, then hides the dialog. The go-to-machine button appears only for a NewMachine
 * level that has a matching bundle; it hides the dialog and raises OnGotoNewMachine.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LevelUpDialog : MonoBehaviour
{
    public tk2dSprite RewardImage;
    public tk2dTextMesh RewardText;
    public tk2dSprite LevelHundreds;
    public tk2dSprite LevelTens;
    public tk2dSprite LevelOnes;
    public tk2dUIItem OKButton;
    public tk2dUIItem GotoMachineButton;
    public tk2dSprite FlairTL;
    public tk2dSprite FlairTR;
    public tk2dSprite FlairBL;
    public tk2dSprite FlairBR;

    public event EventHandler OnComplete;

    public event EventHandler OnGotoMap;

    public event Action OnGotoNewMachine;

    void Start()
    {
        OKButton.OnClick += OKButton_OnClick;
        GotoMachineButton.OnClick += GotoMachineButton_OnClick;
    }

    void GotoMachineButton_OnClick()
    {
        gameObject.SetActive(false);
        if (OnGotoNewMachine != null) OnGotoNewMachine();
    }

    void OKButton_OnClick()
    {
		// Call the ad hook
		AdManager.Instance.TriggerAdHook("after_level_up");
		
        if (OnComplete != null) OnComplete(this, EventArgs.Empty);
        gameObject.SetActive(false);
    }

    public void DisplayLevelUp(Engine.Level newLevel)
    {

        this.gameObject.SetActive(true);
        // The layout is reset on every display, with the machine button hidden and OK back at its
        // single-button x, because an earlier NewMachine display may have moved it.
        this.GotoMachineButton.gameObject.SetActive(false);
        var tmpPos = this.OKButton.transform.localPosition;
        tmpPos.x = -4.153309f;
        this.OKButton.transform.localPosition = tmpPos;
        // The switch has no default case, so an unlisted DialogType keeps the image and text from
        // the previous display.
        switch (newLevel.DialogType)
        {
			case "Credits":
				RewardImage.SetSprite("levelup_imageCredits");
				RewardText.text = "You have received\r\n" + newLevel.CreditGrant + " Credits!";
				break;
			case "Bet":
				RewardImage.SetSprite("levelup_imageMaxbet");
				RewardText.text = "Your Maximum bet\r\namount has increased!";
				break;
			case "XP":
				RewardImage.SetSprite("levelup_imageDiamond");
				RewardText.text = "Your bets will now\r\nyield more diamonds!";
				break;
			case "DailyBonus":
				RewardImage.SetSprite("levelup_imageCredits");
				RewardText.text = "Your Daily Bonus\r\nis now " + newLevel.DailyBonus + " Credits!";
				break;
			case "NewMachine":
				RewardImage.SetSprite("levelup_imageNewmachine");
				RewardText.text = "You have unlocked\r\na new slot machine!";
                {
                    // The machine button appears only when a bundle exists for this level, and OK
                    // then moves left to sit beside it.
                    if (UserManager.Instance.User.LastBundleConfig.Bundles.Find(b => b.Level == newLevel.LevelNum) != null)
                    {
                        this.GotoMachineButton.gameObject.SetActive(true);
                        tmpPos.x = -130.859f;
                        this.OKButton.transform.localPosition = tmpPos;
                    }
                }
				break;
        }
        RewardText.Commit();

        // Digits fill from LevelHundreds rightward: level 7 uses one sprite, level 42 sets
        // LevelHundreds to 4 and LevelTens to 2, and level 123 shows 1, 2 and 3 across all three.
        if (newLevel.LevelNum < 10)
        {
            LevelHundreds.SetSprite("text_" + newLevel.LevelNum);
            LevelHundreds.gameObject.SetActive(true);
            LevelTens.gameObject.SetActive(false);
            LevelOnes.gameObject.SetActive(false);
        }
        else if (newLevel.LevelNum < 100)
        {
            var hundreds = newLevel.LevelNum / 10;
            LevelHundreds.SetSprite("text_" + hundreds);
            var ones = newLevel.LevelNum % 10;
            LevelTens.SetSprite("text_" + ones);
            LevelHundreds.gameObject.SetActive(true);
            LevelTens.gameObject.SetActive(true);
            LevelOnes.gameObject.SetActive(false);
        }
        else
        {
            var hundreds = newLevel.LevelNum / 100;
            LevelHundreds.SetSprite("text_" + hundreds);
            var tens = (newLevel.LevelNum % 100) / 10;
            LevelTens.SetSprite("text_" + tens);
            var ones = newLevel.LevelNum % 10;
            LevelOnes.SetSprite("text_" + ones);
            LevelHundreds.gameObject.SetActive(true);
            LevelTens.gameObject.SetActive(true);
            LevelOnes.gameObject.SetActive(true);
        }

        // HOTween.From animates from the given values to the current ones, so each flair slides in
        // from these offsets; the bottom pair starts 0.2 seconds after the top pair.
        Holoville.HOTween.HOTween.From(FlairTL.transform, 0.5f, new Holoville.HOTween.TweenParms()
                                                                    .Prop("localPosition", new Vector3(-91.54235f, 12.71515f, 7.016357f))
                                                                    .Delay(0.7f));
        Holoville.HOTween.HOTween.From(FlairBL.transform, 0.5f, new Holoville.HOTween.TweenParms()
                                                                    .Prop("localPosition", new Vector3(-133.8969f, -21.07611f, 3.7f))
                                                                    .Delay(0.9f));
        Holoville.HOTween.HOTween.From(FlairTR.transform, 0.5f, new Holoville.HOTween.TweenParms()
                                                                    .Prop("localPosition", new Vector3(88.20316f, 12.71515f, 7.016357f))
                                                                    .Delay(0.7f));
        Holoville.HOTween.HOTween.From(FlairBR.transform, 0.5f, new Holoville.HOTween.TweenParms()
                                                                    .Prop("localPosition", new Vector3(136.4521f, -21.07611f, 3.7f))
                                                                    .Delay(0.9f));
        Holoville.HOTween.HOTween.From(RewardImage.transform, 0.5f, new Holoville.HOTween.TweenParms()
                                                                    .Prop("localScale", new Vector3(0.3f, 0.3f, 0.3f))
                                                                    .Delay(0.5f)
                                                                    .Ease(Holoville.HOTween.EaseType.EaseOutBack));
        // The whole dialog grows from 0.3 scale over one second, while the reward image pops in
        // after half a second.
        Holoville.HOTween.HOTween.From(this.transform, 1f, new Holoville.HOTween.TweenParms()
                                                                    .Prop("localScale", new Vector3(0.3f, 0.3f, 0.3f))
                                                                    .Ease(Holoville.HOTween.EaseType.EaseOutBack));
        SlotsAudioManager.Instance.Play(Resources.Load("Audio/AdventureSlots_Sting_LevelUp") as AudioClip, 1.0f, 0.0f, -1.0f);
    }
}
