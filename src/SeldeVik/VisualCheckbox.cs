/*
 * Builds an on/off toggle for a popup and exposes its state as the strings "on" and "off". The
 * three-argument constructor builds a transparent holder with a horizontal layout, a grid
 * container, and a back panel that shows the off sprite and carries the Toggle. Under the back
 * panel sits a front panel with the on sprite, which the Toggle shows only while on; the
 * constructor then sets the starting state and registers the checkbox with the popup context.
 * setGeometry sizes the grid cell from the target width and height, 30 by 30 pixels by default.
 */
using System;
using UnityEngine.UI;
using UnityEngine;
namespace SeldeVik {
    public class VisualCheckbox : VisualInput {
        Image holder;
        Toggle checkbox;
        GridLayoutGroup gridLayout;
        string imageOn;
        string imageOff;
        public VisualCheckbox(CheckboxElement cbe) : this(cbe.id, cbe.id, cbe.value) {
            init(cbe);
        }

        /// <summary>
        /// A null value starts the box off, matching init.
        /// </summary>
        public VisualCheckbox(string _name, string _id, string _value) {
           
            id = _id;
            targetWidth = new Dimension(30, Unit.PX);
            targetHeight = new Dimension(30, Unit.PX);
            holder = new GameObject("Toggle").AddComponent<Image>();
            holder.gameObject.AddComponent<HorizontalLayoutGroup>();
            GameObject layoutContainer = new GameObject("Layout");
            layoutContainer.gameObject.AddComponent<LayoutElement>();
            gridLayout = layoutContainer.AddComponent<GridLayoutGroup>();
            gridLayout.transform.SetParent(holder.transform);
            
 
            

            Image backPanel = new GameObject(id).AddComponent<Image>();
            backPanel.sprite = popupResources.m_toggleOff;
            backPanel.rectTransform.SetParent(gridLayout.transform);
            backPanel.type = Image.Type.Simple;
            
            backPanel.preserveAspect = true;
            backPanel.gameObject.AddComponent<VerticalLayoutGroup>();
            
            Image frontPanel = new GameObject(id).AddComponent<Image>();
            frontPanel.sprite = popupResources.m_toggleOn;
            frontPanel.rectTransform.SetParent(backPanel.transform);
            frontPanel.type = Image.Type.Simple;
            
            frontPanel.preserveAspect = true;

            // The Toggle sits on the back panel, so clicking the off sprite flips it and the on
            // sprite is shown or hidden as its graphic.
            checkbox = backPanel.gameObject.AddComponent<Toggle>();
            checkbox.targetGraphic = backPanel;
            checkbox.transition = Selectable.Transition.SpriteSwap;
            checkbox.isOn = false;
            checkbox.graphic = frontPanel;
            if(_value != null) {
                setValue(_value);
            }
            else {
                setValue("off");
            }
            ((PopupContext2)SeldeVik.VisualObject.popupContext).addInput(this);
        }

        public VisualCheckbox init(CheckboxElement cbe) {
            base.init(cbe);
            if(cbe.value != null) {
                setValue(cbe.value);
            }
            else {
                setValue("off");
            }
            return this;
        }
        public virtual void setParent(VisualContainer parent) {
            holder.transform.SetParent(parent.getTransform());
        }
        public override RectTransform getTransform() {
            return holder.rectTransform;
        }
        public override void setGeometry(float x, float y, float width, float height) {
            base.setGeometry(x, y,width, height);
		    // The cell takes the raw target values whatever their unit, so the default 30 px
		    // targets give a 30 by 30 cell.
		    gridLayout.cellSize = new Vector2(this.targetWidth.value, this.targetHeight.value);
        }
        public override string getValue() {
            if(checkbox.isOn) return "on";
            return  "off";
        }

        /// <summary>
        /// Only the exact strings "on" and "off" change the state; any other string leaves it as it
        /// was, and null throws because Equals is called on it.
        /// </summary>
        public override void setValue(string v) {
            if(v.Equals("on")) {
                checkbox.isOn = true;
            }
            else if(v.Equals("off")) {
                checkbox.isOn = false;
            }
        }
        
    }
}
