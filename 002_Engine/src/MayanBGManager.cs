/*
 * Drives the themed background: it rescales the sprite and moves its children when the aspect
 * ratio changes, and switches music, sprite, shader and children between normal, free-spin, bonus
 * and double-or-nothing modes. Volume goes through MusicVolume so a tween can animate it, and
 * DuckBGAudio lowers it for long waits, then restores it. With ExecuteInEditMode, the per-frame
 * rescale also runs in the editor.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

[ExecuteInEditMode]
public class MayanBGManager : MonoBehaviour {
	
	
	public Vector3 startingScale ;
	public GameObject NightSparkles ;
	public Vector3[] ChildrenPos = null ;

	public AudioSource BonusMusic ;
	public AudioSource FreeSpinMusic ;
	
	public GameObject BonusTransition ;
	public GameObject FreeSpinTransition ;
	
	void Start()
	{
		Rescale() ;
		BonusMusic.gameObject.SetActive(false) ;
		BonusMusic.clip = Resources.Load("Audio/Music/AdventureSlots_TempleMusic_Loop") as AudioClip ;
		FreeSpinMusic.clip = Resources.Load("Audio/Music/AdventureSlots_FreeSpinMusic_Loop") as AudioClip ;
		UpdateSounds() ;
	}
	
	private void UpdateSounds()
	{
		float newvol = 1 ; 
		// Muted users get volume 0 on both sources; otherwise both get 1.
		if( UserManager.Instance.User.MuteMusic ) 
		{
			newvol = 0 ;
		}
		BonusMusic.volume = newvol ;
		FreeSpinMusic.volume = newvol ;
	}
	
	/// <summary>
	/// Starts at -1, which no real width/height ratio equals, so the first Rescale always applies.
	/// </summary>
	private float curRatio = -1 ;
	void Update()
	{
		Rescale() ;
	}
	
	private void Rescale()
	{
		float ratio =  ((float)Screen.width)/((float)Screen.height) ;
		if( ratio != curRatio )
		{
			curRatio = ratio ;
			var idealRatio = (4.0f/3.0f) ;
			Vector3 scale = new Vector3( startingScale.x,startingScale.y,startingScale.z) ;	
			// Width against a 4:3 screen sets the factor: at 16:9 the ratio is about 1.78 and the
			// factor about 1.33, so x and y grow by a third while z stays startingScale.z.
			scale.x *= ratio/idealRatio ;
			scale.y *= ratio/idealRatio ;
			this.GetComponent<tk2dSprite>().scale = scale ;
			for(int i = 0 ; i < this.transform.childCount ; i++ )
			{
				Transform child = this.transform.GetChild(i) ;
				child.transform.position = Vector3.zero ;
				// ChildrenPos needs one entry per child, matched by child index, holding its
				// position at 4:3.
				child.localPosition = ChildrenPos[i] * (ratio/idealRatio)  ;
			}
		}		
	}

	public void ShowFreeSpinTransition(TransitionDialog dialog)
	{
		if(FreeSpinTransition != null) FreeSpinTransition.SetActive(true) ;
	}
	
	public void ShowBonusTransition(TransitionDialog dialog)
	{
		if(BonusTransition != null) BonusTransition.SetActive(true) ;
	}
	
	public void HideTransition()
	{
		if(FreeSpinTransition != null) FreeSpinTransition.SetActive(false);
		if(BonusTransition != null) BonusTransition.SetActive(false);
	}
	
	/// <summary>
	/// Free spins switch to the night-blend shader and show every child plus the sparkles; Normal
	/// reverses this.
	/// </summary>
	public void FreeSpin()
	{
		BonusMusic.gameObject.SetActive(false) ;
		FreeSpinMusic.gameObject.SetActive(true) ;
		this.GetComponent<tk2dSprite>().SetSprite("jungle") ;
		this.renderer.material.shader = Shader.Find ("Custom/tk2d/NightBlendVertexColor") ;
		for(int i = 0 ; i < this.transform.childCount ; i++)
		{
			var child = this.transform.GetChild(i) ;
			child.gameObject.SetActive(true) ;
		}
		NightSparkles.SetActive(true) ;
		Rescale() ;
	}
	
	public void Normal()
	{
		BonusMusic.gameObject.SetActive(false) ;
		FreeSpinMusic.gameObject.SetActive(false) ;
		this.GetComponent<tk2dSprite>().SetSprite("jungle") ;
		this.renderer.material.shader = Shader.Find ("tk2d/BlendVertexColor") ;
		for(int i = 0 ; i < this.transform.childCount ; i++)
		{
			var child = this.transform.GetChild(i) ;
			child.gameObject.SetActive(false) ;
		}
		NightSparkles.SetActive(false) ;
	}
	

	
	/// <summary>
	/// Bonus swaps only music, sprite and sparkles; shader and children stay as the previous mode
	/// left them.
	/// </summary>
	public void Bonus()
	{
		BonusMusic.gameObject.SetActive(true) ;
		FreeSpinMusic.gameObject.SetActive(false) ;
		this.GetComponent<tk2dSprite>().SetSprite("bonusround_background") ;
		NightSparkles.SetActive(false) ;
	}
	
	public void DoubleOrNothing()
	{
		BonusMusic.gameObject.SetActive(false) ;
		FreeSpinMusic.gameObject.SetActive(false) ;
	}
	
	private float musicVol = 0 ;
	/// <summary>
	/// UnduckBGAudio tweens this property by its name, so renaming it breaks the restore.
	/// </summary>
	public float MusicVolume
	{
		get{ return musicVol ;}
		set{ 
			musicVol = value ;
			BonusMusic.volume = value ;
			FreeSpinMusic.volume = value ;
		}
	}
	
	public void DuckBGAudio(float time)
	{
		if( time > 3 ) //only duck for waits longer than 3 seconds
		{
			if(!UserManager.Instance.User.MuteMusic)
			{
				// Killing the running restore tween and restarting the name-started coroutine
				// makes repeated ducks extend the quiet period instead of stacking.
				HOTween.Kill(this) ;
				MusicVolume = .3f ;
				StopCoroutine("UnduckBGAudio");
				StartCoroutine("UnduckBGAudio",time) ;
			}
		}
	}
	
	public IEnumerator UnduckBGAudio(float time)
	{
		yield return new WaitForSeconds(time) ;
		// Always ramps back to 1 over one second, whatever the volume was before ducking.
		HOTween.To(this,1,"MusicVolume",1.0f) ;
	}
}
