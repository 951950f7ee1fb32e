/*
 * Shows a profile picture on a mesh renderer. The picture comes from the Facebook picture manager,
 * from the play center manager, or from a guest texture in Resources. The two-argument user
 * loaders first reset to the default material. Each remote loader then applies a finished picture
 * at once, or sets myIsLoading and shows the loading animation. FixedUpdate polls the pending
 * picture, applies it when done and hides the loading root. With checkInUpdate set, it also
 * retries the low-resolution load from the saved user ID and URL.
 */
using System.Linq;
using UnityEngine;

public class IngamePicture : MonoBehaviour
{
	public MeshRenderer myMeshRenderer;
	public UITexture myUITexture;
	public Material myDefaultMaterial;
	public Material myDefaultProfileMaterial;
	public Material myGuestProfileMaterial;
	public GameObject myLoadingRoot;
	public Animation myLoadingAnimation;
	public string myLoadingAnimationName;
	/// <summary>
	/// The pending or finished picture that FixedUpdate polls. It is null until a load runs.
	/// </summary>
	FacebookPicture myFacebookPicture;
	/// <summary>
	/// Set while a picture is still loading, and cleared by FixedUpdate once loading stops, whether
	/// or not the picture succeeded.
	/// </summary>
	bool myIsLoading;
	public string myLoadedPictureID;
	public GUI_Profile_Button myProfileButton;

	public bool checkInUpdate;
	/// <summary>
	/// Saved by the two-argument loaders so that FixedUpdate can retry with LoadPictureTask.
	/// </summary>
	private string savedUserID;
	private string savedURL;

	public IngamePicture()
	{
	}

	public void Toggle(bool anActive)
	{
		if (myProfileButton != null)
		{
			myProfileButton.Toggle(anActive);
		}
	}

	void Awake()
	{
		Shader shader = Shader.Find("Unlit/Texture");
		// Builds the guest material at runtime, which replaces any value assigned in the
		// inspector.
		myGuestProfileMaterial = new Material(shader);
	}

	public void SetDefaultProfilePicture()
	{
		myMeshRenderer.material = myDefaultProfileMaterial;
	}

	public bool GetIsLoading()
	{
		return myIsLoading;
	}

	public void SetID(string anID)
	{
		myLoadedPictureID = anID;
	}

