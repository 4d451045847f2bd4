/*
 * A card that shows a value and a suit and turns between face up and face down. SetCard sets the
 * label and suit art, and ToggleAssets switches which side's objects are active. FlipTo either
 * turns the card at once or animates the turn, swapping sides halfway through.
 */
using UnityEngine;
using Holoville.HOTween;
using System;

public class PlayingCard : MonoBehaviour {

  public tk2dSprite[] Suits;
  public tk2dTextMesh ValueText;
  public tk2dSprite FrontBG;
  public tk2dSprite BackBG;
  private string Value;
  private CardSuit Suit;

  /// <summary>
  /// Set by FlipTo when it is called, so during an animated flip it already holds the target side.
  /// </summary>
  public bool FaceUp = true;

  public void FlipTo(bool faceup, Action callback, bool instant = false, float speed = 0.5f)
  {
    // The animated flip runs four phases of speed seconds each, 2 s with the default 0.5: pull
    // back 100 units in z, turn edge-on, swap sides while turning to the target angle, then return
    // to the starting z. Suit sprites get a higher sorting order for the whole flip.
    if (!instant)
    {
      float front = this.transform.localPosition.z;
      foreach (tk2dSprite s in this.Suits)
      {
        s.SortingOrder = 1;
      }
      Sequence flipSequence = new Sequence();

      flipSequence.Insert(0f, HOTween.To(this.transform, speed, new TweenParms().Prop("localPosition", new Vector3(this.transform.localPosition.x, this.transform.localPosition.y, front - 100.0f)).Ease(EaseType.EaseInSine)));
      flipSequence.Insert(speed, HOTween.To(this.transform, speed, new TweenParms().Prop("localRotation", Quaternion.Euler(0f,-90f,0f)).Ease(EaseType.EaseInSine)));
      flipSequence.InsertCallback(speed * 2, () =>
      {
        ToggleAssets(faceup);
      });
      flipSequence.Insert(speed * 2, HOTween.To(this.transform, speed, new TweenParms().Prop("localRotation", Quaternion.Euler(0f,faceup ? 0 : -180,0f)).Ease(EaseType.EaseOutSine)));
      flipSequence.Insert(speed * 3, HOTween.To(this.transform, speed, new TweenParms().Prop("localPosition", new Vector3(this.transform.localPosition.x, this.transform.localPosition.y, front)).Ease(EaseType.EaseOutSine)));
      flipSequence.InsertCallback(speed * 4, () =>
      {
        foreach (tk2dSprite s in this.Suits)
        {
          s.SortingOrder = 0;
        }
        callback();
      });
      flipSequence.Play();

      SlotsAudioManager.Instance.Play(Resources.Load("Audio/FarEast/AdventureSlots_FarEast_CardFlip") as AudioClip, 1, 0, -1);
    }
    else
    {
      // Instant flips set the rotation and assets directly and never invoke callback. Here 180
      // gives the same facing as -180 in the animated path.
      this.transform.localRotation = Quaternion.Euler(0f,faceup ? 0 : 180,0f);
      ToggleAssets(faceup);
    }
    this.FaceUp = faceup;
  }

  public void ToggleAssets(bool faceup)
  {
    BackBG.gameObject.SetActive(!faceup);
    FrontBG.gameObject.SetActive(faceup);
    foreach (tk2dSprite sprite in this.Suits)
    {
      sprite.gameObject.SetActive(faceup);
    }
    if (ValueText != null)
    {
      ValueText.gameObject.SetActive(faceup);
    }
  }

  public void SetCard(string value, CardSuit suit)
  {
    this.Value = value;
    this.Suit = suit;
    if (ValueText != null)
    {
      this.ValueText.text = value;
    }
    // The text color depends only on suit: black for clubs and spades, red for hearts and
    // diamonds. It is set inside the sprite loop, so with no suit sprites the color stays as it
    // was.
    foreach (tk2dSprite sprite in this.Suits)
    {
      switch (suit)
      {
        case CardSuit.Club:
          sprite.SetSprite("card_club");
          if (ValueText != null)
          {
            this.ValueText.color = new Color(0, 0, 0, 1);
          }
          break;
        case CardSuit.Spade:
          sprite.SetSprite("card_spade");
          if (ValueText != null)
          {
            this.ValueText.color = new Color(0, 0, 0, 1);
          }
          break;
        case CardSuit.Heart:
          sprite.SetSprite("card_heart");
          if (ValueText != null)
          {
            this.ValueText.color = new Color(0.72f, 0.1f, 0.1f, 1);
          }
          break;
        case CardSuit.Diamond:
          sprite.SetSprite("card_diamond");
          if (ValueText != null)
          {
            this.ValueText.color = new Color(0.72f, 0.1f, 0.1f, 1);
          }
          break;
      }
    }
    if (ValueText != null)
    {
      ValueText.Commit();
    }
  }
}
