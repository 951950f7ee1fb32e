using System;
using UnityEngine;

/// <summary>
/// Use the [InspectorButton("<Method Name>")] attribute on a field of a monobehavior to display
/// a button to call the named method in the Inspector.
/// 
/// for example:
/// [InspectorButton("GetServerTimeforPrimary")]
/// will create a button in the Inspector calling the GetServerTimeforPrimary function.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class InspectorButtonAttribute : PropertyAttribute {
	
	public static float kDefaultButtonWidth = 80;
	
	public readonly string MethodName;
	
	private float _buttonWidth = kDefaultButtonWidth;

	public float ButtonWidth {
		get { return _buttonWidth; }
		set { _buttonWidth = value; }
	}

	public InspectorButtonAttribute(string methodName) {
		this.MethodName = methodName;
	}
}
