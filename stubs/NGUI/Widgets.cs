// Stand-in for NGUI (2.x) widgets and controls: MonoBehaviours that hold the values callers set (text, colour, sprite, slider value); nothing is drawn.
using UnityEngine;

// Base of everything NGUI draws: a colour whose alpha callers fade.
public class UIWidget : MonoBehaviour
{
    public Color color { get; set; } = Color.white;

    public float alpha
    {
        get { return color.a; }
        set
        {
            Color c = color;
            c.a = value;
            color = c;
        }
    }
}

public class UILabel : UIWidget
{
    public string text { get; set; } = "";

    // The game's own change to NGUI: asks the label to shrink its text to fit its area.
    public bool vDShrinkToFit;
}

public class UISprite : UIWidget
{
    public string spriteName { get; set; }
    public float fillAmount { get; set; } = 1f;
}

public class UITexture : UIWidget { }

public class UISlider : MonoBehaviour
{
    float value;

    // 0..1, clamped.
    public float sliderValue
    {
        get { return value; }
        set { this.value = Mathf.Clamp01(value); }
    }
}

public class UIScrollBar : MonoBehaviour
{
    float size = 1f;

    // 0..1, clamped.
    public float barSize
    {
        get { return size; }
        set { size = Mathf.Clamp01(value); }
    }
}

public class UICheckbox : MonoBehaviour { }

// Tints its target widget; defaultColor is the target widget's colour as first seen.
public class UIButtonColor : MonoBehaviour
{
    GameObject target;
    bool haveDefault;
    Color defaultValue;

    public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);

    // The object whose widget is tinted; this object when none is set.
    public GameObject tweenTarget
    {
        get { return target ? target : gameObject; }
        set { target = value; }
    }

    public Color defaultColor
    {
        get
        {
            if (!haveDefault)
            {
                UIWidget w = tweenTarget.GetComponent<UIWidget>();
                defaultValue = w ? w.color : Color.white;
                haveDefault = true;
            }
            return defaultValue;
        }
        set { defaultValue = value; haveDefault = true; }
    }
}
