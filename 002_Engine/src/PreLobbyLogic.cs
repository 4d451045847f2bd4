using Holoville.HOTween;
using System;
using System.Collections;
using UnityEngine;
using Engine;
using System.IO;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// First scene: Awake loads the game config, user, stats, bundle config and IAP setup, and Start
/// settles the screen orientation, then moves to the LobbyLoader scene either at once or when the
/// auth manager reports completion.
/// </summary>
public class PreLobbyLogic : MonoBehaviour {
	
	private AsyncOperation Async ;
	public Camera LoadCam ;
	
	private IEnumerator Start()
	{
		LoadCam.transparencySortMode = TransparencySortMode.Orthographic ;
		
		// Hacky here to toggle between portrait and landscape to get Android to tell us exactly where it is.
		var orientation = Input.deviceOrientation ;
		// Portrait or flat readings take this branch, which briefly forces landscape left, then
		// allows auto-rotation limited to the two landscape sides.
		if( orientation == DeviceOrientation.Portrait || orientation == DeviceOrientation.PortraitUpsideDown ||
			orientation == DeviceOrientation.FaceUp || orientation == DeviceOrientation.FaceDown )
		{
			Screen.orientation = ScreenOrientation.LandscapeLeft ;
			yield return new WaitForSeconds(.5f) ;
			Screen.orientation = ScreenOrientation.AutoRotation ;
			Screen.autorotateToLandscapeLeft = true ;
			Screen.autorotateToLandscapeRight = true ;
			Screen.autorotateToPortrait = false ; 
			Screen.autorotateToPortraitUpsideDown = false ;
		}
		
		// Waits one frame before the auth check.
		yield return null ;
		// Subscribed before CheckAuth so a completion raised during or after that call still
		// reaches the handler.
		TangoManager.Instance.OnAuthComplete += Instance_OnAuthComplete;
		// A false result loads the lobby loader at once, refreshing user data first when already
		// authenticated; otherwise the scene change waits for OnAuthComplete.
		if( !TangoManager.Instance.CheckAuth() )
		{
			if(TangoManager.Instance.IsAuthenticated())
			{
				TangoManager.Instance.UpdateMyData() ;
			}
			Application.LoadLevel("LobbyLoader");
		}
	}	
	
	private void Instance_OnAuthComplete ()
	{
		Application.LoadLevel("LobbyLoader");
	}

	private void OnDestroy()
	{
		// Detaches from the singleton's event so it stops calling into this destroyed component.
		TangoManager.Instance.OnAuthComplete -= Instance_OnAuthComplete;		
	}
	
	private System.DateTime startTime ;
	private System.DateTime curTime ;
	
	private void reportDeltaTime(string label)
	{
	}

	private void Awake()
	{
		startTime = System.DateTime.Now ;
		curTime = System.DateTime.Now ;
		UnityEngine.TextAsset gameconfigtext = Resources.Load("Game") as TextAsset ;
		// Config text assets come from Resources and are read through in-memory streams.
		Stream gameconfigstream = new MemoryStream(gameconfigtext.bytes) ;
		GameConfig.Instance.LoadConfig(gameconfigstream) ;

		reportDeltaTime ("GameConfig");	

		var user = UserManager.Instance.User ;
		reportDeltaTime ("User Load");	
		user.EnsureSetup() ;
		reportDeltaTime ("User Setup");	
		StatsManager.Instance.Init(true) ;

		UnityEngine.TextAsset defaultconfigtext = Resources.Load("Bundles") as TextAsset ;
		Stream defaultconfigstream = new MemoryStream(defaultconfigtext.bytes) ;
		// The bundled Bundles asset supplies a default bundle config before the refresh below
		// runs.
		user.LastBundleConfig = new BundleConfig(defaultconfigstream) ;
		
		reportDeltaTime ("Bundle Load");	
		
		Debug.Log( "User Loaded - " + user.UserID ) ;		
		//attempt to refresh the bundle config if we have a connection.
		AssetBundleManager.Instance.RefreshBundleConfig() ;
		

		StatsManager.Instance.SessionStart() ;
		
		reportDeltaTime ("Stats Session Start");	

		StatsManager.Instance.LogEvent("loadingFinish", new Dictionary<string, object>(), false, 0, true, 0, StatTarget.All) ;

		UserManager.Instance.Save(true) ;
		
		reportDeltaTime ("User Save");	
		
		// IAP starts with the store key from the Google payment config, then product data is
		// requested for every package name.
		IAP.init(PlatformConstants.GetPaymentConfig<GooglePaymentConfig>().StoreKey);

		string[] productNames = PlatformConstants.GetPackageNames() ;
		IAP.requestProductData(productNames, productNames, delegate(List<IAPProduct> iapProducts) {
		});
		
		reportDeltaTime ("IAP Initialized");	
		
		
	}

}
