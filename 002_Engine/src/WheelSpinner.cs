/*
 * Builds and spins a wheel of eighteen number labels, 1 to 9 twice, that the player drags and
 * flings. Start lays out the labels every 20 degrees, starts a looping tween on SpinDoinker and
 * shifts the container for the screen aspect ratio. While DragModeEnabled, Update turns pointer
 * drags into rotation through RollReel and, on release, passes the averaged drag speed to
 * DragSpin. SetDestination must run first so DragSpin has a stopping angle and UpdateValues has
 * GoodValues. A strong fling tweens CurRotation to that angle and fires OnSpinComplete; a weak one
 * springs back and re-enables dragging.
 */
using System.Collections.Generic;
using System;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using UnityEngine;

public class WheelSpinner : MonoBehaviour
{
	public tk2dTextMesh NumberPrefab;
	public GameObject SpinDoinker;
	public GameObject WheelContainer;
	
	private List<tk2dTextMesh> Numbers;
	
	public bool DragModeEnabled;
	
	private bool dragging;
	private Vector3 lastWorldTouch;
	private float dragDelta;
	private List<float> dragVelocity = new List<float>();
	
	public Action OnSpinComplete;

	private int DestinationNumber;
	private List<int> GoodValues;
	private float SpinEndDecel;
	private float SpinVelocity;
	private float Destination;

	// Use this for initialization
	void Start ()
	{		
		Numbers = new List<tk2dTextMesh>();
		
		// Labels sit on a circle of radius 630 local units (35 * 18).
		float textUnitRadius = 35 * 18;
		
		for (int i = 0; i < 18; i++)
		{
			float numAngle = (i * 20);
			float radAngle = (numAngle / 180) * Mathf.PI;

			tk2dTextMesh number = Instantiate(NumberPrefab, Vector3.zero, Quaternion.identity) as tk2dTextMesh;
			number.transform.parent = transform;
			number.transform.localPosition = new Vector3(Mathf.Cos(radAngle) * textUnitRadius, Mathf.Sin(radAngle) * textUnitRadius, -.1f);
			number.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, numAngle));
			// Index i shows (i % 9) + 1 at i * 20 degrees, so each number appears twice, 180
			// degrees apart; for example, indices 1 and 10 both show 2, at 20 and 200 degrees.
			number.text = ((i % 9) + 1).ToString();
			number.Commit();
			
