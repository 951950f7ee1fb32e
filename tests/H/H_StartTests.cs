using HutongGames.PlayMaker;
using UnityEngine;
using Xunit;

// Area H's jobs as the first scene runs them: in Start, on a bus message, on a flow event.
public class H_StartTests : H_Base
{
    // H1: f = 768/H above 768, 640/H below 640, else 1.
    [Theory]
    [InlineData(1280, 1000, 0.768f)]
    [InlineData(960, 540, 640f / 540f)]
    [InlineData(1280, 720, 1f)]
    public void StartFitsTheGuiToTheScreen(int width, int height, float f)
    {
        Screen.width = width;
        Screen.height = height;
        StartGame();

        Transform background = GameObject.Find("ScreenBackground").transform;
        Near(new Vector3(width * f, f, height * f), background.localScale);
        Near(new Vector3(1400f, height * f + 20f, 1f), background.Find("Curtain").localScale);
        Vector4 clip = background.Find("ScrollPanel").GetComponent<UIPanel>().clipRange;
        Near(1400f, clip.z);
        Near(height * f, clip.w);
        Near(new Vector3(width * f, height * f, 1f), background.GetComponent<BoxCollider>().size);
    }

    // H5, H11: the loading hint hides after the first frame; the GUI camera sorts as in 2D.
    [Fact]
    public void StartHidesTheHintAndSortsTheGuiCamera()
    {
        StartGame();

        Assert.False(GameObject.Find("ScreenBackground").transform.Find("LoadingHint").gameObject.activeSelf);
        Assert.Equal(TransparencySortMode.Orthographic, GameObject.Find("GUICamera").GetComponent<Camera>().transparencySortMode);
    }

    // H6
    [Fact]
    public void StartRestoresTheSavedVolumes()
    {
        PlayerPrefs.SetFloat("PlayerMusicVolume", 0.25f);
        PlayerPrefs.SetFloat("PlayerSoundVolume", 0.5f);
        StartGame();

        Assert.Equal(0.25f, MasterAudio.PlaylistMasterVolume);
        Assert.Equal(0.5f, MasterAudio.MasterVolumeLevel);
    }

    // H7: the key's text (the stand-in's text is the key), the player id filled in, shrink on;
    // a language change and UpdateLabel re-read the key.
    [Fact]
    public void LabelsShowTheirLocalizedText()
    {
        PlayerPrefs.SetString("DatabaseID", "42");
        StartGame();

        UILabel title = GameObject.Find("TitleLabel").GetComponent<UILabel>();
        Assert.Equal("MAIN_TITLE", title.text);
        Assert.True(title.vDShrinkToFit);
        Assert.Equal("42", GameObject.Find("CheatLabel").GetComponent<UILabel>().text);
        Assert.True(GameObject.Find("NoteLabel").GetComponent<UILabel>().vDShrinkToFit);

        LocalizeUILabel localize = title.GetComponent<LocalizeUILabel>();
        localize.Key = "SETTINGS";
        title.gameObject.BroadcastMessage("ChangedLanguage", LanguageCode.EN);
        Assert.Equal("SETTINGS", title.text);
        localize.Key = "LOADING";
        localize.UpdateLabel();
        Assert.Equal("LOADING", title.text);
    }

    [Fact]
    public void LabelWithoutUILabelLogsAnError()
    {
        string log = Logged(() => new GameObject("Bare").AddComponent<LocalizeCheatLabel>().Key = "K");

        Assert.Contains("No UILabel found Object Name:Bare", log);
    }

    // H8: the saved level sets the quality at start; every level-0 object has run its Lod().
    [Theory]
    [InlineData(0, 2)]
    [InlineData(2, 1)]
    [InlineData(4, 0)]
    public void StartAppliesTheSavedLevelOfDetail(int level, int quality)
    {
        QualitySettings.SetQualityLevel(-1);
        PlayerPrefs.SetInt("LodLevel", level);
        StartGame();

        Assert.Equal(quality, QualitySettings.level);
        Assert.Equal("Mobile/Diffuse", GameObject.Find("CourtFloor").GetComponent<Renderer>().sharedMaterial.shader.name);
    }

    // H2: only listed names play; after OnDestroy the listener is gone from the bus.
    [Fact]
    public void PlayAnimationMessagePlaysListedClips()
    {
        StartGame();
        GameObject trophy = GameObject.Find("Trophy");
        Animation clips = trophy.GetComponent<Animation>();
        clips.AddClip("Shine", 1f);

        Postmaster.GetInstance().SendMessage(PMMessageType.PM_GUI_PLAY_ANIMATION, "Shine");
        Assert.False(clips.isPlaying);
        Postmaster.GetInstance().SendMessage(PMMessageType.PM_GUI_PLAY_ANIMATION, "Pulse");
        Assert.Equal("Pulse", clips.playingClip);

        Object.Destroy(trophy);
        EngineHost.Step();
        string log = Logged(() => Postmaster.GetInstance().SendMessage(PMMessageType.PM_GUI_PLAY_ANIMATION, "Pulse"));
        Assert.DoesNotContain("EXCEPTION", log);
    }

    // H12: leaving the shop screen slides it out; a stale callback id is ignored; at the end the
    // finish event is sent, the screen is off and the flow goes on without the helper component.
    [Fact]
    public void LeavingAScreenSlidesItOut()
    {
        StartGame();
        GameObject shop = GameObject.Find("ShopScreen");

        Scene.ScreenFlow.SendEvent("ToMain");
        EngineHost.Step();
        iTweenFSMEvents events = shop.GetComponent<iTweenFSMEvents>();
        Assert.Equal(iTweenFSMEvents.itweenIDCount, events.itweenID);
        shop.SendMessage("OnTweenComplete", events.itweenID + 1);
        Assert.DoesNotContain("SlidOut", Scene.ScreenFlow.sentEvents);

        EngineHost.RunUntil(() => Scene.ScreenFlow.ActiveStateName == "Main", 60);
        EngineHost.Step();
        Assert.Equal("Main", Scene.ScreenFlow.ActiveStateName);
        Assert.Contains("SlidOut", Scene.ScreenFlow.sentEvents);
        Assert.False(shop.activeSelf);
        Near(new Vector3(-1400f, 0f, 0f), shop.transform.localPosition);
        Assert.Null(shop.GetComponent<iTweenFSMEvents>());
    }
}
