/*
 * Tests the achievements list and the Gumbler map entry by sending events to the main flow FSM and
 * Unity messages by name. Each test calls Start() first, then sets state on the singletons (the
 * achievement manager, UserPrefs) and only then triggers the screen, because the screen reads that
 * state when it is shown. The rows are read back from the grid parent after each flow event.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The achievements list and the Gumbler map entry.
public class G_ScreenTests : G_Base
{
    // G1: one row per achievement, earned ones starred; rows draw only inside the trigger; hiding
    // releases the badges.
    [Fact]
    public void AchievementsListMarksEarnedOnes()
    {
        // Start must come first, so that RootSingleton and the flow FSMs exist before the manager
        // is filled.
        Start();
        AchievementManager manager = RootSingleton.instance.myAchievementManager;
        // Both entries are added before the screen opens, so the rows built on MapToAchievements
        // show both; a2 is the only earned one.
        manager.myAchievements.Add(new Achievement { myGooglePlayID = "a1", myName = "First", myDescr = "Win once", myImage = "Badges/a1" });
        manager.myAchievements.Add(new Achievement { myGooglePlayID = "a2", myName = "Second", myDescr = "Win twice", myImage = "Badges/a2" });
        manager.myEarnedAchievements.Add("a2");

        Flow(GUI_FlowFsm.FSM_MAIN).SendEvent("MapToAchievements");

        List<AchievementPrefab> rows = Rows<AchievementPrefab>(Scene.Achievements.myGridParent);
        // The rows follow the list order, so First comes before Second.
        Assert.Equal(new[] { "First", "Second" }, rows.ConvertAll(r => r.myTitle.text));
        Assert.Equal("Win twice", rows[1].myDescr.text);
        Assert.False(rows[0].myStar.activeSelf);
        // An unearned row keeps its default texture; the earned row's texture is loaded, and its
        // name is a2.
        Assert.Same(rows[0].myDefaultTexture, rows[0].myRenderer.material.mainTexture);
        Assert.True(rows[1].myStar.activeSelf);
        Assert.Equal("a2", rows[1].myRenderer.material.mainTexture.name);

        // Only a collider named AchievementTrigger switches the renderer: entering turns it on and
        // leaving turns it off, while a collider named Other leaves it off.
        BoxCollider trigger = new GameObject("AchievementTrigger").AddComponent<BoxCollider>();
        rows[0].SendMessage("OnTriggerEnter", trigger);
        Assert.True(rows[0].myRenderer.enabled);
        rows[0].SendMessage("OnTriggerExit", trigger);
        Assert.False(rows[0].myRenderer.enabled);
        rows[0].SendMessage("OnTriggerEnter", new GameObject("Other").AddComponent<BoxCollider>());
        Assert.False(rows[0].myRenderer.enabled);

        // Earning a1 after the screen is built does not star row 0 until the screen is shown
        // again.
        manager.myEarnedAchievements.Add("a1");
        // Leaving for the leaderboard clears the badge textures, so row 1's texture is null.
        // Reopening leaves two rows, not a second set, and the same row 0 object now shows its
        // star.
        Flow(GUI_FlowFsm.FSM_MAIN).SendEvent("MapToLeaderboard");
        Assert.Null(rows[1].myRenderer.material.mainTexture);
        Flow(GUI_FlowFsm.FSM_MAIN).SendEvent("MapToAchievements");
        Assert.Equal(2, Rows<AchievementPrefab>(Scene.Achievements.myGridParent).Count);
        Assert.True(rows[0].myStar.activeSelf);
    }

    // G19: the entry opens the Gumbler screen unless the map is being dragged; its collider is off
    // during the intro; the exit text is the normal one (Gumbler is off).
    [Fact]
    public void GumblerEntryOpensItsScreenUnlessTheMapMoves()
    {
        Start();
        VDGumbler_InfoScreen entry = Scene.GumblerInfo;
        PlayMakerFSM main = Flow(GUI_FlowFsm.FSM_MAIN);
        // The collider state is read when the object is enabled, so each UserPrefs change is
        // followed by an off/on toggle. Intro level 1 leaves the collider off, and level 0 turns
        // it on.
        NordeRen.UserPrefs.SetInt("StartIntroLevel", 1);
        entry.gameObject.SetActive(false);
        entry.gameObject.SetActive(true);
        Assert.False(entry.GetComponent<BoxCollider>().enabled);

        NordeRen.UserPrefs.SetInt("StartIntroLevel", 0);
        entry.gameObject.SetActive(false);
        entry.gameObject.SetActive(true);
        Assert.True(entry.GetComponent<BoxCollider>().enabled);

        // This is a press, a 40-pixel drag, a release and then a click. The drag makes the click
        // not count, so the main flow never gets GlobalToGumblerScreen.
        entry.SendMessage("OnPress", true);
        entry.SendMessage("OnDrag", new Vector2(40f, 0f));
        entry.SendMessage("OnPress", false);
        entry.SendMessage("OnClick");
        Assert.DoesNotContain("GlobalToGumblerScreen", main.sentEvents);

        // A press and release with no drag lets the click through, and the Gumbler event is the
        // last one the main flow receives.
        entry.SendMessage("OnPress", true);
        entry.SendMessage("OnPress", false);
        entry.SendMessage("OnClick");
        Assert.Equal("GlobalToGumblerScreen", main.LastEvent);

        // With the exit text enabled, it shows the in-game exit key, and the object named
        // GumblerOnly stays active.
        Scene.GumblerExitText.SetActive(true);
        Assert.Equal("POPUP_EXITFROMINGAME_DESC", Scene.GumblerExitText.GetComponentInChildren<UILabel>().text);
        Assert.True(GameObject.Find("GumblerOnly").activeSelf);
    }
}
