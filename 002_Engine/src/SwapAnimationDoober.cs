using UnityEngine;
using Holoville.HOTween;

/// <summary>
/// The burst shown over a symbol that is swapped for another (hidden wilds). This object is a
/// template: Fire spawns an active copy at a cell, which swells and fades out over Lifetime and then
/// destroys itself. The look (tk2dSprite, particles) is whatever the copy carries.
/// </summary>
public class SwapAnimationDoober : MonoBehaviour
{
	public float Lifetime = 1f;

	public void Fire(Transform parent, Vector3 localPosition)
	{
		SwapAnimationDoober doober = Instantiate(this, Vector3.zero, Quaternion.identity) as SwapAnimationDoober;
		doober.transform.parent = parent;
		doober.transform.localPosition = localPosition;
		doober.transform.localRotation = Quaternion.identity;
		doober.transform.localScale = Vector3.one;
		doober.gameObject.SetActive(true);

		GameObject spawned = doober.gameObject;
		Sequence burst = new Sequence();
		burst.Insert(0f, HOTween.To(doober.transform, Lifetime, new TweenParms().Prop("localScale", new Vector3(1.5f, 1.5f, 1f)).Ease(EaseType.EaseOutQuad)));
		tk2dSprite sprite = doober.GetComponent<tk2dSprite>();
		if (sprite != null)
		{
			sprite.color = Color.white;
			burst.Insert(0f, HOTween.To(sprite, Lifetime, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 0f))));
		}
		burst.AppendCallback(() => {
			Destroy(spawned);
		});
		burst.Play();
	}
}
