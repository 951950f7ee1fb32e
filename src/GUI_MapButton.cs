/*
 * The clickable child of a map tile. The tile hands it its map index (Init) and its click handler
 * (myCallBack); the NGUI click on this child calls that handler.
 */
using System;

public class GUI_MapButton : GUI_BaseItem
{
	public Action myCallBack;

	void OnClick()
	{
		if (myCallBack != null)
		{
			myCallBack();
		}
	}
}
