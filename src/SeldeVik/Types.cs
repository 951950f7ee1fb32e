using UnityEngine;
using System.Collections.Generic;
using SeldeVik.MiniJSON;

namespace SeldeVik
{
	// --------------------------------------------------
	using System;

	public class BeginScroll: DocElement
	{
	}

	public class EndScroll: DocElement
	{
	}

	public class ItemList: DocElement
	{
		public List<ListItem> items;
		public Dictionary<string, System.Object> action; // Action that responds to item clicks
		public string populateFrom;	// URL where items come from
	}

	public class ListItem: BratazoObject
	{
		public string image; 
		public string title;
		public string subtitle;
		public Dictionary<string, System.Object> action; // Action that responds to item clicks (overrides the action from parent ItemList).
	}

	public class InputElement: DocElement
	{
		public string id;
		public string value;
		public string description;
		public string placeholder;
		public string contentType;	// "phoneNumber", "emailAddress", "password", "streetAddress1", "streetAddress2", "city", "stateOrProvince", "postalCode", "countryCode", "display"
		public bool secure;

	}

	public class EventResult: BratazoObject
	{
		public List<Dictionary<string, System.Object>> events;

	}
		
	// ----------
	
	public class Credentials: BratazoObject
	{
		public string type;			// "external" or "emailPwd"
		public string authority;	// for "external" type only.
		public string identity;
		public string secret;
		
		public Dictionary<string, System.Object> toDict()
		{
			Dictionary<string, System.Object> ret = new Dictionary<string, System.Object>();
			ret["type"] = type;
			if (type == "external") {
				ret["authority"] = authority;
				ret["identity"] = identity;
				ret["secret"] = secret;
			} else if (type == "emailPwd") {
				ret["email"] = identity;
				ret["password"] = secret;
			}

			return ret;
		}

		public string toString()
		{
			return Json.Serialize(toDict());
		}
	} // CLASS Credentials
	
	public class CredentialsEmailPassword: BratazoObject
	{
		public string email;
		public string password;
	}
	
	public class CredentialsAnonymous: BratazoObject
	{
		public string identity;
		public string secret;
	}
			
	// ----------
	
	public class User: BratazoObject
	{
		public string userId;
		public string userName;
		public int kp;
		public List<string> games;		// GameIds
		public List<string> friends;	// UserIds 
		public List<string> causes;		// CauseIds
		public List<Credentials> credentials;
	} // CLASS User
	
	public class UserSupport: BratazoObject
	{
		public string userId;
		public string causeId;
		public string gameId;
		public Cause cause;
		public Game game;
		public int kp;
	}

	public class UserSettings: BratazoObject
	{
		public Dictionary<string, System.Object> settings; // {"notifications": {"enabled": true, "onHeartRate": false, "onMovement": false, "onAchievement": false, "onSynch": false, "onError": true} } 
	}

	public class UserAchievement: BratazoObject
	{
		private string causeId;
		private string gameId;
		private string achtpId;
		private string achievementType;
		private string achievementIcon;
	}

	public class UserSummary: BratazoObject
	{
		public string userId;
		public string userName;
		public int kp;
		public List<string> games;		// GameIds
		public List<string> friends;	// UserIds 
		public List<string> causes;		// CauseIds
		public List<Credentials> credentials;
		public List<UserSupport> support; // Per game petitions
		public UserSettings settings;
		public List<UserAchievement> achievements; // achievements
	} // CLASS UserSummary
	
	// ----------
			
	public class Cause: BratazoObject
	{
		public string causeId;
		public string image;
		public string name;
		public Description description;
	}
			
	public class Game: BratazoObject
	{
		public string gameId;
		public string image; 
		public string name;
		public Description description;
	}
			
	// ========================================
	
	public class ImageRef: BratazoObject
	{
		public string type;
		public string url;
	} // CLASS ImageRef
	
	public class EntityRef: BratazoObject
	{
		public string type;
		public string id;
	} // CLASS EntityRef

	// -------------------------------------

	public class NewsItem: BratazoObject
	{
		public string itemId;		// ID
	    public string title;
	    public string subheader;
	    public string timePosted;
	    public string timeExpires;
	    public ImageRef image;		// Click on image goes to entity
	    public EntityRef origin;
	}
}
