/*
 * Holds the signed-in user's status, ids, credentials, counters and server-supplied collections,
 * and turns them into a dictionary or JSON. The constructor fills the four collections with empty
 * ones, so toDict emits empty lists or maps rather than null for them unless callers set the
 * fields to null later.
 */
using System;
using System.Collections.Generic;

using SeldeVik;

namespace SeldeVik
{
	public class UserStatus : BratazoObject
	{


	    public String userId;
		public String userName;
		
		public String userType;

		public Credentials userCredentials;

		public String status;

		public int kps;

		public int kpsInGame;

		public User user;

		public List <Dictionary <string, object>> supportedCauses;

		public Dictionary <string, object> expGroups;

		public Dictionary <string, object> settings;

		public List <Dictionary <string, object>> successfulCredentials;



		public UserStatus ()
		{
			supportedCauses = new List<Dictionary<string, object>>();
			expGroups = new Dictionary<string, object>();
			settings = new Dictionary <string, object>();
			successfulCredentials = new List<Dictionary<string, object>> ();
		}

		public Dictionary<string, object> toDict()
		{
		    // The collections go in as the same instances, not copies, so later changes to them
		    // show up in the dictionary.
		    Dictionary<String, object> d = new Dictionary<String, object> ();

		    d["userId"] = userId;
		    d["status"] = status;
		    d["userName"] = userName;
			d["userType"] = userType;

			if (userCredentials != null)
			{
				d["userCredentials"] = userCredentials.toDict ();
			}
			else
			{
				// The key is still written, so the serialized form always has a userCredentials
				// entry, set to null here.
				d ["userCredentials"] = null;
			}


		    d["kps"] = kps;

			d["kpsInGame"] = kpsInGame;

			d ["supportedCauses"] = supportedCauses;

			d ["settings"] = settings;

			d ["expGroups"] = expGroups;

			d ["successfulCredentials"] = successfulCredentials;

		    return(d);
		}

		public string toJson()
		{
		    Dictionary<String, object> d = toDict();
		    return(MiniJSON.Json.Serialize(d));
		}
	}
}
