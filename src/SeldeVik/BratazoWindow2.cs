/*
 * Hosts a message popup on a Unity object. BuildMessage turns a message into a visual tree of a
 * title bar, the content elements and a box of action buttons, then lays the tree out at the popup
 * width and centres it in the given parent. Each button runs performAction, which plays a click
 * sound, merges the clicked action with the values of all registered inputs and hands the result
 * to the callback stored on the popup context. Context and resources are shared through static
 * fields of VisualFactory and VisualObject, so they are set before any visual is built.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Reflection;

namespace SeldeVik {
    /// <summary>
    /// Guarantees the AudioSource that Awake fetches for the click sound.
    /// </summary>
    [RequireComponent(typeof(AudioSource))]
    public class BratazoWindow2 : BratazoPopup {
        AudioSource audio;
        public void OnMouseDown() {
        }
        public static BratazoWindow2 instance;
        public void Awake() {
            audio = GetComponent<AudioSource>();
        }
        #region fields
        /// <summary>
        /// setStylesheet looks these private fields up by name, so their names act as stylesheet
        /// keys.
        /// </summary>
        int listItemHeight = 75;
        int listHeight = 300;
        int headerFontSize = 30;
        int headerFontPaddingTop = 5;
        int headerFontPaddingBottom = 10;
        int subheaderFontSize = 25;
        int textFontSize = 18;
        int buttonFontSize = 20;
        int imageHeight = 120;
        int buttonHeight = 48;
        int windowContentPaddingX = 20;
        int windowPaddingX = 60;
        int windowPaddingY = 30;
        int elementPadding = 10;
        int contentHeader = 10;
        int contentFooter = 10;
        int windowPortraitWidth = 500; 
        int windowLandscapeWidth = 700; 
        int closeButtonOffsetX = 76;
        int closeButtonOffsetY = 32;
        float modalBackgroundAlpha = 0.5f;
        /// <summary>
        /// Volume scale passed to PlayOneShot for the click sound.
        /// </summary>
        float buttonVolume = 0.7f;
        
        #endregion

        #region private class BratazoButton
        class BratazoButton {
            public string label;
            public UnityEngine.Events.UnityAction cb;
        }
        #endregion
        #region private class BratazoTextInput
        class BratazoTextInput {
            public string id;
            public string value;
            public string description;
            public string placeholder;
            public InputField.CharacterValidation validation;
            public bool secure;
            public string contentType;
            public InputField inputField;
        }
        #endregion
        /// <summary>
        /// Valid only after BuildMessage has created the visual root.
        /// </summary>
        public GameObject Window { get { return visualRoot.root.gameObject ; } }        

        #region private class Fields
        class Fields {
            public Image background;
            public Image content;
            public Image contentMarker;
            public Image scroll;
            public Image scrollMarker;
 
        }
        #endregion

        Fields m_fields = new Fields();
        PopupResources popupResources;
        PopupContext popupContext;
        BratazoMessage __msg;
        Func<Dictionary<string, object>, object> __cb;
       

        Vbox main;
        VisualRoot visualRoot;
        Image window;
        
        /// <summary>
        /// Matches each key to a private instance field of this object's runtime type. int fields
        /// expect a boxed long and float fields a boxed double, and a value boxed as any other type
        /// throws on unboxing. Other field types take the value as it is. For example,
        /// {"buttonHeight": 60L} sets buttonHeight to 60.
        /// </summary>
        public void setStylesheet(Dictionary<string, object> stylesheet) {
            foreach(string k in stylesheet.Keys) {
                FieldInfo fi = this.GetType().GetField(k, BindingFlags.Instance | BindingFlags.NonPublic);
                if(fi != null) {
                    Type fiType = fi.FieldType;
                    if(fiType.Equals(typeof(int))) {
                        fi.SetValue(this, (int)((long)stylesheet[k]));
                    }
                    else if(fiType.Equals(typeof(float))) {
                        fi.SetValue(this, (float)((double)stylesheet[k]));
                    }
                    else {
                        fi.SetValue(this, stylesheet[k]);
                    }
                }
                else {
                    // Unknown keys are only logged; the remaining keys are still applied.
                    Logger.debug("KarmaWindow.setStylesheet: Field not found: " + k);
                }
            }
        }

        public void setInputValue(string inputId, string value) {
            main.setInputValue(inputId, value);
        }

        /// <summary>
        /// Copies the action's keys first, then the input values, which overwrite any action key of
        /// the same name, and finally the fixed type and action entries. For example, action
        /// {action: "buy", label: "Buy"} with input {email: "a"} gives {action: "buy", label:
        /// "Buy", email: "a", type: "buttonClicked"}.
        /// </summary>
        public void performAction(Dictionary<string,object> action) {
            Dictionary<string, object> inputValues = (popupContext as PopupContext2).getInputValues();
            if(!BratazoEngine.instance.isMuted) {
                audio.PlayOneShot(popupResources.buttonClick, buttonVolume);
            }
            Dictionary<string, object> finalState = new Dictionary<string, object>();
            foreach(string k in action.Keys) {
                finalState[k] = action[k];
            }
            foreach(string k in inputValues.Keys) {
                finalState[k] = inputValues[k];
            }
            finalState["type"] = "buttonClicked";
            // Restores the action name even if an input with the id "action" overwrote it, and
            // throws KeyNotFoundException when the action has no "action" entry.
            finalState["action"] = action["action"];

            // Without a callback a click only plays the sound; the callback's return value is
            // ignored.
            if((popupContext as PopupContext2).callback != null) {
                (popupContext as PopupContext2).callback.Invoke(finalState);
                }
        }


        public void Cleanup() {
            // Unity's overloaded truth test is false once the root has been destroyed, so a second
            // Cleanup skips Destroy.
            if(visualRoot.root) {
                Destroy(visualRoot.root.gameObject);
            }
            Resources.UnloadUnusedAssets();
            System.GC.Collect();
        }


        /// <summary>
        /// Deserializes the raw dictionary into a message and builds from that.
        /// </summary>
        public override void BuildMessage(PopupContext pc, PopupResources pr, Image parent, Dictionary<string, object> msg, Func<Dictionary<string, object>, object> cb) {
            BratazoMessage km = (BratazoMessage)SeldeVik.Deserializer.instantiateFromData(typeof(BratazoMessage), msg);
            BuildMessage(pc, pr, parent, km, cb);
        }

        
        /// <summary>
        /// The static fields must be set first because visual constructors read them, and the
        /// portrait override must come before any use of WindowWidth, which reads
        /// availablePopupWidth.
        /// </summary>
        public override void BuildMessage(PopupContext pc, PopupResources pr, Image parent, BratazoMessage km, Func<Dictionary<string, object>, object> cb) {
            popupResources = pr;
            popupContext = pc;
            VisualFactory vf = new VisualFactory(pc, pr);
            VisualFactory.popupResources = popupResources;
            VisualFactory.popupContext = popupContext;
            VisualObject.popupResources = popupResources;
            VisualObject.popupContext = popupContext;
            if(km.forcePortraitMode) {
                popupContext.availablePopupWidth = PopupContext.portraitWidth;
            }
            ((PopupContext2)SeldeVik.VisualObject.popupContext).callback  = cb;
            Debug.Log("BratazoWindow2.BuildMessage: available width " + popupContext.availablePopupWidth);

            // Height 0 leaves the root's height to be set from the content after layout.
            RootElement mainElement = new RootElement() { cls = "MainWindow", width = "" + WindowWidth + "px", height = "0"};
            
           
            
            visualRoot = new VisualRoot(mainElement);
            visualRoot.setParent(parent);
           
             // A sprite border holds left, bottom, right and top, so w is the top border and the
             // title bar is as tall as that border.
             Vector4 borders = visualRoot.root.sprite.border;

           
            VboxElement vboxElement = new VboxElement() { id = "main", cls="root", width = "" + WindowWidth};
            main = new Vbox(vboxElement); 
            Stack<VisualContainer> stack = new Stack<VisualContainer>();
            stack.Push(main);

            HboxElement titleBoxElement = new HboxElement() {
                id = "TitleBox", cls = "TitleBox",
                width = "100%",
                height = "" + borders.w,
                alignment = "center"
            };
            Hbox titleBox = new Hbox(titleBoxElement);
            TextElement titleElement = new TextElement() { id = "title", cls = "TitleText", text = km.title, fontSize = 30,
            color = new ColorSpec() { r = 1, g = 1, b = 1, a=1},
                width = "100%", height = "0", alignment="center"};
            VisualText title = new VisualText(titleElement);
            titleBox.add(title);

            main.add(titleBox);
           

            if(km.content != null) {
                
                // Elements whose factory result is null are logged and skipped, so the popup still
                // builds.
                foreach(DocElement de in km.content) {
                   
                    VisualObject vo = VisualFactory.create(de);
                    if(vo != null) {
                        main.add(vo);
                        
                    }
                    else {
                        Logger.debug("DocElement type " + de.GetType() + " did not produce a VisualObject");
                    }
                }
            }
            

            BratazoButton closeButton = null;
            List<BratazoButton> buttons = new List<BratazoButton>();
            
            VboxElement actionButtons = new VboxElement() { id="ButtonBox", cls = "ButtonBox", width = "100%", height = "0", alignment="center" };
            Vbox actionButtonsBox = new Vbox(actionButtons);
            UnityEngine.Events.UnityAction closeButtonEvent = null;
            // A label of "$closeButton" becomes the window's close button instead of an action
            // button; if several actions carry it, the last one wins.
            foreach(Dictionary<string,object> action in km.actions) {
                Dictionary<string,object> __act = action;
                string bLabel = (string)__act["label"]; 
                // Each lambda holds its own action dictionary, so every button reports its own
                // action.
                UnityEngine.Events.UnityAction lambda = new UnityEngine.Events.UnityAction(()=>{ performAction(__act); return; });
                if(bLabel == "$closeButton") {
                
                    closeButtonEvent = lambda;
                }
                else {
                    ButtonElement be = new ButtonElement () { label = bLabel, cls = "ActionButton", onClick = action };
                    VisualButton button = new VisualButton(be);
                    actionButtonsBox.add(button);
                }
            }
            main.add(actionButtonsBox);

            visualRoot.add(main);
            // Width is fixed at the popup width; height 0 is passed and main's target height is
            // read back afterwards.
            main.computeSize(new Dimension(WindowWidth, Unit.PX), new Dimension(0, Unit.PX));
            // Places main's top-left corner half a width left of and half a height above the
            // root's position; a 500 wide, 400 high box at (0,0) gets (-250, 200). localPosition
            // is then reset to the parent's origin.
            main.setGeometry(visualRoot.root.transform.position.x - WindowWidth/2,
                visualRoot.root.transform.position.y + main.targetHeight.value / 2,
                WindowWidth, main.targetHeight.value);
            main.getTransform().localPosition = new Vector2(0,0);
            // The root takes main's computed height so its background fits the content.
            visualRoot.getTransform().sizeDelta = new Vector2(WindowWidth, main.targetHeight.value);
            visualRoot.targetHeight.value = main.targetHeight.value;
            visualRoot.targetHeight.unit = Unit.PX;
            // The close button is added only after the root has its final size.
            if(closeButtonEvent != null)
                visualRoot.addCloseButton(closeButtonEvent);
            visualRoot.getTransform().localScale = new Vector3(1,1,1);
            visualRoot.getTransform().localPosition = new Vector2(0,0);
        }
        
        /// <summary>
        /// Meaningful only after BuildMessage has laid out main.
        /// </summary>
        public override Vector2 finalSize() {
            return new Vector2(main.targetWidth.value, main.targetHeight.value);
        }

         

        // == UTILITIES ==

        Image AddImage(string name, Sprite sprite, Transform parent) {
            // Creates a named GameObject with a CanvasRenderer and an Image, parents it and
            // assigns the sprite.
            Image theImage = new GameObject(name, typeof(CanvasRenderer)).AddComponent<Image>();
            theImage.rectTransform.SetParent(parent);
            theImage.sprite = sprite;
            return theImage;
        }

        /// <summary>
        /// Reads the context's popup width on every access, so a later change to
        /// availablePopupWidth changes it too.
        /// </summary>
        public float WindowWidth { 
            get {
                return popupContext.availablePopupWidth;
            }
        }


    }
}
