/*
 * Keeps an in-memory store of rows, each a string-keyed dictionary identified by its "_key" value
 * and tagged with its kind in "_type". The store offers lookup, filtering by field equality, joins
 * and field merging. initFromServer fills it from the backend and then calls setDatabase and
 * componentReady. Later changes can be applied as set, add or delete operations through updateOp.
 * UserEng, CauseEng, GameEng and ExpEng are per-kind query layers that share one Database. Apart
 * from getUser, they return the stored dictionaries themselves, so any edit to a returned row
 * changes the store. Every query is a linear scan over all rows.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

using Jurassic;
using Jurassic.Library;

using SeldeVik.MiniJSON;

namespace SeldeVik
{
   public class Database:EngineComponent
   {
		/// <summary>
		/// All rows keyed by their "_key" value, one row per key, with a later add replacing an
		/// earlier one. Scans read "_type" from every row without checking for it, so a row stored
		/// without "_type" makes getAll and getAllByQuery throw KeyNotFoundException.
		/// </summary>
		Dictionary <System.Object, Dictionary<string, System.Object>> objectsDict;

		public UserEng userEng;

        public CauseEng causeEng;

        public GameEng gameEng;

        public ExpEng expEng;

	    string jrules = @"
        {
            'User': { 'join': [ 'UserAchievement', 'UserSupport', 'UserFriend', 'UserSetting', 'UserExpGroup' ], 'follow': [] },
            'UserFriend': { 'join': [], 'follow': [], 'joinTo':[' },
            'UserAchievement': { 'join': [], 'follow': [], 'joinTo':['User', 'userId'] },
            'AchievementType': { 'join': [], 'follow': [] },
            'UserSupport': { 'join': [], 'follow': [] },
            'Cause': { 'join': [], 'follow': [] },
            'Game': { 'join': [], 'follow': [] },
            'UserExpGroup': { 'join': [], 'follow': [] }
        }

        ";

       /// <summary>
       /// The component name "Database" goes to EngineComponent. The engines are built last and
       /// keep a reference back to this instance.
       /// </summary>
       public Database ()
			:base ("Database")
	    {

            //init the row store
            objectsDict = new Dictionary<object,
                                     Dictionary<string,
                                     object>
                                    > ();

            //init engines
            userEng = new UserEng (this);
            causeEng = new CauseEng (this);
            gameEng = new GameEng (this);
            expEng = new ExpEng (this);
	    }


        /// <summary>
        /// Only UserAchievement rows are wired: the row's key is appended to its user's
        /// "userAchievement" list, which is created on first use, and duplicates are skipped. For
        /// example, adding achievement "a1" with userId "u1" makes u1's list ["a1"], and adding it
        /// again leaves the list unchanged. If the user row is not stored yet, no link is recorded,
        /// so a user must be added before its achievements.
        /// </summary>
        public void updateRelationships(Dictionary<string, System.Object> o)
        {
            //relationship wire until we have enough tables to use the built-in relationship handler
            if (o ["_type"].Equals ("UserAchievement")){
                Dictionary<string, System.Object> user = getObject ( o ["userId"]);
                if (user != null) {
                    string key = (string)o ["_key"];
                    if (!user.ContainsKey ("userAchievement"))
                        user ["userAchievement"] = new List<System.Object> ();
                    List<System.Object> userAchievements = (List<System.Object>)user ["userAchievement"];
                    if ( ! userAchievements.Contains(key)) userAchievements.Add (key);
                }
            }
        }

        /// <summary>
        /// Stores the caller's dictionary itself rather than a copy, replacing any row with the
        /// same key.
        /// </summary>
        public void addObject(Dictionary<string, System.Object> o)
        {
            System.Object key = o ["_key"];
            objectsDict[key] = o;

            updateRelationships (o);
        }

        /// <summary>
        /// Stamps the caller's dictionary with its type and a fresh key in GUID "N" format (32 hex
        /// digits, no hyphens), then stores it. Unlike addObject, this does not call
        /// updateRelationships.
        /// </summary>
        public void newObject (string type, Dictionary<string, System.Object> o)
        {
            o ["_type"] = type;
            string key = System.Guid.NewGuid().ToString("N");
            o["_key"] = key;
            
            objectsDict[key] = o;
        }

        /// <summary>
        /// Merges only the fields without a leading underscore into the stored row, so "_key" and
        /// "_type" cannot be changed this way. An unknown key merges nothing, but
        /// updateRelationships still runs on o, so o must carry "_type" or the call throws.
        /// </summary>
        public void updateObject(Dictionary<string, System.Object> o)
        {
            System.Object key = o ["_key"];
            Dictionary <string, System.Object> storedObject = getObject(key);
            if (storedObject != null)
            {
                foreach (var par in o.Keys)
                {
                    if (par.StartsWith("_"))
                        continue;

                    storedObject[par] = o[par];
                }
            }

            updateRelationships (o);
        }

        /// <summary>
        /// Removing an unknown key is a no-op. Keys already copied into users' "userAchievement"
        /// lists stay there.
        /// </summary>
        public void deleteObject (System.Object key) {
            objectsDict.Remove (key);
        }


        /// <summary>
        /// Returns null for an unknown key. A null key makes ContainsKey throw
        /// ArgumentNullException.
        /// </summary>
        public Dictionary<string, System.Object> getObject(System.Object key)
        {
            if (objectsDict.ContainsKey(key))
            {
                return objectsDict[key];
            }
            return null;
        }

        /// <summary>
        /// Matching uses object.Equals on boxed values, so types must agree: a stored long 5 does
        /// not equal a key given as int 5. Rows that lack keyName are skipped rather than throwing.
        /// </summary>
        public List<Dictionary<string, System.Object>> getAll(string type, string keyName, System.Object key)
        {
            List<Dictionary<string, System.Object>> r = new List<Dictionary<string, System.Object>>();
            foreach (var k in objectsDict.Keys)
            {
                Dictionary <string, System.Object> row = objectsDict[k];

                if (row["_type"].Equals(type))
                {
                    if (row.ContainsKey(keyName) && row[keyName].Equals(key))
                    {
                        r.Add(row);
                    }
                }

            }
            return r;
        }

        /// <summary>
        /// A row matches only if it has the given type and every query field is present with an
        /// equal value. With an empty query, every row of the type is returned. A null query value
        /// throws NullReferenceException on Equals.
        /// </summary>
        public List<Dictionary<string, System.Object>> getAllByQuery(string type, Dictionary<string, System.Object> query)
        {
            List<Dictionary<string, System.Object>> r = new List <Dictionary<string, System.Object>>();
            foreach (var k in objectsDict.Keys)
            {
                Dictionary <string, System.Object> row = objectsDict[k];
                bool match = row["_type"].Equals(type); // may change to false if conditions do not match
                foreach (var queryKey in query.Keys)
                {
                    if (!(row["_type"].Equals(type) && row.ContainsKey(queryKey) && query[queryKey].Equals(row[queryKey])))
                    {
                        match = false;
                        break;
                    }
                }
                if (match)
                    r.Add(row);
            }
            return r;
        }

        public List<Dictionary<string, System.Object>> getAll(string type)
        {
            List<Dictionary<string, System.Object>> r = new List<Dictionary<string, System.Object>>();
            foreach (var k in objectsDict.Keys)
            {
                Dictionary <string, System.Object> row = objectsDict[k];
                if (row["_type"].Equals(type))
                {
                    r.Add(row);
                }
            }
            return r;
        }

        /// <summary>
        /// Writes the result into obj in place. For example, joinAll(user, "supports", "_key",
        /// "UserSupport", "userId") sets user["supports"] to all UserSupport rows whose userId
        /// equals the user's key.
        /// </summary>
        public void joinAll(Dictionary<string, System.Object> obj, string resKeyName, string thisKeyName, string otherType, string otherKeyName)
        {

            obj[resKeyName] = getAll(otherType, otherKeyName, obj[thisKeyName]);
        }

        /// <summary>
        /// Copies every non-underscore field of the row that d[keyName] refers to into d,
        /// overwriting fields with the same name. For example, an achievement {achtpId:"t1"}
        /// pointing to a type row {name:"Hero", icon:"up9"} gains name and icon. If no row is
        /// found, d is left unchanged, but a missing keyName field throws.
        /// </summary>
        public void followInsertFields(System.Object obj, string keyName)
        {
            Dictionary<string, System.Object> d = (Dictionary<string, System.Object>)obj;
            Dictionary<string, System.Object> foreignObj =  getObject (d[keyName]);
            if ( foreignObj != null){
                foreach (var key in foreignObj.Keys)
                {
                    if (key.StartsWith ("_"))
                        continue;
                    d [key] = foreignObj [key];
                }
            }
        }

        /// <summary>
        /// Replaces the id with the referenced row itself, or with null when no row has that key.
        /// </summary>
        public void followReplaceObject(System.Object obj, string keyName)
        {
            Dictionary<string, System.Object> d = (Dictionary<string, System.Object>)obj;
            d [keyName] = getObject ( d[keyName]);
        }



        /// <summary>
        /// Shallow copy: nested lists and dictionaries are still shared with the stored row.
        /// </summary>
        public Dictionary<string,System.Object> copyRow(Dictionary<string, System.Object> orig){
            if (orig == null)  return null;

            Dictionary<string,System.Object> r = new Dictionary<string, System.Object> ();
            foreach (var key in orig.Keys)
                r [key] = orig [key];
            return r;
        }

	    // image handling
	    public string getImage(string uploadId){
		    if ( uploadId == null){
			    return null;
		    }
		    string r = null;
            Dictionary<string, System.Object> image = getObject(uploadId);
		    if ( image != null){
                string fileName = (string)image ["fileName"];
			    if ( fileName != null){
				    r = BratazoEngine.instance.BratazoServer+"/assets/"+fileName;
			    }
		    }
		    return r;
	    }

	    public void setCurrentUser(){
		    string script = "var currentUser = " + BratazoEngine.instance.userManager.getUserStatusAsJson () +";";
	    }

	    /// <summary>
	    /// "set" merges into an existing row, "add" stores or replaces a whole row, and "delete"
	    /// removes by the "_key" of obj. Op names are case-sensitive, and an unknown or missing op
	    /// is ignored.
	    /// </summary>
	    public void updateOp(Dictionary <string, System.Object> operation){
		    if (operation.ContainsKey ("op")) {
				string opName = (string)operation ["op"];
				if ( opName.Equals ("set")){
					updateObject ( (Dictionary <string, System.Object>) operation ["obj"]);
				}else if (opName.Equals ("add")){
					addObject ( (Dictionary <string, System.Object>) operation ["obj"]);
				}else if  (opName.Equals ("delete")){
					Dictionary <string, System.Object> obj = (Dictionary <string, System.Object>) operation ["obj"];
					deleteObject ( obj ["_key"]);
				}
		    }
	    }

	    /// <summary>
	    /// The status is only logged, and data must be a non-empty list: data[0] is read first, so
	    /// an empty list throws ArgumentOutOfRangeException before any row is added. The rows are
	    /// added in server order, which decides whether achievement links are made, as described at
	    /// updateRelationships.
	    /// </summary>
	    public void initFromServer(string userId){
		    // send the request for user data
		    BratazoEngine.instance.server.Get ("/user/user/"+userId+"/db", (Dictionary <string, System.Object> response) => {
			    string status = (string) response ["status"];
			    Logger.debug ("Database.init(): "+status);
			    Logger.debug ("Database.init(): "+ response ["data"]);
		    
			    

			    List <System.Object>data = (List <System.Object>) response ["data"];
			    Dictionary <string, System.Object> thisUser = (Dictionary < string, System.Object >) data [0];

			    Logger.debug ("Database.init(): this user: "+thisUser);

			    List <string> scriptsList = new List <string> () ; 

			    // load and add data manager schema
			    string databaseJs = (UnityEngine.Resources.Load ("database_js") as TextAsset).text;
			    scriptsList.Add (databaseJs); 

			    for (int n = 0; n < data.Count; n++) {
					Dictionary <string, System.Object> row = (Dictionary <string, System.Object>)data [n] ;
					addObject ( row);
				}

			    // setDatabase is called after every row is stored, then componentReady.
			    BratazoEngine.instance.setDatabase(scriptsList); //notify owner that my db is ready to serve
				
				componentReady ();

			    return null;

		    });

	    }
    }

    // Engines
    public class UserEng
    {
        Database database;
        public UserEng(Database _database)
        {
            database = _database;
        }

        /// <summary>
        /// Takes the user id from the user manager's status. Returns a shallow copy of that user's
        /// row, or null when there is no id or no such User row.
        /// </summary>
        public Dictionary<string, System.Object> getCurrentUser()
        {
            string userId = BratazoEngine.instance.userManager.getUserStatus().userId;
            if (userId != null)
            {
                return database.copyRow(getUser(userId));
            }
            return null;
        }

		public Dictionary<string, System.Object> getCurrentUserStatus(){
			return BratazoEngine.instance.userManager.getUserStatus().toDict();
		}

        /// <summary>
        /// Returns null unless the row exists and its "_type" is "User"; a non-string "_type"
        /// throws InvalidCastException. The copy shields the store from changes to top-level fields
        /// only.
        /// </summary>
        public Dictionary<string, System.Object> getUser(string userId)
        {
            Dictionary<string, System.Object> obj = database.getObject( userId);
            if (obj == null) return null;
            if (((string)obj["_type"]) != "User") return null;

            return database.copyRow(obj);
        }

        /// <summary>
        /// "achievements" is the only collection id handled; any other id returns null, and a null
        /// collId throws.
        /// </summary>
        public List<Dictionary<string, System.Object>> getUserCollection(string userId, string collId)
        {
            if (collId.Equals("achievements"))
            {
                return getUserAchievement(userId);
            }
            return null;
        }

        /* user collection related functions */
        public List<Dictionary<string, System.Object>> getUserAchievement(string userId)
        {
            List<Dictionary<string, System.Object>> r = new List<Dictionary<string, System.Object>>();

            // check the user
            Dictionary<string, System.Object> user = getUser(userId);

            //collect all
            List <Dictionary< string, System.Object>> collObjects = database.getAll("UserAchievement", "userId", userId);

            //fill in the linked fields; the stored rows themselves are changed and served
            foreach (var obj in collObjects)
            {
                database.followInsertFields(obj, "achtpId");
                if (obj.ContainsKey("icon"))
                {
                    obj["icon"] = database.getImage((string)obj["icon"]);
                }
            }

            return collObjects;
        }

        /// <summary>
        /// Every friendId must name a loaded User row; otherwise getUser returns null and the
        /// ContainsKey call throws NullReferenceException. Because getUser returns copies,
        /// rewriting image to a URL does not touch the stored friend rows.
        /// </summary>
        public List<Dictionary<string, System.Object>> getUserFriends(string userId)
        {
            List<Dictionary<string, System.Object>> r = new List<Dictionary<string, System.Object>>();

            // check the user
            Dictionary<string, System.Object> user = getUser(userId);
            List<Dictionary<string, System.Object>> fRels = database.getAll("UserFriend", "userId", userId);

            // get the info for the users
            foreach (var fRel in fRels)
            {
                Dictionary<string, System.Object> friend = getUser((string)fRel["friendId"]);
                if (friend.ContainsKey("image"))
                {
                    friend["image"] = database.getImage((string)friend["image"]);
                }
                r.Add(friend);
            }

            return r;
        }

        public List<Dictionary<string, System.Object>> getUserCredentials(string userId)
        {

            return database.getAll("UserSetting", "userId", userId);

        }

        /// <summary>
        /// Empty-query behavior follows getAllByQuery, so an empty query returns every UserSupport
        /// row.
        /// </summary>
        public List<Dictionary<string, System.Object>> getSupports(Dictionary<string, System.Object> query)
        {
            return database.getAllByQuery("UserSupport", query);
        }

        /// <summary>
        /// A non-null userId takes precedence, and query is then ignored; query is used only when
        /// userId is null.
        /// </summary>
        public List<Dictionary<string, System.Object>> getUserSettings(String userId, Dictionary<string, System.Object> query)
        {
            List<Dictionary<string, System.Object>> entries;
            if (userId != null)
            {
                entries = database.getAll("UserSetting", "userId", userId);
            }
            else
            {
                entries = database.getAllByQuery("UserSetting", query);
            }
            return entries;
        }

		/// <summary>
		/// Returns the value of the first row for this user and game whose name matches, or null if
		/// none does, which looks the same as a stored null value. A null userId or gameId becomes
		/// a null query value and throws in getAllByQuery.
		/// </summary>
		public System.Object getUserSetting(String userId, String gameId, String name) {
			Logger.debug ("Database.getUserSetting. Looking for user " + userId + ", key "+name);

			Dictionary <string, System.Object> query = new Dictionary<string, System.Object>{
				{"userId", userId},
				{"gameId", gameId}
			};
			List<Dictionary<string, System.Object>> entries = getUserSettings (null, query);
			foreach (Dictionary<string, System.Object> s in entries) {
				if (s ["name"].Equals (name)) {
					return s ["value"];
				}
			}

			return null;
		}

		/// <summary>
		/// A null gameId defaults to the app id. Only the first matching row's value is changed;
		/// with no match, a new UserSetting row is created with a fresh key. The change is then
		/// passed to the user manager with a null callback, and the method always returns null.
		/// </summary>
		public System.Object setUserSetting(String userId, String gameId, String name, System.Object value) {
			if (gameId == null) {
				gameId = BratazoEngine.instance.BratazoAppId;
			}

			Dictionary<string , System.Object> query = new Dictionary<string, System.Object>{
				{"gameId", gameId},
				{"name", name},
				{"userId", userId}
			};
			List<Dictionary<string, System.Object>> entries = database.getAllByQuery ("UserSetting", query);

			if (entries.Count > 0) {
				entries [0] ["value"] = value;
			} else {
				// new setting
				database.newObject("UserSetting", new Dictionary <string, System.Object> {
					{"gameId", gameId},
					{"name", name},
					{"value", value},
					{"userId", userId}
				});
			}

			BratazoEngine.instance.userManager.setUserSetting (name, value, null);

			return null;
		}


		/// <summary>
		/// Enriches the stored rows in place: fields of the experiment row (expId) and the group
		/// row (egId) are merged in, and then expName and egName are copied explicitly. If a
		/// referenced row lacks expName or egName, the indexer throws.
		/// </summary>
		public List<Dictionary<string, System.Object>> getUserExpGroups(string userId)
		{
			List<Dictionary<string, System.Object>> r = new List<Dictionary<string, System.Object>>();

			// check the user
			Dictionary<string, System.Object> user = getUser(userId);

			//collect all
			List <Dictionary< string, System.Object>> collObjects = database.getAll("UserExpGroup", "userId", userId);

			//fill in the linked fields; the stored rows themselves are changed and served
			foreach (var obj in collObjects)
			{
				database.followInsertFields(obj, "expId");
				database.followInsertFields(obj, "egId");

				var exp = database.getObject(obj["expId"]);
				if (exp != null)
				{
					obj["expName"] = exp["expName"];
				}
				else
				{
                    Logger.debug ( "Database.getUserExpGroups: Could not find exp "+obj["expId"]);
				}

				var eg = database.getObject(obj["egId"]);
				if (eg != null)
				{
					obj["egName"] = eg["egName"];
				}
				else
				{
					Logger.debug ( "Database.getUserExpGroups: Could not find eg "+obj["egId"]);
				}
			}
			return collObjects;
		}

    }

    /// <summary>
    /// Returns stored Cause rows directly, not copies as getUser does.
    /// </summary>
    public class CauseEng
    {
        Database database;
        public CauseEng(Database _database)
        {
            database = _database;
        }

        public List<Dictionary<string, System.Object>> getCauses()
        {
            return database.getAll("Cause");
        }

        public List<Dictionary<string, System.Object>> searchCause(Dictionary<string, System.Object> query)
        {
            return database.getAllByQuery("Cause", query);
        }

        /// <summary>
        /// Returns null unless the row exists and has "_type" "Cause".
        /// </summary>
        public Dictionary<string, System.Object> getCause(string causeId)
        {
            Dictionary<string, System.Object> obj = database.getObject(causeId);
            if (obj == null) return null;
            if (((string)obj["_type"]) != "Cause") return null;

            return obj;
        }

    }

    public class GameEng
    {
        Database database;
        public GameEng(Database _database)
        {
            database = _database;
        }


        public List<Dictionary<string, System.Object>> getGames()
        {
            return database.getAll("Game");
        }

        /// <summary>
        /// Returns null unless the row exists and has "_type" "Game". Logs the row serialized with
        /// MiniJSON before returning it.
        /// </summary>
        public Dictionary <string, System.Object> getGame(string gameId)
        {
            Dictionary<string, System.Object> obj = database.getObject(gameId);
            if (obj == null) return null;
            if (((string)obj["_type"]) != "Game") return null;

            Logger.debug("Database.GameEng.getGame: returning " + Json.Serialize(obj));
            return obj;
        }
    }

    public class ExpEng
    {

        Database database;
        public ExpEng(Database _database)
        {
            database = _database;
        }

        /// <summary>
        /// Same enrichment as UserEng.getUserExpGroups, with the row count also logged. The result
        /// of getUser is not used.
        /// </summary>
        public List<Dictionary<string, System.Object>> getUserExpGroups(string userId)
        {
            List<Dictionary<string, System.Object>> r = new List<Dictionary<string, System.Object>>();

            // check the user
            Dictionary<string, System.Object> user = database.userEng.getUser(userId);

            //collect all
            r = database.getAll("UserExpGroup", "userId", userId);
            Logger.debug("Database.getUserExpGroup: Got " + r.Count);


            //fill in the linked fields; the stored rows themselves are changed and served
            foreach (var obj in r)
            {
                database.followInsertFields(obj, "expId");
                database.followInsertFields(obj, "egId");

                var exp = database.getObject(obj["expId"]);
                if (exp != null)
                {
                    obj["expName"] = exp["expName"];
                }
                else
                {
                    Logger.debug("Database.getUserExpGroup: Could not find exp " + obj["expId"]);
                }

                var eg = database.getObject(obj["egId"]);
                if (eg != null)
                {
                    obj["egName"] = eg["egName"];
                }
                else
                {
                    Logger.debug("Database.getUserExpGroup: Could not find eg " + obj["egId"]);
                }
            }


            return r;
        }

        /// <summary>
        /// When several rows match, the one returned depends on Dictionary enumeration order, which
        /// is not guaranteed. Returns null when nothing matches.
        /// </summary>
        public Dictionary<string, System.Object> getUserExpGroup(string userId, string expId)
        {
            List<Dictionary<string, System.Object>> r = database.getAllByQuery("UserExpGroup", new Dictionary<string, System.Object>{
                {"userId", userId},
                {"expId", expId}
            });
            Logger.debug("Database.getUserExpGroup: Got " + r.Count);

            if (r.Count > 0) {
                return r[0];
            }

            return null;
        }

        /// <summary>
        /// An empty query returns every UserExpGroup row, as getAllByQuery does.
        /// </summary>
        public List<Dictionary<string, System.Object>> searchUserExpGroup(Dictionary<string, System.Object> query)
        {
            List<Dictionary<string, System.Object>> rows = database.getAllByQuery("UserExpGroup", query);
            Logger.debug("Database.getUserExpGroup: Got " + rows.Count);

            return rows;
        }
    }

}
