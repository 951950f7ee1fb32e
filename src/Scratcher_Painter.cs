/*
 * Scratch-card input: while the mouse button is held, each pointer move paints a transparent line
 * from the previous to the current position into myBaseTexture. It plays a scratch sound when the
 * stroke turns and counts cleared pixels for GetPercentageAlpha. myPixelData holds the texture's
 * pixels as read in Awake, and enabling or disabling the component puts the full cover back if it
 * was scratched. While a popup is shown, ScratcherPressed reports false.
 */
using UnityEngine;

public class Scratcher_Painter : MonoBehaviour
{
	private const float dragLength = 5.0f;

	public Color myColor = Color.black;
	public Texture2D myBaseTexture;

	bool myActiveState = true;

	public GameObject myScratcherObject;
	Vector2 myDragStart, myDragEnd;
	
	BrushTool myBrush;
	
	Vector2 myPreDrag;
	
	Rect myImageRect;
	
	Camera myCamera;
	
	bool myHasModified = false;
	bool myIsBlockedByPopup = false;

	int myNrAlphaPixels = 0;

	Color[] myPixelData;

	Vector2 savedDirection;
	Vector2 savedLastSoundPoint;
	Vector2 currentDir;

	void Awake ()
	{
		// BoundsToScreenRect projects with the camera named _Camera2D found here.
		for (int i = 0; i < Camera.allCameras.Length; i++)
		{
			if (Camera.allCameras[i].name == "_Camera2D")
			{
				myCamera = Camera.allCameras[i];
				break;
			}
		}

		myBrush = new BrushTool ();
		// Strokes blend toward this color, so alpha 0 makes them clear the cover.
		myColor.a = 0; // Set the alpha = 0;

		myPixelData = myBaseTexture.GetPixels();

		Postmaster.GetInstance().AddSubsriber(ReceiveMessage, PMMessageType.PM_GUI_SHOW_POP_UP);
		Postmaster.GetInstance().AddSubsriber(ReceiveMessage, PMMessageType.PM_GUI_HIDE_POP_UP);
		Postmaster.GetInstance().AddSubsriber(ReceiveMessage, PMMessageType.PM_GUI_HIDE_ALL_POPUPS);
	}
	
	void OnDestroy()
	{
		Postmaster.GetInstance().RemoveSubscriber(ReceiveMessage, PMMessageType.PM_GUI_SHOW_POP_UP);
		Postmaster.GetInstance().RemoveSubscriber(ReceiveMessage, PMMessageType.PM_GUI_HIDE_POP_UP);
		Postmaster.GetInstance().RemoveSubscriber(ReceiveMessage, PMMessageType.PM_GUI_HIDE_ALL_POPUPS);
	}

	void OnEnable ()
	{
		ResetTexture();
	}

	void OnDisable ()
	{
		ResetTexture();
	}

	void ReceiveMessage(EventMessage aMessage)
	{
		if(aMessage.PMMessageType == PMMessageType.PM_GUI_SHOW_POP_UP)
		{
			myIsBlockedByPopup = true;
		}
		else if (aMessage.PMMessageType == PMMessageType.PM_GUI_HIDE_POP_UP)
		{
			myIsBlockedByPopup = false;
		}
		else if (aMessage.PMMessageType == PMMessageType.PM_GUI_HIDE_ALL_POPUPS)
		{
			myIsBlockedByPopup = false; 
		}
	}

	void Update ()
	{
		Vector2 mousePosition = Input.mousePosition;

		if (Input.GetMouseButtonDown (0)) 
		{
			// The screen rect is measured on a press only until the first stroke, so it stays
			// fixed while the card is being scratched.
			if (!myHasModified)
			{
                myImageRect = BoundsToScreenRect(myScratcherObject.GetComponent<Collider>().bounds);
			}
				
			if (!myActiveState)
				return;

			
			// Pointer positions are kept relative to the rect's lower-left corner, in screen
			// pixels.
			myDragStart = new Vector2(mousePosition.x - myImageRect.x, mousePosition.y - myImageRect.y);
			myDragEnd = new Vector2(mousePosition.x - myImageRect.x, mousePosition.y - myImageRect.y);
		}
		else if (Input.GetMouseButtonUp(0))
		{
			// Releasing the button resets the sound tracking, so the next stroke starts with no
			// direction.
			savedDirection = Vector2.zero;
			savedLastSoundPoint = Vector2.zero;
		}
		else if (Input.GetMouseButton(0))
		{
			if (!myActiveState)
				return;

			myDragEnd = new Vector2(mousePosition.x - myImageRect.x, mousePosition.y - myImageRect.y);

			// Paints only when the pointer has moved since the last frame.
			if (myDragEnd != myPreDrag)
				Brush (myDragEnd, myPreDrag);
		}

		myPreDrag = myDragEnd;
	}

