/*
 * Runs a Unity component that talks to a game backend over REST. A boot request fetches a
 * versioned boot record from a boot host, and each other call (login, profile upload and download,
 * friends, social linking, purchase verification, scores) first waits for that boot to succeed,
 * then sends its request to the game server named in the boot record. Public methods wrap private
 * coroutine jobs through StartJob, which records each job with a cancel action so
 * CancelAllRequests can stop them and still answer callers with ConnectionFailed. Boot and login
 * are single-flight: while one runs, later callers' callbacks are chained onto it, and a good boot
 * result is cached until a timeout. Awake must run before any request, since it builds the shared
 * JSON settings and the job table.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization.Formatters;
using Core.Collections;
using JetBrains.Annotations;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UnityEngine;
using UnityEngine.Networking;
using Time = UnityEngine.Time;
using Debug = UnityEngine.Debug;


namespace Core.Network.Core
{
	/// <summary>
	/// Component that owns every pending network coroutine and the cached boot state; only one may
	/// sit on a GameObject.
	/// </summary>
	[AddComponentMenu("Kingdom/Core/Network/Network Core")]
	[DisallowMultipleComponent]
	public class NetworkCore : MonoBehaviour
	{
		/// <summary>
		/// Client clock minus server clock, taken from the HTTP Date header of responses;
		/// TimeSpan.Zero until a response sets it.
		/// </summary>
		public TimeSpan clientFromServerTimeDifference{get;private set;}
		/// <summary>
		/// Last boot record parsed by BootJob; its gameServer value is the base URL for every later
		/// request, so jobs read it only after bootStatus is OK.
		/// </summary>
		public NetworkBootData netBootData{get;private set;}
		/// <summary>
		/// Result of the latest boot attempt, or NotInitialized when settings are missing; jobs
		/// cast it to their own status enum by numeric value when boot fails.
		/// </summary>
		public GenericNetworkStatus bootStatus{get;private set;}
		/// <summary>
		/// Every status except OutdatedVersion lets BootRequest try again; after OutdatedVersion
		/// each BootRequest answers at once with the stored status and no request is made.
		/// </summary>
		public bool isRecoverableBootStatus { get { return bootStatus != GenericNetworkStatus.OutdatedVersion; } }

		/// <summary>
		/// Raised with a status clamped by UpdateNetworkStatus after most requests end, so a
		/// listener can follow connectivity without hooking each call.
		/// </summary>
		public event OnNetworkStatusUpdated onNetworkStatusUpdated;

		[SerializeField]
		protected NetworkCoreSettings settings;
		/// <summary>
		/// Read by BootComplete; values at or below 1 are raised to 1 second.
		/// </summary>
		[Tooltip("Time to live for cached 'network boo' state (in seconds).")]
		[SerializeField]
		protected float networkStatusCacheTimeout = 900;

		/// <summary>
		/// Built in Awake and shared by BootJob and the jobs that send or parse JSON bodies.
		/// </summary>
		JsonSerializerSettings jsonSerializerSettings;

		/// <summary>
		/// Non-null while a boot coroutine runs; BootRequest uses it to decide between starting a
		/// boot and chaining onto the running one.
		/// </summary>
		IEnumerator bootJob;
		IEnumerator loginJob;

		/// <summary>
		/// Multicast delegate gathering every caller waiting on the current boot; BootComplete
		/// clears it before invoking.
		/// </summary>
		OnBootComplete bootCompleteCallback;
		OnLoginComplete loginCompleteCallback;

		/// <summary>
		/// Running jobs keyed by the int that JobWrapper later uses to remove its own entry.
		/// </summary>
		AutoKeyIntDictionary<JobData> jobs;
		/// <summary>
		/// Set by LoginJob and sent by later jobs as the request identity, so those jobs expect a
		/// login to have started first.
		/// </summary>
		string clientID;
		/// <summary>
		/// Compared with Time.realtimeSinceStartup; a cached boot result counts only while the
		/// current time is below this value.
		/// </summary>
		float networkCacheExpirationTime;

		void Awake()
		{
			// Dates are read and written as UTC ISO-8601 with seven fractional digits and a zone
			// suffix; AssumeUniversal plus AdjustToUniversal makes a date without a zone count as
			// UTC instead of local time.
			var isoConverter = new IsoDateTimeConverter();
			isoConverter.DateTimeStyles = DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal;
			isoConverter.DateTimeFormat = "yyyy'-'MM'-'dd'T'HH':'mm':'ss.fffffffK";
			// Enums travel as their names through StringEnumConverter, null fields are left out of
			// outgoing bodies, unknown response fields are ignored, and no type names are written
			// or read.
			jsonSerializerSettings = new JsonSerializerSettings
			{
				Converters =
				{
					isoConverter,
					new StringEnumConverter()
				},
				NullValueHandling = NullValueHandling.Ignore,
				DefaultValueHandling = DefaultValueHandling.Populate,
				MissingMemberHandling = MissingMemberHandling.Ignore,
				TypeNameHandling = TypeNameHandling.None,
				TypeNameAssemblyFormat = FormatterAssemblyStyle.Simple,
				Culture = CultureInfo.InvariantCulture,
				FloatParseHandling = FloatParseHandling.Double,
				DateFormatHandling = DateFormatHandling.IsoDateFormat,
				DateTimeZoneHandling = DateTimeZoneHandling.Utc
			};

			// Must exist before StartJob or CancelAllRequests run, which is why it is made in
			// Awake rather than Start.
			jobs = new AutoKeyIntDictionary<JobData>(16);
		}
		
		void Start()
		{
			// Setting the expiry to now leaves the cache already expired, so the first BootRequest
			// always performs a real boot.
			networkCacheExpirationTime = Time.realtimeSinceStartup;
		}



		/// <summary>
		/// On resume the cache expires at once, so the next BootRequest fetches the boot record
		/// again after time spent in the background.
		/// </summary>
		void OnApplicationPause(bool pauseStatus)
		{
			// Expire boot status only when coming back from pause
			if (!pauseStatus)
				networkCacheExpirationTime = Time.realtimeSinceStartup;
		}

		/// <summary>
		/// Stops each tracked coroutine and runs its cancel action, which reports ConnectionFailed
		/// to the waiting caller.
		/// </summary>
		public void CancelAllRequests()
		{
			// Loops because cancel actions call BootComplete or LoginComplete and caller
			// callbacks, which may start new jobs; the loop repeats until the table stays empty.
			while (jobs.Count > 0)
			{
				// A snapshot is taken and the table cleared first, so entries added by callbacks
				// during the loop belong to the next pass, and stopped wrappers, which never reach
				// their own Remove, leave nothing behind.
				var jobsArray = jobs.Values.ToArray();
				jobs.Clear();
				foreach (var job in jobsArray)
				{
					// job.job holds the JobWrapper enumerator, so stopping it also stops the inner
					// job it was advancing.
					StopCoroutine(job.job);
					if (job.cancelAction != null)
						job.cancelAction();
				}
			}
		}

		/// <summary>
		/// Single-flight login: the first call starts LoginJob, and calls made while it runs only
		/// add their callback, so they share that job's result even if they pass a different
		/// clientID or switchToSelf.
		/// </summary>
		public void Login([NotNull] string clientID, bool switchToSelf, OnLoginComplete onComplete)
		{
			if (loginJob == null)
			{
				loginJob = LoginJob(switchToSelf, clientID);
				if (onComplete != null)
					loginCompleteCallback = onComplete;
				// On cancel the stored login callbacks hear ConnectionFailed through
				// LoginComplete, which also clears loginJob so a later Login can start fresh.
				StartJob(loginJob, delegate
				{
					UpdateNetworkStatus(GenericNetworkStatus.ConnectionFailed);
					LoginComplete(LoginStatus.ConnectionFailed, null, false);
				});
			}
			else
			{
				// += builds a multicast delegate, so every waiting caller is invoked once by
				// LoginComplete in the order they registered.
				if (onComplete != null)
					loginCompleteCallback += onComplete;
			}
		}

		/// <summary>
		/// This and the next public request methods share one shape: build the job coroutine,
		/// register it through StartJob, and give a cancel action that raises ConnectionFailed to
		/// listeners and the caller.
		/// </summary>
		public void PurchaseVerification([NotNull] string receipt, OnPurchaseVerificationComplete onComplete)
		{
			StartJob(PurchaseVerificationJob(receipt, onComplete), delegate
			{
				UpdateNetworkStatus(GenericNetworkStatus.ConnectionFailed);
				onComplete(PurchaseVerificationStatus.ConnectionFailed);
			});
		}

		public void GetProfileData([NotNull] string profileID, [NotNull] FileInfo fileInfo, OnGetProfileDataComplete onComplete)
		{
			StartJob(GetProfileDataJob(profileID, fileInfo, onComplete), delegate
			{
				UpdateNetworkStatus(GenericNetworkStatus.ConnectionFailed);
				onComplete(GetProfileDataStatus.ConnectionFailed, null);
			});
		}

		public void GetFriendProfileData([NotNull] string friendUserID, [NotNull] FileInfo fileInfo, OnGetFriendProfileDataComplete onComplete)
		{
			StartJob(GetFriendProfileDataJob(friendUserID, fileInfo, onComplete), delegate
			{
				UpdateNetworkStatus(GenericNetworkStatus.ConnectionFailed);
				onComplete(GetProfileDataStatus.ConnectionFailed);
			});
		}

		public void SendProfileData([NotNull] string profileID, [NotNull] FileInfo fileInfo, int metaLevel, int metaExperience, OnSendProfileDataComplete onComplete)
		{
			StartJob(SendProfileDataJob(profileID, fileInfo, metaLevel, metaExperience, onComplete), delegate
			{
				UpdateNetworkStatus(GenericNetworkStatus.ConnectionFailed);
				onComplete(SendProfileDataStatus.ConnectionFailed, null);
			});
		}

		public void GetFriends(OnGetFriendsComplete onComplete)
		{
			StartJob(GetFriendsJob(onComplete), delegate
			{
				UpdateNetworkStatus(GenericNetworkStatus.ConnectionFailed);
				onComplete(GetFriendsStatus.ConnectionFailed, null, null);
			});
		}

		public void SendFriends([NotNull] string socialNetworkName, [NotNull] string networkUserId, string name, string email, string[] friendsIDs, OnSendFriendsComplete onComplete)
		{
			StartJob(SendFriendsJob(socialNetworkName, networkUserId, name, email, friendsIDs, onComplete), delegate
			{
				UpdateNetworkStatus(GenericNetworkStatus.ConnectionFailed);
				onComplete(SendFriendsStatus.ConnectionFailed);
			});
		}

		public void LinkSocialNetwork([NotNull] string socialNetworkName, LinkSocialNetworkAction action, OnLinkSocialNetworkComplete onComplete)
		{
			StartJob(LinkSocialNetworkJob(socialNetworkName, action, onComplete), delegate
			{
				UpdateNetworkStatus(GenericNetworkStatus.ConnectionFailed);
				onComplete(LinkSocialNetworkStatus.ConnectionFailed);
			});
		}

		/// <summary>
		/// Its cancel action reports ConnectionFailed to the caller but does not call
		/// UpdateNetworkStatus, unlike the other request methods.
		/// </summary>
		public void SendScores([NotNull] string profileID, string name, int profileLevel, int popularity, OnSendScoresComplete onComplete)
		{
			StartJob(SendScoresJob(profileID, name, profileLevel, popularity, onComplete), delegate
			{
				onComplete(SendScoresStatus.ConnectionFailed, null, null);
			});
		}

		/// <summary>
		/// Answers from cache when possible, otherwise starts or joins a boot; a caller's callback
		/// may run at once, synchronously, before this method returns.
		/// </summary>
		public void BootRequest(OnBootComplete onComplete)
		{
			if (settings != null)
			{
				// Cache hit needs all three: a parsed boot record, an OK status and an unexpired
				// cache, e.g. a boot finished at 100 s with a 900 s timeout is reused up to 1000 s
				// of realtime.
				if ((netBootData != null) && (bootStatus == GenericNetworkStatus.OK) && (Time.realtimeSinceStartup < networkCacheExpirationTime))
				{
					onComplete(bootStatus);
					return;
				}
				if ((bootStatus == GenericNetworkStatus.OK) || isRecoverableBootStatus)
				{
					// Only one boot coroutine runs at a time; if one is running, this caller's
					// callback is chained and receives the same result.
					if (bootJob == null)
					{
						bootJob = BootJob();
						if (onComplete != null)
							bootCompleteCallback = onComplete;
						// The cancel action reports ConnectionFailed through BootComplete, which
						// clears bootJob and wakes every chained caller, including jobs waiting on
						// bootPending.
						StartJob(bootJob, delegate
						{
							UpdateNetworkStatus(GenericNetworkStatus.ConnectionFailed);
							BootComplete(GenericNetworkStatus.ConnectionFailed);
						});
					}
					else
					{
						if (onComplete != null)
							bootCompleteCallback += onComplete;
					}
				}
				else
				{
					// Reached only for OutdatedVersion, the one status isRecoverableBootStatus
					// treats as final.
					onComplete(bootStatus);
				}
			}
			else
			{
				// Without settings there is no boot host or client version, so the status is set
				// and the caller answered without any request.
				bootStatus = GenericNetworkStatus.NotInitialized;
				onComplete(GenericNetworkStatus.NotInitialized);
			}
		}

		/// <summary>
		/// Fetches the boot record for this client version, turns it into a boot status, then
		/// reports through UpdateNetworkStatus and BootComplete.
		/// </summary>
		IEnumerator BootJob()
		{
			// Waits one frame so BootRequest returns and its callback chaining is in place before
			// any result is reported.
			yield return null;
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				Debug.Log("Boot request. Network unavailable.");
				bootStatus = GenericNetworkStatus.NetworkUnavailable;
			}
			else
			{
				// The path embeds the client version, e.g. a path of "/boot" with clientVersion 12
				// asks for "/boot/bootrecord-12.json"; a 404 maps to NoApplication.
				var requestInfo = new RestRequestInfo("GET", string.Format("{0}/bootrecord-{1}.json", settings.bootHostURLPath, settings.clientVersion),
				new RestRequestInfo.ResponseHandling[]
				{
					new RestRequestInfo.ResponseHandling((long)HttpStatusCode.OK, (int)GenericNetworkStatus.OK,
						typeof(NetworkBootData), null),
					new RestRequestInfo.ResponseHandling((long)HttpStatusCode.NotFound, (int)GenericNetworkStatus.NoApplication)
				});

				var request = SetMandatoryRequestHeaders(RestAPIHelper.CreateRequest(settings.bootHost, requestInfo, null, null));
				yield return request.Send();

				object response;
				// The status comes from the response-handling table above; when it maps to OK,
				// response holds the NetworkBootData parsed with the shared JSON settings.
				bootStatus = RestAPIHelper.ProcessRequestResponse<GenericNetworkStatus>(request, requestInfo, jsonSerializerSettings, out response);

				if ((bootStatus == GenericNetworkStatus.OK) && (null != response))
				{
					netBootData = (NetworkBootData)response;
					// The record's clientVersion is the version the server expects: with 13
					// expected and 12 here the status becomes OutdatedVersion, with 11 expected it
					// becomes TooHighVersion, and only equal versions go on to the maintenance
					// flag.
					if (netBootData.clientVersion > settings.clientVersion)
					{
						bootStatus = GenericNetworkStatus.OutdatedVersion;
					}
					else if (netBootData.clientVersion < settings.clientVersion)
					{
						bootStatus = GenericNetworkStatus.TooHighVersion;
					}
					else if (netBootData.maintenance)
					{
						bootStatus = GenericNetworkStatus.ServerMaintenance;
					}
					else
					{
						bootStatus = GenericNetworkStatus.OK;
					}
				// Logged only when a record was parsed, because it reads fields of netBootData.
				Debug.LogFormat("Network init result: {0}, expected client version: {1}, our client version: {2}, server version: {3}, server base URL: {4}", bootStatus, netBootData.clientVersion, settings.clientVersion, netBootData.serverVersion, netBootData.gameServer);
				}
			}

			UpdateNetworkStatus(bootStatus);
			BootComplete(bootStatus);
		}
		
		/// <summary>
		/// Ends a boot round on every path, including cancellation; bootJob is cleared first so a
		/// callback may start a new boot.
		/// </summary>
		void BootComplete(GenericNetworkStatus initializationStatus)
		{
			bootJob = null;
			// The expiry is set even after a failed boot, but BootRequest also needs an OK status,
			// so failures are never served from cache; e.g. a timeout of 0.5 gives 1 second.
			networkCacheExpirationTime = Time.realtimeSinceStartup + (networkStatusCacheTimeout <= 1 ? 1 : networkStatusCacheTimeout);
			if (bootCompleteCallback != null)
			{
				// The field is cleared before invoking so callbacks registered during invocation
				// join the next boot rather than being dropped or called twice.
				var handler = bootCompleteCallback;
				bootCompleteCallback = null;
				handler(initializationStatus);
			}
		}

		/// <summary>
		/// Logs in with clientID after waiting for boot; a 201 response marks the ID as newly
		/// created on the server.
		/// </summary>
		IEnumerator LoginJob(bool switchToSelf, string clientID)
		{
			// Stored before anything else so later jobs send this ID even if the login itself
			// fails.
			this.clientID = clientID;
			yield return null;
			// Every job uses this pattern: a local flag cleared by the boot callback, polled by
			// WaitWhile each frame, since BootRequest may answer synchronously or after its
			// coroutine ends.
			bool bootPending = true;
			BootRequest(delegate
			{
				bootPending = false;
			});
			yield return new WaitWhile(() => bootPending);

			if (bootStatus == GenericNetworkStatus.OK)
			{
				var loginStatus = LoginStatus.NotInitialized;
				LoginData loginData = null;
				bool isNewClientID = false;

				if (Application.internetReachability == NetworkReachability.NotReachable)
				{
					Debug.LogFormat("REST request {0}. Network unavailable.", apiLoginPOST);
					loginStatus = LoginStatus.NetworkUnavailable;
				}
				else
				{
					var requestData = new LoginApiPostRequestData(switchToSelf);
					// Unlike the boot request, this goes to the game server named in the boot
					// record, with clientID as an extra request argument.
					var request = SetMandatoryRequestHeaders(RestAPIHelper.CreateRequest(netBootData.gameServer, apiLoginPOST, requestData, jsonSerializerSettings, clientID));
					yield return request.Send();

					// switchToSelf is passed as force, so a switching login resets the clock
					// difference to this response's value instead of keeping the smallest one
					// seen.
					UpdateTimeDifference(request, switchToSelf);
					object response;
					loginStatus = RestAPIHelper.ProcessRequestResponse<LoginStatus>(request, apiLoginPOST, jsonSerializerSettings, out response);
					if ((loginStatus == LoginStatus.OK) && (null != response))
					{
						loginData = (LoginData)response;
						// Both 200 and 201 map to LoginStatus.OK in apiLoginPOST, so the raw HTTP
						// code is the only way to tell a freshly created client ID.
						isNewClientID = request.responseCode == (long)HttpStatusCode.Created;
						if (isNewClientID)
						{
							// For a new ID the client writes its own ID into both fields of the
							// login data handed to callers.
							loginData.lastClientId = clientID;
							loginData.activeClientId = clientID;
						}
					}
				}

				UpdateNetworkStatus(loginStatus);
				LoginComplete(loginStatus, loginData, isNewClientID);
			}
			else
			{
				// The boot status is passed on as a LoginStatus by numeric value.
				LoginComplete((LoginStatus)bootStatus, null, false);
			}
		}

		/// <summary>
		/// Mirrors BootComplete: clears loginJob, then detaches and invokes the chained callbacks
		/// once.
		/// </summary>
		void LoginComplete(LoginStatus loginStatus, LoginData loginData, bool isNewClientID)
		{
			loginJob = null;
			if (loginCompleteCallback != null)
			{
				var handler = loginCompleteCallback;
				loginCompleteCallback = null;
				handler(loginStatus, loginData, isNewClientID);
			}
		}

		/// <summary>
		/// Posts the raw receipt string as the body; 204 maps to Invalid and 404 to UnknownUser in
		/// apiVerifyPOST.
		/// </summary>
		IEnumerator PurchaseVerificationJob([NotNull] string receipt, OnPurchaseVerificationComplete onComplete)
		{
			yield return null;
			bool bootPending = true;
			BootRequest(delegate
			{
				bootPending = false;
			});
			yield return new WaitWhile(() => bootPending);

			if (bootStatus == GenericNetworkStatus.OK)
			{
				var loginStatus = PurchaseVerificationStatus.NotInitialized;

				if (Application.internetReachability == NetworkReachability.NotReachable)
				{
					Debug.LogFormat("REST request {0}. Network unavailable.", apiVerifyPOST);
					loginStatus = PurchaseVerificationStatus.NetworkUnavailable;
				}
				else
				{
					// No JSON settings are passed, so the receipt goes as given rather than being
					// serialized.
					var request = SetMandatoryRequestHeaders(RestAPIHelper.CreateRequest(netBootData.gameServer, apiVerifyPOST, receipt, null, clientID));
					yield return request.Send();

					UpdateTimeDifference(request);
					loginStatus = RestAPIHelper.ProcessRequestResponse<PurchaseVerificationStatus>(request, apiVerifyPOST);
				}

				UpdateNetworkStatus(loginStatus);
				onComplete(loginStatus);
			}
			else
			{
				onComplete((PurchaseVerificationStatus)bootStatus);
			}
		}

		/// <summary>
		/// Downloads the player's save, writes it to fileInfo and returns timestamps that tie the
		/// local file to the server's copy.
		/// </summary>
		IEnumerator GetProfileDataJob([NotNull] string profileID, [NotNull] FileInfo fileInfo, OnGetProfileDataComplete onComplete)
		{
			yield return null;
			bool bootPending = true;
			BootRequest(delegate
			{
				bootPending = false;
			});
			yield return new WaitWhile(() => bootPending);

			if (bootStatus == GenericNetworkStatus.OK)
			{
				NetworkFileTimeStamps responseFile = null;
				var getProfileDataStatus = GetProfileDataStatus.NotInitialized;

				if (Application.internetReachability == NetworkReachability.NotReachable)
				{
					Debug.LogFormat("REST request {0}. Network unavailable.", apiProfilePOST);
					getProfileDataStatus = GetProfileDataStatus.NetworkUnavailable;
				}
				else
				{
					var request = SetMandatoryRequestHeaders(RestAPIHelper.CreateRequest(netBootData.gameServer, apiProfileGET, null, null, clientID));
					yield return request.Send();

					// The server time from the Date header is kept for the timestamps;
					// DateTime.MinValue means the header was missing or unreadable.
					var serverRequestTime = UpdateTimeDifference(request);
					object response;
					getProfileDataStatus = RestAPIHelper.ProcessRequestResponse<GetProfileDataStatus>(request, apiProfileGET, jsonSerializerSettings, out response);
					if (getProfileDataStatus == GetProfileDataStatus.OK && (null != response))
					{
						var responseData = (ProfileApiGetResponseData)response;
						// A missing or empty save field is treated as an invalid response rather
						// than written as an empty file.
						if ((null != responseData.save) && (responseData.save != string.Empty))
						{
							// The outer try catches Base-64 decode errors as InvalidResponse; the
							// inner try catches file errors as FileIOError, so the status shows
							// which step failed.
							try
							{
								var fileContent = System.Convert.FromBase64String(responseData.save);
								try
								{
									// fileInfo.Create truncates any existing file, so the old
									// local save is replaced only after decoding succeeds.
									using (var stream = fileInfo.Create())
										stream.Write(fileContent, 0, fileContent.Length);
                                    // Refresh reloads the file's metadata so LastWriteTimeUtc
                                    // reflects the write just made rather than the value cached
                                    // when fileInfo was built.
                                    fileInfo.Refresh();
                                    // When the Date header gave no server time, the file's write
                                    // time is used in its place.
                                    responseFile = new NetworkFileTimeStamps(
										profileID,
										fileInfo.LastWriteTimeUtc.ToUniversalTime(),
										responseData.profile_saved,
										responseData.client_time,
										serverRequestTime == DateTime.MinValue ? fileInfo.LastWriteTimeUtc.ToUniversalTime() : serverRequestTime,
										fileInfo.LastWriteTimeUtc.ToUniversalTime()
									);
								}
								catch (Exception e)
								{
									Debug.LogErrorFormat("REST request {0}. Failed to write file '{1}'. Exception:\n{2}", apiProfileGET, fileInfo.FullName, e);
									getProfileDataStatus = GetProfileDataStatus.FileIOError;
								}
							}
							catch (Exception e)
							{
								Debug.LogErrorFormat("REST request {0}. Failed to convert 'save' field in response from Base-64. Exception:\n{1}", apiProfileGET, e);
								getProfileDataStatus = GetProfileDataStatus.InvalidResponse;
							}
						}
						else
						{
							Debug.LogErrorFormat("REST request {0}. Empty 'save' field in response.", apiProfileGET);
							getProfileDataStatus = GetProfileDataStatus.InvalidResponse;
						}
					}
				}

				UpdateNetworkStatus(getProfileDataStatus);
				onComplete(getProfileDataStatus, responseFile);
			}
			else
			{
				onComplete((GetProfileDataStatus)bootStatus, null);
			}
		}

		/// <summary>
		/// Fetches a friend's profile by friendUserID and writes the raw response bytes straight to
		/// fileInfo, with no timestamps returned.
		/// </summary>
		IEnumerator GetFriendProfileDataJob([NotNull] string friendUserID, [NotNull] FileInfo fileInfo, OnGetFriendProfileDataComplete onComplete)
		{
			yield return null;
			bool bootPending = true;
			BootRequest(delegate
			{
				bootPending = false;
			});
			yield return new WaitWhile(() => bootPending);

			if (bootStatus == GenericNetworkStatus.OK)
			{
				var getProfileDataStatus = GetProfileDataStatus.NotInitialized;

				if (Application.internetReachability == NetworkReachability.NotReachable)
				{
					Debug.LogFormat("REST request {0}. Network unavailable.", apiProfileFriendGET);
					getProfileDataStatus = GetProfileDataStatus.NetworkUnavailable;
				}
				else
				{
					var request = SetMandatoryRequestHeaders(RestAPIHelper.CreateRequest(netBootData.gameServer, apiProfileFriendGET, null, null, friendUserID));
					yield return request.Send();

					UpdateTimeDifference(request);
					object response;
					// With null JSON settings and a byte[] response type in apiProfileFriendGET,
					// the body comes back as raw bytes rather than parsed JSON.
					getProfileDataStatus = RestAPIHelper.ProcessRequestResponse<GetProfileDataStatus>(request, apiProfileFriendGET, null, out response);
					if (getProfileDataStatus == GetProfileDataStatus.OK && null != response)
					{
						var responseData = (byte[])response;
						try
						{
							using (var stream = fileInfo.Create())
								stream.Write(responseData, 0, responseData.Length);
							getProfileDataStatus = GetProfileDataStatus.OK;
						}
						catch (Exception e)
						{
							Debug.LogErrorFormat("REST request {0}. Failed to write file '{1}'. Exception:\n{2}", apiProfileFriendGET, fileInfo.FullName, e);
							getProfileDataStatus = GetProfileDataStatus.FileIOError;
						}
					}
				}

				UpdateNetworkStatus(getProfileDataStatus);
				onComplete(getProfileDataStatus);
			}
			else
			{
				onComplete((GetProfileDataStatus)bootStatus);
			}
		}

		/// <summary>
		/// Uploads the local save as Base-64 with level and experience, then returns timestamps
		/// pairing the file's write time with the server's save time.
		/// </summary>
		IEnumerator SendProfileDataJob([NotNull] string profileID, [NotNull] FileInfo fileInfo, int metaLevel, int metaExperience, OnSendProfileDataComplete onComplete)
		{
			yield return null;
			bool bootPending = true;
			BootRequest(delegate
			{
				bootPending = false;
			});
			yield return new WaitWhile(() => bootPending);

			if (bootStatus == GenericNetworkStatus.OK)
			{
				var sendProfileDataStatus = SendProfileDataStatus.NotInitialized;
				NetworkFileTimeStamps responseFile = null;

				if (Application.internetReachability == NetworkReachability.NotReachable)
				{
					Debug.LogFormat("REST request {0}. Network unavailable.", apiProfilePOST);
					sendProfileDataStatus = SendProfileDataStatus.NetworkUnavailable;
				}
				else
				{
					var requestData = new ProfileApiPostRequestData(metaLevel, metaExperience);
					try
					{
						// The save may have been replaced since the caller made fileInfo.
						fileInfo.Refresh();
						using (var fileStream = fileInfo.OpenRead())
						{
							var buffer = new byte[fileInfo.Length];
							// The whole file is read in one call; if fewer bytes come back the job
							// reports FileIOError and ends without sending anything.
							var readBytes = fileStream.Read(buffer, 0, (int)fileInfo.Length);
							if (readBytes != fileInfo.Length)
							{
								onComplete(SendProfileDataStatus.FileIOError, null);
								// This early exit and the one in the catch below skip
								// UpdateNetworkStatus, so listeners hear nothing for a local file
								// failure.
								yield break;
							}
							requestData.save = System.Convert.ToBase64String(buffer);
						}
					}
					catch (Exception e)
					{
						Debug.LogErrorFormat("REST request {0}. Failed to read file '{1}'. Exception:\n{2}", apiProfilePOST, fileInfo.FullName, e);
						onComplete(SendProfileDataStatus.FileIOError, null);
						yield break;
					}
					// Set just before sending and reused below, so the timestamps carry the exact
					// client time the server received.
					requestData.client_time = DateTime.UtcNow;
					var request = SetMandatoryRequestHeaders(RestAPIHelper.CreateRequest(netBootData.gameServer, apiProfilePOST, requestData, jsonSerializerSettings, clientID));
					yield return request.Send();

					UpdateTimeDifference(request);
					object response;
					sendProfileDataStatus = RestAPIHelper.ProcessRequestResponse<SendProfileDataStatus>(request, apiProfilePOST, jsonSerializerSettings, out response);
					if (sendProfileDataStatus == SendProfileDataStatus.OK && null != response)
					{
						var responseData = (ProfileApiPostResponseData)response;
						// The file's write time is read again from fileInfo, refreshed before the
						// read above, so it matches the content that was uploaded.
						responseFile = new NetworkFileTimeStamps(
							profileID,
							fileInfo.LastWriteTimeUtc.ToUniversalTime(),
							responseData.profile_saved,
							requestData.client_time
						);
					}
				}

				UpdateNetworkStatus(sendProfileDataStatus);
				onComplete(sendProfileDataStatus, responseFile);
			}
			else
			{
				onComplete((SendProfileDataStatus)bootStatus, null);
			}
		}

		IEnumerator GetFriendsJob(OnGetFriendsComplete onComplete)
		{
			yield return null;
			bool bootPending = true;
			BootRequest(delegate
			{
				bootPending = false;
			});
			yield return new WaitWhile(() => bootPending);

			if (bootStatus == GenericNetworkStatus.OK)
			{
				var getFriendsStatus = GetFriendsStatus.NotInitialized;
				NetworkInfo[] networksInfo = null;
				FriendInfo[] friendsInfo = null;

				if (Application.internetReachability == NetworkReachability.NotReachable)
				{
					Debug.LogFormat("REST request {0}. Network unavailable.", apiFriendsGET);
					getFriendsStatus = GetFriendsStatus.NetworkUnavailable;
				}
				else
				{
					var request = SetMandatoryRequestHeaders(RestAPIHelper.CreateRequest(netBootData.gameServer, apiFriendsGET, null, null, clientID));
					yield return request.Send();

					UpdateTimeDifference(request);
					object response;
					getFriendsStatus = RestAPIHelper.ProcessRequestResponse<GetFriendsStatus>(request, apiFriendsGET, jsonSerializerSettings, out response);
					if (getFriendsStatus == GetFriendsStatus.OK && (null != response))
					{
						var apiFriendsResponseData = (FriendsApiGetResponseData)response;
						networksInfo = apiFriendsResponseData.networks;
						friendsInfo = apiFriendsResponseData.friends;
					}
				}

				UpdateNetworkStatus(getFriendsStatus);
				onComplete(getFriendsStatus, networksInfo, friendsInfo);
			}
			else
			{
				onComplete((GetFriendsStatus)bootStatus, null, null);
			}
		}

		/// <summary>
		/// Posts the player's social identity and friend ID list; 201 maps to UpdateOK and 403 to
		/// AccessDenied.
		/// </summary>
		IEnumerator SendFriendsJob([NotNull] string socialNetworkName, [NotNull] string socialNetworkID, [NotNull] string name, string email, string[] friendsIDs, OnSendFriendsComplete onComplete)
		{
			yield return null;
			bool bootPending = true;
			BootRequest(delegate
			{
				bootPending = false;
			});
			yield return new WaitWhile(() => bootPending);

			if (bootStatus == GenericNetworkStatus.OK)
			{
				var sendFriendsStatus = SendFriendsStatus.NotInitialized;

				if (Application.internetReachability == NetworkReachability.NotReachable)
				{
					Debug.LogFormat("REST request {0}. Network unavailable.", apiFriendsPOST);
					sendFriendsStatus = SendFriendsStatus.NetworkUnavailable;
				}
				else
				{
					// A null email becomes an empty string and null friendsIDs an empty array, so
					// the body always carries both fields.
					var requestData = new FriendsApiPostRequestData(socialNetworkID, name, email ?? string.Empty, friendsIDs ?? new string[0]);
					// The social network name goes as a request argument next to clientID rather
					// than in the JSON body.
					var request = SetMandatoryRequestHeaders(RestAPIHelper.CreateRequest(netBootData.gameServer, apiFriendsPOST, requestData, jsonSerializerSettings, clientID, socialNetworkName));
					yield return request.Send();

					UpdateTimeDifference(request);
					sendFriendsStatus = RestAPIHelper.ProcessRequestResponse<SendFriendsStatus>(request, apiFriendsPOST);
				}

				UpdateNetworkStatus(sendFriendsStatus);
				onComplete(sendFriendsStatus);
			}
			else
			{
				onComplete((SendFriendsStatus)bootStatus);
			}
		}

		/// <summary>
		/// Links the account to a social network in one of two directions; the action picks the
		/// operation string sent with the request.
		/// </summary>
		IEnumerator LinkSocialNetworkJob([NotNull] string socialNetworkName, LinkSocialNetworkAction action, OnLinkSocialNetworkComplete onComplete)
		{
			yield return null;
			bool bootPending = true;
			BootRequest(delegate
			{
				bootPending = false;
			});
			yield return new WaitWhile(() => bootPending);

			if (bootStatus == GenericNetworkStatus.OK)
			{
				var linkSocialNetworkStatus = LinkSocialNetworkStatus.NotInitialized;

				if (Application.internetReachability == NetworkReachability.NotReachable)
				{
					Debug.LogFormat("REST request {0}. Network unavailable.", apiLinkPOST);
					linkSocialNetworkStatus = LinkSocialNetworkStatus.NetworkUnavailable;
				}
				else
				{
					var socialNetworkOp = string.Empty;
					if (action == LinkSocialNetworkAction.Restore)
					{
						socialNetworkOp = "restore";
					}
					else if (action == LinkSocialNetworkAction.SaveCurrent)
					{
						socialNetworkOp = "save_current";
					}
					else
					{
						// Any action other than Restore or SaveCurrent ends the job with
						// InvalidRequest before a request is built.
						onComplete(LinkSocialNetworkStatus.InvalidRequest);
						yield break;
					}
					var request = SetMandatoryRequestHeaders(RestAPIHelper.CreateRequest(netBootData.gameServer, apiLinkPOST, null, null, clientID, socialNetworkOp, socialNetworkName));
					yield return request.Send();

					UpdateTimeDifference(request);
					linkSocialNetworkStatus = RestAPIHelper.ProcessRequestResponse<LinkSocialNetworkStatus>(request, apiLinkPOST);
				}

				UpdateNetworkStatus(linkSocialNetworkStatus);
				onComplete(linkSocialNetworkStatus);
			}
			else
			{
				onComplete((LinkSocialNetworkStatus)bootStatus);
			}
		}
		
		/// <summary>
		/// Posts the player's score entry and returns the top and nearby scoreboard lists from the
		/// response.
		/// </summary>
		IEnumerator SendScoresJob([NotNull] string profileID, string name, int profileLevel, int popularity, OnSendScoresComplete onComplete)
		{
			yield return null;
			bool bootPending = true;
			BootRequest(delegate
			{
				bootPending = false;
			});
			yield return new WaitWhile(() => bootPending);

			if (bootStatus == GenericNetworkStatus.OK)
			{
				var sendScoresStatus = SendScoresStatus.NotInitialized;
				ScoreboardPlayerInfo[] scoreboardTop = null;
				ScoreboardPlayerInfo[] scoreboardLocal = null;

				if (Application.internetReachability == NetworkReachability.NotReachable)
				{
					Debug.LogFormat("REST request {0}. Network unavailable.", apiScorePOST);
					sendScoresStatus = SendScoresStatus.NetworkUnavailable;
				}
				else
				{
					// Character level is always sent as 0; only profile level and popularity come
					// from the caller.
					var requestData = new ScoreApiPostRequestData(profileID, name, 0, profileLevel, popularity);
					// Uses profileID, not the stored clientID, as the request identity.
					var request = SetMandatoryRequestHeaders(RestAPIHelper.CreateRequest(netBootData.gameServer, apiScorePOST, requestData, jsonSerializerSettings, profileID));
					yield return request.Send();

					UpdateTimeDifference(request);
					object response;
					sendScoresStatus = RestAPIHelper.ProcessRequestResponse<SendScoresStatus>(request, apiScorePOST, jsonSerializerSettings, out response);
					if (sendScoresStatus == SendScoresStatus.OK && null != response)
					{
						var apiScorePostResponseData = (ScoreApiPostResponseData)response;
						scoreboardTop = apiScorePostResponseData.top;
						scoreboardLocal = apiScorePostResponseData.local;
					}
				}

				UpdateNetworkStatus(sendScoresStatus);
				onComplete(sendScoresStatus, scoreboardTop, scoreboardLocal);
			}
			else
			{
				onComplete((SendScoresStatus)bootStatus, null, null);
			}
		}

		/// <summary>
		/// Every request passes through here; turning off useHttpContinue stops UnityWebRequest
		/// from sending an Expect: 100-continue header before the body.
		/// </summary>
		UnityWebRequest SetMandatoryRequestHeaders(UnityWebRequest request)
		{
			request.useHttpContinue = false;
			return request;
		}

		/// <summary>
		/// Reads the server clock from the response's RFC 1123 Date header, returns it, and may
		/// update clientFromServerTimeDifference; returns DateTime.MinValue when the request failed
		/// or the header is missing or unreadable.
		/// </summary>
		DateTime UpdateTimeDifference(UnityWebRequest request, bool force = false)
		{
			// Client time is sampled on entry, after the response arrived, so the difference
			// includes transfer delay.
			var clientTime = DateTime.UtcNow;
			if (force)
				clientFromServerTimeDifference = TimeSpan.Zero;
			if (!request.isError && request.isDone)
			{
				var headerDateString = request.GetResponseHeader("Date");
				if ((null != headerDateString) && (headerDateString != string.Empty))
				{
					DateTime serverTime;
					if (DateTime.TryParseExact(headerDateString, "r", CultureInfo.InvariantCulture.DateTimeFormat, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out serverTime))
					{
						var timeDifference = clientTime - serverTime;
						// Without force the stored value changes only if the new absolute
						// difference is smaller, e.g. a stored 5 s is replaced by -2 s but not by
						// 8 s.
						if (force || timeDifference.Duration() < clientFromServerTimeDifference.Duration()) {
							Debug.LogFormat("Client time differs from server's time by: {0} (previous difference is: {1})", timeDifference, clientFromServerTimeDifference);
							clientFromServerTimeDifference = timeDifference;
						}
						return serverTime;
					}
					Debug.LogWarningFormat("Wrong \"Date\" header format in request's response, must be in RFC-1123 format: '{0}'.", headerDateString);
				}
				else
				{
					Debug.LogWarning("Missing Wrong \"Date\" header format in request's response.");
				}
			}
			return DateTime.MinValue;
		}

		/// <summary>
		/// Maps any status enum onto GenericNetworkStatus by number: 0 and 1 pass through and any
		/// value above 1 becomes 1, e.g. 5 becomes 1.
		/// </summary>
		void UpdateNetworkStatus<StatusT>(StatusT status) where StatusT : struct, IConvertible
		{
			int status_ = Convert.ToInt32(status);
			if (status_ > 1)
			{
				status_ = 1;
			}
			// Copied to a local before the null check so an unsubscribe in between cannot null the
			// delegate being called.
			var handler = onNetworkStatusUpdated;
			if (null == handler)
				return;
			handler((GenericNetworkStatus)status_);
		}

		/// <summary>
		/// One tracked job: the wrapper coroutine to stop and the action that reports cancellation
		/// to the caller.
		/// </summary>
		struct JobData
		{
			public IEnumerator job;
			public Action cancelAction;
			public JobData(IEnumerator job, Action cancelAction) {
				this.job = job;
				this.cancelAction = cancelAction;
			}
		}

		/// <summary>
		/// Registers the job before starting it so CancelAllRequests can see it even if the
		/// coroutine finishes within its first step.
		/// </summary>
		void StartJob(IEnumerator job, Action cancelAction)
		{
			// The key proposed here is handed to the wrapper so it can remove the same entry when
			// the job ends.
			var jobId = jobs.ProposeKey();
			var coroutine = JobWrapper(job, jobId);
			jobs.Add(new JobData(coroutine, cancelAction));

			StartCoroutine(coroutine);
		}

		/// <summary>
		/// Advances the inner job by hand, passing each yielded value on to Unity, then removes its
		/// entry; a job stopped by StopCoroutine never reaches the Remove.
		/// </summary>
		IEnumerator JobWrapper(IEnumerator job, int id)
		{
			while(job.MoveNext()) {
				yield return job.Current;
			}
			jobs.Remove(id);
		}

		// Request data and response types
		static readonly RestRequestInfo apiLoginPOST = new RestRequestInfo("POST", "/api/login", "application/json",
		new RestRequestInfo.ResponseHandling[]
		{
			new RestRequestInfo.ResponseHandling((long)HttpStatusCode.OK, (int)LoginStatus.OK,
				typeof(LoginData), "application/json"
			),
			new RestRequestInfo.ResponseHandling((long)HttpStatusCode.Created, (int)LoginStatus.OK,
				typeof(LoginData), "application/json"
			)
		});
		/// <summary>
		/// Login body; the field is serialized under the JSON name "switch".
		/// </summary>
		struct LoginApiPostRequestData
		{
			[JsonProperty("switch")]
			public bool switchToSelf;

			public LoginApiPostRequestData(bool switchToSelf)
			{
				this.switchToSelf = switchToSelf;
			}
		}

		/// <summary>
		/// Each ResponseHandling pairs an HTTP code with a status number and, where the body is
		/// parsed, a response type and content type; here 404 is UnknownUser and 409 is
		/// UploadFailed.
		/// </summary>
		static readonly RestRequestInfo apiProfilePOST = new RestRequestInfo("POST", "/api/profile", "application/json",
		new RestRequestInfo.ResponseHandling[]
		{
			new RestRequestInfo.ResponseHandling((long)HttpStatusCode.OK, (int)SendProfileDataStatus.OK,
				typeof(ProfileApiPostResponseData), "application/json"),
			new RestRequestInfo.ResponseHandling((long)HttpStatusCode.NotFound, (int)SendProfileDataStatus.UnknownUser),
			new RestRequestInfo.ResponseHandling((long)HttpStatusCode.Conflict, (int)SendProfileDataStatus.UploadFailed)
		});
		static readonly RestRequestInfo apiProfileGET = new RestRequestInfo("GET", "/api/profile",
		new RestRequestInfo.ResponseHandling[]
		{
			new RestRequestInfo.ResponseHandling((long)HttpStatusCode.OK, (int)GetProfileDataStatus.OK,
				typeof(ProfileApiGetResponseData), "application/json"),
			new RestRequestInfo.ResponseHandling((long)HttpStatusCode.NotFound, (int)GetProfileDataStatus.NoProfile)
		});
		static readonly RestRequestInfo apiProfileFriendGET = new RestRequestInfo("GET", "/api/profile/friend",
		new RestRequestInfo.ResponseHandling[]
		{
			new RestRequestInfo.ResponseHandling((long)HttpStatusCode.OK, (int)GetProfileDataStatus.OK, typeof(byte[]), null),
			new RestRequestInfo.ResponseHandling((long)HttpStatusCode.NotFound, (int)GetProfileDataStatus.NoProfile)
		});
		/// <summary>
		/// Parsed body of a profile download: the Base-64 save plus the client and server times
		/// stored with it.
		/// </summary>
		class ProfileApiGetResponseData
		{
			public string save;
			public DateTime client_time;
			public DateTime profile_saved;

			public ProfileApiGetResponseData(string save, DateTime client_time, DateTime profile_saved) {
				this.save = save;
				this.client_time = client_time;
				this.profile_saved = profile_saved;
			}

			public ProfileApiGetResponseData() {
				save = string.Empty;
				client_time = DateTime.MinValue;
				profile_saved = DateTime.MinValue;
			}
		}
		/// <summary>
		/// Upload body; the two-argument constructor is the one SendProfileDataJob uses, and it
		/// overwrites client_time just before sending.
		/// </summary>
		class ProfileApiPostRequestData
		{
			public int level;
			public int experience;
			public string save;
			public DateTime client_time;

			public ProfileApiPostRequestData()
			{
				level = 0;
				experience = 0;
				save = string.Empty;
				client_time = DateTime.MinValue;
			}

			public ProfileApiPostRequestData(int level, int experience)
			{
				this.level = level;
				this.experience = experience;
				save = string.Empty;
				client_time = DateTime.UtcNow;
			}
		}
		class ProfileApiPostResponseData
		{
			public DateTime profile_saved;

			public ProfileApiPostResponseData(DateTime profile_saved) => this.profile_saved = profile_saved;
			public ProfileApiPostResponseData() => profile_saved = DateTime.MinValue;
		}
		
		static readonly RestRequestInfo apiFriendsGET = new RestRequestInfo("GET", "/api/friends",
		new RestRequestInfo.ResponseHandling[]
		{
			new RestRequestInfo.ResponseHandling((long)HttpStatusCode.OK, (int)GetFriendsStatus.OK,
				typeof(FriendsApiGetResponseData), "application/json"),
			new RestRequestInfo.ResponseHandling((long)HttpStatusCode.NotFound, (int)GetFriendsStatus.UnknownUser),
		});
		static readonly RestRequestInfo apiFriendsPOST = new RestRequestInfo("POST", "/api/friends", "application/json",
		new RestRequestInfo.ResponseHandling[]
		{
			new RestRequestInfo.ResponseHandling((long)HttpStatusCode.OK, (int)SendFriendsStatus.OK),
			new RestRequestInfo.ResponseHandling((long)HttpStatusCode.Created, (int)SendFriendsStatus.UpdateOK),
			new RestRequestInfo.ResponseHandling((long)HttpStatusCode.Forbidden, (int)SendFriendsStatus.AccessDenied),
			new RestRequestInfo.ResponseHandling((long)HttpStatusCode.NotFound, (int)SendFriendsStatus.UnknownUser)
		});
		class FriendsApiGetResponseData
		{
			public FriendInfo[] friends;
			public NetworkInfo[] networks;

			public FriendsApiGetResponseData(FriendInfo[] friends, NetworkInfo[] networks)
			{
				this.friends = friends;
				this.networks = networks;
			}

			public FriendsApiGetResponseData()
			{
				friends = new FriendInfo[0];
				networks = new NetworkInfo[0];
			}
		}
		class FriendsApiPostRequestData
		{
			public string id;
			public string name;
			public string email;
			public string[] friends;

			public FriendsApiPostRequestData(string id, string name, string email, string[] friends)
			{
				this.id = id;
				this.name = name;
				this.friends = friends;
				this.email = email;
			}

            public FriendsApiPostRequestData()
            {
				id = string.Empty;
				name = string.Empty;
				email = string.Empty;
				friends = new string[0];
            }
        }
		
		/// <summary>
		/// Link requests send no body, so no content type is given; the operation and network name
		/// travel as request arguments.
		/// </summary>
		static readonly RestRequestInfo apiLinkPOST = new RestRequestInfo("POST", "/api/link",
		new RestRequestInfo.ResponseHandling[]
		{
			new RestRequestInfo.ResponseHandling((long)HttpStatusCode.OK, (int)LinkSocialNetworkStatus.OK),
			new RestRequestInfo.ResponseHandling((long)HttpStatusCode.NotFound, (int)LinkSocialNetworkStatus.UnknownUser)
		});

		static readonly RestRequestInfo apiVerifyPOST = new RestRequestInfo("POST", "/api/verify", "application/json",
		new RestRequestInfo.ResponseHandling[]
		{
			new RestRequestInfo.ResponseHandling((long)HttpStatusCode.OK, (int)PurchaseVerificationStatus.OK),
			new RestRequestInfo.ResponseHandling((long)HttpStatusCode.NoContent, (int)PurchaseVerificationStatus.Invalid),
			new RestRequestInfo.ResponseHandling((long)HttpStatusCode.NotFound, (int)PurchaseVerificationStatus.UnknownUser)
		});

		static readonly RestRequestInfo apiScorePOST = new RestRequestInfo("POST", "/api/score", "application/json",
		new RestRequestInfo.ResponseHandling[]
		{
			new RestRequestInfo.ResponseHandling((long)HttpStatusCode.OK, (int)SendScoresStatus.OK, typeof(ScoreApiPostResponseData), "application/json"),
		});
		class ScoreApiPostRequestData
		{
			public string user_id;
			public string name;
			public int character_level;
			public int profile_level;
			public int popularity;

			public ScoreApiPostRequestData(string user_id, string name, int character_level, int profile_level, int popularity)
			{
				this.user_id = user_id;
				this.name = name;
				this.character_level = character_level;
				this.profile_level = profile_level;
				this.popularity = popularity;
			}

			public ScoreApiPostRequestData()
			{
				user_id = string.Empty;
				name = string.Empty;
				character_level = 0;
				profile_level = 0;
				popularity = 0;
			}
		}
		/// <summary>
		/// Scoreboard lists returned by a score upload; both stay null when absent, and
		/// SendScoresJob passes them to the caller as they are.
		/// </summary>
		class ScoreApiPostResponseData
		{
			public ScoreboardPlayerInfo[] top;
			public ScoreboardPlayerInfo[] local;

			public ScoreApiPostResponseData(ScoreboardPlayerInfo[] top, ScoreboardPlayerInfo[] local)
			{
				this.top = top;
				this.local = local;
			}

			public ScoreApiPostResponseData()
			{
				top = null;
				local = null;
			}
		}
	}
}
