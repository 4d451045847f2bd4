/*
 * Plays a timed on-screen celebration for a large slot win. FireBigWin first resets eight text
 * sprites to hidden and offscreen. It then builds one HOTween Sequence in which a pair of words
 * slides in from opposite sides, jolts, may swap to a higher tier word, and fades out near the end
 * of the given duration. Callbacks inside the sequence spawn an explosion prefab and raise
 * OnShakeScreen, while voice lines, credit-roll music and an analytics event start as the sequence
 * is built. The sequence is kept in a field so CancelBigWin can kill it and hide every sprite.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Holoville.HOTween;

public class BigWin : MonoBehaviour
{
    /// <summary>
    /// The eight word sprites, each faded by tweening its color alpha to 0. Left-entering words
    /// (Big, Epic, Mega, Five, Double) are parked at x = -700 and right-entering ones (Win,
    /// OfAKind, Diamonds) at 700.
    /// </summary>
    public tk2dSprite Big;
    public tk2dSprite Epic;
    public tk2dSprite Mega;
    public tk2dSprite Win;
    public tk2dSprite Five;
    public tk2dSprite OfAKind;
    public tk2dSprite Double;
    public tk2dSprite Diamonds;

    /// <summary>
    /// Prefab spawned at each landing, at world x 0 and the landed word's height. The instances are
    /// not tracked here, so CancelBigWin leaves them alone.
    /// </summary>
    public GameObject BigWinExplosion;

    /// <summary>
    /// Sequence built by the latest FireBigWin call. It is null until the first call, which is why
    /// CancelBigWin checks it before killing.
    /// </summary>
    private Sequence animation;

    /// <summary>
    /// Raised through RaiseShake from the landing callbacks, once per word pair that lands: once
    /// for BigWin, FiveOfAKind and DoubleExp, twice for MegaWin and three times for EpicWin.
    /// </summary>
    public event Action OnShakeScreen;
    /// <summary>
    /// Raised only for MegaWin and EpicWin, with the value SlotsAudioManager.Play returned for the
    /// credit-roll music.
    /// </summary>
    public event Action<float> OnMusicPlayed;

    /// <summary>
    /// time is the total length of the show in seconds, and every schedule is derived from it and
    /// the two fixed steps below. The final fade starts at time - 0.5 and runs 0.25 s, so for it to
    /// come after the 0.35 s entrance and jolt, time must be at least 0.85. With time = 6 the words
    /// fade from 5.5 to 5.75 and are hidden at 5.75.
    /// </summary>
    public void FireBigWin(float time, BigWinType type)
    {
        // animationTime is the length of each slide or fade. stayTime is each half of the 4-unit
        // jolt after a landing, so a whole jolt takes 0.1 s.
        float animationTime = .25f;
        float stayTime = .05f;

        var cleanupList = new List<tk2dSprite>
        {
            Big, Epic, Mega, Win, Five, OfAKind, Double, Diamonds
        };

        // Undoes leftovers from a previous run: fades leave alpha at 0, so full opacity is
        // restored, and everything starts hidden so only the chosen branch's words appear.
        foreach (var item in cleanupList)
        {
            item.color = new Color(1, 1, 1, 1);
            item.gameObject.SetActive(false);
        }

        // Only x changes; y and z keep the scene layout. Each slide tweens from the current
        // position to a fixed x, so these starting points set the travel, e.g. OfAKind moves from
        // 700 to 82 in 0.25 s.
        OfAKind.gameObject.transform.localPosition = new Vector3(700, OfAKind.gameObject.transform.localPosition.y, OfAKind.gameObject.transform.localPosition.z);
        Five.gameObject.transform.localPosition = new Vector3(-700, Five.gameObject.transform.localPosition.y, Five.gameObject.transform.localPosition.z);

        Big.gameObject.transform.localPosition = new Vector3(-700, Big.gameObject.transform.localPosition.y, Big.gameObject.transform.localPosition.z);
        Epic.gameObject.transform.localPosition = new Vector3(-700, Epic.gameObject.transform.localPosition.y, Epic.gameObject.transform.localPosition.z);
        Mega.gameObject.transform.localPosition = new Vector3(-700, Mega.gameObject.transform.localPosition.y, Mega.gameObject.transform.localPosition.z);
        Win.gameObject.transform.localPosition = new Vector3(700, Win.gameObject.transform.localPosition.y, Win.gameObject.transform.localPosition.z);

        Double.gameObject.transform.localPosition = new Vector3(-700, Double.gameObject.transform.localPosition.y, Double.gameObject.transform.localPosition.z);
        Diamonds.gameObject.transform.localPosition = new Vector3(700, Diamonds.gameObject.transform.localPosition.y, Diamonds.gameObject.transform.localPosition.z);

        // A fresh Sequence per call. Insert places a tween at an absolute time, while
        // AppendCallback fires at the sequence's end as built so far, so the order of the calls
        // below decides when each callback runs.
        animation = new Sequence();

        // FiveOfAKind and DoubleExp share one pattern: two words slide in together, explosion and
        // shake fire on landing, a jolt follows, then both fade out and hide.
        if (type == BigWinType.FiveOfAKind)
        {
            // Voice clip names are handed to the audio manager as a set, with the same 1 and 0
            // arguments used for every voice call here.
            SlotsAudioManager.Instance.PlayFromSet(new List<string>()
                {
                    "AdventureSlots_VO_Tracy_5OfAKind_01",
                    "AdventureSlots_VO_Tracy_5OfAKind_02"
                },
                1f,
                0f);

            OfAKind.gameObject.SetActive(true);
            Five.gameObject.SetActive(true);

            animation.Insert(0, HOTween.To(OfAKind.gameObject.transform, animationTime, new TweenParms().Prop("localPosition", new Vector3(82, OfAKind.gameObject.transform.localPosition.y, OfAKind.gameObject.transform.localPosition.z)).Ease(EaseType.Linear)));
            animation.Insert(0, HOTween.To(Five.gameObject.transform, animationTime, new TweenParms().Prop("localPosition", new Vector3(-78, Five.gameObject.transform.localPosition.y, Five.gameObject.transform.localPosition.z)).Ease(EaseType.Linear)));
            // Appended while the sequence ends at 0.25 s, so it fires exactly as both words land.
            animation.AppendCallback(delegate
            {
                Instantiate(BigWinExplosion, new Vector3(0, Five.gameObject.transform.position.y, transform.position.z), Quaternion.identity);
                RaiseShake();
            });
            // The jolt: OfAKind and Five each move 4 units further outward (82 to 86, -78 to -82)
            // over 0.05 s, then back over the next 0.05 s, ending at 0.35 s.
            animation.Insert(animationTime, HOTween.To(OfAKind.gameObject.transform, stayTime, new TweenParms().Prop("localPosition", new Vector3(86, OfAKind.gameObject.transform.localPosition.y, OfAKind.gameObject.transform.localPosition.z)).Ease(EaseType.Linear)));
            animation.Insert(animationTime, HOTween.To(Five.gameObject.transform, stayTime, new TweenParms().Prop("localPosition", new Vector3(-82, Five.gameObject.transform.localPosition.y, Five.gameObject.transform.localPosition.z)).Ease(EaseType.Linear)));
            animation.Insert(animationTime + stayTime, HOTween.To(OfAKind.gameObject.transform, stayTime, new TweenParms().Prop("localPosition", new Vector3(82, OfAKind.gameObject.transform.localPosition.y, OfAKind.gameObject.transform.localPosition.z)).Ease(EaseType.Linear)));
            animation.Insert(animationTime + stayTime, HOTween.To(Five.gameObject.transform, stayTime, new TweenParms().Prop("localPosition", new Vector3(-78, Five.gameObject.transform.localPosition.y, Five.gameObject.transform.localPosition.z)).Ease(EaseType.Linear)));

            // Fade starts 0.5 s before the end; with time = 4 it runs from 3.5 to 3.75.
            animation.Insert(time - (animationTime * 2), HOTween.To(OfAKind, animationTime, "color", new Color(1, 1, 1, 0)));
            animation.Insert(time - (animationTime * 2), HOTween.To(Five, animationTime, "color", new Color(1, 1, 1, 0)));

            // Appended after the fades, so it runs when they finish at time - 0.25 and hides the
            // now transparent words.
            animation.AppendCallback(delegate
            {
                OfAKind.gameObject.SetActive(false);
                Five.gameObject.SetActive(false);
            });
        }
        else if (type == BigWinType.DoubleExp)
        {
            // DoubleExp plays no voice line here and records no stats event in the switch below.
            Diamonds.gameObject.SetActive(true);
            Double.gameObject.SetActive(true);

            // Same timing as the FiveOfAKind branch, but Double stops at -108, further left than
            // Five, and jolts to -112.
            animation.Insert(0, HOTween.To(Diamonds.gameObject.transform, animationTime, new TweenParms().Prop("localPosition", new Vector3(82, Diamonds.gameObject.transform.localPosition.y, Diamonds.gameObject.transform.localPosition.z)).Ease(EaseType.Linear)));
            animation.Insert(0, HOTween.To(Double.gameObject.transform, animationTime, new TweenParms().Prop("localPosition", new Vector3(-108, Double.gameObject.transform.localPosition.y, Double.gameObject.transform.localPosition.z)).Ease(EaseType.Linear)));
            animation.AppendCallback(delegate
            {
                Instantiate(BigWinExplosion, new Vector3(0, Double.gameObject.transform.position.y, transform.position.z), Quaternion.identity);
                RaiseShake();
            });
            animation.Insert(animationTime, HOTween.To(Diamonds.gameObject.transform, stayTime, new TweenParms().Prop("localPosition", new Vector3(86, Diamonds.gameObject.transform.localPosition.y, Diamonds.gameObject.transform.localPosition.z)).Ease(EaseType.Linear)));
            animation.Insert(animationTime, HOTween.To(Double.gameObject.transform, stayTime, new TweenParms().Prop("localPosition", new Vector3(-112, Double.gameObject.transform.localPosition.y, Double.gameObject.transform.localPosition.z)).Ease(EaseType.Linear)));
            animation.Insert(animationTime + stayTime, HOTween.To(Diamonds.gameObject.transform, stayTime, new TweenParms().Prop("localPosition", new Vector3(82, Diamonds.gameObject.transform.localPosition.y, Diamonds.gameObject.transform.localPosition.z)).Ease(EaseType.Linear)));
            animation.Insert(animationTime + stayTime, HOTween.To(Double.gameObject.transform, stayTime, new TweenParms().Prop("localPosition", new Vector3(-108, Double.gameObject.transform.localPosition.y, Double.gameObject.transform.localPosition.z)).Ease(EaseType.Linear)));

            animation.Insert(time - (animationTime * 2), HOTween.To(Diamonds, animationTime, "color", new Color(1, 1, 1, 0)));
            animation.Insert(time - (animationTime * 2), HOTween.To(Double, animationTime, "color", new Color(1, 1, 1, 0)));

            animation.AppendCallback(delegate
            {
                Diamonds.gameObject.SetActive(false);
                Double.gameObject.SetActive(false);
            });
        }
        else
        {
            // Every other type lands here. BigWin, MegaWin and EpicWin all begin with Big and Win,
            // and the higher tiers then swap Big for a stronger word.
            SlotsAudioManager.Instance.PlayFromSet(new List<string>() {
                    "AdventureSlots_VO_Tracy_BigWin_01",
                    "AdventureSlots_VO_Tracy_BigWin_02",
                    "AdventureSlots_VO_Tracy_WayToGo_02",
                    "AdventureSlots_VO_Tracy_GreatJob_01"},
                    1f,
                    0f);

            Big.gameObject.SetActive(true);
            Win.gameObject.SetActive(true);

            // Tracks which tier word and which Win sprite remain at the end, so the shared fade
            // below targets them; the tier blocks overwrite endingFadeTier.
            tk2dSprite endingFadeTier = Big;
            tk2dSprite endingFadeWin = Win;

            // Show big, win text
            animation.Insert(0, HOTween.To(Win.gameObject.transform, animationTime, new TweenParms().Prop("localPosition", new Vector3(65, Win.gameObject.transform.localPosition.y, Win.gameObject.transform.localPosition.z)).Ease(EaseType.Linear)));
            animation.Insert(0, HOTween.To(Big.gameObject.transform, animationTime, new TweenParms().Prop("localPosition", new Vector3(-52, Big.gameObject.transform.localPosition.y, Big.gameObject.transform.localPosition.z)).Ease(EaseType.Linear)));

            // Fires at 0.25 s, the end of the sequence so far, when Big and Win land.
            animation.AppendCallback(delegate
            {
                Instantiate(BigWinExplosion, new Vector3(0, Big.gameObject.transform.position.y, transform.position.z), Quaternion.identity);
                RaiseShake();
            });

            // Stay for '.05'
            animation.Insert(animationTime, HOTween.To(Win.gameObject.transform, stayTime, new TweenParms().Prop("localPosition", new Vector3(69, Win.gameObject.transform.localPosition.y, Win.gameObject.transform.localPosition.z)).Ease(EaseType.Linear)));
            animation.Insert(animationTime, HOTween.To(Big.gameObject.transform, stayTime, new TweenParms().Prop("localPosition", new Vector3(-56, Big.gameObject.transform.localPosition.y, Big.gameObject.transform.localPosition.z)).Ease(EaseType.Linear)));
            animation.Insert(animationTime + stayTime, HOTween.To(Win.gameObject.transform, stayTime, new TweenParms().Prop("localPosition", new Vector3(65, Win.gameObject.transform.localPosition.y, Win.gameObject.transform.localPosition.z)).Ease(EaseType.Linear)));
            animation.Insert(animationTime + stayTime, HOTween.To(Big.gameObject.transform, stayTime, new TweenParms().Prop("localPosition", new Vector3(-52, Big.gameObject.transform.localPosition.y, Big.gameObject.transform.localPosition.z)).Ease(EaseType.Linear)));

            // Save last for max time
            if (type == BigWinType.MegaWin || type == BigWinType.EpicWin)
            {
                AudioClip creditRollMusic;

                // The current theme picks the credit-roll loop. Resources.Load returns null when
                // no asset exists at the path, and the as cast gives null for an asset that is not
                // an AudioClip.
                if (UserManager.Instance.CurrentTheme == "FarEast")
                {
                    creditRollMusic = Resources.Load("Audio/FarEast/AdventureSlots_FarEast_CreditRoll_MusicLoop") as AudioClip;
                }
                else
                {
                    creditRollMusic = Resources.Load("Audio/AdventureSlots_CreditRoll_MusicLoop") as AudioClip;
                }

                // The last argument is time - 1, one second less than the show. Whatever Play
                // returns is forwarded to OnMusicPlayed listeners.
                float currentMusicLength = SlotsAudioManager.Instance.Play(creditRollMusic, 1f, 0f, time - 1f);
                if (OnMusicPlayed != null)
                {
                    OnMusicPlayed(currentMusicLength);
                }

                // Time at which Big gives way to Mega. MegaWin switches halfway, while EpicWin
                // switches at one third so Epic can take the second third. With time = 6, MegaWin
                // switches at 2.5 and EpicWin at 1.5.
                float timeOfMegaWinSwitch = 0;

                if (type == BigWinType.MegaWin)
                {
                    timeOfMegaWinSwitch = (time / 2) - (animationTime * 2);
                }
                else
                {
                    timeOfMegaWinSwitch = (time / 3) - (animationTime * 2);
                }
                // Mega is activated as its slide from -700 starts, and the voice set plays at the
                // same moment.
                animation.InsertCallback(timeOfMegaWinSwitch, delegate
                {
                    Mega.gameObject.SetActive(true);
                    SlotsAudioManager.Instance.PlayFromSet(new List<string>
                        {
                            "AdventureSlots_VO_Tracy_ThatsIncredible_01",
                            "AdventureSlots_VO_Tracy_ThatsAmazing_03"
                        },
                        1f,
                        0f);
                });

                // Big fades over the same 0.25 s that Mega slides in, and is hidden once that fade
                // ends.
                animation.Insert(timeOfMegaWinSwitch, HOTween.To(Big, animationTime, "color", new Color(1, 1, 1, 0)));
                animation.InsertCallback(timeOfMegaWinSwitch + animationTime, delegate
                {
                    Big.gameObject.SetActive(false);
                });

                // Win shifts right to 92 to make room for the longer word. It starts 0.125 s late,
                // so it ends 0.125 s after Mega lands.
                animation.Insert(timeOfMegaWinSwitch + (animationTime / 2), HOTween.To(Win.gameObject.transform, animationTime, new TweenParms().Prop("localPosition", new Vector3(92, Win.gameObject.transform.localPosition.y, Win.gameObject.transform.localPosition.z)).Ease(EaseType.Linear)));
                animation.Insert(timeOfMegaWinSwitch, HOTween.To(Mega.gameObject.transform, animationTime, new TweenParms().Prop("localPosition", new Vector3(-70, Mega.gameObject.transform.localPosition.y, Mega.gameObject.transform.localPosition.z)).Ease(EaseType.Linear)));

                // Appended while the sequence ends at switch + 0.375, the end of Win's delayed
                // slide; with time = 6 and MegaWin this is 2.875 s.
                animation.AppendCallback(delegate
                {
                    Instantiate(BigWinExplosion, new Vector3(0, Mega.gameObject.transform.position.y, transform.position.z), Quaternion.identity);
                    RaiseShake();
                });
                // Stay for '.05'
                animation.Insert(timeOfMegaWinSwitch + animationTime, HOTween.To(Win.gameObject.transform, stayTime, new TweenParms().Prop("localPosition", new Vector3(96, Win.gameObject.transform.localPosition.y, Win.gameObject.transform.localPosition.z)).Ease(EaseType.Linear)));
                // Mega jolts from -70 to -74 and back between switch + 0.25 and switch + 0.35,
                // matching the entrance jolt.
                animation.Insert(timeOfMegaWinSwitch + animationTime, HOTween.To(Mega.gameObject.transform, stayTime, new TweenParms().Prop("localPosition", new Vector3(-74, Mega.gameObject.transform.localPosition.y, Mega.gameObject.transform.localPosition.z)).Ease(EaseType.Linear)));
                animation.Insert(timeOfMegaWinSwitch + animationTime + stayTime, HOTween.To(Win.gameObject.transform, stayTime, new TweenParms().Prop("localPosition", new Vector3(92, Win.gameObject.transform.localPosition.y, Win.gameObject.transform.localPosition.z)).Ease(EaseType.Linear)));
                animation.Insert(timeOfMegaWinSwitch + animationTime + stayTime, HOTween.To(Mega.gameObject.transform, stayTime, new TweenParms().Prop("localPosition", new Vector3(-70, Mega.gameObject.transform.localPosition.y, Mega.gameObject.transform.localPosition.z)).Ease(EaseType.Linear)));

                // Mega becomes the word to fade at the end, unless EpicWin overwrites it below.
                endingFadeTier = Mega;
            }

            // EpicWin runs after the Mega block above, so Big first becomes Mega, then Mega
            // becomes Epic.
            if (type == BigWinType.EpicWin)
            {
                // Two thirds through minus 0.5 s. With time = 6 this is 3.5, two seconds after the
                // Mega switch at 1.5.
                float timeOfEpicWinSwitch = (time / 3) * 2 - (animationTime * 2);
                animation.InsertCallback(timeOfEpicWinSwitch, delegate
                {
                    Epic.gameObject.SetActive(true);
                    SlotsAudioManager.Instance.PlayFromSet(new List<string>
                        {
                            "AdventureSlots_VO_Tracy_Unbelievable_01"
                        }, 1, 0);
                });

                // Mega fades and hides the same way Big did at the earlier switch.
                animation.Insert(timeOfEpicWinSwitch, HOTween.To(Mega, animationTime, "color", new Color(1, 1, 1, 0)));
                animation.InsertCallback(timeOfEpicWinSwitch + animationTime, delegate
                {
                    Mega.gameObject.SetActive(false);
                });

                // Win is already at 92 from the Mega switch, so this tween targets the same x.
                animation.Insert(timeOfEpicWinSwitch + (animationTime / 2), HOTween.To(Win.gameObject.transform, animationTime, new TweenParms().Prop("localPosition", new Vector3(92, Win.gameObject.transform.localPosition.y, Win.gameObject.transform.localPosition.z)).Ease(EaseType.Linear)));
                animation.Insert(timeOfEpicWinSwitch, HOTween.To(Epic.gameObject.transform, animationTime, new TweenParms().Prop("localPosition", new Vector3(-75, Epic.gameObject.transform.localPosition.y, Epic.gameObject.transform.localPosition.z)).Ease(EaseType.Linear)));

                // Fires at the current end, timeOfEpicWinSwitch + 0.375, after Win's delayed
                // slide.
                animation.AppendCallback(delegate
                {
                    Instantiate(BigWinExplosion, new Vector3(0, Epic.gameObject.transform.position.y, transform.position.z), Quaternion.identity);
                    RaiseShake();
                });
                // Stay for '.05'
                animation.Insert(timeOfEpicWinSwitch + animationTime, HOTween.To(Win.gameObject.transform, stayTime, new TweenParms().Prop("localPosition", new Vector3(96, Win.gameObject.transform.localPosition.y, Win.gameObject.transform.localPosition.z)).Ease(EaseType.Linear)));
                animation.Insert(timeOfEpicWinSwitch + animationTime, HOTween.To(Epic.gameObject.transform, stayTime, new TweenParms().Prop("localPosition", new Vector3(-79, Epic.gameObject.transform.localPosition.y, Epic.gameObject.transform.localPosition.z)).Ease(EaseType.Linear)));
                animation.Insert(timeOfEpicWinSwitch + animationTime + stayTime, HOTween.To(Win.gameObject.transform, stayTime, new TweenParms().Prop("localPosition", new Vector3(92, Win.gameObject.transform.localPosition.y, Win.gameObject.transform.localPosition.z)).Ease(EaseType.Linear)));
                animation.Insert(timeOfEpicWinSwitch + animationTime + stayTime, HOTween.To(Epic.gameObject.transform, stayTime, new TweenParms().Prop("localPosition", new Vector3(-75, Epic.gameObject.transform.localPosition.y, Epic.gameObject.transform.localPosition.z)).Ease(EaseType.Linear)));

                endingFadeTier = Epic;
            }

            // Shutdown all animations
            animation.Insert(time - (animationTime * 2), HOTween.To(endingFadeTier, animationTime, "color", new Color(1, 1, 1, 0)));
            // endingFadeTier is Big, Mega or Epic depending on which tier blocks ran. Both words
            // fade from time - 0.5, and the callback below hides them when the sequence ends.
            animation.Insert(time - (animationTime * 2), HOTween.To(endingFadeWin, animationTime, "color", new Color(1, 1, 1, 0)));

            animation.AppendCallback(delegate
            {
                endingFadeTier.gameObject.SetActive(false);
                endingFadeWin.gameObject.SetActive(false);
            });
        }

        // Starts the full schedule; FireBigWin returns right away while the sequence plays on.
        animation.Play();

        // Records one analytics event per tier. DoubleExp, and any value without a case, records
        // nothing.
        switch (type)
        {
            case BigWinType.FiveOfAKind:
            {
                StatsManager.Instance.QuickEvent("Machine_5ofAKind", false);
                break;
            }

            case BigWinType.BigWin:
            {
                StatsManager.Instance.QuickEvent("Machine_BigWin", false);
                break;
            }

            case BigWinType.MegaWin:
            {
                StatsManager.Instance.QuickEvent("Machine_MegaWin", false);
                break;
            }

            case BigWinType.EpicWin:
            {
                StatsManager.Instance.QuickEvent("Machine_EpicWin", false);
                break;
            }
        }
    }

    /// <summary>
    /// Public so other code can trigger the same shake. Does nothing when no handler is subscribed.
    /// </summary>
    public void RaiseShake()
    {
        if (OnShakeScreen != null)
        {
            OnShakeScreen();
        }
    }

    /// <summary>
    /// Stops the show at any point. Killing the sequence halts its remaining tweens and callbacks,
    /// so no later explosion, shake or hide runs. Sprites are made opaque and hidden, but positions
    /// stay where the tweens stopped; the next FireBigWin moves them back offscreen. Music, voice
    /// lines and spawned explosions are not touched here.
    /// </summary>
    public void CancelBigWin()
    {
        if (animation != null)
        {
            animation.Kill();
        }

        var cleanupList = new List<tk2dSprite>
        {
            Big, Epic, Mega, Win, Five, OfAKind, Double, Diamonds
        };

        foreach (var item in cleanupList)
        {
            item.color = new Color(1, 1, 1, 1);
            item.gameObject.SetActive(false);
        }
    }
}
