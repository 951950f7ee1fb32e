using System.Collections.Generic;

namespace SeldeVik
{
	// The application's hooks into the SDK (BratazoEngine.setDelegate / setTestDelegate).
	public interface SeldeVikDelegate
	{
		void BratazoReady();
		Dictionary<string, object> GetUserSettings();
		void BratazoPopupOpened();
		void BratazoPopupClosed();
		void EventReceived(BratazoEvent ke);
		// True when the application shows the message itself.
		bool MessageReceived(BratazoEvent ke);
	}

	// Gives UserManager the application's settings for a new user.
	public interface UserManagerDelegate
	{
		Dictionary<string, object> getUserSettings();
	}

	// A JS global function that takes one string (print, bratazoCallback).
	public delegate void DispatchMessage(string s);
}

// Named by BratazoEngine's 'using' only.
namespace Engine { }
