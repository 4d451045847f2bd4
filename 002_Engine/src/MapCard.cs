/*
 * Map card for one machine: Start sets the play button's look from that machine's bundle and the
 * user's level, and a play request is reported through OnPlayClicked, either on click or when
 * AwaitDownload ends.
 */
using UnityEngine;
using System.Collections;

public class MapCard : MonoBehaviour {

	public string MachineName ;
	public string LoadType ;
	public event System.EventHandler<MachineClickedEvent> OnPlayClicked;
	
	public tk2dUIItem PlayButton ;
	public tk2dSprite PlayButtonSprite ;
	public tk2dUIProgressBar DownloadProgressBar ;

	
	public void Start()
	{
		DownloadProgressBar.gameObject.SetActive(false) ;
		var bundle = UserManager.Instance.User.LastBundleConfig.GetBundle(MachineName) ;
		// A missing bundle for MachineName marks this card as the lobby button, which gets no
		// click handler.
		if( bundle != null )
		{
			if( bundle.Level <= UserManager.Instance.User.Level.LevelNum )
			{
				PlayButton.OnClick += PlayButton_OnClick ;
				// Unlocked cards start the animation at Level times 0.1, so level 3 starts at 0.3
				// seconds into the clip.
				PlayButtonSprite.GetComponent<tk2dSpriteAnimator>().PlayFrom(bundle.Level*.1f) ;
			}else{
				Debug.Log( "LEVEL: " + bundle.Level );	
				// Locked cards lose the animator, show a static sprite such as level_5, and get no
				// click handler.
				Destroy(PlayButtonSprite.GetComponent<tk2dSpriteAnimator>()) ;
				PlayButtonSprite.SetSprite("level_" + bundle.Level) ;

			}
		}else{
			//If the bundle is null itll be the lobby button
			PlayButtonSprite.SetSprite( "lobby__100");
		}
	}
	
	public void ClearDownloadBar()
	{
		DownloadProgressBar.gameObject.SetActive(false) ;		
	}
	
	public IEnumerator AwaitDownload()
	{
		DownloadProgressBar.gameObject.SetActive(true) ;
		while(!AssetBundleManager.Instance.IsMachineLoaded(MachineName))
		{
			DownloadProgressBar.Value = AssetBundleManager.Instance.GetProgress(MachineName) ;
			yield return new WaitForSeconds(.1f) ;
			// A failed download also ends the wait, and the play event is still raised below.
			if( AssetBundleManager.Instance.PromotedDownloadFailure ) break ;
		}
		PlayButton_OnClick() ;
	}
	
	private void PlayButton_OnClick()
	{
		if(OnPlayClicked != null)
		{
			OnPlayClicked(this, new MachineClickedEvent{
					MachineName = this.MachineName,
					LoadType = LoadType,
				});				
		}
	}
}
