/*
 * Map button whose label shows the level needed to unlock it, and whose active or locked look
 * follows a lock flag kept in UserPrefs. Both values are read through keys built from the map
 * index in SetupKey, so SetupKey must run before the label or lock state is used.
 */
using UnityEngine;

public class GambleButton : GUI_BaseItem
{
    public UILabel myUnlockLevelLabel;
    public GameObject myActiveObject;
    public GameObject myLockedObject;
    public BoxCollider myActiveBoxCollider;

    string myKey;

    public override void Init(int aMapIndex)
    {
        base.Init(aMapIndex);
        // During the intro level the button's collider is turned off, and nothing in this class
        // turns it back on.
        if (NordeRen.UserPrefs.GetInt("StartIntroLevel") == 1)
        {
            myActiveBoxCollider.enabled = false;
        }
        SetupKey();
    }

    public void SetupKey()
    {
        // Map index 2 gives "COURT_3_0".
        myKey = "COURT_" + (myMapIndex + 1).ToString() + "_0";
        UpdateLabel();
    }

    void ChangedLanguage(LanguageCode code)
    {
        UpdateLabel();
    }

    void UpdateLabel()
    {
        string rawLabel = Language.Get("MAP_LEVEL");
        // Fills the _TAG_ placeholder of the localized text with the unlock level read from
        // ServerPrefs.
        myUnlockLevelLabel.text = rawLabel.Replace("_TAG_", myUnlockLevel.ToString());
    }

    protected virtual void OnEnable()
    {
        UpdateLabel();

        if (myIsLocked)
        {
            myActiveObject.SetActive(false);
            if (myLockedObject)
            {
                myLockedObject.SetActive(true);
            }

        }
        else
        {
            UnlockImmediate();
        }
    }

    public virtual void UnlockImmediate()
    {
        // This writes false through the setter, so the unlock is persisted in UserPrefs rather
        // than lasting only for this enable.
        myIsLocked = false;
        myActiveObject.SetActive(true);
        if (myLockedObject)
        {
            myLockedObject.SetActive(false);
        }
    }

    void OnClick()
    {
        
    }

    public int myUnlockLevel
    {
        get
        {
            return NordeRen.ServerPrefs.GetInt(myKey + "_unlockLevel");
        }
    }
    public bool myIsLocked
    {
        get
        {
            return NordeRen.UserPrefs.GetBool(myKey + "_locked");
        }
        set
        {
            NordeRen.UserPrefs.SetBool(myKey + "_locked", value);
        }
    }
}
