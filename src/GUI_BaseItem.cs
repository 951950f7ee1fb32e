/*
 * Base for GUI items that keeps a map index, which is -1 until Init, plus a PlayMaker transition;
 * Setup is an empty override point.
 */
using HutongGames.PlayMaker;
using UnityEngine;

public class GUI_BaseItem : MonoBehaviour
{
    protected int myMapIndex = -1;
    public FsmTransition myFsmTransition { get; set; }

    public virtual void Init(int aMapindex)
    {
        myMapIndex = aMapindex;        
    }

    public virtual void Setup()
    {
    }
}
