/*
 * Builds a modal popup out of Unity UI objects from a message description, lays its children out
 * in one vertical column, and routes button and list-row clicks back to a caller-supplied
 * callback. BuildMessage (the dictionary overload first deserializes into BratazoMessage) appends
 * children to the window image in document order through the Cascade* helpers, which create
 * objects with AddImage, AddText and related factories; content and scroll regions are bracketed
 * by a start image and a zero-height marker image. CascadeElements then measures the children,
 * turns an over-tall scroll region into a masked ScrollRect, sizes the window, and PopulateCascade
 * positions every child top to bottom. m_fields, popupResources and popupContext are the shared
 * state, and BuildMessage must set them before any helper runs. Text inputs are recorded so that
 * button clicks can copy their typed values into the action dictionary handed to the callback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Reflection;

namespace SeldeVik
{
	/// <summary>
	/// Button callbacks play their click sound through the AudioSource this attribute guarantees on
	/// the same GameObject.
	/// </summary>
	[RequireComponent (typeof (AudioSource))]
	public class BratazoWindow : BratazoPopup {
	    /// <summary>
	    /// Holds the UI objects created for this popup; layout code finds region boundaries by
	    /// comparing children against these references.
	    /// </summary>
	    Fields m_fields = new Fields();
	    private DeviceOrientation curOrient = DeviceOrientation.Portrait;
	    /// <summary>
	    /// Cached in Awake and used only for the button click sound.
	    /// </summary>
	    private AudioSource audio;
	    
	    // Orientation of the popup window
	    [SerializeField]
	    private WindowOrientation m_orient = WindowOrientation.WindowPortrait;
	    
	    public Sprite[] m_causeCategories;
	    
	    // Styles
	    private int listItemHeight = 75;
	    /// <summary>
	    /// Maximum height of a scroll region before CascadeElements makes it scrollable; a taller
	    /// region is clipped to exactly this height.
	    /// </summary>
	    private int listHeight = 300;
	    private int headerFontSize = 30;
	    private int headerFontPaddingTop = 5;
	    /// <summary>
	    /// Used as the font size of an empty text line after the title, so it sets the gap under
	    /// the title rather than the size of any glyphs.
	    /// </summary>
	    private int headerFontPaddingBottom = 10;
	    private int subheaderFontSize = 25;
	    /// <summary>
	    /// Font size of the labels beside text inputs and checkboxes.
	    /// </summary>
	    private int textFontSize = 18;
	    /// <summary>
	    /// Font size of button labels, and also of the typed text and placeholder inside input
	    /// fields.
	    /// </summary>
	    private int buttonFontSize = 20;
	    /// <summary>
	    /// Side of the square box each image gets, and the unit CascadeImages uses to measure the
	    /// width budget of an image row.
	    /// </summary>
	    private int imageHeight = 120;
	    /// <summary>
	    /// Height of a button row, of a text-input row and of each checkbox cell.
	    /// </summary>
	    private int buttonHeight = 48;
	    
	    // Paddings
	    private int windowContentPaddingX = 20;
	    /// <summary>
	    /// Subtracted on both sides of the window width. For a 500-wide window this gives a
	    /// 380-wide wrapper, and adding windowContentPaddingX on each side gives a 340-wide content
	    /// column.
	    /// </summary>
	    private int windowPaddingX = 60;
	    /// <summary>
	    /// Top margin applied by PopulateCascade. CascadeElements starts its running height at
	    /// twice this minus elementPadding, so that the trailing padding of the last element
	    /// completes an equal margin at the bottom.
	    /// </summary>
	    private int windowPaddingY = 30;
	    /// <summary>
	    /// Vertical gap added after every laid-out child, and the spacing inside vertical
	    /// collections.
	    /// </summary>
	    private int elementPadding = 10;
	    /// <summary>
	    /// Extra space inside the content panel above its first element; contentFooter below is the
	    /// matching space after its last element.
	    /// </summary>
	    private int contentHeader = 10;
	    private int contentFooter = 10;
	    
	    private int windowPortraitWidth = 500;
	    private int windowLandscapeWidth = 700;
	    /// <summary>
	    /// Subtracted from half the window width and half the window height to pull the close
	    /// button in from the top-right corner.
	    /// </summary>
	    private int closeButtonOffsetX = 76;
	    private int closeButtonOffsetY = 32;
	    
	    // Color of modal background
	    private float modalBackgroundAlpha = 0.5f;
	    /// <summary>
	    /// Volume scale passed to PlayOneShot for the button click.
	    /// </summary>
	    private float buttonVolume = 0.7f;
	    
	    public static BratazoWindow instance;
	    
	    /// <summary>
	    /// Data sources for ItemList elements whose populateFrom names them. BuildMessage iterates
	    /// the matching list directly, so it must be assigned before a message that refers to it is
	    /// built.
	    /// </summary>
	    private List<Cause> causes;
	    private List<Game> games;
	    private List<User> friends;
	    private List<NewsItem> news;
	    
	    // Current popup instance and callback
	    BratazoMessage __msg;
	    Func<Dictionary<string,object>,object> __cb;
	    /// <summary>
	    /// Supplies sprites, colours, font and click sound; every Add* helper reads it, so it must
	    /// be set before the first helper runs.
	    /// </summary>
	    PopupResources popupResources;
	    /// <summary>
	    /// Supplies availablePopupWidth, from which WindowWidth and every derived width are
	    /// computed.
	    /// </summary>
	    PopupContext popupContext;
	    
	    /// <summary>
	    /// Set at the end of CascadeElements and returned by finalSize; both stay zero until a
	    /// message has been built.
	    /// </summary>
	    float finalWidth;
	    float finalHeight;
	    
	    /// <summary>
	    /// Relies on Unity's object truthiness, so this returns null before BuildMessage has run
	    /// and after Cleanup has destroyed the window.
	    /// </summary>
	    public GameObject Window {
	        get { return m_fields.window ? m_fields.window.gameObject : null; }
	    }

        /// <summary>
        /// forcePortrait is only consulted once a window exists. Before that, or with no forcing,
        /// the serialized m_orient is returned.
        /// </summary>
        public WindowOrientation Orient {
            get { return m_fields != null && m_fields.window != null ? (m_fields.forcePortrait ? WindowOrientation.WindowPortrait : m_orient) : m_orient; }
        }

        /// <summary>
        /// Overrides the private instance style fields by name through reflection. Each key is
        /// looked up as a field, and the value is unboxed to the field's type. Values are read
        /// while the window is built, so changes only affect windows built afterwards.
        /// </summary>
        public void setStylesheet(Dictionary<string,object> stylesheet) {
            foreach (var key in stylesheet.Keys) {
                FieldInfo fieldInfo = this.GetType().GetField(key, BindingFlags.NonPublic | BindingFlags.Instance);
                if (fieldInfo != null) {
                    Logger.debug("KarmaWindow.setStylesheet: " + key + " = " + stylesheet[key]);
                    Type fieldType = fieldInfo.FieldType;
                    if (fieldType.Equals(typeof(int))) {
                        // Unboxing needs the exact boxed type: an int field expects a boxed long
                        // (for example 75L becomes 75), and a float field expects a boxed double.
                        // Any other boxed type throws InvalidCastException.
                        fieldInfo.SetValue(this, (int)(Int64)stylesheet[key]);
                    } else if (fieldType.Equals(typeof(float))) {
                        fieldInfo.SetValue(this, (float)(Double)stylesheet[key]);
                    } else {
                        // Other field types are assigned as is; SetValue throws if the value is
                        // not assignable to the field.
                        fieldInfo.SetValue(this, stylesheet[key]);
                    }
                } else {
                    // Unknown keys are only logged and do not stop the remaining keys from being
                    // applied.
                    Logger.debug("KarmaWindow.setStylesheet: Field not found: " + key);
                }
            }
            
        }
	    
	    /// <summary>
	    /// Per-window references that CascadeElements and PopulateCascade compare by identity
	    /// against the window's children. contentMarker and scrollMarker also indicate that their
	    /// region has ended.
	    /// </summary>
	    private class Fields {
	        public Image background;
	        public Image window;
	        public Image content;
	        public Image contentMarker;
	        public Image scroll;
	        public Image scrollMarker;
	        /// <summary>
	        /// Copied from the message so that Orient can report portrait when the message forces
	        /// it.
	        /// </summary>
	        public bool forcePortrait;
	        
	        /// <summary>
	        /// Filled by CascadeTextInput and read by every button callback at click time.
	        /// </summary>
	        public List<BratazoTextInput> inputFields = new List<BratazoTextInput>();
	        /// <summary>
	        /// Filled by CascadeCheckbox.
	        /// </summary>
	        public List<BratazoToggle> toggles = new List<BratazoToggle>();
	    }
	    
	    /// <summary>
	    /// A row button; BuildMessage diverts an action labelled "$closeButton" to the corner close
	    /// button instead.
	    /// </summary>
	    private class BratazoButton {
	        public string label;
	        public UnityEngine.Events.UnityAction cb;
	    }
	    
	    /// <summary>
	    /// Describes one labelled input row; inputField is attached after creation, so that
	    /// callbacks can read the live text.
	    /// </summary>
	    private class BratazoTextInput {
	        public string id;
	        public string value;
	        public string description;
	        public string placeholder;
	        /// <summary>
	        /// BuildMessage always sets this to None.
	        /// </summary>
	        public InputField.CharacterValidation validation;
	        
	        public bool secure;
	        /// <summary>
	        /// Only "password" and "email" change the input; other non-null values leave the
	        /// InputField defaults, and null selects Standard.
	        /// </summary>
	        public string contentType;
	        
	        public InputField inputField;
	    }
	    
	    /// <summary>
	    /// Describes one labelled checkbox; toggle is attached after creation.
	    /// </summary>
	    private class BratazoToggle {
	        public string id;
	        public bool value;
	        public string description;
	        
	        public UnityEngine.UI.Toggle toggle;
	    }
	    
	    /// <summary>
	    /// name carries the image URL for ImageLoader, and width and height are used only for their
	    /// ratio in CascadeImages.
	    /// </summary>
	    private class BratazoImage {
	        public string name;
	        public int width;
	        public int height;
	    }
	    
	    private struct BratazoLabeledImage {
	        public string name;
	        public string image;
	    }
	    
	    /// <summary>
	    /// Data for one list row; cb becomes the row Button's onClick listener.
	    /// </summary>
	    private struct BratazoListElement {
	        public BratazoLabeledImage[] categories;
            public string image;
            public string title;
            public string subtitle;
            public UnityEngine.Events.UnityAction cb;
	    }
	    
	    public BratazoWindow() {
	        Logger.debug("BRATAZOWINDOW");
	    }
	    
	    /// <summary>
	    /// Caches the AudioSource that RequireComponent guarantees.
	    /// </summary>
	    public virtual void Awake() {
	        Logger.debug("KarmaWindow.Awake " + GetInstanceID());
            audio = GetComponent<AudioSource>();
	    }
	    
	    private void init() {
	        Logger.debug("BratazoWindow.init");
	        gameObject.AddComponent<GraphicRaycaster>();
	        
	        audio = GetComponent<AudioSource>();
	        if (!FindObjectOfType<StandaloneInputModule>()) {
	            gameObject.AddComponent<StandaloneInputModule>();
	        }
	        if (!FindObjectOfType<TouchInputModule>()) {
	            gameObject.AddComponent<TouchInputModule>();
	        }
	    }
	    
	    // Update is called once per frame
	    void Update () {
	        
	    }
	    
	    /// <summary>
	    /// Destroying the window object also destroys every child built under it, while the parent
	    /// background passed to BuildMessage is left to its owner. The unload and the forced
	    /// collection are both costly, so this belongs at dismissal rather than per frame.
	    /// </summary>
	    public void Cleanup ()
	    {
	        if (m_fields.window) {
	            Destroy (m_fields.window.gameObject);
	        }
	        Resources.UnloadUnusedAssets ();
	        System.GC.Collect ();
	    }
	    
		/// <summary>
		/// Converts the raw message dictionary into a BratazoMessage and builds from it with the
		/// same callback.
		/// </summary>
		public override void BuildMessage (
		                                   PopupContext pc,
		                                   PopupResources pr,
		                                   Image parent,
		                                   Dictionary<string,object> msg,
		                                   Func<Dictionary<string,object>, object> cb
		                                   )
		{
		    
			BratazoMessage km = (BratazoMessage)Deserializer.instantiateFromData (typeof(BratazoMessage), msg);
            BuildMessage(pc, pr, parent, km, cb);
		}

	    /// <summary>
	    /// Creates the window and its children in display order, because sibling order is the
	    /// top-to-bottom order used by CascadeElements and PopulateCascade. Layout runs once, at
	    /// the end, after all children exist.
	    /// </summary>
	    public override void BuildMessage (
		                                   PopupContext pc,
		                                   PopupResources pr,
		                                   Image parent,
		                                   BratazoMessage km,
		                                   Func<Dictionary<string,object>, object> cb
		                                   )
	    {
	        // These three assignments must come first, since every helper below reads
	        // popupResources and WindowWidth.
	        m_fields.background = parent;
	        popupResources = pr;
            popupContext = pc;
	        
	        // Add background for window
	        m_fields.window = AddImage ("Window", popupResources.m_windowBackground, m_fields.background.transform);
            m_fields.window.rectTransform.anchoredPosition = Vector2.zero;
	        m_fields.window.type = Image.Type.Sliced;
	        
	        Logger.debug("SHOW MESSAGE " + km.title);
	        // The title is created before any content panel exists, so it takes the title colour.
	        CascadeText(km.title, 30, null);
	        // An empty text line acting as a spacer whose preferred height follows from its font
	        // size.
	        CascadeText(String.Empty, headerFontPaddingBottom, null);
	        m_fields.forcePortrait = km.forcePortraitMode;
	        
	        if (km.forcePortraitMode) {
	            // Elements created after this point are sized from the portrait width.
	            popupContext.availablePopupWidth = PopupContext.portraitWidth;
	        }
	        
	        // The content panel is created lazily on the first element, so null or empty content
	        // produces no panel and no marker.
	        bool hadContent = false;
	        // The colour helpers treat an element as inside the content panel while content exists
	        // and contentMarker is still null.
	        m_fields.contentMarker = null;
	        if (km.content != null) {
	            foreach (DocElement element in km.content) {
	                if (!hadContent) {
	                    StartCascadeContent();
	                    hadContent = true;
	                }
	                if (element is TextElement) {
	                    TextElement te = (TextElement)element;
	                    CascadeText(te.text, te.fontSize, te.alignment);
	                } else if (element is ImageList) {
	                    Logger.debug("GOT IMAGE");
	                    ImageList il = (ImageList)element;
	                    var imgs = new List<BratazoImage>();
	                    if (il.imageElements != null) {
	                        foreach (ImageElement elem in il.imageElements) {
	                            // Missing sizes become 0, and int.Parse throws on non-numeric
	                            // text. A zero height makes the aspect term in CascadeImages
	                            // infinite or NaN, so the remainingWidth > 0 test fails.
	                            int w = elem.width != null ? int.Parse(elem.width) : 0;
	                            int h = elem.height != null ? int.Parse(elem.height) : 0;
	                            var im = new BratazoImage() { name = elem.url, width = w, height = h };
	                            imgs.Add(im);
	                        }
	                        CascadeImages(imgs.ToArray());
	                    }
	                } else if (element is BeginScroll) {
	                     // BeginScroll and EndScroll only add boundary images; the elements
	                     // between them become scrollable later if they are too tall.
	                     StartCascadeScroll();
	                } else if (element is EndScroll) {
	                    FinishCascadeScroll();
	                } else if (element is ItemList) {
	                    var items = new List<BratazoListElement>();
	                    
	                    ItemList list = (ItemList)element;
	                    // populateFrom picks a live data list by name; when none matches, the
	                    // static items of the element are used instead.
	                    if (list.populateFrom == "causes") {
	                        foreach (Cause c in causes) {
	                            // Copied into a local so that each row's closure keeps its own
	                            // cause id.
	                            string causeId = c.causeId;
	                            items.Add(new BratazoListElement() { 
	                                title = c.name,
	                                image = c.image,
	                                cb = delegate() {
	                                    // Every row shares one action dictionary, so this row's id
	                                    // is written into its "evt" entry just before cb runs and
	                                    // is cleared afterwards. A row with no action does nothing
	                                    // on click.
	                                    if (list.action != null) {
	                                        if (list.action.ContainsKey("evt")) {
	                                            ((Dictionary<string, object>)list.action["evt"])["id"] = causeId;
	                                        }
	                                        cb(list.action);
	                                        if (list.action.ContainsKey("evt")) {
	                                            ((Dictionary<string, object>)list.action["evt"])["id"] = null;
	                                        }
	                                    }
	                                }
	                                
	                            });
	                        }
	                    } else if (list.populateFrom == "games") {
	                        foreach (Game game in games) {
	                            string gameId = game.gameId;
	                            items.Add(new BratazoListElement() { 
	                                title = game.name,
	                                image = game.image,
	                                cb = delegate() {
	                                    // Same pattern as the cause rows: the game id is stamped
	                                    // into the shared "evt" dictionary before cb is called.
	                                    if (list.action != null) {
	                                        if (list.action.ContainsKey("evt")) {
	                                            ((Dictionary<string, object>)list.action["evt"])["id"] = gameId;
	                                        }
	                                        cb(list.action);
	                                        if (list.action.ContainsKey("evt")) {
	                                            list.action["id"] = null;
	                                        }
	                                    }
	                                }
	                                
	                            });
	                        }
	                    } else if (list.populateFrom == "newsfeed") {
	                        foreach (NewsItem n in news) {
	                            string itemId = n.itemId;
	                            items.Add(new BratazoListElement() { 
	                                title = n.title,
	                                image = n.image!=null?n.image.url:null,
	                                subtitle = String.Empty,
	                                cb = delegate() {
	                                    // Same pattern for news rows, using the item id.
	                                    if (list.action != null) {
	                                        if (list.action.ContainsKey("evt")) {
	                                            ((Dictionary<string, object>)list.action["evt"])["id"] = itemId;
	                                        }
	                                        cb(list.action);
	                                        if (list.action.ContainsKey("evt")) {
	                                            list.action["id"] = null;
	                                        }
	                                    }
	                                }
	                                
	                            });
	                        }
	                    } else if (list.items != null) {
	                        foreach (ListItem li in list.items) {
	                            string title = li.title;
	                            Dictionary<string, object> act = li.action;
	                            items.Add(new BratazoListElement() { 
	                                title = li.title,
                                    image = li.image,
                                    subtitle = li.subtitle,
                                    cb = delegate() {
	                                    Logger.debug("Clicked on " + title);
	                                    if (act != null) {
	                                        cb(act);
	                                    }
	                                }
	                                
	                            });
	                        }
	                    }
	                    
	                    // An empty array adds no rows.
	                    CascadeList(items.ToArray());
	                    
	                } else if (element is InputElement) {
	                    InputElement inEl = (InputElement)element;
	                    // Only the description fields are copied here; the InputField itself is
	                    // created by CascadeTextInput.
	                    BratazoTextInput textInput = new BratazoTextInput() { id = inEl.id, placeholder = inEl.placeholder, description = inEl.description, value = inEl.value, secure = inEl.secure, contentType = inEl.contentType, validation = InputField.CharacterValidation.None };
	                    CascadeTextInput(textInput);
	                }
	            }
	        }
	        
	        // Set when an action is labelled "$closeButton"; that action becomes the corner button
	        // instead of a row button.
	        BratazoButton closeButton = null;
	        if (hadContent) {
	            // The marker is only added when a panel was started. PopulateCascade sizes the
	            // panel when it reaches the marker.
	            FinishCascadeContent();
	        }
	        
	        var actions = new List<BratazoButton>();
	        // Each action must contain a string "label" entry, since the cast and lookup run while
	        // building. The "action" entry is read only on click.
	        foreach (Dictionary<string, object> act in km.actions) {
	            // A fresh local per iteration, so that each button closure holds its own action
	            // dictionary.
	            Dictionary<string, object> action = act;
	            BratazoButton button = new BratazoButton() { label = (string)action["label"], cb = delegate() { 
	                // The click sound is skipped while the engine is muted.
	                if (!BratazoEngine.instance.isMuted) {
	                    audio.PlayOneShot(popupResources.buttonClick, buttonVolume);
	                }
	                Logger.debug("BUTTON PRESSED " + action["label"] + " " + action["action"] + " cb " + cb);
	                Dictionary<string, object> evt = new Dictionary<string, object>();
	                
	                // Copies every input's current text into the action dictionary under the input
	                // id, so cb receives the form values together with "label" and "action". An
	                // input id equal to an existing key overwrites that entry.
	                foreach (var textInput in m_fields.inputFields) {
	                    string formName = textInput.id;
                        string formValue = textInput.inputField.text;
                        Logger.debug("Form parameter: " + formName);
                        action[formName] = formValue;
	                }
	                
	                evt["type"] = "buttonClicked";
	                evt["action"] = action["action"];	                
	                
	                // With no callback, a click only plays the sound and logs.
	                if (cb != null) {
	                    cb(action);
	                }
	            } };
	            
	            if (button.label == "$closeButton") {
	                closeButton = button;
	            } else {
	                actions.Add(button);
	            }
	            
	        }
	        
	        // The row buttons are added last among the window's children, so they sit at the
	        // bottom; the close button is created after layout so it is not stacked with them.
	        CascadeButtons(actions);
	        CascadeElements (closeButton!=null?closeButton.cb:null);
	        
	    }
	    
	    private void CrossFadeAlpha(GameObject gameObject, float target, float animationTime)
	    {
	        Logger.debug("Crossfading");
	        foreach (var graphic in gameObject.GetComponentsInChildren<Graphic>()) {
	            float alpha = graphic.color.a;
	            Color targetColor = new Color(1f, 1f, 1f, alpha);
	            graphic.CrossFadeColor(targetColor, animationTime, false, true);
	        }
	    }
	    
	    /// <summary>
	    /// First measures all window children to find the total height, then shrinks an over-tall
	    /// scroll region into a ScrollRect, sizes the window, positions the children, and finally
	    /// adds the scrollbar and close button.
	    /// </summary>
	    private void CascadeElements(UnityEngine.Events.UnityAction closeButton) {
	        // With the defaults this starts at 50. Three children of heights 40, 60 and 48 end at
	        // 50 + 148 + 30 = 228, which leaves 30 below the last child to match the 30 above the
	        // first.
	        float currentY = 2 * windowPaddingY - elementPadding;
	        
	        float scrollY = 0;
	        float scrollMarkerY = 0;
	        
	        foreach (RectTransform elem in m_fields.window.rectTransform) {
	            
	            // The scroll start and the marker record their Y but add no height or padding,
	            // because both have zero height here.
	            if (m_fields.scroll && elem == m_fields.scroll.rectTransform) {
	                scrollY = currentY;
	                continue;
	            }
	            
	            if (m_fields.scrollMarker && elem == m_fields.scrollMarker.rectTransform) {
	                scrollMarkerY = currentY;
	                continue;
	            }
	            
	            // The panel's header space is counted before the panel itself, whose height is
	            // still zero.
	            if (m_fields.content && elem == m_fields.content.rectTransform) {
	                currentY += contentHeader;
	            }
	            
	            if (m_fields.contentMarker && elem == m_fields.contentMarker.rectTransform) {
	                currentY += contentFooter;
	            }
	            
	            // Text objects report their preferred height, since the ContentSizeFitter may not
	            // have resized them yet; other elements use their rect height.
	            float prefHeight = elem.GetComponent<Text>() != null ? LayoutUtility.GetPreferredHeight(elem) : elem.rect.height;
	            
	            currentY += prefHeight + elementPadding;
	        }
	        
	        // For example, a region measuring 500 against a listHeight of 300 is moved into a
	        // 300-high scroll viewport.
	        if (scrollMarkerY - scrollY > listHeight) {
	            // Scroll bar is too large, so we have to resize
	            List<RectTransform> scrollContent = null;
                // The children strictly between the scroll start and its marker are collected
                // first and reparented afterwards, because reparenting while enumerating the
                // window's transform would alter the collection being walked.
                foreach (RectTransform elem in m_fields.window.rectTransform) {
                    if (elem == m_fields.scroll.rectTransform) {
                        scrollContent = new List<RectTransform>();
                        continue;
                    }
                    
                    if (elem == m_fields.scrollMarker.rectTransform) {
                        break;
                    }
                    
                    if (scrollContent != null)
                        scrollContent.Add(elem);
                }
                
                if (scrollContent != null) {
                    // The region's full measured height, which becomes the height of the scrolled
                    // content.
                    float prevSpace = scrollMarkerY - scrollY;
                    
                    // The outer image becomes the ScrollRect viewport; its Mask clips the content,
                    // and showMaskGraphic is off, so its fill colour is never drawn.
                    var outer = AddImage ("Outer Content", null, m_fields.scroll.transform);
                    outer.color = Color.red;
                    outer.gameObject.AddComponent<LayoutElement> ().preferredWidth = WindowContentWidth;
	                this.AddLayout<HorizontalLayoutGroup>(m_fields.scroll.gameObject).padding = new RectOffset(10, 10, 2, 2);
                    var tablet = AddImage ("Inner Content", popupResources.m_transparentSprite, outer.transform);
                    tablet.color = Color.clear;
                    // Shifts the content down by half the overflow plus elementPadding; prevSpace
                    // 500 with listHeight 300 gives a shift of −110.
                    tablet.rectTransform.position += new Vector3(0, -0.5f*(prevSpace-listHeight)-elementPadding, 0);
                    tablet.rectTransform.sizeDelta = new Vector2(WindowContentWidth, prevSpace+elementPadding);
                    outer.gameObject.AddComponent<Mask>();
                    outer.gameObject.GetComponent<Mask>().showMaskGraphic = false;
                    // Clamps the scroll frame to listHeight, which also lets PopulateCascade stop
                    // skipping it, because its height is no longer zero.
                    m_fields.scroll.rectTransform.sizeDelta = new Vector2(WindowContentWrapperWidth, listHeight);
                    
                    // Vertical-only scrolling over the inner content.
                    var scrollRect = outer.gameObject.AddComponent<ScrollRect>();
                    scrollRect.horizontal = false;
                    scrollRect.content = tablet.rectTransform;
                    
                    foreach (RectTransform elem in scrollContent) {
                        elem.SetParent(tablet.rectTransform);
                    }
                    
                    // Lays the moved children out inside the content from its top with no extra
                    // margin.
                    PopulateCascade(tablet.rectTransform, 0, prevSpace);
                   
                    // Removes the overflow from the window height and adds one gap: 500 against
                    // 300 shrinks the window by 190.
                    currentY += listHeight - prevSpace + elementPadding;
                    
                }
	        }

            // The window takes the context width and the measured height before its children are
            // positioned against it.
            m_fields.window.rectTransform.sizeDelta = new Vector2 (WindowWidth, currentY);
            m_fields.window.rectTransform.localScale = new Vector3(1, 1, 1);
	        PopulateCascade (m_fields.window.rectTransform, windowPaddingY, currentY);
	        
            // A scrollbar is added only when the scroll region was actually converted into a
            // ScrollRect.
            if (m_fields.scroll && m_fields.scroll.gameObject.GetComponentInChildren<ScrollRect>()) {
                var scrollBar = AddImage("Scrollbar Holder", popupResources.m_solidWhiteSprite, m_fields.window.transform);
                scrollBar.color = Color.gray;
                // A 10-wide bar placed so that it sits just inside the right edge of the scroll
                // frame.
                scrollBar.transform.position = m_fields.scroll.transform.position + new Vector3(m_fields.scroll.rectTransform.sizeDelta.x * 0.5f - 5f, 0f, 0f);
                scrollBar.rectTransform.sizeDelta = new Vector2(10, m_fields.scroll.rectTransform.sizeDelta.y);

                var scrollThumb = AddImage("Thumb", popupResources.m_solidWhiteSprite, scrollBar.transform);
                scrollThumb.transform.position = scrollBar.transform.position;
                scrollThumb.color = new Color(0.75f, 0.75f, 0.75f);
                // The Scrollbar drives the handle through its anchors, so a zero sizeDelta lets
                // the handle fill exactly the range the Scrollbar assigns.
                scrollThumb.rectTransform.sizeDelta = Vector2.zero;
                
                var scrollBarBar = scrollBar.gameObject.AddComponent<Scrollbar>();
                scrollBarBar.targetGraphic = scrollThumb;
                scrollBarBar.handleRect = scrollThumb.rectTransform;
                // Bottom-to-top matches the ScrollRect's vertical position, where 1 is the top.
                scrollBarBar.direction = Scrollbar.Direction.BottomToTop;
                m_fields.scroll.GetComponentInChildren<ScrollRect>().verticalScrollbar = scrollBarBar;
            }
             
	        finalWidth = WindowWidth;
	        finalHeight = currentY;
	        
	        float maxDimen = Screen.width > Screen.height ? Screen.width : Screen.height;
	        float minDimen = Screen.width < Screen.height ? Screen.width : Screen.height;
	        
	        if (closeButton != null) {
	            // Positioned relative to the window centre: a 500×400 window gives (174, 168),
	            // near the top-right corner.
	            AddCloseButton("CloseButton", m_fields.window.transform, new Vector2(WindowWidth * 0.5f - closeButtonOffsetX, currentY * 0.5f - closeButtonOffsetY), closeButton);
	        }
	    }
	    
	    /// <summary>
	    /// Reports the size computed by the last CascadeElements run, or zero before any build.
	    /// </summary>
	    public override Vector2 finalSize() {
	        return new Vector2(finalWidth, finalHeight);
	    }
	    
	    /// <summary>
	    /// The panel starts with zero height at the wrapper width; PopulateCascade gives it its
	    /// real height and position when it reaches the marker.
	    /// </summary>
	    private void StartCascadeContent() {
	        m_fields.content = AddImage("Content", popupResources.m_contentBackground, m_fields.window.transform);
            m_fields.content.rectTransform.sizeDelta = new Vector2(WindowContentWrapperWidth, 0);
	        m_fields.content.type = Image.Type.Sliced;
	    }
	    
	    /// <summary>
	    /// A zero-height marker that closes the panel; its presence also switches later elements to
	    /// the title colour.
	    /// </summary>
	    private void FinishCascadeContent() {
	        m_fields.contentMarker = AddImage("ContentMarker", null, m_fields.window.transform);
            m_fields.contentMarker.rectTransform.sizeDelta = new Vector2(WindowContentWidth, 0);
	    }

	    /// <summary>
	    /// Zero height until CascadeElements decides whether the region needs scrolling.
	    /// </summary>
	    private void StartCascadeScroll() {
	        m_fields.scroll = AddImage("Scroll", popupResources.m_scrollBackground, m_fields.window.transform);
	        m_fields.scroll.type = Image.Type.Sliced;
            m_fields.scroll.rectTransform.sizeDelta = new Vector2(WindowContentWrapperWidth, 0);
	    }
	    
	    /// <summary>
	    /// A zero-height marker that closes the scroll region; layout skips it apart from recording
	    /// its position.
	    /// </summary>
	    private void FinishCascadeScroll() {
	        m_fields.scrollMarker = AddImage("ScrollMarker", null, m_fields.window.transform);
            m_fields.scrollMarker.rectTransform.sizeDelta = new Vector2(WindowContentWidth, 0);
	    }
	    
	    /// <summary>
	    /// Builds one row, buttonHeight tall, with the label taking 30% of the content width and
	    /// the input 70%, then records the row so button callbacks can read its text.
	    /// </summary>
	    private void CascadeTextInput(BratazoTextInput textInput) {
	        var grp = AddImage("TextInput", null, m_fields.window.transform);
	        this.AddLayout<HorizontalLayoutGroup>(grp.gameObject);
	        grp.color = Color.clear;
	        grp.rectTransform.sizeDelta = new Vector2(WindowContentWidth, buttonHeight);
	        
	        var label = AddText("Label", textInput.description, grp.transform, textFontSize);
	        // Inside an open content panel the label uses the content colour, and elsewhere the
	        // title colour.
	        label.color = m_fields.content && !m_fields.contentMarker ? popupResources.m_windowContentColor : popupResources.m_windowTitleColor;
	        label.alignment = TextAnchor.MiddleRight;
            label.gameObject.AddComponent<LayoutElement>().preferredWidth = WindowContentWidth * 0.3f;
            
	        var input = AddInputField("Input", textInput.value, textInput.placeholder, grp.transform);
	        input.characterValidation = textInput.validation;
	        
	        // null → Standard; "password" → masked input; "email" → Standard with the email touch
	        // keyboard; any other value keeps the InputField defaults.
	        if (textInput.contentType != null) {
	            if (textInput.contentType == "password") {
	                input.inputType = InputField.InputType.Password;
	            } else if (textInput.contentType == "email") {
	                input.inputType = InputField.InputType.Standard;
	                input.keyboardType = TouchScreenKeyboardType.EmailAddress;
	            }
	        } else {
	            input.inputType = InputField.InputType.Standard;
	        }
	        input.gameObject.AddComponent<LayoutElement>().preferredWidth = WindowContentWidth * 0.7f;
	        textInput.inputField = input;
	        m_fields.inputFields.Add(textInput);
	    }
	    
	    /// <summary>
	    /// Builds a row split evenly between a right-aligned label and a grid holding one
	    /// buttonHeight-square checkbox, then records the toggle.
	    /// </summary>
	    private void CascadeCheckbox(BratazoToggle toggle) {
	        var grp = AddImage("Toggle", null, m_fields.window.transform);
	        this.AddLayout<HorizontalLayoutGroup>(grp.gameObject);
	        grp.color = Color.clear;
	        grp.rectTransform.sizeDelta = new Vector2(WindowContentWidth, buttonHeight);
	        
	        var label = AddText("Label", toggle.description, grp.transform, textFontSize);
	        label.color = m_fields.content && !m_fields.contentMarker ? popupResources.m_windowContentColor : popupResources.m_windowTitleColor;
	        label.alignment = TextAnchor.MiddleRight;
            label.gameObject.AddComponent<LayoutElement>().preferredWidth = WindowContentWidth * 0.5f;
            
	        var layoutObject = new GameObject("Layout");
            layoutObject.gameObject.AddComponent<LayoutElement>().preferredWidth = WindowContentWidth * 0.5f;
	        var layout = layoutObject.AddComponent<GridLayoutGroup>();
            layout.cellSize = new Vector2(buttonHeight, buttonHeight);
            layout.transform.SetParent(grp.transform);
            
	        var checkbox = AddCheckbox("Checkbox", toggle.value, layout.transform);
	        toggle.toggle = checkbox;
	        
            m_fields.toggles.Add(toggle);
	    }
	    
	    /// <summary>
	    /// The width is fixed to the content column, while the ContentSizeFitter grows the height
	    /// to fit the text. An alignment other than "left", "right" or "center" keeps AddText's
	    /// centred default.
	    /// </summary>
	    private void CascadeText(string text, int fontSize, string alignment) {
	        var txt = AddText ("Text", text, m_fields.window.transform, fontSize);
	        var fitter = txt.gameObject.AddComponent<UnityEngine.UI.ContentSizeFitter>();
	        txt.color = m_fields.content && !m_fields.contentMarker ? popupResources.m_windowContentColor : popupResources.m_windowTitleColor;
            fitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
            txt.rectTransform.sizeDelta = new Vector2(WindowContentWidth, 0);
            if (alignment != null) {
                switch (alignment) {
                    case "left":
                        txt.alignment = TextAnchor.MiddleLeft;
                        break;
                    case "right":
                        txt.alignment = TextAnchor.MiddleRight;
                        break;
                    case "center":
                        txt.alignment = TextAnchor.MiddleCenter;
                        break;
                }
            }
	    }
        
        /// <summary>
        /// Chooses between one horizontal row and a vertical stack. Budget: 340 / 120 ≈ 2.83
        /// image-heights. Two square images leave 0.83, so they form a row; three leave −0.17, so
        /// they stack unless the screen is landscape.
        /// </summary>
        private void CascadeImages(BratazoImage[] images) {
            float remainingWidth = WindowContentWidth / imageHeight;
            foreach (var img in images) {
                remainingWidth -= ((float)img.width) / img.height;
                Logger.debug("IMAGE: " + img.name);
            }
            
            GameObject collection = CascadeItemCollection(images.Length, imageHeight, IsLandscape || remainingWidth > 0);
            foreach (var img in images) {
                // Each image shows the placeholder sprite in an imageHeight square while
                // ImageLoader fetches its URL; preserveAspect keeps the loaded picture's ratio
                // inside that square.
                var im = AddImage("Image", popupResources.m_placeholderImage, collection.transform);
                im.rectTransform.sizeDelta = new Vector2 (imageHeight, imageHeight);
                im.preserveAspect = true;
                ImageLoader loader = im.gameObject.AddComponent<ImageLoader>();
                loader.uiImage = im;
                loader.imageURL = img.name;
                loader.square = false;
            }
        }
        
        private void CascadeButtons(List<BratazoButton> actions) {
            GameObject collection = CascadeItemCollection(actions.Count, buttonHeight, IsLandscape);
            foreach (var act in actions) {
                AddButton (act.label, act.label, act.cb, collection.transform);
            }
        }
        
        /// <summary>
        /// A horizontal collection is one item high; a vertical one is count items plus the gaps,
        /// so three 48-high buttons give 3 × 48 + 10 × 2 = 164.
        /// </summary>
        private GameObject CascadeItemCollection(int count, float itemHeight, bool landscape) {
            var collection = new GameObject ("Collection");
            if (landscape) {
                var lay = this.AddLayout<HorizontalLayoutGroup> (collection);
                lay.transform.SetParent (m_fields.window.transform);
                (collection.transform as RectTransform).sizeDelta = new Vector2 (WindowContentWidth, itemHeight);
            } else {
                var lay = this.AddLayout<VerticalLayoutGroup> (collection);
                lay.transform.SetParent (m_fields.window.transform);
                lay.spacing = elementPadding;
                (collection.transform as RectTransform).sizeDelta = new Vector2 (WindowContentWidth, itemHeight * count + elementPadding * (count - 1));
            }
            return collection;
        }
        
        /// <summary>
        /// Rows are direct children of the window, so they take part in window layout and in any
        /// scroll region around them. A 2-pixel black separator goes between rows but not before
        /// the first.
        /// </summary>
        private void CascadeList(BratazoListElement[] elements) {
            bool madeChild = false;
            foreach (BratazoListElement el in elements) {
                if (madeChild) {
                    var bg = AddImage("Separator", popupResources.m_solidWhiteSprite, m_fields.window.transform);
                    bg.color = Color.black;
                    bg.rectTransform.sizeDelta = new Vector2(WindowContentWrapperWidth, 2);
                }
                AddListItem(el, m_fields.window.transform);
                madeChild = true;
            }
        }
        
        /// <summary>
        /// Places each child so that its top edge lies currentY below the parent's top. The centre
        /// offset is (height − elHeight) / 2 − currentY: height 400, element 50 and currentY 30
        /// give 145 above the parent centre, which puts the top edge 170 above centre, that is 30
        /// below the top.
        /// </summary>
        private void PopulateCascade(RectTransform parent, float padding, float height) {
            float currentY = padding;
            
            float contentMin = 0;
            
            foreach (RectTransform elem in parent) {
                
                // An unconverted scroll frame (height 0) is skipped entirely, so its former
                // children are stacked like any others.
                if (m_fields.scroll && elem == m_fields.scroll.rectTransform && m_fields.scroll.rectTransform.sizeDelta.y == 0) {
                    continue;
                }
                
                if (m_fields.scrollMarker && elem == m_fields.scrollMarker.rectTransform) {
                    continue;
                }
                
                // Records where the panel starts and reserves its header space; the panel itself
                // is then positioned with its current zero height.
                if (m_fields.content && elem == m_fields.content.rectTransform) {
                    contentMin = currentY;
                    currentY += contentHeader;
                } else if (m_fields.contentMarker && elem == m_fields.contentMarker.rectTransform) {
                    m_fields.content.rectTransform.sizeDelta = new Vector2(WindowContentWrapperWidth, currentY - contentMin);
                    m_fields.content.rectTransform.position = new Vector2(parent.position.x, parent.position.y + (height - (currentY - contentMin))*0.5f - contentMin);
                    currentY += contentFooter + elementPadding;
                    continue;
                }
                
                float prefHeight = elem.GetComponent<Text>() != null ? LayoutUtility.GetPreferredHeight(elem) : elem.rect.height;
                var elHeight = prefHeight;
                
                elem.position = new Vector2(parent.position.x, parent.position.y + (height - elHeight)*0.5f - currentY);
                currentY += elHeight + elementPadding;
            }
        }
        
        /// <summary>
        /// One clickable row: a clear background that also serves as the button target, a square
        /// icon frame 65 wide by default, and a details column holding the title and an optional
        /// subtitle.
        /// </summary>
        private void AddListItem(BratazoListElement element, Transform parent) {
            var bg = AddImage("Item", popupResources.m_solidWhiteSprite, parent);
            bg.color = Color.clear;
            bg.transform.SetParent(parent);
            bg.rectTransform.sizeDelta = new Vector2(WindowContentWidth, listItemHeight);
            this.AddLayout<HorizontalLayoutGroup>(bg.gameObject);
            
            var icon = AddImage("Frame", popupResources.m_logoFrame, bg.transform);
            icon.preserveAspect = true;
            icon.type = Image.Type.Simple;
            icon.gameObject.AddComponent<LayoutElement>().preferredWidth = listItemHeight - elementPadding;
            icon.gameObject.GetComponent<LayoutElement>().minHeight = listItemHeight - elementPadding;
            icon.gameObject.AddComponent<VerticalLayoutGroup>().padding = new RectOffset(6, 6, 6, 6);
            
            var iconImage = AddImage("Icon", popupResources.m_placeholderImage, icon.transform);
            iconImage.preserveAspect = true;
            iconImage.type = Image.Type.Simple;
            
            var details = AddImage ("Details", popupResources.m_solidWhiteSprite, bg.transform);
            details.transform.SetParent(bg.transform);
            details.gameObject.AddComponent<LayoutElement> ().preferredWidth = WindowContentWidth - listItemHeight - elementPadding * 2;
            this.AddLayout<VerticalLayoutGroup> (details.gameObject).spacing = 5;
            
            var txtElem = AddText("Name", element.title, details.transform, 20);
            txtElem.color = popupResources.m_windowContentColor;
            txtElem.alignment = TextAnchor.MiddleLeft;

            // For a 340-wide content column, maxX is 195. The loop drops one character at a time,
            // trims trailing spaces and appends "...", stopping once the text fits or its width
            // falls to 100 or less.
            float maxX = WindowContentWidth - listItemHeight - 70;
            int txtMaxLen = element.title != null ? element.title.Length : 0;
            float prefWid = LayoutUtility.GetPreferredWidth(txtElem.rectTransform);
            while (prefWid > maxX && prefWid > 100) {
                txtElem.text = element.title.Substring(0, --txtMaxLen);
                while (txtElem.text.EndsWith(" ")) {
                    txtElem.text = txtElem.text.Substring(0, txtElem.text.Length-1);
                }
                txtElem.text += "...";
                prefWid = LayoutUtility.GetPreferredWidth(txtElem.rectTransform);
            }
            
            // With a subtitle, the title is anchored low and the subtitle high, so the pair meets
            // at the row's middle.
            if (!String.IsNullOrEmpty(element.subtitle)) {
                txtElem.alignment = TextAnchor.LowerLeft;
                var txtSubtitle = AddText("Subtitle", element.subtitle, details.transform, 15);
                txtSubtitle.color = popupResources.m_windowContentColor;
                txtSubtitle.alignment = TextAnchor.UpperLeft;
            }
            
            // The loader sits on the row but targets the inner icon image, which shows the
            // placeholder until the image arrives.
            var loader = bg.gameObject.AddComponent<ImageLoader>();
            loader.uiImage = iconImage;
            loader.imageURL = element.image;
            
            // The Button is on the whole row background, so a click anywhere on the row runs cb.
            Button button = bg.gameObject.AddComponent<Button>();
            button.targetGraphic = bg;
            button.onClick.AddListener(element.cb);
        }
                
        /// <summary>
        /// Every UI object is created through here. The Image brings a RectTransform, and callers
        /// set size and position after parenting.
        /// </summary>
        private Image AddImage (string name, Sprite sprite, Transform parent) {
            var img = new GameObject (name, typeof(CanvasRenderer)).AddComponent<Image> ();
            img.rectTransform.SetParent (parent);
            img.sprite = sprite;
            return img;
        }
	    
	    /// <summary>
	    /// The off sprite is the background; the on sprite is assigned as the Toggle's graphic,
	    /// which the Toggle shows only while isOn.
	    /// </summary>
	    private UnityEngine.UI.Toggle AddCheckbox (string name, bool state, Transform parent) {
	        var btnBg = AddImage(name, popupResources.m_toggleOff, parent);
	        btnBg.type = Image.Type.Simple;
	        btnBg.preserveAspect = true;
	        this.AddLayout<VerticalLayoutGroup>(btnBg.gameObject);
	        var onGraphic = AddImage("Toggled", popupResources.m_toggleOn, btnBg.transform);
	        onGraphic.type = Image.Type.Simple;
	        onGraphic.preserveAspect = true;
	        
	        var btn = btnBg.gameObject.AddComponent<UnityEngine.UI.Toggle>();
	        btn.targetGraphic = btnBg;
	        btn.transition = Selectable.Transition.SpriteSwap;
	        btn.isOn = state;
	        btn.graphic = onGraphic;
	        
	        return btn;
	    }
	    
	    /// <summary>
	    /// A sprite-swap button drawn at half scale at the given local position in the window.
	    /// </summary>
	    private UnityEngine.UI.Button AddCloseButton (string name, Transform parent, Vector2 position, UnityEngine.Events.UnityAction cb) {
	        var btnBg = AddImage(name, popupResources.m_closeButtonNormal, parent);
	        btnBg.type = Image.Type.Sliced;
	        
	        var btn = btnBg.gameObject.AddComponent<UnityEngine.UI.Button>();
	        btn.spriteState = new SpriteState() { pressedSprite = popupResources.m_closeButtonPressed };
	        btn.targetGraphic = btnBg;
	        btn.onClick.AddListener(cb);
	        btn.transition = Selectable.Transition.SpriteSwap;
	        btnBg.rectTransform.localPosition = position;
	        btnBg.rectTransform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
	        
	        return btn;
	    }
	    
	    /// <summary>
	    /// A sliced background that swaps to the pressed sprite, with the label text centred by a
	    /// vertical layout.
	    /// </summary>
	    private UnityEngine.UI.Button AddButton (string name, string label, UnityEngine.Events.UnityAction cb, Transform parent) {
	        var btnBg = AddImage(name, popupResources.m_buttonNormal, parent);
	        btnBg.type = Image.Type.Sliced;
	        
	        var btn = btnBg.gameObject.AddComponent<UnityEngine.UI.Button>();
	        btn.spriteState = new SpriteState() { pressedSprite = popupResources.m_buttonPressed };
	        btn.targetGraphic = btnBg;
	        btn.onClick.AddListener(cb);
	        btn.transition = Selectable.Transition.SpriteSwap;
	        
	        this.AddLayout<VerticalLayoutGroup> (btnBg.gameObject);
	        var txt = AddText ("Label", label, btnBg.transform, buttonFontSize);
	        txt.color = popupResources.m_buttonLabelColor;
	        
	        return btn;
	    }
	    
	    /// <summary>
	    /// Rich text is off, so typed angle brackets show literally instead of being parsed as
	    /// markup.
	    /// </summary>
	    private Text AddInputFieldText (string name, string label, Transform parent) {
	        var lbl = AddText(name, label, parent, buttonFontSize);
	        lbl.alignment = TextAnchor.UpperLeft;
	        lbl.supportRichText = false;
	        lbl.color = popupResources.m_textFieldTextColor;
	        return lbl;
	    }
	    
	    /// <summary>
	    /// The typed text becomes the InputField's text component and the placeholder is nested
	    /// under it; the InputField shows the placeholder only while the field is empty.
	    /// </summary>
	    private UnityEngine.UI.InputField AddInputField (string name, string value, string placeholder, Transform parent) {
	        var btnBg = AddImage(name, popupResources.m_textFieldNormal, parent);
	        var btn = btnBg.gameObject.AddComponent<InputField>();
	        btnBg.type = Image.Type.Sliced;
	        btn.spriteState = new SpriteState() { pressedSprite = popupResources.m_textFieldFocused, highlightedSprite = popupResources.m_textFieldFocused };
	        btn.targetGraphic = btnBg;
	        btn.transition = Selectable.Transition.SpriteSwap;
	        
	        var hLayout = this.AddLayout<HorizontalLayoutGroup> (btnBg.gameObject);
	        hLayout.padding = new RectOffset(5, 5, 5, 0);
	        
            var inputText = AddInputFieldText ("Label", value, btnBg.transform);
            btn.textComponent = inputText;
            inputText.alignment = TextAnchor.MiddleLeft;
            
            this.AddLayout<HorizontalLayoutGroup>(btn.textComponent.gameObject);
            
            var placeholderLbl = AddInputFieldText ("Placeholder", placeholder, btn.textComponent.transform);
            btn.placeholder = placeholderLbl;
            placeholderLbl.color = popupResources.m_textFieldPlaceholderColor;
            placeholderLbl.alignment = TextAnchor.MiddleLeft;
	        
	        return btn;
	    }
	    
	    /// <summary>
	    /// Text defaults to centred and uses the popup font; callers override the colour and
	    /// alignment.
	    /// </summary>
	    private UnityEngine.UI.Text AddText (string name, string label, Transform parent, int fontSize) {
            var txt = new GameObject (name).AddComponent<Text> ();
            txt.text = label;
            txt.font = popupResources.m_font;
	        txt.fontSize = fontSize;
	        txt.alignment = TextAnchor.MiddleCenter;
	        
	        txt.rectTransform.SetParent (parent);
	        
	        return txt;
	    }
	    
	    /// <summary>
	    /// The base for every width; forcePortraitMode in BuildMessage changes it by replacing
	    /// availablePopupWidth.
	    /// </summary>
	    private float WindowWidth {
	        get {
	            return popupContext.availablePopupWidth;
	        }
	    }
	    
	    /// <summary>
	    /// For a 500-wide window this is 500 − (60 + 20) × 2 = 340.
	    /// </summary>
	    private float WindowContentWidth {
	        get {
	            return WindowWidth - (windowPaddingX + windowContentPaddingX)*2;
	        }
	    }
	    
	    /// <summary>
	    /// For a 500-wide window this is 500 − 60 × 2 = 380, which is also the width of the content
	    /// panel and the scroll frame.
	    /// </summary>
	    private float WindowContentWrapperWidth {
	        get {
	            return WindowWidth - windowPaddingX*2;
	        }
	    }
	    
	    /// <summary>
	    /// Based on the device screen orientation alone, not on the popup width or forcePortrait.
	    /// </summary>
	    private bool IsLandscape {
	        get {
	            return Screen.orientation == ScreenOrientation.LandscapeLeft || Screen.orientation == ScreenOrientation.LandscapeRight;
	        }
	    }

	    private static Dictionary<string, int> eh;
	}
}