	void Brush (Vector2 aPoint1, Vector2 aPoint2)
	{
		myHasModified = true;
		Scratcher_Drawing.NumSamples = Samples.Samples4;

		// A zero previous point counts as none, so a dot is painted at aPoint1.
		if (aPoint2 == Vector2.zero)
		    aPoint2 = aPoint1;
        
		if (savedLastSoundPoint == Vector2.zero)
		    savedLastSoundPoint = aPoint1;


		bool soundCheck = false;
		currentDir = aPoint1 - savedLastSoundPoint;
		// The sound plays when the pointer has moved at least dragLength on an axis since the last
		// sound point and its sign on that axis differs from the saved one. Moving right by 6
		// saves +1 and plays; further rightward moves stay silent; moving left by 5 plays again.
		if (currentDir.x >= dragLength || currentDir.x <= -dragLength) 
		{
			savedLastSoundPoint = aPoint1;
			float sign = currentDir.x / Mathf.Abs(currentDir.x);
			if (savedDirection.x != sign)
			{
				soundCheck = true;
				savedDirection.x = sign;
			}
		}
		if (currentDir.y >= dragLength || currentDir.y <= -dragLength) 
		{
			savedLastSoundPoint = aPoint1;
			float sign = currentDir.y / Mathf.Abs(currentDir.y);
			if (savedDirection.y != sign)
			{
				soundCheck = true;
				savedDirection.y = sign;
			}
		}

		if (soundCheck)
		{
			MasterAudio.PlaySound("Scratcher");
		}
		
	    Scratcher_Drawing.PaintLine (aPoint1, aPoint2, myBrush.width, myColor, myBrush.hardness, myBaseTexture, ref myNrAlphaPixels, myImageRect.width, myImageRect.height);

		// PaintLine only sets the pixels; Apply uploads them.
		myBaseTexture.Apply();
	}
	
	void RestoreCover()
	{
		for (int i = 0; i < myPixelData.Length; i++)
		{
			// Restores the colors read in Awake with full alpha, then forgets the count and the
			// modified flag.
			myPixelData[i].a = 1;	
		}

		myBaseTexture.SetPixels(myPixelData);
		myBaseTexture.Apply();
		myHasModified = false;
		
		myNrAlphaPixels = 0;
	}

	public Rect BoundsToScreenRect (Bounds bounds)
	{
		// Get min and max corners of rendered rectangle
		float z = bounds.center.z;
		Vector3 topLeftScreenPos = myCamera.WorldToScreenPoint(new Vector3(bounds.min.x, bounds.max.y, z));
		Vector3 bottomRightScreenPos = myCamera.WorldToScreenPoint(new Vector3(bounds.max.x, bounds.min.y, z));

		// Rect x and y are the left and bottom edges, matching Input.mousePosition, whose origin
		// is the bottom-left.
		return new Rect(topLeftScreenPos.x, bottomRightScreenPos.y, bottomRightScreenPos.x - topLeftScreenPos.x, topLeftScreenPos.y - bottomRightScreenPos.y);
	}
	
	public void ClearTexture()
	{
		for (int i = 0; i < myPixelData.Length; i++)
		{
			// Makes every pixel transparent without changing the cleared-pixel count or the
			// modified flag.
			myPixelData[i].a = 0;	
		}

		myBaseTexture.SetPixels(myPixelData);
		myBaseTexture.Apply();
	}


	public void ResetTexture()
	{
		myNrAlphaPixels = 0;

		if (myHasModified)
			RestoreCover();
	}
	
	public void ResetNrAlphaPixels()
	{
		myNrAlphaPixels = 0;
	}

	/// <summary>
	/// When false, presses and drags paint nothing, though a press still measures the rect.
	/// </summary>
	public bool Activate
	{
		get
		{
			return myActiveState;
		}
		set
		{
            myActiveState = value;
		}
	}

	public bool ScratcherPressed(Vector2 aMousePosition)
	{
		if(myIsBlockedByPopup)
			return false;

		return myImageRect.Contains(aMousePosition);
	}

	bool TextureContains(Vector2 aMousePosition)
	{
		if (UICamera.lastHit.collider && UICamera.lastHit.collider.name == "Fade")
		{
			return false;
		}
		
		return myImageRect.Contains(aMousePosition);
	}

	public int GetPercentageAlpha()
	{
		// Share of all texture pixels counted as cleared: 2500 of a 100 x 100 texture gives 25.
		float percent = (float)myNrAlphaPixels / (float)(myBaseTexture.width * myBaseTexture.height);
		return Mathf.RoundToInt(percent * 100);
	}
}

class BrushTool
{
	/// <summary>
	/// Width is in rect pixels and is scaled to texture pixels; hardness multiplies the edge
	/// falloff.
	/// </summary>
	public float width = 25f;
	public float hardness = 10f;
	public float spacing = 10f;

}
