/*
 * Holds one carousel item. A tap without a drag centers it; drag press and release are forwarded
 * to the manager. Center springs the NGUI panel so that the item lands at the panel's origin,
 * posts its index and has the manager unload textures that are more than two items away.
 * SetMaterial and entering the "BallshopTrigger" collider load the texture. SetState shows the
 * matching button root.
 */
using UnityEngine;

public class CenterOnObject : MonoBehaviour 
{
	public UIDraggablePanel dragPanel = null;
	public CenterOnClosestObject myClosestObjManager;
	
	private bool myDrag = false;
	public int myIndex = 0;
	
	public GameObject myAvailableRoot = null;
	public GameObject myEquippedRoot = null;
	public GameObject myLockedRoot = null;
	public GameObject myRealMoneyRoot = null;
	
	public MeshRenderer myRenderer = null;
	private string myMaterial = null;
	private Texture myTexture = null;
	private string myMaterialToLoad = null;
	
	public UILabel myLockLabel;
	
	private SpringPanel myPanel = null;
	
	private void OnDrag (Vector2 delta)
	{
		DisableSpring();
		myDrag = true;
		myClosestObjManager.myCDActive = false;
	}
	
	/// <summary>
	/// A release after a drag hands off to the manager's delayed snap. A release without a drag
	/// counts as a tap and centers this item at once.
	/// </summary>
	private void OnPress (bool isPressed)
	{
		if (myDrag == true && !isPressed)
		{
			myClosestObjManager.OnDragRelease();
			myDrag = false;
		}
		else if (isPressed == false)
		{
			Center();
		}
	}

	public void Center()
	{
		// The item's world position is moved into panel-local space. Springing to its negation
		// puts the item at the panel's origin, with 8 as the spring strength.
		Vector3 localPoint = dragPanel.transform.worldToLocalMatrix.MultiplyPoint3x4(transform.position);
		myPanel = SpringPanel.Begin(dragPanel.gameObject, -localPoint, 8.0f);
		Postmaster.GetInstance().SendMessage(PMMessageType.PM_BALLSHOP_ACTIVEBALL, myIndex);	
		// The centered item's own index is inside the kept window, so its texture stays loaded.
		myClosestObjManager.UnloadBalls(myIndex);
	}
	
	public void DisableSpring()
	{
		if (myPanel != null)
		{
			myPanel.enabled = false;	
		}
	}
	
	public float GetDist()
	{
		// Only world x is measured, so the item nearest x = 0 counts as closest.
		return Mathf.Abs(transform.position.x);
	}
	
	/// <summary>
	/// There are three cases. With no texture, load the path. With a different path, free the old
	/// texture and then load the new one. With the same path already loaded, do nothing.
	/// </summary>
	private void LoadMaterial()
	{
		if (myTexture == null)
		{
			myTexture = Resources.Load(myMaterialToLoad) as Texture;
			myRenderer.material.mainTexture = myTexture;
			myMaterial = myMaterialToLoad;
		}
		else if (myMaterialToLoad != myMaterial)
		{
			// The renderer's reference is cleared before UnloadAsset, so the material never points
			// at an unloaded texture.
			myRenderer.material.mainTexture = null;
			Resources.UnloadAsset(myTexture);
			myTexture = null;	
			myTexture = Resources.Load(myMaterialToLoad) as Texture;
			myRenderer.material.mainTexture = myTexture;
			myMaterial = myMaterialToLoad;
		}
	}
	
	public void UnloadMaterial()
	{
		// myMaterial is kept. Because myTexture becomes null, the next LoadMaterial reloads even
		// the same path.
		if (myTexture != null)
		{
			myRenderer.material.mainTexture = null;
			Resources.UnloadAsset(myTexture);
			myTexture = null;	
		}
	}
	
	public void SetMaterial(string aMaterial)
	{
		myMaterialToLoad = aMaterial;
		LoadMaterial();
	}
	
	private void OnTriggerEnter(Collider col)
	{
		// Touching the trigger reloads textures that UnloadBalls dropped while the item was far
		// from center.
		if (col.GetComponent<Collider>().name == "BallshopTrigger")
		{
			LoadMaterial();
		}
	}
	
	public void SetLockLabel(string aString)
	{
		myLockLabel.text = aString;	
	}
	
	public void SetState(SerializableData.ShopLevelState aState)
	{
		// LOCKEDFIX and LOCKED_SPINNER both show the locked root. PURCHASE hides all four
		// roots. Any other state leaves the roots as they were.
		switch(aState)
		{
			case SerializableData.ShopLevelState.EQUIPPED:
			{
				myAvailableRoot.SetActive(false);
				myEquippedRoot.SetActive(true);
				myLockedRoot.SetActive(false);
				myRealMoneyRoot.SetActive(false);
			}
			break;
		case SerializableData.ShopLevelState.EQUIPPABLE:
		{
			myAvailableRoot.SetActive(true);
			myEquippedRoot.SetActive(false);
			myLockedRoot.SetActive(false);
			myRealMoneyRoot.SetActive(false);
		}
		break;
		case SerializableData.ShopLevelState.LOCKEDFIX:
			{
				myAvailableRoot.SetActive(false);
				myEquippedRoot.SetActive(false);
				myLockedRoot.SetActive(true);
				myRealMoneyRoot.SetActive(false);
			}
			break;
		case SerializableData.ShopLevelState.PURCHASE_REAL_MONEY:
			{
				myAvailableRoot.SetActive(false);
				myEquippedRoot.SetActive(false);
				myLockedRoot.SetActive(false);
				myRealMoneyRoot.SetActive(true);
			}
			break;
		case SerializableData.ShopLevelState.LOCKED_SPINNER:
			{
				myAvailableRoot.SetActive(false);
				myEquippedRoot.SetActive(false);
				myLockedRoot.SetActive(true);
				myRealMoneyRoot.SetActive(false);
			}
			break;
		case SerializableData.ShopLevelState.PURCHASE:
		{
			myAvailableRoot.SetActive(false);
			myEquippedRoot.SetActive(false);
			myLockedRoot.SetActive(false);
			myRealMoneyRoot.SetActive(false);
		}
		break;
		}
	}
}