			Numbers.Add(number);
		}
		
		// The true flag makes this a relative tween, moving SpinDoinker 50 units along x and back,
		// looping forever.
		Tweener tween = HOTween.To(SpinDoinker.transform, .5f, new TweenParms().Prop("localPosition", new Vector3 (50, 0, 0), true).Loops(-1));
		tween.loopType = LoopType.Yoyo;
		
		SpinDoinker.SetActive(false);

        // x is scaled by the aspect ratio relative to 4:3. At 16:9 (about 1.778), x becomes -1088
        // * 1.778 / 1.333, about -1451.
        float screenRatio = (float)Screen.width / (float)Screen.height;
        const float origRatio = (4.0f / 3.0f);

        Vector3 pos = WheelContainer.transform.position;
        pos.x = -1088f * screenRatio / origRatio;
        WheelContainer.transform.position = pos;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (DragModeEnabled && SpinVelocity == 0f)
		{
			bool releaseMouse = false;
			bool pressMouse = false;
			Vector2 touchPosition = Vector2.zero;
			
			if (Input.touches.Length > 0)
			{
				Touch touch = Input.touches[0];
				releaseMouse = (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled);
				pressMouse = (touch.phase == TouchPhase.Began);
				touchPosition = touch.position;
			}
			
			// While the mouse button is held, its press state and position replace the touch
			// values.
			if (Input.GetMouseButton(0))
			{
				pressMouse = Input.GetMouseButtonDown(0);
				touchPosition = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
			}
			
			releaseMouse = Input.GetMouseButtonUp(0);
			
			if (pressMouse)
			{
				Ray ray = tk2dCamera.Instance.camera.ScreenPointToRay(touchPosition);
				RaycastHit hit;
				if (!Physics.Raycast(ray, out hit, float.PositiveInfinity))
				{
					return;
				}
				
				// Only hits on layer 8 start a drag.
				if (hit.collider.gameObject.layer != 8)
				{
					return;
				}
				
				lastWorldTouch = hit.point;
				dragging = true;
				dragDelta = 0;
				
				// Grabbing the wheel during a spring-back kills the tweens targeting this
				// component, so the drag takes over from the elastic return.
				if (Recovering)
				{
					Recovering = false;
					HOTween.Kill(this);
				}
			}
				
			if (releaseMouse)
			{
				if (!dragging)
				{
					return;
				}
				
				dragging = false;
				
				float velocity = 0f;
				
				foreach (float v in dragVelocity)
				{
					velocity += v;
				}
				
				// Averages up to ten samples, measured in collider heights per second. It then
				// scales by -180 to get degrees per second in the same direction as RollReel, so
				// an average of -2 gives 360.
				velocity /= dragVelocity.Count;
				velocity *= -180;
				
				// Speeds under 5 become -301, just past DragSpin's 300 threshold, so even a tap
				// commits a spin.
				if (Math.Abs(velocity) < 5f)
				{
					velocity = -301;
				}
				
				DragSpin(velocity);
				dragVelocity.Clear();
			}
			
			if (dragging)
			{
				Ray ray = tk2dCamera.Instance.camera.ScreenPointToRay(touchPosition);
				RaycastHit hit;
				if (!Physics.Raycast(ray, out hit, float.PositiveInfinity))
				{
					return;
				}
				
				// One full collider height of pointer movement turns into 180 degrees in RollReel.
				float amount = -(lastWorldTouch - hit.point).y / collider.bounds.size.y;
				
				dragVelocity.Add((lastWorldTouch - hit.point).y / collider.bounds.size.y / Time.deltaTime);
				
				// Keeps only the ten most recent samples, so the release speed reflects the end of
				// the drag.
				if (dragVelocity.Count > 10)
				{
					dragVelocity.RemoveAt(0);
				}
				
				RollReel(amount);
				
				ray = tk2dCamera.Instance.camera.ScreenPointToRay(touchPosition);
				if (!Physics.Raycast(ray, out hit, float.PositiveInfinity))
				{
					return;
				}
				
				lastWorldTouch = hit.point;
			}
		}
	}
	
	/// <summary>
	/// Target 1 to 9 maps to (target - 1) * -20 degrees. For example, 4 gives -60, which brings
	/// label index 3 (value 4, at 60 degrees) to the wheel's zero angle.
	/// </summary>
	public void SetDestination(int target, List<int> good)
	{
		Destination = ((target - 1) * -20);
		DestinationNumber = target;
		GoodValues = good;
	}
	
	public void Reset()
	{
		foreach (tk2dTextMesh text in Numbers)
		{
			text.color = Color.white;
			text.Commit();
		}
	}
	
	/// <summary>
	/// Colours both copies of each number, indices i and i + 9, with the good colour if GoodValues
	/// contains it and the other colour otherwise.
	/// </summary>
	public void UpdateValues()
	{
		for (int i = 0; i < 9; i++)
		{
			Color color;
			bool good = GoodValues.Contains(i + 1);
			
			if (good)
			{
				color = new Color(118 / 255f, 180 / 255f, 106 / 255f);
			}
			else
			{
				color = new Color(231 / 255f, 81 / 255f, 22 / 255f);
			}
			
			Numbers[i].color = color;
			Numbers[i].Commit();
			
			Numbers[i + 9].color = color;
			Numbers[i + 9].Commit();
		}
	}
	
	/// <summary>
	/// The angle a weak fling springs back to. It starts at 0 and takes each committed Destination.
	/// </summary>
	float lastRotation;
	
	/// <summary>
	/// Steps Destination by 180 degrees, which shows the same number, until it lies ahead of
	/// CurRotation in the fling direction. It then clamps velocity to ±450 and adds floor(velocity
	/// / 90) half-turns. Example: CurRotation 0, Destination -60, velocity 360 gives 120, then 120
	/// + 4 * 180 = 840.
	/// </summary>
	public void DragSpin(float velocity)
	{
		float delta;
		if (velocity > 0)
		{
			while (Destination < CurRotation)
			{
				Destination += 180;
			}

			delta = Destination - CurRotation;
			if (velocity > 450)
			{
				velocity = 450;
			}
		}
		else
		{
			while (Destination > CurRotation)
			{
				Destination -= 180;
			}

			delta = Destination - CurRotation;
			if (velocity < -450)
			{
				velocity = -450;
			}
		}
		
		Destination = Mathf.Floor(velocity / 90) * 180 + Destination;
		// Dragging turns off here and comes back only on the spring-back path.
		DragModeEnabled = false;
		
		if (Mathf.Abs(velocity) > 300f)
		{
			SpinDoinker.SetActive(false);

			lastRotation = Destination;

			// A committed spin lasts |velocity| / 90 seconds, so 3.3 to 5 s. The loop sound starts
			// fading at spinTime - 2 and is silent by the end of the spin.
			float spinTime = Mathf.Abs(velocity / 90);
			AudioSource spinSource = SlotsAudioManager.Instance.Loop(Resources.Load("Audio/StoneSpin") as AudioClip, 2, 0, spinTime);
			
			UpdateValues();

			// The fade is skipped when Loop returns null or sound is muted.
			if ((spinSource != null) && !UserManager.Instance.User.MuteSound)
			{
				HOTween.To(spinSource, 2, new TweenParms().Prop("volume", 0f).Ease(EaseType.EaseOutCubic).Delay(spinTime - 2));
			}
			
			HOTween.To(this, spinTime, new TweenParms().Prop("CurRotation", Destination).Ease(EaseType.EaseOutCubic).OnComplete(() => {
				if (OnSpinComplete != null)
				{
					OnSpinComplete.Invoke();
				}
			}));
		}
		else
		{
			// Recovering marks the elastic return so that a new press can cancel it.
			Recovering = true;
			DragModeEnabled = true;
			HOTween.To(this, 3, new TweenParms().Prop("CurRotation", lastRotation).Ease(EaseType.EaseOutElastic).OnComplete(() => {
				Recovering = false;
			}));
		}
	}
	
	float curRotation;
	/// <summary>
	/// The setter applies the angle to the transform at once, so tweens and RollReel that write
	/// this property rotate the wheel directly.
	/// </summary>
	public float CurRotation
	{
		get { return curRotation; }
		set
		{
			curRotation = value;
			
			transform.localRotation = Quaternion.Euler(new Vector3(0, 0, value));
		}
	}

	bool Recovering = false;

	public void RollReel(float amount)
	{
		CurRotation += amount * 180;
	}
}
