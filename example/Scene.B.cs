// Area B: the in-game messaging SDK. Its start component (BratazoUIScript, server address pointed at
// the stand-in SDK backend), the SDK's popup canvas (BratazoPopupManager with its resources, the
// game's BratazoManagerScript and the screen tracker), the top bar's SDK button and the in-game
// gate on SDK popups. The stand-in backend serves a small rules script: the SDK button's event
// answers with an info popup.
using HutongGames.PlayMaker.Actions;
using SeldeVik;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scene
{
    public const string BratazoAppId = "basketball";

    // The rules that the stand-in SDK backend serves as the content package's "assets/rules".
    public const string BratazoRules = @"
var rules = {};
function initFuncs() {
  rules.bratazoMenu = function(evt) {
    return {kind: 'info', msg: {title: 'Bratazo', priority: 50,
      content: [{type: 'TextElement', text: 'Play, earn points and support a good cause.'}],
      actions: [{label: '$closeButton', action: 'closePopup'},
                {label: 'Settings', action: 'sendEvent', evt: {kind: 'bratazoSettings'}},
                {label: 'OK', action: 'closePopup'}]}};
  };
  rules.bratazoSettings = function(evt) {
    return {kind: 'info', msg: {title: 'Settings', priority: 50,
      content: [{type: 'TextElement', text: 'Your points: ' + currentUser.kps}],
      actions: [{label: '$closeButton', action: 'closePopup'}]}};
  };
}
";

    public static BratazoUIScript Bratazo;
    public static BratazoPopupManager BratazoPopups;
    public static BratazoManagerScript BratazoManager;
    public static GameObject BratazoTopBar;
    public static GameObject BratazoButton;

    static partial void AreaB()
    {
        if (SdkServer.RulesScript == null) SdkServer.RulesScript = BratazoRules;
        AutoTest.discoveryAddress = "127.0.0.1";

        GameObject sdk = Inactive("Bratazo", null);
        Bratazo = sdk.AddComponent<BratazoUIScript>();
        Bratazo.BratazoAppId = BratazoAppId;
        Bratazo.BratazoServer = SdkServer.BaseUrl;
        Bratazo.Portrait = true;
        sdk.SetActive(true);

        // The popup canvas: its camera shows only while a popup sequence is on.
        GameObject canvas = Inactive("BratazoCanvas", null);
        Camera camera = canvas.AddComponent<Camera>();
        PopupResources resources = canvas.AddComponent<PopupResources>();
        resources.buttonClick = new AudioClip();
        resources.m_windowBackground = new Sprite { border = new Vector4(20, 20, 20, 60) };
        resources.m_closeButtonNormal = new Sprite();
        resources.m_closeButtonPressed = new Sprite();
        resources.m_buttonNormal = new Sprite();
        resources.m_buttonPressed = new Sprite();
        resources.m_placeholderImage = new Sprite();
        resources.m_spinnerSprite = new Sprite();
        resources.m_solidWhiteSprite = new Sprite();
        resources.m_transparentSprite = new Sprite();
        resources.m_font = new Font();
        GameObject modal = Inactive("ModalBackground", canvas.transform);
        BratazoPopups = canvas.AddComponent<BratazoPopupManager>();
        BratazoPopups.popupResources = resources;
        BratazoPopups.modalBackground = modal.AddComponent<Image>();
        BratazoManager = canvas.AddComponent<BratazoManagerScript>();
        BratazoManager.bratazoCamera = camera;
        BratazoManager.bratazoGO = canvas;
        canvas.AddComponent<BratazoScreenTracker>();
        canvas.SetActive(true);

        // While a match is played the SDK's popups wait (the in-game state's priority action).
        Flows[GUI_FlowFsm.FSM_INGAME].AddAction("Ingame", new BratazoBookendPriority { priority_in = BratazoEngine.MAX_PRIORITY, priority_out = BratazoEngine.MIN_PRIORITY });

        // The top bar (NGUI, under its own camera): with the SDK button and points, or without.
        GameObject ui = Inactive("BratazoTopBarCamera", null);
        ui.AddComponent<Camera>();
        ui.AddComponent<UICamera>();
        BratazoTopBar = Inactive("TopBar", ui.transform);
        BratazoBarSelector selector = BratazoTopBar.AddComponent<BratazoBarSelector>();
        selector.barWithBratazo = new GameObject("BarWithBratazo");
        selector.barWithBratazo.transform.SetParent(BratazoTopBar.transform, false);
        selector.barWithoutBratazo = new GameObject("BarWithoutBratazo");
        selector.barWithoutBratazo.transform.SetParent(BratazoTopBar.transform, false);
        BratazoButton = new GameObject("BratazoButton");
        BratazoButton.transform.SetParent(selector.barWithBratazo.transform, false);
        BratazoButton.AddComponent<UILabel>();
        BratazoButton.AddComponent<BratazoUpdatePointDisplay>().enableButton = BratazoButton.AddComponent<BoxCollider>();
        BratazoButton.AddComponent<BratazoMenuClick>();
        GameObject settings = new GameObject("BratazoSettingsButton");
        settings.transform.SetParent(selector.barWithBratazo.transform, false);
        settings.AddComponent<BoxCollider>();
        settings.AddComponent<BratazoSettingsClick>();
        ui.SetActive(true);
        BratazoTopBar.SetActive(true);
    }
}
