using System.Runtime.CompilerServices;

public enum SharedGUIObject
{
	TOP_BAR,

	BOTTOM_BAR_ENDSCREEN,

	REFILL_ENERGY,

	ADD_CURRENCY,

	NUM_OF_OBJECTS
}
