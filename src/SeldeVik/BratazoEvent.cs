/*
 * Plain data types passed between the engine, its scripts and response parsing, all with public
 * fields. BratazoEvent wraps a loosely typed dictionary and lifts its kind and requestId entries
 * into fields. KarmaDataResult<T> turns a status/data/reason response dictionary into a typed
 * result, handing the data part to Deserializer.instantiateFromData. The remaining classes
 * describe message content as a tree: BratazoMessage holds a list of DocElement, element
 * subclasses add text, image, container, input and style fields, and ColorSpec, MarginSpec and
 * BorderSpec carry colours, margins and borders.
 */
using System.Collections.Generic;

namespace SeldeVik {
    /// <summary>
    /// Common base for the types here; it holds no state.
    /// </summary>
    public class BratazoObject {
        public BratazoObject() {}
        }

    /// <summary>
    /// The full source dictionary stays in dict, so entries without a typed field remain reachable.
    /// </summary>
    public class BratazoEvent : BratazoObject {
        public string kind;
        public Dictionary<string, object> dict;
        public string requestId;
        public BratazoMessage msg;
        public bool processed;

        /// <summary>
        /// Only kind and requestId are copied out. A missing key leaves the field null, while a
        /// present value that is not a string makes the cast throw InvalidCastException. d is
        /// stored by reference, so later changes to it show through dict.
        /// </summary>
        public BratazoEvent(Dictionary<string, object> d) {
            if (d.ContainsKey("kind"))
                kind = (string) d["kind"] ;
            if (d.ContainsKey("requestId"))
                requestId = (string) d["requestId"] ;
            dict = d;
            processed = false;
            }

        /// <summary>
        /// Leaves every field null or false.
        /// </summary>
        public BratazoEvent() {}
        }

    public class BratazoTransaction : BratazoObject {
        public Dictionary<string, object> dict;
        public BratazoTransaction() : base() {}
        }
    
    public class KarmaDataResult<T> {

        public string status;
        public string reason;
        public string requestId;
        public List<BratazoMessage> messages;
        public T data;

        /// <summary>
        /// Builds a result directly; reason and requestId stay null.
        /// </summary>
        public KarmaDataResult(string s, List<BratazoMessage> ms, T d) {
            this.status = s;
            this.messages = ms;
            this.data = d;
            }

        /// <summary>
        /// The response must contain status, or the indexer throws. On "success" the data key must
        /// also be present: null data gives default(T), and anything else goes through
        /// Deserializer.instantiateFromData for T. On "fail", reason is copied only when present.
        /// Any other status leaves data at default(T) and reason null. Neither constructor sets
        /// requestId from the response.
        /// </summary>
        public KarmaDataResult(Dictionary<string, object> response) {
            this.status = (string) response ["status"];
            if (this.status == "success") {
                Logger.debug ("Got 'success', parsing " + response ["data"]);
                if (response ["data"] == null) {
                    data = default(T);
                } else {
                    data = (T)Deserializer.instantiateFromData (typeof(T), response ["data"]);
                }
            } else if (status == "fail" && response.ContainsKey ("reason")) {
                reason = (string) response ["reason"];
            }
        }

        }

        /// <summary>
        /// Message with metadata fields and a content list of DocElement trees.
        /// </summary>
        public class BratazoMessage : BratazoObject {
            public string type;
            public string version;
            public string title;
            public int priority;
            public bool forcePortraitMode;
            public List<Dictionary<string, object>> actions;
            public List<DocElement> content;

            public BratazoMessage() : base() {}
            }

        public class Description : BratazoObject {
            List<DocElement> elements;

            public Description() {
                }
            }

        public class ColorSpec : BratazoObject {
            public float r;
            public float g;
            public float b;
            public float a;

            public ColorSpec() {
                }
            }

        /// <summary>
        /// Each side is a string, with all next to top, bottom, left and right; how all combines
        /// with the single sides is up to the reading code.
        /// </summary>
        public class MarginSpec : BratazoObject {
            public string all;
            public string top;
            public string bottom;
            public string left;
            public string right;

