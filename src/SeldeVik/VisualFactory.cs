/*
 * Turns document elements from a popup message into visual objects. create(DocElement) tests the
 * element's runtime type in order and casts it, so the compiler picks the matching typed overload,
 * and that overload calls the matching visual constructor. Scroll markers, image lists, item lists
 * and unmatched types give null, which callers must handle. The constructor only fills the static
 * resource and context fields that every create call shares, so the last factory built decides
 * them.
 */
using UnityEngine;
using UnityEngine.UI;
namespace SeldeVik {
    public class VisualFactory {
         public static PopupResources popupResources;
        public static PopupContext popupContext;

        public VisualFactory(PopupContext pc, PopupResources pr) {
            popupContext = pc;
            popupResources = pr;
        }
        
        public static VisualObject create(TextElement te) {
            return new VisualText(te);
        }

        public static VisualObject create(ImageElement ie) {
            return new VisualImage(ie);
        }

        public static VisualObject create(ImageList il) {
            return null;
        }
         public static VisualObject create(ItemList itemList) {
            return null;
        }

         /// <summary>
         /// A generic input element becomes a labelled text input, with its id passed as both the
         /// name and the id arguments.
         /// </summary>
         public static VisualObject create(InputElement ie) {
            return new VisualLabelledTextInput(ie.id,
            ie.id, ie.placeholder, ie.description, ie.value, ie.contentType);
        }

         public static VisualObject create(TextInputElement tie) {
             return new VisualTextInput(tie);
        }
         /// <summary>
         /// The checkbox always gets the fixed 30-pixel size from its constructor; only the
         /// element's id and value reach it.
         /// </summary>
         public static VisualObject create(CheckboxElement cbe) {
            Dimension width = null;
            Dimension height = null;

            if(cbe.width != null)
                width = new Dimension(cbe.width);
            else
                width = new Dimension(100, Unit.PCT);

            if(cbe.height != null)
                height = new Dimension(cbe.height);
            else
                height = new Dimension(48, Unit.PX);
            return new VisualCheckbox(cbe.id, cbe.id, cbe.value);
        }
         public static VisualObject create(VboxElement ve) {
             return new SeldeVik.Vbox(ve);
        }
         public static VisualObject create(HboxElement he) {
             return new SeldeVik.Hbox(he);
        }

         public static VisualObject create(ScrollboxElement sbe) {
             return new SeldeVik.Scrollbox(sbe);
        }

         public static VisualObject create(FillElement fe) {
             return new SeldeVik.VisualFill();
        }

         public static VisualObject create(ButtonElement be) {
            return new SeldeVik.VisualButton(be);
        }

        /// <summary>
        /// The casts below matter: calling create with the DocElement itself would pick this same
        /// overload again and recurse without end.
        /// </summary>
        public static VisualObject create(DocElement de) {
            VisualObject vo = null;
            if(de is TextElement) {
                vo = create((TextElement)de);
            }
            else if(de is ImageElement) {
                vo = create((ImageElement)de);
            }
            else if(de is ImageList) {
                vo = create((ImageList)de);
             }  else if(de is BeginScroll) {
            }  else if(de is EndScroll) {
            }else if(de is ItemList) {
                 vo = create((ItemList)de);
            }   else if(de is InputElement) {
                vo = create((InputElement)de);
             }else if(de is TextInputElement) {
                vo = create((TextInputElement)de);
            }else if(de is CheckboxElement) {
                vo = create((CheckboxElement)de);
             } else if(de is ButtonElement) {
                 vo = create((ButtonElement)de);
             } else if(de is HboxElement) {
                 vo = create((HboxElement)de);
             } else if(de is VboxElement) {
                 vo = create((VboxElement)de);
             }  else if(de is ScrollboxElement) {
                 vo = create((ScrollboxElement)de);
             } else if(de is FillElement) {
                 vo = create((FillElement)de);
             } 
             // Null here means this element yields no visual object, as for BeginScroll, EndScroll
             // or an unmatched type.
             return vo;
        }
    }
}
