/*
 * Map button that opens the friends flow. It uses the same key format as GambleButton,
 * "COURT_n_0", so for a given map index both classes read the same unlock level and lock flag.
 * Init points the child map button's callback at OnClick and builds the key. OnEnable sets the
 * collider from the intro flag, refreshes the label and shows either the active or the locked
 * object.
 */
using UnityEngine;

public class PlayWithFriendsButton : GUI_BaseItem
{
    public UILabel myUnlockLevelLabel;
    public GameObject myActiveObject;
    public GameObject myLockedObject;
    public BoxCollider myActiveBoxCollider;

    public GUI_BaseItem myChildItem;

    string myKey;

    public override void Init(int aMapIndex)
    {
        base.Init(aMapIndex);

        myChildItem.Init(myMapIndex);
        myChildItem.GetComponent<GUI_MapButton>().myCallBack = OnClick;

        SetupKey();
    }

    public void SetupKey()
    {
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
        myUnlockLevelLabel.text = rawLabel.Replace("_TAG_", myUnlockLevel.ToString());
    }

    protected virtual void OnEnable()
    {
        // This runs on every enable, so the collider follows the intro flag each time: a value of
        // 0 enables it, and any other value disables it.
        if (NordeRen.UserPrefs.GetInt("StartIntroLevel") == 0)
        {
            myActiveBoxCollider.enabled = true;
        }
        else
        {
            myActiveBoxCollider.enabled = false;
        }
        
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
        // Persists the unlock through the setter under the shared key.
        myIsLocked = false;
        myActiveObject.SetActive(true);
        if (myLockedObject)
        {
            myLockedObject.SetActive(false);
        }
    }

    void OnClick()
    {
        // Players without a Facebook ID get the need-Facebook pop-up instead of the FSM moving on
        // to the player-of-the-week screen.
        if (!RootSingleton.instance.CurrentPlayer.myUser.myIsFacebookID)
        {
            PopUpStruct popUp = new PopUpStruct();
            popUp.myScreen = PopUpScreen.PUS_NEED_FACEBOOK;
            Postmaster.GetInstance().SendMessage(PMMessageType.PM_GUI_SHOW_POP_UP, popUp);
        }
        else
        {
            RootSingleton.instance.GetPlayMakerFsm(GUI_FlowFsm.FSM_MAIN).SendEvent("MapToPlayerOfTheWeek");
        }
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
