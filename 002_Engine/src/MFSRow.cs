/*
 * Shows one selectable friend row in a friend-picker list. Setup fills in the name and hides the
 * row, SetVisible shows it and starts downloading the friend's profile photo, and SetInvisible
 * hides it again and frees the downloaded image data. Clicking the row toggles Selected, which
 * swaps the checkbox sprite and raises OnSelectionChanged. The photo is cropped to a centred
 * square and scaled to a fixed side length.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Engine;

public class MFSRow : MonoBehaviour {
	public tk2dSprite Checkbox;
	public tk2dSprite ProfileImage;
	public tk2dSprite PresentBox;
	public tk2dTextMesh NameText;
	
	public event Action<bool> OnSelectionChanged;
	
	[HideInInspector]
	public TangoFriend Friend;
	
	/// <summary>
	/// This row owns the sprite collection built from the downloaded photo and the
	/// downloadedTexture, and destroys both on hide or destroy.
	/// </summary>
	tk2dSpriteCollectionData profileSpriteData = null;
	Texture2D downloadedTexture = null;
	
	void Start() {
		GetComponent<tk2dUIItem>().OnClick += MFSRow_OnClick;
	}
	
	public void SetVisible() {
		if(!gameObject.activeInHierarchy) {
			gameObject.SetActive(true);
			// The object must be activated first, because a coroutine cannot start on an inactive
			// object. Starting it by name lets SetInvisible stop it with
			// StopCoroutine("LoadImage").
			StartCoroutine("LoadImage");
		}
	}
	
	public void SetInvisible() {
		if(gameObject.activeInHierarchy) {
			ProfileImage.gameObject.SetActive(false);
			if(profileSpriteData != null) {
				profileSpriteData.UnloadTextures();
				Destroy(profileSpriteData.gameObject);
				profileSpriteData = null;
			}
			if(downloadedTexture != null) {
				Destroy(downloadedTexture);
				downloadedTexture = null;
			}
			gameObject.SetActive(false);
			StopCoroutine("LoadImage");
		}
	}
	
	void OnDestroy() {
		ProfileImage.gameObject.SetActive(false);
		if(profileSpriteData != null) {
			profileSpriteData.UnloadTextures();
			Destroy(profileSpriteData.gameObject);
			profileSpriteData = null;
		}
		if(downloadedTexture != null) {
			Destroy(downloadedTexture);
			downloadedTexture = null;
		}
	}
	
	void MFSRow_OnClick () {
		Selected = !Selected;
		if(OnSelectionChanged != null) {
			OnSelectionChanged(Selected);
		}
	}
	
	public void Setup (TangoFriend friend) {
		// Rows start hidden, so the first SetVisible both shows the row and triggers the image
		// load.
		gameObject.SetActive(false);
		Friend = friend;
		NameText.text = friend.FirstName + " " + friend.LastName;
		NameText.Commit();
	}
	
	bool selected = false;
	public bool Selected {
		get { return selected; }
		set {
			selected = value;
			if(selected) {
				Checkbox.SetSprite("buy_check_yes");
			} else {
				Checkbox.SetSprite("circle_black");
			}
		}
	}
	
	public IEnumerator LoadImage() {
		return SetupImage(Friend.ProfileImage);
	}
	
	public IEnumerator SetupImage(string image, float sideLength = 115f) {
		Debug.Log("Attempting load of: " + image);
		WWW imageDownload = new WWW(image);
		yield return imageDownload;
		
		if(String.IsNullOrEmpty(imageDownload.error)) {
			Debug.Log ("Image loaded");
			Texture2D texture = imageDownload.texture;
			// Example: a 200x150 photo gives side 150 and a 150x150 crop at (25, 0), anchored at
			// its centre (75, 75), with scale 115/150 ≈ 0.77.
			float side = Mathf.Min (texture.width, texture.height);
			float halfSide = side / 2.0f;
			profileSpriteData = tk2dSpriteCollectionData.CreateFromTexture(texture, 
				tk2dSpriteCollectionSize.Default(), 
				new string[] { "Image" }, 
				new Rect[] { new Rect (texture.width / 2.0f - halfSide, texture.height / 2.0f - halfSide, side, side) }, 
				new Vector2[] { new Vector2(halfSide, halfSide) });
			
			ProfileImage.SetSprite(profileSpriteData, "Image");
			downloadedTexture = texture;
			ProfileImage.scale = new Vector3(sideLength/side, sideLength/side, sideLength/side);
			ProfileImage.gameObject.SetActive(true);
		} else {
			Debug.Log("Error loading profile image: " + image);
		}
	}
}
