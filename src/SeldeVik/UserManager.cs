/*
 * Keeps one user record, storedUser, in memory and saves part of it as a single JSON string in
 * BratazoPlayerPrefs, and runs the login, registration and identity-linking requests against the
 * server. init checks the stored version key and loads the record. It then creates an anonymous
 * user, retries the stored credentials, or reports that no one is logged in. Successful calls pass
 * through successfulAuthentication, which records the credentials, saves and notifies the engine,
 * and then usually through updateUser, which refreshes server-side data in a fixed order. Outcomes
 * reach the game as UserEvent objects sent through the engine, not as return values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SeldeVik.MiniJSON;

namespace SeldeVik {

	/// <summary>
	/// Registers with the engine under the name "UserManager"; every path through init eventually
	/// calls componentReady, directly or from a server callback.
	/// </summary>
	public class UserManager : EngineComponent {

		/// <summary>
		/// Set by successfulAuthentication for every credential type except external facebook ones,
		/// and cleared by reset.
		/// </summary>
		Credentials currentCredentials;

		/// <summary>
		/// Read only in init, to fetch the settings that are sent along when an anonymous user is
		/// created.
		/// </summary>
		public UserManagerDelegate userManagerDelegate;

		/// <summary>
		/// Filled from the delegate in init and passed as the "settings" body of postAnonymousUser;
		/// stays null when no delegate is given.
		/// </summary>
		Dictionary<string, object> additionalUserInfo;

		/// <summary>
		/// Written both inside the saved record and under its own "bratazo_version" key; init
		/// deletes everything saved when the key differs, so changing this string discards every
		/// saved user on next start.
		/// </summary>
		string currentVersion = "0.9.5";

		/// <summary>
		/// The single shared record that every method reads and updates; reset replaces it with a
		/// fresh instance.
		/// </summary>
		public UserStatus storedUser = new UserStatus();

		public UserManager() : base("UserManager")
		{
		}

		/// <summary>
		/// A missing or empty key leaves storedUser untouched. userId, userType and status are read
		/// with the indexer, so a record lacking them throws; init catches that and deletes the
		/// saved data.
		/// </summary>
		void readStored()
		{
			string storedJson = BratazoPlayerPrefs.GetString("bratazo_dict");
			if(storedJson != null && storedJson != string.Empty) {
				Logger.debug("UserManager.readStored: Read " + storedJson.Length + " characters");
				Dictionary<string, object> stored = (Dictionary<string, object>)Json.Deserialize(storedJson);

				storedUser.userId = (string)stored["userId"];
				storedUser.userType = (string)stored["userType"];
				// Without a "userCredentials" key the credentials become null, which init reads as
				// "cannot auto-login".
				if(stored.ContainsKey("userCredentials")) {
					storedUser.userCredentials = new Credentials();
					Dictionary<string, object> credentials = (Dictionary<string, object>)stored["userCredentials"];
					if(credentials.ContainsKey("type")) storedUser.userCredentials.type = (string)credentials["type"];
					// Which fields are read depends on type: emailPwd uses the email and password
					// keys, external uses authority, identity and secret, and any other type keeps
					// only the type.
					if(storedUser.userCredentials.type == "emailPwd") {
						if(credentials.ContainsKey("email")) storedUser.userCredentials.identity = (string)credentials["email"];
						if(credentials.ContainsKey("password")) storedUser.userCredentials.secret = (string)credentials["password"];
					} else if(storedUser.userCredentials.type == "external") {
						if(credentials.ContainsKey("authority")) storedUser.userCredentials.authority = (string)credentials["authority"];
						if(credentials.ContainsKey("identity")) storedUser.userCredentials.identity = (string)credentials["identity"];
						if(credentials.ContainsKey("secret")) storedUser.userCredentials.secret = (string)credentials["secret"];
					}
				} else {
					storedUser.userCredentials = null;
				}
				storedUser.status = (string)stored["status"];
				// Defaults to an empty dictionary so getExpGroup, setExpGroup and syncExpGroups
				// can use it without a null check.
				if(stored.ContainsKey("expGroups")) {
					storedUser.expGroups = (Dictionary<string, object>)stored["expGroups"];
				} else {
					storedUser.expGroups = new Dictionary<string, object>();
				}
				// writeStored never saves this key, so after a restart the list starts empty and
				// is refilled by updateUserSupport.
				if(stored.ContainsKey("supportedCauses"))
					storedUser.supportedCauses = (List<Dictionary<string, object>>)stored["supportedCauses"];
				else
					storedUser.supportedCauses = new List<Dictionary<string, object>>();
				if(stored.ContainsKey("settings"))
					storedUser.settings = (Dictionary<string, object>)stored["settings"];
				else
					storedUser.settings = new Dictionary<string, object>();
				// The value is read "as IList", so a non-list value leaves the list empty; each
				// element must be a dictionary or the cast throws.
				if(stored.ContainsKey("successfulCredentials")) {
					storedUser.successfulCredentials = new List<Dictionary<string, object>>();
					Debug.Log("readStored: Converting " + stored["successfulCredentials"] + " to " + storedUser.successfulCredentials);
					IList storedCredentials = stored["successfulCredentials"] as IList;
					if(storedCredentials != null) {
						foreach(object storedCredential in storedCredentials) {
							Debug.Log("readStored. cobj " + storedCredential);
							Dictionary<string, object> cred = (Dictionary<string, object>)storedCredential;
							storedUser.successfulCredentials.Add(cred);
						}
					}
				} else {
					storedUser.successfulCredentials = new List<Dictionary<string, object>>();
				}

			}
		}

		/// <summary>
		/// Saves only identity, status, settings, exp groups and the credential history; userName,
		/// kps, kpsInGame and supportedCauses stay in memory and are refreshed from the server
		/// after each start.
		/// </summary>
		void writeStored()
		{
			Dictionary<string, object> stored = new Dictionary<string, object>();
			stored["userId"] = storedUser.userId;
			stored["userType"] = storedUser.userType;
			// Omitted when null, which readStored turns back into null credentials.
			if(storedUser.userCredentials != null)
				stored["userCredentials"] = storedUser.userCredentials.toDict();
			stored["status"] = storedUser.status;
			stored["expGroups"] = storedUser.expGroups;
			stored["settings"] = storedUser.settings;
			stored["successfulCredentials"] = storedUser.successfulCredentials;
			stored["version"] = currentVersion;

			string jsonString = Json.Serialize(stored);
			Debug.Log("UserManager.writeStored: Writing " + jsonString.Length + " characters");
			BratazoPlayerPrefs.SetString("bratazo_dict", jsonString);
			// Stored under its own key as well so init can compare versions before parsing the
			// record.
			BratazoPlayerPrefs.SetString("bratazo_version", currentVersion);
			BratazoPlayerPrefs.Flush();
		}

		/// <summary>
		/// Touches only the saved prefs; the in-memory storedUser keeps its values, which is why
		/// reset also replaces it.
		/// </summary>
		public void resetStored() 
		{
			Logger.debug("UserManager.resetStored");
			BratazoPlayerPrefs.DeleteKey("bratazo_dict");
			BratazoPlayerPrefs.DeleteKey("bratazo_version");
			BratazoPlayerPrefs.Flush();
		}

		public void reset()
		{
			resetStored();
			currentCredentials = null;
			storedUser = new UserStatus();
		}

		public UserStatus getUserStatus()
		{
			return storedUser;
		}

		/// <summary>
		/// Unlike writeStored, this includes the in-memory-only fields, and "userCredentials" is
		/// always present, set to null when there are none.
		/// </summary>
		public string getUserStatusAsJson()
		{
			Dictionary<string, object> json = new Dictionary<string, object>();
			json["userId"] = storedUser.userId;
			json["status"] = storedUser.status;
			json["userName"] = storedUser.userName;
			json["userType"] = storedUser.userType;
			if(storedUser.userCredentials != null)
				json["userCredentials"] = storedUser.userCredentials.toDict();
			else
				json["userCredentials"] = null;
			json["kps"] = storedUser.kps;
			json["kpsInGame"] = storedUser.kpsInGame;
			json["supportedCauses"] = storedUser.supportedCauses;
			json["settings"] = storedUser.settings;
			json["expGroups"] = storedUser.expGroups;
			json["successfulCredentials"] = storedUser.successfulCredentials;
			return Json.Serialize(json);
		}

		/// <summary>
		/// Changes only memory; updateUser later overwrites kps with the server value, so local
		/// additions last until the next refresh.
		/// </summary>
		public void addKp(int kp)
		{
			Logger.debug("UserManager.addKp " + kp);
			storedUser.kps += kp;
		}

		/// <summary>
		/// Also in-memory only; a successful updateKpInGame replaces this total with the server
		/// sum.
		/// </summary>
		public void addKpInGame(int kp)
		{
			Logger.debug("UserManager.addKp " + kp);
			storedUser.kpsInGame += kp;
		}

		public Credentials getCred()
		{
			return storedUser.userCredentials;
		}

		/// <summary>
		/// Facebook external credentials are only added to the history and do not replace the
		/// current login or status. History entries match on type, authority and identity with
		/// object.Equals, so nulls compare equal. Logging in twice with the same email keeps one
		/// entry whose secret is replaced. Entries loaded from prefs must carry all four keys or
		/// the indexer throws.
		/// </summary>
		void successfulAuthentication(Credentials successfulCreds)
		{
			Logger.debug("UserManager.successfulAuthentication");
			if( !(successfulCreds.type == "external" && successfulCreds.authority == "facebook")) {
				currentCredentials = successfulCreds;
				storedUser.status = "authenticated";
				storedUser.userCredentials = successfulCreds;
			}
			Dictionary<string, object> storedCred = null;
			foreach(Dictionary<string, object> cred in storedUser.successfulCredentials) {
				if(object.Equals(cred["type"], successfulCreds.type) && object.Equals(cred["authority"], successfulCreds.authority) && object.Equals(cred["identity"], successfulCreds.identity)) {
					storedCred = cred;
					break;
				}
			}
			if(storedCred != null) {
				storedCred["secret"] = successfulCreds.secret;
			} else {
				storedCred = (new Dictionary<string, object>() {
					{"type", successfulCreds.type},
					{"authority", successfulCreds.authority},
					{"identity", successfulCreds.identity},
					{"secret", successfulCreds.secret}
				});
				storedUser.successfulCredentials.Add(storedCred);
			}
			// Saving before notifying the engine means listeners that read the prefs see the new
			// credentials.
			writeStored();
			BratazoEngine.instance.currentUserChanged();
		}

		/// <summary>
		/// Changes memory only; callers that want this kept call writeStored themselves, while init
		/// and loginStored leave the saved copy alone.
		/// </summary>
		void failedAuthentication()
		{
			storedUser.status = "loggedOut";
			storedUser.userCredentials = null;
		}

		public void init(UserManagerDelegate umd)
		{
			Logger.debug("UserManager.init");
			userManagerDelegate = umd;
			// Checked before readStored so a record from another version is deleted rather than
			// parsed.
			string storedVersion = BratazoPlayerPrefs.GetString("bratazo_version");
			if (storedVersion != currentVersion) {
				Logger.debug ("UserManager.init: Expected version " + currentVersion + ". Got " + storedVersion);
				resetStored ();
			}

			// Zeroed because neither total is saved; updateUser fills them from the server.
			storedUser.kps = 0;
			storedUser.kpsInGame = 0;

			// If parsing throws, fields assigned before the exception keep their values in memory
			// while the saved record is deleted.
			try {
				readStored();
			} catch(System.Exception e) {
				Logger.debug("UserManager.init: readStored failed. Resetting. " + e);
				resetStored();
			}

			// Compares with the string "1"; a numeric 1 in settings would not match.
			if (storedUser.settings != null &&
				(storedUser.settings.ContainsKey ("debug") &&
				storedUser.settings ["debug"].Equals ("1"))) {
					Logger.enableExceptionHandling ();
			}

			if (storedUser.userCredentials != null) {
				Logger.debug ("Stored user credentials type '" + storedUser.userCredentials.type + "' authority '" + storedUser.userCredentials.authority + "' identity '" + storedUser.userCredentials.identity + "' ");
			}
			Logger.debug("Stored user type '" + storedUser.userType + "' ");

			if (userManagerDelegate != null) {
				additionalUserInfo = userManagerDelegate.getUserSettings ();
				Logger.debug ("UserManager.init: Got additional user info " + Json.Serialize (additionalUserInfo));
			}

			// An empty userType means no account was ever created. Stored credentials lead to an
			// auto-login. Otherwise the user is marked logged out, the component is ready at once
			// and a loginFailed event of kind notLoggedIn is sent.
			if (storedUser.userType == null || storedUser.userType == string.Empty) {
				Logger.debug ("Creating anonymous user");
				postAnonymousUser(additionalUserInfo);
			} else if (storedUser.userCredentials != null) {
				loginStored ();
			} else {
				failedAuthentication ();
				componentReady ();
				UserEvent userEvent = new UserEvent ();
				userEvent.status = "loginFailed";
				userEvent.dict = new Dictionary<string, object> () {
					{ "kind", "notLoggedIn" }
				};
				BratazoEngine.instance.sendEvent (userEvent);
			}
		}

		/// <summary>
		/// Checks the stored credentials with a GET of the user's own record. On success
		/// componentReady waits until the whole updateUser chain has finished. On failure, a
		/// networkError reason keeps the credentials so the next start retries; other reasons clear
		/// them in memory only.
		/// </summary>
		void loginStored()
		{
			Credentials tryCreds = storedUser.userCredentials;
			BratazoEngine.instance.server.Get (tryCreds, "/user/user/me", (Dictionary<string, object> response) => {
				KarmaDataResult<User> result = new KarmaDataResult<User>(response);
				if(result.status == "success") {
					Logger.debug("UserManager.loginStored: login succeeded. type " + storedUser.userType);
					successfulAuthentication(tryCreds);
					// The event uses the id and name from the first response, not the user passed
					// to this callback.
					updateUser((User user) => {
						componentReady();
						UserEvent userEvent = new UserEvent ();
						userEvent.status = "loggedIn";
						userEvent.dict = new Dictionary<string, object> () {
							{ "kind", "autoLoginSucceeded" },
							{"user", result.data.userId},
							{"name", result.data.userName}
						};
						BratazoEngine.instance.sendEvent (userEvent);
						return null;
					});
				} else {
					if (result.reason != "networkError") {
						failedAuthentication ();
					}
					componentReady();
					UserEvent userEvent = new UserEvent ();
					userEvent.status = "loginFailed";
					userEvent.dict = new Dictionary<string, object> () {
						{ "kind", "loginFailed" },
						{ "reason", result.reason }
					};
					BratazoEngine.instance.sendEvent (userEvent);
				}
				return null;
			});
		}

		/// <summary>
		/// On success, successfulAuthentication saves before userId and userType are set, so a
		/// second writeStored and engine notification follow to save the new identity.
		/// </summary>
		public void loginUserWithEmailAndPassword(string email, string password, string requestId, Func<KarmaDataResult<User>, object> cb)
		{
			Credentials tryCreds = new Credentials ();
			tryCreds.type = "emailPwd";
			tryCreds.identity = email;
			tryCreds.secret = password;
			BratazoEngine.instance.server.Get(tryCreds, "/user/user/me", (Dictionary<string, object> response) => {
				KarmaDataResult<User> result = new KarmaDataResult<User>(response);
				if(result.status == "success") {
					successfulAuthentication(tryCreds);
					storedUser.userId = result.data.userId;
					storedUser.userType = "identified";
					writeStored();
					BratazoEngine.instance.currentUserChanged();
					updateUser((User user) => {
						UserEvent userEvent = new UserEvent ();
						userEvent.status = "loggedIn";
						userEvent.dict = new Dictionary<string, object> () {
							{ "kind", "loggedIn" },
							{ "requestId", requestId },
							{ "user", result.data.userId },
							{ "name", result.data.userName }
						};
						BratazoEngine.instance.sendEvent (userEvent);
						return null;
					});
				} else {
					if (result.reason != "networkError") {
						// Clearing is skipped only for an anonymous user who is not authenticated.
						// For example, an anonymous authenticated user with a wrong password is
						// logged out, but an anonymous logged-out user keeps its state.
						if (storedUser.userType != "anonymous" || storedUser.status == "authenticated") {
							failedAuthentication ();
							writeStored ();
						}
					}
					UserEvent userEvent = new UserEvent ();
					userEvent.status = "loginFailed";
					userEvent.dict = new Dictionary<string, object> () {
						{ "kind", "loginFailed" },
						{ "requestId", requestId },
						{ "reason", result.reason }
					};
					BratazoEngine.instance.sendEvent (userEvent);
				}
				return null;
			});
		}

		/// <summary>
		/// Posts an emailPwd identity to the current user's record; "existing" = 1 is sent only
		/// when requireExisting is true. The callback is called with null, not with the result. If
		/// the final user fetch fails, no event is sent and cb is not called.
		/// </summary>
		public void addEmailAndPassword(string email, string password, bool requireExisting, string requestId, Func<KarmaDataResult<User>, object> cb)
		{
			Dictionary<string, object> body = new Dictionary<string, object>();
			body["type"] = "emailPwd";
			body["email"] = email;
			body["password"] = password;
			if(requireExisting) {
				body["existing"] = 1;
			}
			BratazoEngine.instance.server.Post("/user/user/me/identity", body, (Dictionary<string, object> response) => {
				KarmaDataResult<User> result = new KarmaDataResult<User>(response);
				if(result.status == "success") {
					string userId = result.data.userId;
					storedUser.userId = userId;
					Logger.debug("UserManager.addEmailAndPassword: New userId " + userId);
					Credentials newCreds = new Credentials();
					newCreds.identity = email;
					newCreds.secret = password;
					newCreds.type = "emailPwd";
					storedUser.userType = "identified";
					successfulAuthentication(newCreds);
					writeStored();
					BratazoEngine.instance.currentUserChanged();
					updateUser((User user) => {
						if (user == null) return null;
						UserEvent userEvent = new UserEvent ();
						userEvent.status = "loggedIn";
						userEvent.dict = new Dictionary<string, object> () {
							{ "kind", "addAccountSucceeded" },
							{ "requestId", requestId },
							{ "user", user.userId },
							{ "name", user.userName }
						};
						BratazoEngine.instance.sendEvent (userEvent);
						if (cb != null) {
							cb(null);
						}
						return null;
					});
				} else {
					UserEvent userEvent = new UserEvent ();
					userEvent.status = "loginFailed";
					userEvent.dict = new Dictionary<string, object> () {
						{ "kind", "addAccountFailed" },
						{ "requestId", requestId },
						{ "reason", result.reason }
					};
					BratazoEngine.instance.sendEvent (userEvent);
				}
				return null;
			});
		}

		/// <summary>
		/// The identity sent and stored is oauthApp + "/" + identity, e.g. "app1" and "42" give
		/// "app1/42"; if either is null it is the empty string. The same composite string is what
		/// successfulAuthentication matches in the history. userType is not changed here.
		/// </summary>
		public void addOauthIdentity(string identity, string authority, string oauthApp, string secret, string requestId, Func<KarmaDataResult<User>, object> cb)
		{
			Dictionary<string, object> body = new Dictionary<string, object>();
			body["type"] = "external";
			body["authority"] = authority;
			body["secret"] = secret;
			string oauthIdentity;
			if (oauthApp != null && identity != null) {
				oauthIdentity = oauthApp + "/" + identity;
			} else {
				oauthIdentity = string.Empty;
			}
			body["identity"] = oauthIdentity;
			BratazoEngine.instance.server.Post("/user/user/me/identity", body, (Dictionary<string, object> response) => {
				KarmaDataResult<User> result = new KarmaDataResult<User>(response);
				if(result.status == "success") {
					string userId = result.data.userId;
					storedUser.userId = userId;
					Credentials newCreds = new Credentials();
					newCreds.type = "external";
					newCreds.authority = authority;
					newCreds.identity = oauthIdentity;
					newCreds.secret = secret;
					successfulAuthentication(newCreds);
					Logger.debug("UserManager.addOauthIdentity: New userId " + userId);
					writeStored();
					BratazoEngine.instance.currentUserChanged();
					updateUser((User user) => {
						if (user == null) return null;
						UserEvent userEvent = new UserEvent ();
						userEvent.status = "loggedIn";
						userEvent.dict = new Dictionary<string, object> () {
							{ "kind", "addOauthIdentitySucceeded" },
							{ "requestId", requestId },
							{ "user", user.userId },
							{ "name", user.userName }
						};
						BratazoEngine.instance.sendEvent (userEvent);
						if (cb != null) {
							cb(null);
						}
						return null;
					});
				} else {
					UserEvent userEvent = new UserEvent ();
					userEvent.status = "loginFailed";
					userEvent.dict = new Dictionary<string, object> () {
						{ "kind", "addOauthIdentityFailed" },
						{ "requestId", requestId },
						{ "reason", result.reason }
					};
					BratazoEngine.instance.sendEvent (userEvent);
				}
				return null;
			});
		}

		/// <summary>
		/// An authenticated user gets an emailPwd identity attached and is then renamed. A
		/// loggedOut user gets a new account through postUser. Any other status sends no request
		/// and no event, and cb is never passed on.
		/// </summary>
		public void registerUser(string userName, string email, string password, string requestId, Func<KarmaDataResult<string>, object> cb)
		{
			if (storedUser.status == "authenticated") {
				Logger.debug ("UserManager.registerUser: Authenticated user.");
				Dictionary<string, object> body = new Dictionary<string, object> ();
				body ["type"] = "emailPwd";
				body ["email"] = email;
				body ["password"] = password;
				BratazoEngine.instance.server.Post ("/user/user/me/identity", body, (Dictionary<string, object> response) => {
					KarmaDataResult<User> result = new KarmaDataResult<User> (response);
					if (result.status == "success") {
						string userId = result.data.userId;
						storedUser.userId = userId;
						Logger.debug ("UserManager.addEmailAndPassword: New userId " + userId);
						Credentials newCreds = new Credentials ();
						newCreds.identity = email;
						newCreds.secret = password;
						newCreds.type = "emailPwd";
						storedUser.userType = "identified";
						successfulAuthentication (newCreds);
						writeStored ();
						BratazoEngine.instance.currentUserChanged ();
						// This callback runs whether the rename succeeded or not; it sets the name
						// locally, saves and reports registrationSucceeded either way. No
						// updateUser refresh follows on this path.
						setUserName (userName, (object o) => {
							storedUser.userName = userName;
							writeStored ();
							UserEvent userEvent = new UserEvent ();
							userEvent.status = "loggedIn";
							userEvent.dict = new Dictionary<string, object> () {
								{ "kind", "registrationSucceeded" },
								{ "requestId", requestId },
								{ "user", result.data.userId },
								{ "name", userName }
							};
							BratazoEngine.instance.sendEvent (userEvent);
							return null;
						});
						return null;
					} else {
						// This event has no status set, unlike the success event.
						UserEvent userEvent = new UserEvent ();
						userEvent.dict = new Dictionary<string, object> () {
							{ "kind", "registrationFailed" },
							{ "requestId", requestId },
							{ "reason", result.reason}
						};
						BratazoEngine.instance.sendEvent (userEvent);
						return null;
					}
				});
			} else if (storedUser.status == "loggedOut") {
				Logger.debug ("UserManager.registerUser: No user, creating new.");
				postUser (userName, email, password, requestId);
			}
		}

		/// <summary>
		/// Keeps userId, userType and the credential history, so the next init takes the
		/// notLoggedIn branch rather than creating a new anonymous user.
		/// </summary>
		public void logout(string requestId)
		{
			storedUser.userCredentials = null;
			storedUser.status = "loggedOut";
			writeStored ();
			UserEvent userEvent = new UserEvent ();
			userEvent.dict = new Dictionary<string, object> () {
				{ "kind", "loggedOut" },
				{ "requestId", requestId}
			};
			BratazoEngine.instance.sendEvent (userEvent);
		}

		/// <summary>
		/// Two random GUIDs in "N" format (32 hex digits, no hyphens) become the user name/identity
		/// and the secret under authority "bratazo". successfulAuthentication saves them, so later
		/// starts take the loginStored path. On failure userType stays empty and the next init
		/// tries again.
		/// </summary>
		public void postAnonymousUser(Dictionary<string, object> moreInfo, Func<KarmaDataResult<string>, object> cb=null)
		{
			Dictionary<string, object> body = new Dictionary<string, object>();
			Credentials newCreds = new Credentials();
			string userName = Guid.NewGuid().ToString("N");
			newCreds.secret = Guid.NewGuid().ToString("N");
			newCreds.type = "external";
			newCreds.authority = "bratazo";
			newCreds.identity = userName;
			body["userName"] = userName;
			body["credentials"] = newCreds.toDict();
			body["gameId"] = BratazoEngine.instance.BratazoAppId;
			if(moreInfo != null)
				body["settings"] = moreInfo;
			string prefLang = BratazoNative.getPreferredLanguage ();
			if (prefLang != null) {
				body ["preferredLanguage"] = prefLang;
			}
			BratazoEngine.instance.server.Post("/user/user", body, (Dictionary<string, object> response) => {
				KarmaDataResult<string> result = new KarmaDataResult<string>(response);
				if(result.status == "success") {
					storedUser.userId = result.data;
					storedUser.userName = null;
					storedUser.userType = "anonymous";
					successfulAuthentication(newCreds);
					writeStored();
					BratazoEngine.instance.currentUserChanged();
					// The refresh is started without a callback and componentReady follows
					// immediately, so readiness does not wait for the refresh.
					updateUser(null);
					componentReady();
				} else {
					componentReady();
					UserEvent userEvent = new UserEvent ();
					userEvent.status = "loginFailed";
					userEvent.dict = new Dictionary<string, object> () {
						{ "kind", "loginFailed" },
						{ "reason", result.reason }
					};
					BratazoEngine.instance.sendEvent (userEvent);
				}
				return null;
			});
		}

		/// <summary>
		/// Creates a new account with email credentials. The data returned on success is the new
		/// user id as a string. Only a "fail" status reports registrationFailed and calls cb; any
		/// other non-success status sends nothing.
		/// </summary>
		public void postUser(string userName, string email, string password, string requestId, Func<KarmaDataResult<string>, object> cb=null)
		{
			Credentials newCreds = new Credentials();
			newCreds.type = "emailPwd";
			newCreds.identity = email;
			newCreds.secret = password;
			Dictionary<string, object> body = new Dictionary<string, object>();
			body["userName"] = userName;
			body["credentials"] = newCreds.toDict();
			body["gameId"] = BratazoEngine.instance.BratazoAppId;
			string prefLang = BratazoNative.getPreferredLanguage ();
			if (prefLang != null) {
				body ["preferredLanguage"] = prefLang;
			}
			BratazoEngine.instance.server.Post("/user/user", body, (Dictionary<string, object> response) => {
				KarmaDataResult<string> result = new KarmaDataResult<string>(response);
				if(result.status == "success") {
					storedUser.userType = "identified";
					storedUser.userName = userName;
					storedUser.userId = result.data;
					successfulAuthentication(newCreds);
					writeStored();
					BratazoEngine.instance.currentUserChanged();
					updateUser((User user) => {
						if (user == null) return null;
						UserEvent userEvent = new UserEvent ();
						userEvent.status = "loggedIn";
						userEvent.dict = new Dictionary<string, object> () {
							{ "kind", "registrationSucceeded" },
							{ "requestId", requestId },
							{ "user", user.userId },
							{ "name", user.userName }
						};
						BratazoEngine.instance.sendEvent (userEvent);
						return null;
					});
				} else if (result.status == "fail") {
					UserEvent userEvent = new UserEvent ();
					userEvent.dict = new Dictionary<string, object> () {
						{ "kind", "registrationFailed" },
						{ "requestId", requestId },
						{ "reason", result.reason}
					};
					BratazoEngine.instance.sendEvent (userEvent);
					if(cb != null) {
						cb(result);
					}
				}
				return null;
			});
		}

		/// <summary>
		/// The local name changes only on success and is not saved; cb is called with null in every
		/// case.
		/// </summary>
		public void setUserName(string userName, Func<System.Object, System.Object> cb)
		{
			Dictionary<string, object> body = new Dictionary<string, object>();
			body["userName"] = userName;
			BratazoEngine.instance.server.Put("/user/user/me", body, (Dictionary<string, object> response) => {
				KarmaDataResult<User> result = new KarmaDataResult<User>(response);
				if(result.status == "success") {
					storedUser.userName = userName;
				}
				if(cb != null) {
					cb(null);
				}
				return null;
			});
		}

		/// <summary>
		/// Runs five steps strictly in order: settings, support, in-game totals, exp group sync,
		/// then a fresh user record. Each step starts from the previous one's callback, and the
		/// shown steps call their callbacks even when their request fails. The final step sets
		/// userId, user and kps and initialises the database for that id. cb receives the User, or
		/// null if the fetch fails. None of these values are saved here.
		/// </summary>
		public void updateUser(Func<User, System.Object> cb)
		{
			updateUserSettings((object o0) => {
				Logger.debug ("***** UPDATE USER SETTINGS returned - continuing");
				updateUserSupport ((object o1) => {
					updateKpInGame((object o2) => {
						syncExpGroups((object o3) => {
							BratazoEngine.instance.server.Get("/user/user/me", (Dictionary<string, object> userResponse) => {
								KarmaDataResult<User> result = new KarmaDataResult<User>(userResponse);
								if(result.status == "success") {
									storedUser.userId = result.data.userId;

									storedUser.user = result.data;
									storedUser.kps = result.data.kp;
									BratazoEngine.instance.database.initFromServer(storedUser.userId);

									// Anonymous users keep a null userName even though the server
									// returns one.
									if(storedUser.userType == "anonymous") {
										storedUser.userName = null;
									} else {
										storedUser.userName = result.data.userName;
									}

									if(cb != null) {
										cb(result.data);
									}
								} else {
									Logger.debug("registerUser: /user/user/me failed");
									if(cb != null) {
										cb(null);
									}
								}
								return null;
							});

							return null;
						});
						return null;
					});
					return null;
				});
				return null;
			});			
		}

		/// <summary>
		/// Saves locally first, then sends the whole settings dictionary to the server; cb gets
		/// null whatever the server answers.
		/// </summary>
		public void setUserSetting(string key, object value, Func<System.Object, System.Object> cb)
		{
			storedUser.settings[key] = value;
			writeStored();
			BratazoEngine.instance.dm.SetUserSettings(storedUser.userId, BratazoEngine.instance.BratazoAppId, storedUser.settings, (KarmaDataResult<UserSettings> res) => {
				if(cb != null) {
					cb(null	);
				}
				return null;
			});
		}

		/// <summary>
		/// Server keys overwrite local ones and keys known only locally are kept; res.status is not
		/// checked before res.data is read.
		/// </summary>
		public void updateUserSettings(Func<System.Object, System.Object> cb)
		{
			BratazoEngine.instance.dm.GetUserSettings(storedUser.userId, BratazoEngine.instance.BratazoAppId, (KarmaDataResult<UserSettings> res) => {
				Logger.debug("UserManager.updateUserSettings");
				foreach(string key in res.data.settings.Keys) {
					Logger.debug("UserManager.updateUserSettings " + key + " = " + res.data.settings[key]);
					storedUser.settings[key] = res.data.settings[key];
				}
				writeStored();

				// Repeats init's debug check so a "debug" value that arrives from the server takes
				// effect without a restart.
				if (storedUser.settings != null &&
					(storedUser.settings.ContainsKey("debug") &&
						storedUser.settings ["debug"].Equals ("1"))) {
					Logger.enableExceptionHandling();
				}

				if(cb != null) {
					cb(null	);
				}
				return null;
			});
		}

		/// <summary>
		/// Clears the list and then requests each cause separately; cb is called right after those
		/// requests are made, so the list may still be filling while the chain continues. Entries
		/// with a null causeId are skipped. On failure the previous list is kept.
		/// </summary>
		public void updateUserSupport(Func<System.Object, System.Object> cb)
		{
			BratazoEngine.instance.dm.GetUserSupport(storedUser.userId, BratazoEngine.instance.BratazoAppId, (KarmaDataResult<List<UserSupport>> res) => {
				Logger.debug("UserManager.updateUserSupport: UserSupport userId=" + storedUser.userId);
				if(res.status == "success") {
					storedUser.supportedCauses.Clear();
					foreach(UserSupport support in res.data) {
						Logger.debug("UserID " + support.userId + " GameID " + support.gameId + " CauseId " + support.causeId);
						if(support.causeId != null) {
							BratazoEngine.instance.dm.GetCause(support.causeId, (KarmaDataResult<Cause> causeResult) => {
								if(causeResult.status == "success") {
									Logger.debug("Cause " + causeResult.data.name + " KP " + support.kp);
									storedUser.supportedCauses.Add(new Dictionary<string, object>() { { "causeId", causeResult.data.causeId }, { "name", causeResult.data.name }, { "image", causeResult.data.image } });
								} else {
									Logger.debug("updateUserSupport: GetCause() failed");
								}
								return null;
							});
						}
					}
				} else {
					Logger.debug("updateUserSupport: GetUserSupport() failed");
				}
				if(cb != null) {
					cb(null	);
				}
				return null;
			});
		}

		/// <summary>
		/// Sums kp over the returned entries, e.g. 5, 10 and 0 give 15; on failure the previous
		/// total stays.
		/// </summary>
		public void updateKpInGame(Func<System.Object, System.Object> cb)
		{
			BratazoEngine.instance.dm.GetUserKpPerCause(storedUser.userId, BratazoEngine.instance.BratazoAppId, (KarmaDataResult<List<UserSupport>> res) => {
				Logger.debug("UserManager.updateKpInGame: userId=" + storedUser.userId);
				if(res.status == "success") {
					storedUser.kpsInGame = 0;
					foreach(UserSupport support in res.data) {
						storedUser.kpsInGame += support.kp;
					}
				}
				if(cb != null) {
					cb(null);
				}
				return null;
			});
		}

		/// <summary>
		/// Reloads from prefs first, which also resets in-memory fields such as status to their
		/// saved values. Groups set only by setExpGroup have no expName until a sync confirms them,
		/// so they are not found by name. The first match in dictionary order wins.
		/// </summary>
		public string getExpGroupByName(string expName)
		{
			readStored();
			if(storedUser.expGroups != null) {
				foreach(string expId in storedUser.expGroups.Keys) {
					Dictionary<string, object> expData = (Dictionary<string, object>)storedUser.expGroups[expId];
					if(expData.ContainsKey("expName") && expData["expName"].Equals(expName) && expData.ContainsKey("egName")) {
						return (string)expData["egName"];
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Returns the egId of the group for that experiment id, or null if none is stored; an
		/// entry without "egId" throws.
		/// </summary>
		public string getExpGroup(string expId)
		{
			if(storedUser.expGroups.ContainsKey(expId)) {
				Dictionary<string,System.Object> expData = (Dictionary<string, object>)storedUser.expGroups[expId];
				return (string)expData["egId"];
			}
			return null;
		}

		/// <summary>
		/// Returns the stored dictionary itself, so changes to it change storedUser.expGroups.
		/// </summary>
		public Dictionary<string, System.Object> getExpGroupData(string expId)
		{
			if (storedUser.expGroups.ContainsKey (expId)) {
				return (Dictionary<string, object>)storedUser.expGroups [expId];
			}
			return null;
		}

		/// <summary>
		/// The "client" source marks this choice as local; syncExpGroups uses it to push the choice
		/// to the server when it disagrees.
		/// </summary>
		public void setExpGroup(string expId, string egId)
		{
			storedUser.expGroups[expId] = new Dictionary<string, System.Object>() { { "egId", egId }, {"source", "client"} };
			writeStored();
		}

		/// <summary>
		/// Fetches the server's assignments and reconciles them with local ones. A local "client"
		/// entry with a different egId is pushed back to the server with override = 1. Other known
		/// entries get names filled in but keep their local egId, unknown ones are added, and local
		/// ids the server lacks are also pushed. Example: local A=g1 (client), server A=g2 and
		/// B=g3, local C absent there: A and C are posted and B is added. cb is called even when
		/// the fetch fails.
		/// </summary>
		public void syncExpGroups(Func<System.Object, System.Object> cb)
		{
			BratazoEngine.instance.server.Get("/exp/user/" + storedUser.userId, (Dictionary<string, System.Object> response) => {
				Logger.debug("UserManager.syncExpGroups: status " + response["status"] + " data " + (response.ContainsKey("data") ? response["data"].GetType() : null));
				if((string)response["status"] == "success") {
					// Despite its name, nothing is removed from expGroups; each id listed here has
					// its local egId posted to the server.
					List<string> eraseList = new List<string>();
					List<string> expList = new List<string>();
					List<System.Object> data = (List<System.Object>)response["data"];
					Logger.debug("UserManager.syncExpGroups: EG items " + data.Count);
					foreach(System.Object o in data) {
						Dictionary<string, System.Object> userDisp = (Dictionary<string, System.Object>)o;
						string expId = (string)userDisp["expId"];
						string expName = (string)userDisp["expName"];
						string egId = (string)userDisp["egId"];
						string egName = (string)userDisp["egName"];
						Dictionary<string, System.Object> egData = null;
						expList.Add(expId);
						if(storedUser.expGroups.ContainsKey(expId)) {
							Dictionary<string,System.Object> expData = (Dictionary<string, object>)storedUser.expGroups[expId];
							if(!expData["egId"].Equals(egId) && expData.ContainsKey("source") && expData["source"].Equals("client")) {
								Logger.debug("UserManager.syncExpGroups: Conflicting exp " + expId + "(" + expName + ") -> " + egId + "(" + egName + ") or " + expData["egId"]);
								eraseList.Add(expId);
							} else {
								Logger.debug("UserManager.syncExpGroups: Confirming exp " + expId + "(" + expName + ") -> " + egId + "(" + egName + ")");
									expData["expId"] = expId;
									expData["expName"] = expName;
									expData["egName"] = egName;
									expData["egData"] = egData;
							}
						} else {
							Logger.debug("UserManager.syncExpGroups: New exp " + expId + "(" + expName + ") -> " + egId + "(" + egName + ")");
							storedUser.expGroups[expId] = new Dictionary<string, System.Object>() {
								{ "expId", expId }, { "expName", expName }, { "egId", egId }, { "egName", egName }, { "egData", egData }
							};
						}
					}
					// Local ids missing from the server's list are collected here so the server
					// learns of them.
					foreach(string expId in storedUser.expGroups.Keys) {
						if(!expList.Contains(expId)) {
							eraseList.Add(expId);
						}
					}
					foreach(string expId in eraseList) {
						Dictionary<string,System.Object> exp = (Dictionary<string, object>)storedUser.expGroups[expId];
						Dictionary<string, System.Object> body = new Dictionary<string, System.Object>() { {"userId", storedUser.userId}, { "expId", expId }, { "egId", exp["egId"] }, { "override", 1 } };
						BratazoEngine.instance.server.Post("/exp/user", body, (Dictionary<string, System.Object> postResponse) => {
							Logger.debug("UserManager.syncExpGroups: Posted " + expId + " -> " + exp["egId"]);
							return null;
						});
					}
					// Saved right after the posts are sent; their callbacks only log, so saving
					// does not wait for them.
					writeStored();
				}

				if(cb != null) {
					cb(null);
				}
				return null;
			});
		}

	}	
}