	/// <summary>
	/// Uses the cached full-size picture if one exists, otherwise asks the manager to fetch it from
	/// the URL.
	/// </summary>
	public void LoadPicture(string aUserID, string anURL)
	{
		CustomUtility.Log("***** Attempting to load picture: "+ aUserID +" ( "+ anURL +" ) ******");
		savedUserID = aUserID;
		savedURL = anURL;
		UnloadPicture();
		myLoadedPictureID = aUserID;

		if (FacebookOrganizer.GetInstance().myPictureManager.PictureExists(aUserID))
		{
			CustomUtility.Log("***** Picture Existss for user....getting *****");
			myFacebookPicture = FacebookOrganizer.GetInstance().myPictureManager.GetPicture(aUserID);
		}
		else
		{
			CustomUtility.Log("***** Picture Doesn't exist for user....fetching *****");
			myFacebookPicture = FacebookOrganizer.GetInstance().myPictureManager.GetPicture(aUserID, anURL, false);
		}
		
		if (myFacebookPicture.IsLoading())
		{
			CustomUtility.Log("Picture is loading....do I Start a loading anim?");
			// Start loading animation
			if(myLoadingRoot != null)
			{
				CustomUtility.Log("Yes!");
				myLoadingRoot.SetActive(true);
	                        myLoadingAnimation.Play(myLoadingAnimationName);
			}

			myIsLoading = true;
		}
		else
		{
			CustomUtility.Log("Picture not loading....is it ready?");
			if (myFacebookPicture.IsDone())
			{
				CustomUtility.Log("Yes!");
				// Picture is ready; assign it
		        	myMeshRenderer.material = myFacebookPicture.myPicture;
			}
			else
			{
				CustomUtility.Log("No :( Maybe that's the problem...");
			}
			
			if(myLoadingRoot != null)
			{
				// Stop loading animation
				CustomUtility.Log("Disabling Loading Anim(?) root...");
				myLoadingRoot.SetActive(false);
			}
		}
	}
	/// <summary>
	/// A null ID returns early. This also makes FixedUpdate retries do nothing until an ID has been
	/// saved.
	/// </summary>
	public void LoadPictureTask(string aUserID, string anURL)
	{
		if(aUserID == null)
		{
			return;
		}
		savedUserID = aUserID;
		savedURL = anURL;
		UnloadPicture();
		myLoadedPictureID = aUserID;

		if (FacebookOrganizer.GetInstance().myPictureManager.LowResPictureExists(aUserID))
		{
			myFacebookPicture = FacebookOrganizer.GetInstance().myPictureManager.GetLowResPicture(aUserID);
		}
		else
		{
			myFacebookPicture = FacebookOrganizer.GetInstance().myPictureManager.GetLowResPicture(aUserID, anURL, true);
		}
		
		if (myFacebookPicture.IsLoading())
		{
			// Start loading animation
			if(myLoadingRoot != null)
			{
				myLoadingRoot.SetActive(true);
	                        myLoadingAnimation.Play(myLoadingAnimationName);
			}

			myIsLoading = true;
		}
		else
		{
			if (myFacebookPicture.IsDone())
			{
				// Picture is ready; assign it
		        	myMeshRenderer.material = myFacebookPicture.myPicture;
			}
			
			if(myLoadingRoot != null)
			{
				// Stop loading animation
				myLoadingRoot.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Does not update myLoadedPictureID or the saved ID and URL, so retries still use the last
	/// Facebook request.
	/// </summary>
	public void LoadGCPicture(string aGameCenterID)
	{
		CustomUtility.Log("***** Attempting to LoadGCPicture: "+ aGameCenterID +" ) ******");
		myFacebookPicture = RootSingleton.instance.myPlayCenterManager.GetPicture(aGameCenterID, false);
		
		if (myFacebookPicture.IsLoading())
		{
			// Start loading animation
			if(myLoadingRoot != null)
			{
				myLoadingRoot.SetActive(true);
	                        myLoadingAnimation.Play(myLoadingAnimationName);
			}

			myIsLoading = true;
		}
		else
		{
			if (myFacebookPicture.IsDone())
			{
				// Picture is ready; assign it
		        	myMeshRenderer.material = myFacebookPicture.myPicture;
			}
			
			if(myLoadingRoot != null)
			{
				// Stop loading animation
				myLoadingRoot.SetActive(false);
			}
		}
	}
	public void LoadGuestPicture(string aProfilePicturePath)
	{
		CustomUtility.Log("***** Attempting to LoadGuestPicture: "+ aProfilePicturePath +" ) ******");
		if (!myGuestProfileMaterial)
		{
			CustomUtility.Log("!!!!!!!!No myGuestProfileMaterial on: "+ gameObject.name +"!!!!!!!!!!!!!!");
			return;
		}
		
		// Resources.Load gives null for a missing path, and the cast gives null for an asset that
		// is not a texture, so either case leaves the material with no texture.
		myGuestProfileMaterial.mainTexture = Resources.Load(aProfilePicturePath) as Texture;
		
		if (myMeshRenderer)
		{
			myMeshRenderer.material = myGuestProfileMaterial;
		} else {
			CustomUtility.Log("!!!!!! No mesh Renderer on: "+ gameObject.name +" ) !!!!!");
		}
		
	}

	public void UnloadPicture()
	{
		CustomUtility.Log("***** Unloading Picture ******");
		myMeshRenderer.material = myDefaultMaterial;
	}

	/// <summary>
	/// Only IDs that FacebookOrganizer confirms as friends are loaded. Any other ID logs an error
	/// and keeps the current material.
	/// </summary>
	public void LoadPicture(string aUserID)
	{
		CustomUtility.Log("***** Attempting to LoadPicture: "+ aUserID +" ( no URL ) ******");
		if (FacebookOrganizer.GetInstance().CheckIfFriend(aUserID))
		{
			myLoadedPictureID = aUserID;
			myFacebookPicture = FacebookOrganizer.GetInstance().myPictureManager.GetPicture(aUserID);
			
			if (myFacebookPicture.IsLoading())
			{
				// Start loading animation
				if(myLoadingRoot != null)
				{
					myLoadingRoot.SetActive(true);
					myLoadingAnimation.Play(myLoadingAnimationName);
				}
				
				myIsLoading = true;
			}
			else
			{
				if (myFacebookPicture.IsDone())
				{
					// Picture is ready; assign it
					myMeshRenderer.material = myFacebookPicture.myPicture;
				}
				
				if(myLoadingRoot != null)
				{
					// Stop loading animation
					myLoadingRoot.SetActive(false);
				}
			}
		}
		else
		{
			CustomUtility.ErrorLog("Tried to load nonfriend picture from friends...");
		}
		
	}

	void FixedUpdate()
	{
		// Runs on each physics step. It acts only once a pending picture has stopped loading.
		if (myIsLoading && !myFacebookPicture.IsLoading())
		{
			if (myFacebookPicture.IsDone())
			{
				if(myLoadingRoot != null)
				{
					myLoadingAnimation.Stop();
				}

				myMeshRenderer.material = myFacebookPicture.myPicture;
			}

			myIsLoading = false;

			if(myLoadingRoot != null)
			{
				myLoadingRoot.SetActive(false);
			}
		}

		if(checkInUpdate == true)
		{
			// Retries on every fixed step while nothing is held or a finished picture has no
			// material. With no saved ID, LoadPictureTask returns at once.
			if(myFacebookPicture == null || (myFacebookPicture.IsDone() && myFacebookPicture.myPicture == null))
			{
				LoadPictureTask(savedUserID, savedURL);
			}
		}
	}
}
