/*
 * Base for input controls: subclasses override `setValue` and `getValue`, which here do nothing
 * and return null.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using P31RestKit;
using Jurassic;

namespace SeldeVik
{
  public class VisualInput : VisualObject
  {
    public VisualInput ()
    {
    }

    
    public VisualInput init(DocElement de) {
      base.init(de);
      return this;
    }

    public virtual void setValue(string s) {}
    public virtual string getValue() {
      return null;
    }
  }

}
