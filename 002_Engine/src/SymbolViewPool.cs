using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Persistent pool of reel symbol views, and the value the Exp symbol shows. Views handed back are
/// kept inactive under the pool's own object, which survives scene loads; views in use live under
/// their reel and are destroyed with it.
/// </summary>
public class SymbolViewPool : MonoBehaviour
{
	private static SymbolViewPool instance;

	/// <summary>
	/// Reuses a scene instance if one exists, otherwise creates a GameObject to host the component.
	/// </summary>
	public static SymbolViewPool Instance { get { if (instance == null) { instance = FindObjectOfType(typeof(SymbolViewPool)) as SymbolViewPool; if (instance == null) { instance = new GameObject("SymbolViewPool").AddComponent<SymbolViewPool>(); } } return instance; } }

	private List<SymbolView> available = new List<SymbolView>();
	// Every view made by the pool, so a new Exp value reaches the ones on screen.
	private List<SymbolView> views = new List<SymbolView>();

	private double expValue;
	public double ExpValue
	{
		get { return expValue; }
	}

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// Sets the experience the Exp symbol pays at the current bet and updates every Exp symbol shown.
	/// </summary>
	public void ChangeExpValue(double value)
	{
		expValue = value;
		views.RemoveAll(v => v.Destroyed);
		foreach (SymbolView view in views)
		{
			view.RefreshValue();
		}
	}

	/// <summary>
	/// Called when a machine scene goes away: the spare views are destroyed, and views that were
	/// destroyed with their reels are forgotten.
	/// </summary>
	public void FlushAvailable()
	{
		foreach (SymbolView view in available)
		{
			if (!view.Destroyed)
			{
				Destroy(view.gameObject);
			}
		}
		available.Clear();
		views.RemoveAll(v => v.Destroyed);
	}

	/// <summary>
	/// Hands out a view parented to parent at its origin, active and undimmed.
	/// </summary>
	public SymbolView Take(Transform parent)
	{
		SymbolView view = null;
		while (view == null && available.Count > 0)
		{
			view = available[available.Count - 1];
			available.RemoveAt(available.Count - 1);
			if (view.Destroyed)
			{
				view = null;
			}
		}
		if (view == null)
		{
			view = new GameObject("Symbol").AddComponent<SymbolView>();
			views.Add(view);
		}

		view.transform.parent = parent;
		view.transform.localPosition = Vector3.zero;
		view.transform.localRotation = Quaternion.identity;
		view.gameObject.SetActive(true);
		return view;
	}

	public void Return(SymbolView view)
	{
		view.Clear();
		view.transform.parent = transform;
		view.gameObject.SetActive(false);
		available.Add(view);
	}
}