            public MarginSpec() : base() {}

            }

        /// <summary>
        /// Adds a ColorSpec to the same five string sides that MarginSpec uses.
        /// </summary>
        public class BorderSpec : BratazoObject {
            public ColorSpec color;
            public string all;
            public string top;
            public string bottom;
            public string left;
            public string right;

            public BorderSpec() : base() {}

            }

            /// <summary>
            /// Base of every document element. width and height are strings rather than numbers,
            /// and onClick is an untyped dictionary.
            /// </summary>
            public class DocElement : BratazoObject {
                public string id;
                public string cls;
                public Dictionary<string, object> onClick;
                public string width;
                public string height;
                public DocElement() : base() {}
                }

        /// <summary>
        /// Top element of a document. It adds screen size and scale numbers, plus the close
        /// button's offset and size, which are again strings.
        /// </summary>
        public class RootElement : DocElement {
            public float maxScreenWidth;
            public float maxScreenHeight;
            public float worstCaseAspectRatio;
            public float scaleFactor;

            public string closeButtonOffsetX;
            public string closeButtonOffsetY;
            public string closeButtonWidth;
            public string closeButtonHeight;
            public RootElement() : base() {
                }
            }


        public class TextElement : DocElement {
            public string text;
            public string font;
            public int fontSize;
            public string alignment;
            public ColorSpec color;
            public TextElement() : base() {
                }
            }
            public class ImageElement : DocElement {
                public string url;
                public string mimeType;
                public string width;
                public string height;
                public ImageElement() : base() {
                    }
                }

            /// <summary>
            /// Container whose children list nests further elements, so a document can be a tree
            /// that mixes any DocElement subclasses. Spacing can be given as the single margin
            /// string or per side through margins.
            /// </summary>
            public class VboxElement : DocElement {
                public string alignment;
                public string padding;
                public string margin;
                public MarginSpec margins;
                public BorderSpec border;
                public ColorSpec backgroundColor;
                public List<DocElement> children;
                public VboxElement() : base() {
                    }
                }

            /// <summary>
            /// Same fields as VboxElement; the two differ only in type, which is what code walking
            /// the tree can branch on.
            /// </summary>
            public class HboxElement : DocElement {
                public string alignment;
                public string padding;
                public string margin;
                public MarginSpec margins;
                public BorderSpec border;
                public ColorSpec backgroundColor;
                public List<DocElement> children;
                public HboxElement() : base() {
                    }
                }

            /// <summary>
            /// Same container fields, with an extra borderWidth string next to the BorderSpec.
            /// </summary>
            public class ScrollboxElement : DocElement {
                public string alignment;
                public string padding;
                public string margin;
                public MarginSpec margins;
                public BorderSpec border;
                public string borderWidth;
                public ColorSpec backgroundColor;
                public List<DocElement> children;
                public ScrollboxElement() : base() {
                    }
                }


            public class FillElement : DocElement {
                public string direction;
                public float weight;
                public FillElement() : base() {
                    }
                }

            public class ButtonElement : DocElement {
                public string font;
                public int fontSize;
                public ColorSpec textColor;
                public string imageNormal;
                public string imagePressed;
                public string label;
                public ButtonElement() : base() {
                    }
                }

            public class TextInputElement : DocElement {
                public string font;
                public int fontSize;
                public ColorSpec textColor;
                public string frame;
                public ColorSpec background;
                public string margin;
                public MarginSpec margins;
                public string value;
                public string placeholder;
                public ColorSpec placeholderColor;
                public string contentType;
                public TextInputElement() : base() {
                    }
                }

            public class CheckboxElement : DocElement {
                public string imageOn;
                public string imageOff;
                public string value;

                public CheckboxElement() : base() {
                    }
                }

            /// <summary>
            /// Holds a list of ImageElement rather than general children.
            /// </summary>
            public class ImageList : DocElement {
                public List<ImageElement> imageElements;
                public ImageList() {}
                }
            }
