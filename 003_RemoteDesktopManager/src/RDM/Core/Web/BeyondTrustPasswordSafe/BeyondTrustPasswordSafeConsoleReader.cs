/*
 * Talks to a password safe's v3 public REST API through HttpWebRequest on behalf of one set of API
 * credentials. It signs in (with an optional second-factor challenge), lists managed accounts,
 * creates access requests and sessions, fetches credentials, releases requests, and signs out on
 * Dispose. Every call builds its URL from the credential's host plus API_PATH, carries the same
 * PS-Auth Authorization header, and shares one CookieContainer, so Login has to succeed before
 * later calls run under its session. GetManagedAccounts refreshes three in-memory caches (managed
 * systems, platforms and requests) and joins them into each account it returns. Most failures are
 * logged and become null, an unchanged status or an error message box instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Daldevel.RemoteDesktopManager.Business
{
	/// <summary>
	/// Instance state (cookie container, login flag and caches) is read and replaced without any
	/// locking.
	/// </summary>
	public class BeyondTrustPasswordSafeConsoleReader : IDisposable
	{
		/// <summary>
		/// These relative endpoint paths are appended to the base URI after a slash. Those
		/// containing {0} are filled with a request ID through string.Format, so Credentials/{0}
		/// with 42 becomes Credentials/42.
		/// </summary>
		private const string GET_GET_REQUEST = "Requests";
		private const string GET_MANAGED_ACCOUNTS = "ManagedAccounts";
		private const string GET_MANAGED_SYSTEMS = "ManagedSystems";
		private const string GET_CREDENTIAL_PASSWORD = "Credentials/{0}";
		private const string GET_PLATFORMS = "Platforms";
		private const string POST_CREATE_REQUEST = "Requests";
		private const string POST_SIGN_APPIN = "Auth/SignAppin";
		private const string POST_SIGN_OUT = "Auth/SignOut";
		private const string POST_CREATE_SESSION = "Requests/{0}/Sessions";
		private const string PUT_RELEASE_REQUEST = "Requests/Release/{0}";
		/// <summary>
		/// BaseUrl appends this to the host, and every endpoint URL is built on that result.
		/// </summary>
		private const string API_PATH = "BeyondTrust/api/public/v3";
		/// <summary>
		/// Prefix on every debug log line written by this class.
		/// </summary>
		private const string DEBUG_HEADER = "BeyondTrust PasswordSafe: ";
		/// <summary>
		/// Supplies the host, API key, user, domain and password. Every public entry point returns
		/// early, with null or nothing, when this is null.
		/// </summary>
		private readonly BeyondTrustPasswordSafeConsoleAPICredential credentials;

		/// <summary>
		/// Filled only by RefreshRequests. GetLatestRequest and GetRequest read it through ToArray
		/// snapshots.
		/// </summary>
		private readonly List<BeyondTrustPasswordSafeConsoleRequest> requestsCache = new List<BeyondTrustPasswordSafeConsoleRequest>();
		/// <summary>
		/// Filled by RefreshManagedSystems. GetManagedSystems hands out this same list instance, so
		/// callers see later refreshes.
		/// </summary>
		private readonly List<BeyondTrustPasswordSafeConsoleManagedSystem> managedSystemsCache = new List<BeyondTrustPasswordSafeConsoleManagedSystem>();
		/// <summary>
		/// Filled by RefreshPlatforms and searched by GetPlatform while accounts are built.
		/// </summary>
		private readonly List<BeyondTrustPasswordSafeConsolePlatform> platformsCache = new List<BeyondTrustPasswordSafeConsolePlatform>();

		/// <summary>
		/// Every request shares this container so the session cookie set at sign-in travels with
		/// later calls. Login swaps in an empty container on a first attempt but keeps this one for
		/// a challenge retry.
		/// </summary>
		private CookieContainer cookieContainer = new CookieContainer();
		/// <summary>
		/// Built once per instance from the application name, its assembly version, the runtime
		/// version and the OS version string.
		/// </summary>
		private readonly string userAgent = $"{Managers.ApplicationManager.ApplicationName} {Managers.SystemManager.AssemblyVersion} (.NET {Environment.Version.ToString(4)}; {Environment.OSVersion.VersionString})";

		/// <summary>
		/// A Login that gets 200 OK sets this to true, and a LogOut that gets 200 OK sets it to
		/// false. LogOut, and so Dispose, sends nothing unless it is true.
		/// </summary>
		public bool IsLoggedIn { get; set; }

		public BeyondTrustPasswordSafeConsoleReader(BeyondTrustPasswordSafeConsoleAPICredential credential)
		{
			this.credentials = credential;
		}

		/// <summary>
		/// Posts a new access request and returns the raw response body as a string, leaving
		/// parsing to the caller. Returns null on missing credentials, a host that is not an
		/// absolute URI, a null response stream or any caught exception.
		/// </summary>
		public string CreateRequest(string systemId, string accountId, string durationMinutes, string reason, string ticketType)
		{
			if (this.credentials is null)
			{
				return null;
			}

			// Used only for the debug log; the password is not part of it.
			var parameters = $"host:{this.credentials.Host}\r\n\tusername:{this.credentials.Username}\r\n\tdomain:{this.credentials.Domain}\r\n\tsystemId:{systemId}\r\n\taccountId:{accountId}\r\n\tdurationMinutes:{durationMinutes}\r\n\treason:{reason}\r\n\tticketType:{ticketType}\r\n\t";
			Managers.LogManager.LogDebug($"{DEBUG_HEADER}CreateRequest entered with parameters \r\n\t{parameters}");

			// GetUri returns null when the host does not form an absolute URI, which ends the call
			// before any network traffic.
			var uri = this.GetUri(this.BaseUrl(this.credentials.Host));
			if (uri is null)
			{
				return null;
			}

			var request = (HttpWebRequest)WebRequest.Create($"{uri}/{POST_CREATE_REQUEST}");

			this.SetRequestDefaultHeader(request);

			request.Method = "POST";

			// The body uses the API's field names. All five values are sent as JSON strings
			// because the parameters are strings, so a duration of 60 goes out as "60", not 60.
			var serializedRequest = new JObject();
			serializedRequest["SystemID"] = systemId;
			serializedRequest["AccountID"] = accountId;
			serializedRequest["DurationMinutes"] = durationMinutes;
			serializedRequest["Reason"] = reason;
			serializedRequest["AccessType"] = ticketType;
			var bytes = Encoding.UTF8.GetBytes(serializedRequest.ToString());
			// ContentLength is set from the encoded byte count, which must match the bytes written
			// to the request stream below.
			request.ContentLength = bytes.Length;

			request.CookieContainer = this.cookieContainer;
			request.UserAgent = this.userAgent;
			request.ContentType = "application/json; charset=UTF-8";

			try
			{
				using (var stream = request.GetRequestStream())
				{
					stream.Write(bytes, 0, bytes.Length);
				}

				Managers.LogManager.LogDebug($"{DEBUG_HEADER}CreateRequest: Getting response");
				using (var response = (HttpWebResponse)request.GetResponse())
				{
					Managers.LogManager.LogDebug($"{DEBUG_HEADER}CreateRequest: Status code is {response.StatusCode}");
					// GetResponse throws WebException for 4xx and 5xx replies, so this check only
					// sees other codes. A success code other than 201 still shows the message and
					// then returns the body.
					if (response.StatusCode != HttpStatusCode.Created)
					{
						Managers.UIManager.ShowErrorMessage(string.Format(MsgResources.CreateRequestFailedX, response.StatusCode));
					}
					Managers.LogManager.LogDebug($"{DEBUG_HEADER}CreateRequest: Getting response stream");
					var responseStream = response.GetResponseStream();

					if (responseStream is null)
					{
						Managers.LogManager.LogDebug($"{DEBUG_HEADER}CreateRequest: Stream is null, returning");

						return null;
					}

					using (var reader = new StreamReader(responseStream))
					{
						Managers.LogManager.LogDebug($"{DEBUG_HEADER}CreateRequest: Returning stream result");
						return reader.ReadToEnd();
					}
				}
			}
			catch (WebException webEx)
			{
				// Error replies land here. The body is read, and if it contains 409 the user is
				// shown the conflict message. Otherwise only the exception is logged, and the
				// method falls through to return null.
				Managers.LogManager.LogDebug($"{DEBUG_HEADER}CreateRequest: WebException caught");
				Managers.LogManager.LogDebug(webEx);
				// webEx.Response is null when there was no HTTP reply at all, such as a connection
				// failure, so there is no body to inspect.
				using (var responseStream = webEx.Response?.GetResponseStream())
				{
					if (responseStream is object)
					{
						using (var r = new StreamReader(responseStream))
						{
							// This is a substring match, so any body text containing the digits
							// 409 counts.
							if (r.ReadToEnd().Contains("409"))
							{
								Managers.LogManager.LogDebug($"{DEBUG_HEADER}CreateSession: Error is 409, conflict");
								Managers.UIManager.ShowErrorMessage(MsgResources.ConflictAnotherUserMightAlreadyHaveBeenGrantedAccessToThisAccountPleaseContactYourAdministrator);
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				Managers.LogManager.LogDebug($"{DEBUG_HEADER}CreateRequest: Exception caught");
				Managers.LogManager.LogDebug(e);
			}

			Managers.LogManager.LogDebug($"{DEBUG_HEADER}CreateRequest: Returning null");

			return null;
		}

		/// <summary>
		/// Opens a session for a request and returns a session object whose Status tells the
		/// outcome. That is Granted with the reply's fields, NotApproved, SessionLocked, or still
		/// Pending for any other failure. Only missing credentials, a bad URI or a null stream
		/// yield null.
		/// </summary>
		public BeyondTrustPasswordSafeConsoleSession CreateSession(string requestId, string sessionType)
		{
			if (this.credentials is null)
			{
				return null;
			}

			var parameters = $"host:{this.credentials.Host}\r\n\tusername:{this.credentials.Username}\r\n\tdomain:{this.credentials.Domain}\r\n\trequestId:{requestId}\r\n\tsessionType:{sessionType}";
			Managers.LogManager.LogDebug($"{DEBUG_HEADER}CreateRequest entered with parameters \r\n\t{parameters}");

			var uri = this.GetUri(this.BaseUrl(this.credentials.Host));
			if (uri is null)
			{
				return null;
			}

			// Pending is the status left in place when the call fails without matching a known
			// error body.
			var session = new BeyondTrustPasswordSafeConsoleSession();
			session.Status = BeyondTrustPasswordSafeConsoleRequestStatus.Pending;
			// The request ID goes into the path, so 42 gives Requests/42/Sessions.
			var formatPostCreateSession = string.Format(POST_CREATE_SESSION, requestId);
			var request = (HttpWebRequest)WebRequest.Create($"{uri}/{formatPostCreateSession}");

			this.SetRequestDefaultHeader(request);

			request.Method = "POST";

			var serializedRequest = new JObject();
			serializedRequest["SessionType"] = sessionType;
			var bytes = Encoding.UTF8.GetBytes(serializedRequest.ToString());
			request.ContentLength = bytes.Length;

			request.CookieContainer = this.cookieContainer;
			request.UserAgent = this.userAgent;
			request.ContentType = "application/json; charset=UTF-8";

			try
			{
				using (var stream = request.GetRequestStream())
				{
					stream.Write(bytes, 0, bytes.Length);
				}

				Managers.LogManager.LogDebug($"{DEBUG_HEADER}CreateSession: Getting response");
				using (var response = (HttpWebResponse)request.GetResponse())
				{
					Managers.LogManager.LogDebug($"{DEBUG_HEADER}CreateSession: Status code is {response.StatusCode}");
					// As in CreateRequest, only non-error codes reach this test. A reply other
					// than 201 shows the message but its body is still parsed as a session.
					if (response.StatusCode != HttpStatusCode.Created)
					{
						Managers.UIManager.ShowErrorMessage(string.Format(MsgResources.CreateSessionFailedX, response.StatusCode));
					}

					Managers.LogManager.LogDebug($"{DEBUG_HEADER}CreateSession: Getting response stream");
					var responseStream = response.GetResponseStream();

					if (responseStream is null)
					{
						Managers.LogManager.LogDebug($"{DEBUG_HEADER}CreateSession: Stream is null, returning");

						return null;
					}

					using (var reader = new StreamReader(responseStream))
					{
						Managers.LogManager.LogDebug($"{DEBUG_HEADER}CreateSession: Building session object");

						// ID, Ticket and Host become null when absent, and a missing Port becomes
						// 0 through the ?? fallback. TicketAtHost, Link and Command are assigned
						// only when present, so otherwise they keep the session object's initial
						// values.
						var sessionProperties = JObject.Parse(reader.ReadToEnd());
						session.ID = sessionProperties["ID"]?.Value<string>();
						session.Ticket = sessionProperties["Ticket"]?.Value<string>();
						session.Host = sessionProperties["Host"]?.Value<string>();
						session.Port = sessionProperties["Port"]?.Value<int>() ?? 0;
						if (sessionProperties["TicketAtHost"] != null)
						{
							session.TicketAtHost = sessionProperties["TicketAtHost"].Value<string>();
						}
						if (sessionProperties["Link"] != null)
						{
							session.Link = sessionProperties["Link"].Value<string>();
						}
						if (sessionProperties["Command"] != null)
						{
							session.Command = sessionProperties["Command"].Value<string>();
						}
						// Granted is set only after every field has been read. A parse failure
						// therefore leaves Pending and ends up in the general catch.
						session.Status = BeyondTrustPasswordSafeConsoleRequestStatus.Granted;
						Managers.LogManager.LogDebug($"{DEBUG_HEADER}CreateSession: Returning session");
						return session;
					}
				}
			}
			catch (WebException webEx)
			{
				Managers.LogManager.LogDebug($"{DEBUG_HEADER}CreateSession: WebException caught");
				using (var responseStream = webEx.Response?.GetResponseStream())
				{
					if (responseStream is object)
					{
						using (var reader = new StreamReader(responseStream))
						{
							var responseResult = reader.ReadToEnd();
							// The whole body must equal 4034 here. The locked test below is
							// instead a case-insensitive substring match done through
							// ToLowerInvariant.
							if (responseResult == "4034")
							{
								Managers.LogManager.LogDebug($"{DEBUG_HEADER}CreateSession: Error is 4034, not approved");
								session.Status = BeyondTrustPasswordSafeConsoleRequestStatus.NotApproved;
							}
							else if (responseResult.ToLowerInvariant().Contains("locked"))
							{
								Managers.LogManager.LogDebug($"{DEBUG_HEADER}CreateSession: Error, session has been locked");
								session.Status = BeyondTrustPasswordSafeConsoleRequestStatus.SessionLocked;
							}
							else
							{
								// Unknown error bodies are only logged, and the returned session
								// keeps Pending.
								Managers.LogManager.LogDebug($"{DEBUG_HEADER}CreateSession: {responseResult}");
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				Managers.LogManager.LogDebug($"{DEBUG_HEADER}CreateSession: Exception caught");
				Managers.LogManager.LogDebug(e);
			}

			Managers.LogManager.LogDebug($"{DEBUG_HEADER}CreateSession: Returning session");

			return session;
		}

		/// <summary>
		/// Signs out of the API. Nothing is sent when the instance never logged in or has no
		/// credentials.
		/// </summary>
		public void Dispose()
		{
			this.LogOut();
		}

		/// <summary>
		/// Fetches the credential for a request ID and returns the raw response body in Credential
		/// with Status Granted. A non-200 reply or a null stream returns null, and a 4034 error
		/// body returns Status NotApproved. Other caught failures return Pending with no
		/// credential.
		/// </summary>
		public BeyondTrustPasswordSafeConsoleCredential GetCredential(string requestId)
		{
			if (this.credentials is null)
			{
				return null;
			}

			var parameters = $"host:{this.credentials.Host}\r\n\tusername:{this.credentials.Username}\r\n\tdomain:{this.credentials.Domain}\r\n\trequestId:{requestId}";
			Managers.LogManager.LogDebug($"{DEBUG_HEADER}GetCredential entered with parameters \r\n\t{parameters}");

			var uri = this.GetUri(this.BaseUrl(this.credentials.Host));
			if (uri is null)
			{
				return null;
			}

			// Created before the call so error paths can return a status object instead of null.
			var response = new BeyondTrustPasswordSafeConsoleCredential();
			response.Status = BeyondTrustPasswordSafeConsoleRequestStatus.Pending;
			var formatGetCredentialPassword = string.Format(GET_CREDENTIAL_PASSWORD, requestId);
			var request = (HttpWebRequest)WebRequest.Create($"{uri}/{formatGetCredentialPassword}");

			this.SetRequestDefaultHeader(request);

			request.Method = "GET";
			request.CookieContainer = this.cookieContainer;
			request.UserAgent = this.userAgent;
			// ContentType is set even though this GET has no body; no request stream is opened.
			request.ContentType = "application/json; charset=UTF-8";

			try
			{
				Managers.LogManager.LogDebug($"{DEBUG_HEADER}GetCredential: Getting response");
				using (var webResponse = (HttpWebResponse)request.GetResponse())
				{
					Managers.LogManager.LogDebug($"{DEBUG_HEADER}GetCredential: Status code is {webResponse.StatusCode}");
					// Unlike CreateRequest and CreateSession, a non-OK success code here stops and
					// returns null.
					if (webResponse.StatusCode != HttpStatusCode.OK)
					{
						Managers.UIManager.ShowErrorMessage(string.Format(MsgResources.GetCredentialFailedX, webResponse.StatusCode));

						return null;
					}

					Managers.LogManager.LogDebug($"{DEBUG_HEADER}GetCredential: Getting response stream");
					var responseStream = webResponse.GetResponseStream();

					if (responseStream is null)
					{
						Managers.LogManager.LogDebug($"{DEBUG_HEADER}GetCredential: Stream is null, returning");

						return null;
					}

					using (var reader = new StreamReader(responseStream))
					{
						Managers.LogManager.LogDebug($"{DEBUG_HEADER}GetCredential: Getting reader result, returning result");

						response.Credential = reader.ReadToEnd();
						response.Status = BeyondTrustPasswordSafeConsoleRequestStatus.Granted;
						return response;
					}
				}
			}
			catch (WebException webEx)
			{
				Managers.LogManager.LogDebug($"{DEBUG_HEADER}GetCredential: WebException caught");
				using (var responseStream = webEx.Response?.GetResponseStream())
				{
					if (responseStream is object)
					{
						using (var reader = new StreamReader(responseStream))
						{
							if (reader.ReadToEnd() == "4034")
							{
								Managers.LogManager.LogDebug($"{DEBUG_HEADER}GetCredential: Error is 4034, not approved");
								response.Status = BeyondTrustPasswordSafeConsoleRequestStatus.NotApproved;
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				Managers.LogManager.LogDebug($"{DEBUG_HEADER}GetCredential: Exception caught");
				Managers.LogManager.LogDebug(e);
			}
			Managers.LogManager.LogDebug($"{DEBUG_HEADER}GetCredential: Returning result");

			return response;
		}

		/// <summary>
		/// Picks from the cached requests, without any network call, the one for this system and
		/// account with the smallest RequestReleaseDate. Returns null when nothing matches. OrderBy
		/// puts requests with a null date ahead of any dated one.
		/// </summary>
		public BeyondTrustPasswordSafeConsoleRequest GetLatestRequest(string systemId, string accountId)
		{
			if (this.requestsCache is null)
			{
				return null;
			}

			// Searching an array copy means a concurrent Clear and AddRange in RefreshRequests
			// cannot change the sequence mid-query.
			var requests = this.requestsCache.ToArray();
			if (!(requests.Any()))
			{
				return null;
			}

			// IDs are compared as exact, case-sensitive strings. RefreshRequests turns the cached
			// IDs from ints into strings, so 7 is stored as "7".
			var matchingRequests = requests.Where(r => r.SystemId == systemId && r.AccountId == accountId).ToArray();

			if (!(matchingRequests.Any()))
			{
				return null;
			}

			return (matchingRequests.OrderBy(r => r.RequestReleaseDate)).First();
		}

		/// <summary>
		/// Lists every managed account, sorted by account name. The systems, platforms and requests
		/// caches are refreshed first so each account carries its platform, port and linked
		/// request. Returns null on missing credentials, a bad URI, a non-200 reply, a null stream
		/// or any exception.
		/// </summary>
		public BeyondTrustPasswordSafeConsoleAccount[] GetManagedAccounts()
		{
			if (this.credentials is null)
			{
				return null;
			}

			var parameters = $"host:{this.credentials.Host}\r\n\tusername:{this.credentials.Username}\r\n\tdomain:{this.credentials.Domain}\r\n\t";
			Managers.LogManager.LogDebug($"{DEBUG_HEADER}GetManagedAccounts entered with parameters \r\n\t{parameters}");

			var uri = this.GetUri(this.BaseUrl(this.credentials.Host));
			if (uri is null)
			{
				return null;
			}

			try
			{
				// The list is fetched whole, not page by page. The first call uses limit 10000;
				// whenever the reply fills the limit, the call is repeated with ten times the
				// limit. For example, 10000 accounts returned means another call with limit
				// 100000, while 9500 returned ends the loop.
				var limit = 10000;
				bool accountsRetrieved = false;
				var data = new JArray();
				while (!accountsRetrieved)
				{
					var request = (HttpWebRequest)WebRequest.Create($"{uri}/{GET_MANAGED_ACCOUNTS}?limit={limit}");

					this.SetRequestDefaultHeader(request);

					request.Method = "GET";
					request.CookieContainer = this.cookieContainer;
					request.UserAgent = this.userAgent;
					request.ContentType = "application/json; charset=UTF-8";

					Managers.LogManager.LogDebug($"{DEBUG_HEADER}GetManagedAccounts: Getting response");
					using (var webResponse = (HttpWebResponse)request.GetResponse())
					{
						Managers.LogManager.LogDebug($"{DEBUG_HEADER}GetManagedAccounts: Status code is {webResponse.StatusCode}");
						if (webResponse.StatusCode != HttpStatusCode.OK)
						{
							Managers.UIManager.ShowErrorMessage(string.Format(MsgResources.GetManagedAccountsFailedX, webResponse.StatusCode));

							return null;
						}

						Managers.LogManager.LogDebug($"{DEBUG_HEADER}GetManagedAccounts: Getting response stream");
						var responseStream = webResponse.GetResponseStream();

						if (responseStream is null)
						{
							Managers.LogManager.LogDebug($"{DEBUG_HEADER}GetManagedAccounts: Stream is null, returning");

							return null;
						}

						using (var reader = new StreamReader(responseStream))
						{
							Managers.LogManager.LogDebug($"{DEBUG_HEADER}GetManagedAccounts: Reading result");

							// Each pass replaces data instead of appending, because it asks for
							// the full list again with a larger limit.
							data = JArray.Parse(reader.ReadToEnd());

							accountsRetrieved = data.Count < limit;

							limit *= 10;
						}
					}
				}

				var response = new List<BeyondTrustPasswordSafeConsoleAccount>();

				// These three calls must run before the loop below, which reads all three caches
				// through GetPlatform, GetManagedSystemPort and GetLatestRequest. Their failures
				// are logged inside them and can leave a cache unchanged or partly refilled.
				this.RefreshManagedSystems();
				this.RefreshPlatforms();
				this.RefreshRequests();

				Managers.LogManager.LogDebug($"{DEBUG_HEADER}GetManagedAccounts: Creating ManagedAccount objects ({data.Count} count)");
				foreach (var serializedAccount in data)
				{
					if (serializedAccount is null)
					{
						continue;
					}

					var account = new BeyondTrustPasswordSafeConsoleAccount();

					// The system and account IDs gate the lookups. An account lacking either keeps
					// default platform, port and request fields but is still added with whatever
					// names follow.
					if (!(serializedAccount["SystemId"] is null) && !(serializedAccount["AccountId"] is null))
					{
						account.SystemID = serializedAccount["SystemId"].Value<string>();
						account.AccountID = serializedAccount["AccountId"].Value<string>();

						// PlatformID may be absent, in which case GetPlatform is asked for null.
						var platformId = serializedAccount["PlatformID"]?.Value<string>();

						var platform = this.GetPlatform(platformId);
						if (platform is object)
						{
							account.Platform = platform.Name;
							account.DefaultAccessType = platform.DefaultSessionType;
						}

						// Gets -1 when the system is not cached or its port is empty or not
						// numeric.
						account.Port = this.GetManagedSystemPort(account.SystemID);

						// Links the account to a cached request with the same system and account
						// IDs, if there is one.
						var latestRequest = this.GetLatestRequest(account.SystemID, account.AccountID);
						if (latestRequest is object)
						{
							account.RequestId = latestRequest.RequestId;
							account.RequestStatus = latestRequest.Status;
							account.RequestAccessType = latestRequest.AccessType;
						}
					}

					if (!(serializedAccount["SystemName"] is null))
					{
						account.System = serializedAccount["SystemName"].Value<string>();
					}

					if (!(serializedAccount["DomainName"] is null))
					{
						account.Domain = serializedAccount["DomainName"].Value<string>();
					}

					if (!(serializedAccount["AccountName"] is null))
					{
						account.Account = serializedAccount["AccountName"].Value<string>();
					}

					if (!(serializedAccount["IsIsaAccount"] is null))
					{
						account.ISA = serializedAccount["IsIsaAccount"].Value<bool>();
					}

					if (!(serializedAccount["DefaultReleaseDuration"] is null))
					{
						account.DefaultReleaseDuration = serializedAccount["DefaultReleaseDuration"].Value<int>();
					}

					response.Add(account);
				}
				Managers.LogManager.LogDebug($"{DEBUG_HEADER}GetManagedAccounts: Returning ManagedAccount objects ({response.Count} count)");
				// Sorted by Account with the default string comparer. Accounts without an
				// AccountName keep null there and sort first.
				return (response.OrderBy(x => x.Account)).ToArray();
			}
			catch (Exception e)
			{
				Managers.LogManager.LogDebug($"{DEBUG_HEADER}GetManagedAccounts: Caught exception");
				Managers.LogManager.LogDebug(e);
			}

			Managers.LogManager.LogDebug($"{DEBUG_HEADER}GetManagedAccounts: Returning null");

			return null;
		}

		/// <summary>
		/// Returns the cached list instance itself. It is refreshed first when refresh is true or
		/// when IsNullOrEmpty reports it empty, and whatever the refresh leaves is returned.
		/// </summary>
		public List<BeyondTrustPasswordSafeConsoleManagedSystem> GetManagedSystems(bool refresh = false)
		{
			if (refresh || this.managedSystemsCache.IsNullOrEmpty())
			{
				this.RefreshManagedSystems();
			}

			return this.managedSystemsCache;
		}

		/// <summary>
		/// Looks up a cached request by ID without calling the API and returns null when none
		/// matches. RefreshRequests must have run for a recent request to be found.
		/// </summary>
		public BeyondTrustPasswordSafeConsoleRequest GetRequest(string requestId)
		{
			return (this.requestsCache.ToArray()).FirstOrDefault(r => r.RequestId.ToString() == requestId);
		}

		/// <summary>
		/// Signs in through the app-in endpoint. A null challenge starts fresh with a new cookie
		/// container, while a non-null challenge is a second-factor code on a retry and keeps the
		/// existing cookies. IsLoggedIn becomes true only on 200 OK.
		/// </summary>
		public void Login(string challenge = null)
		{
			if (this.credentials is null)
			{
				return;
			}

			var parameters = $"host:{this.credentials.Host}\r\n\tusername:{this.credentials.Username}\r\n\tdomain:{this.credentials.Domain}\r\n\t";
			Managers.LogManager.LogDebug($"{DEBUG_HEADER}Login entered with parameters \r\n\t{parameters}");

			var uri = this.GetUri(this.BaseUrl(this.credentials.Host));
			if (uri is null)
			{
				return;
			}

			// Keeping the container on a retry carries any cookies from the first, challenged
			// attempt into the second.
			if (challenge is null)
			{
				this.cookieContainer = new CookieContainer();
			}

			var request = (HttpWebRequest)WebRequest.Create($"{uri}/{POST_SIGN_APPIN}");

			// When a challenge is given, it is added to the PS-Auth header as challenge=code;.
			this.SetRequestDefaultHeader(request, challenge);

			request.Method = "POST";
			// Sign-in has no body, but ContentLength 0 is still set before the request stream is
			// opened for the POST.
			var bytes = Encoding.UTF8.GetBytes(string.Empty);
			request.ContentLength = bytes.Length;

			request.CookieContainer = this.cookieContainer;
			request.UserAgent = this.userAgent;
			request.ContentType = "application/json; charset=UTF-8";

			try
			{
				Managers.LogManager.LogDebug($"{DEBUG_HEADER}Login: Getting request stream");
				using (var stream = request.GetRequestStream())
				{
					stream.Write(bytes, 0, bytes.Length);
				}

				Managers.LogManager.LogDebug($"{DEBUG_HEADER}Login: Getting response");
				using (var response = (HttpWebResponse)request.GetResponse())
				{
					Managers.LogManager.LogDebug($"{DEBUG_HEADER}Login: Status code is {response.StatusCode}");
					if (response.StatusCode != HttpStatusCode.OK)
					{
						Managers.UIManager.ShowErrorMessage(string.Format(MsgResources.LoginFailedX, response.StatusCode));
					}
					else
					{
						this.IsLoggedIn = true;
					}
				}
			}
			catch (WebException webEx)
			{
				// With no HTTP response or headers there is no second-factor signal to look for,
				// so the failure is only logged.
				if (webEx.Response is null || webEx.Response.Headers is null)
				{
					Managers.LogManager.LogDebug($"{DEBUG_HEADER}Login: Exception caught");
					Managers.LogManager.LogDebug(webEx);
					return;
				}
				// Scans header names by index for WWW-Authenticate-2FA. The comparison is exact
				// and case-sensitive, so any other name is treated as a plain failure.
				for (var i = 0; i < webEx.Response.Headers.Count; i++)
				{
					if (webEx.Response.Headers.Keys[i] != "WWW-Authenticate-2FA")
					{
						continue;
					}

					// Prompts the user for the second-factor code. An empty or null entry ends the
					// login without a retry.
					var code = UIService.ShowLoginPassword(UIResources.gbBeyondTrustPasswordSafe2FA, null, UIResources.lblCode);

					if (!string.IsNullOrEmpty(code))
					{
						// Retries recursively with the code. If the server asks for a code again,
						// the user is prompted again.
						this.Login(code);
					}

					// Returns after the first matching header, whether or not a retry happened.
					return;
				}

				Managers.LogManager.LogDebug($"{DEBUG_HEADER}Login: Exception caught");
				Managers.LogManager.LogDebug(webEx);
			}
			catch (Exception e)
			{
				Managers.LogManager.LogDebug($"{DEBUG_HEADER}Login: Exception caught");
				Managers.LogManager.LogDebug(e);
			}
		}

		/// <summary>
		/// Reloads the requests cache from the API. The cache is cleared and refilled only after
		/// the whole reply has been parsed, so a failure anywhere leaves the previous contents in
		/// place.
		/// </summary>
		public void RefreshRequests()
		{
			if (this.credentials is null)
			{
				return;
			}

			var parameters = $"host:{this.credentials.Host}\r\n\tusername:{this.credentials.Username}\r\n\tdomain:{this.credentials.Domain}\r\n\t";
			Managers.LogManager.LogDebug($"{DEBUG_HEADER}RefreshRequests entered with parameters \r\n\t{parameters}");

			var uri = this.GetUri(this.BaseUrl(this.credentials.Host));
			if (uri is null)
			{
				return;
			}

			var request = (HttpWebRequest)WebRequest.Create($"{uri}/{GET_GET_REQUEST}");

			this.SetRequestDefaultHeader(request);

			request.Method = "GET";
			request.CookieContainer = this.cookieContainer;
			request.UserAgent = this.userAgent;
			request.ContentType = "application/json; charset=UTF-8";

			try
			{
				Managers.LogManager.LogDebug($"{DEBUG_HEADER}RefreshRequests: Getting response");
				using (var response = (HttpWebResponse)request.GetResponse())
				{
					Managers.LogManager.LogDebug($"{DEBUG_HEADER}RefreshRequests: Status code is {response.StatusCode}");
					if (response.StatusCode != HttpStatusCode.OK)
					{
						Managers.UIManager.ShowErrorMessage(string.Format(MsgResources.GetRequestsFailedX, response.StatusCode));

						return;
					}

					Managers.LogManager.LogDebug($"{DEBUG_HEADER}RefreshRequests: Getting response stream");
					var responseStream = response.GetResponseStream();

					if (responseStream is null)
					{
						Managers.LogManager.LogDebug($"{DEBUG_HEADER}RefreshRequests: Response stream is null, returning");

						return;
					}

					using (var reader = new StreamReader(responseStream))
					{
						Managers.LogManager.LogDebug($"{DEBUG_HEADER}RefreshRequests: Getting reader result");
						var serializedResponse = JArray.Parse(reader.ReadToEnd());

						var requests = new List<BeyondTrustPasswordSafeConsoleRequest>();

						Managers.LogManager.LogDebug($"{DEBUG_HEADER}RefreshRequests: Creating request list");
						foreach (var serializedAccount in serializedResponse)
						{
							var account = new BeyondTrustPasswordSafeConsoleRequest();

							if (!(serializedAccount["RequestID"] is null))
							{
								// IDs are read as integers and stored as strings. A non-numeric
								// value throws, which aborts the refresh and keeps the old cache.
								// GetLatestRequest and GetRequest compare against these strings.
								account.RequestId = serializedAccount["RequestID"].Value<int>().ToString();
							}
							if (!(serializedAccount["SystemID"] is null))
							{
								account.SystemId = serializedAccount["SystemID"].Value<int>().ToString();
							}

							if (!(serializedAccount["SystemName"] is null))
							{
								account.SystemName = serializedAccount["SystemName"].Value<string>();
							}

							if (!(serializedAccount["AccountID"] is null))
							{
								account.AccountId = serializedAccount["AccountID"].Value<int>().ToString();
							}

							if (!(serializedAccount["AccountName"] is null))
							{
								account.AccountName = serializedAccount["AccountName"].Value<string>();
							}

							if (!(serializedAccount["AccountNameFull"] is null))
							{
								account.AccountNameFull = serializedAccount["AccountNameFull"].Value<string>();
							}

							if (!(serializedAccount["RequestReleaseDate"] is null))
							{
								// Dates are read as nullable, so a JSON null yields null instead
								// of failing.
								account.RequestReleaseDate = serializedAccount["RequestReleaseDate"].Value<DateTime?>();
							}

							if (!(serializedAccount["ApprovedDate"] is null))
							{
								account.ApprovedDate = serializedAccount["ApprovedDate"].Value<DateTime?>();
							}

							if (!(serializedAccount["CanceledDate"] is null))
							{
								account.CanceledDate = serializedAccount["CanceledDate"].Value<DateTime?>();
							}

							if (!(serializedAccount["ExpiresDate"] is null))
							{
								account.ExpiresDate = serializedAccount["ExpiresDate"].Value<DateTime?>();
							}

							if (!(serializedAccount["Reason"] is null))
							{
								account.Reason = serializedAccount["Reason"].Value<string>();
							}

							if (!(serializedAccount["Status"] is null))
							{
								account.Status = serializedAccount["Status"].Value<string>();
							}

							if (!(serializedAccount["AccessType"] is null))
							{
								account.AccessType = serializedAccount["AccessType"].Value<string>();
							}

							requests.Add(account);
						}
						Managers.LogManager.LogDebug($"{DEBUG_HEADER}RefreshRequests: Adding requests to cache");
						// Clear followed by AddRange keeps the same list instance for anything
						// already holding it.
						this.requestsCache.Clear();
						this.requestsCache.AddRange(requests);
					}
				}
			}
			catch (Exception e)
			{
				Managers.LogManager.LogDebug($"{DEBUG_HEADER}RefreshRequests: Exception caught");
				Managers.LogManager.LogDebug(e);
			}
		}

		/// <summary>
		/// Releases a request with a reason through a PUT. Only 204 No Content counts as success,
		/// and any other non-error code shows the error message. Error replies and other exceptions
		/// are only logged.
		/// </summary>
		public void ReleaseRequest(string requestId, string reason)
		{
			if (this.credentials is null)
			{
				return;
			}

			var parameters = $"host:{this.credentials.Host}\r\n\tusername:{this.credentials.Username}\r\n\tdomain:{this.credentials.Domain}\r\n\trequestId:{requestId}\r\n\treason:{reason}";
			Managers.LogManager.LogDebug($"{DEBUG_HEADER}ReleaseRequest entered with parameters \r\n\t{parameters}");

			var uri = this.GetUri(this.BaseUrl(this.credentials.Host));
			if (uri is null)
			{
				return;
			}

			// The request ID goes into the path, so 42 gives Requests/Release/42.
			var formatPutReleaseRequest = string.Format(PUT_RELEASE_REQUEST, requestId);
			var request = (HttpWebRequest)WebRequest.Create($"{uri}/{formatPutReleaseRequest}");

			this.SetRequestDefaultHeader(request);

			request.Method = "PUT";

			var serializedRequest = new JObject();
			serializedRequest["Reason"] = reason;
			var bytes = Encoding.UTF8.GetBytes(serializedRequest.ToString());
			request.ContentLength = bytes.Length;
			request.CookieContainer = this.cookieContainer;
			request.UserAgent = this.userAgent;
			request.ContentType = "application/json; charset=UTF-8";

			try
			{
				Managers.LogManager.LogDebug($"{DEBUG_HEADER}ReleaseRequest: Getting request stream");
				using (var stream = request.GetRequestStream())
				{
					stream.Write(bytes, 0, bytes.Length);
				}

				Managers.LogManager.LogDebug($"{DEBUG_HEADER}ReleaseRequest: Getting response");
				using (var response = (HttpWebResponse)request.GetResponse())
				{
					Managers.LogManager.LogDebug($"{DEBUG_HEADER}ReleaseRequest: Status code is {response.StatusCode}");
					if (response.StatusCode != HttpStatusCode.NoContent)
					{
						Managers.UIManager.ShowErrorMessage(string.Format(MsgResources.ReleaseRequestFailedX, response.StatusCode));
					}
				}
			}
			catch (Exception e)
			{
				Managers.LogManager.LogDebug($"{DEBUG_HEADER}ReleaseRequest: Exception caught");
				Managers.LogManager.LogDebug(e);
			}
		}

		/// <summary>
		/// Puts API_PATH after the host as returned by EnsureTraillingString("/"). Every endpoint
		/// URL is this base, a slash and a relative path.
		/// </summary>
		private string BaseUrl(string host)
		{
			return $"{host.EnsureTraillingString("/")}{API_PATH}";
		}

		/// <summary>
		/// Returns the cached port for a system ID matched case-insensitively, so Port "3389" gives
		/// 3389 and "" gives -1. It returns -1 when no cached system matches or the first match has
		/// an empty or non-integer port. The first matching entry decides, even if a later one with
		/// the same ID has a valid port.
		/// </summary>
		private int GetManagedSystemPort(string systemId)
		{
			if (this.managedSystemsCache is null)
			{
				return -1;
			}

			foreach (var system in this.managedSystemsCache)
			{
				// Skips null entries and entries whose SystemID is null.
				if (!(system?.SystemID is string))
				{
					continue;
				}

				if (string.Equals(system.SystemID, systemId, StringComparison.InvariantCultureIgnoreCase))
				{
					if (string.IsNullOrEmpty(system.Port) || !(int.TryParse(system.Port, out int port)))
					{
						return -1;
					}
					return port;
				}
			}

			return -1;
		}

		/// <summary>
		/// Searches the platforms cache in order for an exact ID match. The first match wins, and
		/// null means not found.
		/// </summary>
		private BeyondTrustPasswordSafeConsolePlatform GetPlatform(string platformId)
		{
			if (this.platformsCache is null)
			{
				return null;
			}

			foreach (var platform in this.platformsCache)
			{
				if (platform is null)
				{
					continue;
				}

				if (platform.ID != platformId)
				{
					continue;
				}

				return platform;
			}

			return null;
		}

		/// <summary>
		/// Accepts only absolute URIs. On failure TryCreate leaves uri null, which every caller
		/// treats as a reason to stop.
		/// </summary>
		private Uri GetUri(string url)
		{
			Uri.TryCreate(url, UriKind.Absolute, out var uri);

			return uri;
		}

		/// <summary>
		/// Signs out with an empty POST body, using the same cookies and header as the session.
		/// Only a 200 OK clears IsLoggedIn, so a failed sign-out leaves it true.
		/// </summary>
		private void LogOut()
		{
			if (this.credentials is null || !this.IsLoggedIn)
			{
				return;
			}

			var parameters = $"host:{this.credentials.Host}\r\n\tusername:{this.credentials.Username}\r\n\tdomain:{this.credentials.Domain}\r\n\t";
			Managers.LogManager.LogDebug($"{DEBUG_HEADER}LogOut entered with parameters \r\n\t{parameters}");

			var uri = this.GetUri(this.BaseUrl(this.credentials.Host));
			if (uri is null)
			{
				return;
			}

			var bytes = Encoding.UTF8.GetBytes(string.Empty);
			var request = (HttpWebRequest)WebRequest.Create($"{uri}/{POST_SIGN_OUT}");

			this.SetRequestDefaultHeader(request);

			request.Method = "POST";
			request.ContentLength = bytes.Length;
			request.CookieContainer = this.cookieContainer;
			request.UserAgent = this.userAgent;
			request.ContentType = "application/json; charset=UTF-8";

			try
			{
				Managers.LogManager.LogDebug($"{DEBUG_HEADER}LogOut: Getting request stream");
				using (var stream = request.GetRequestStream())
				{
					stream.Write(bytes, 0, bytes.Length);
				}

				Managers.LogManager.LogDebug($"{DEBUG_HEADER}LogOut: Getting response");
				using (var response = (HttpWebResponse)request.GetResponse())
				{
					Managers.LogManager.LogDebug($"{DEBUG_HEADER}LogOut: Status code is {response.StatusCode}");
					if (response.StatusCode != HttpStatusCode.OK)
					{
						Managers.UIManager.ShowErrorMessage(string.Format(MsgResources.LogOutFailedX, response.StatusCode));
					}
					else
					{
						this.IsLoggedIn = false;
					}
				}
			}
			catch (Exception e)
			{
				Managers.LogManager.LogDebug($"{DEBUG_HEADER}LogOut: Exception caught");
				Managers.LogManager.LogDebug(e);
			}
		}

		/// <summary>
		/// Reloads the managed systems cache. The reply is an object with Data and TotalCount, and
		/// the loop repeats until the held data reaches TotalCount.
		/// </summary>
		private void RefreshManagedSystems()
		{
			if (this.credentials is null)
			{
				return;
			}

			var parameters = $"host:{this.credentials.Host}\r\n\tusername:{this.credentials.Username}\r\n\tdomain:{this.credentials.Domain}\r\n\t";
			Managers.LogManager.LogDebug($"{DEBUG_HEADER}RefreshManagedSystems entered with parameters \r\n\t{parameters}");

			var uri = this.GetUri(this.BaseUrl(this.credentials.Host));
			if (uri is null)
			{
				return;
			}

			try
			{
				// The first pass asks for limit 100000. If TotalCount says more exist, the next
				// pass asks for exactly TotalCount. For example, TotalCount 120000 with 100000
				// rows returned triggers a second call with limit 120000, and that reply replaces
				// data.
				int? totalCount = null;
				var data = new JArray();
				while (totalCount is null || data.Count < totalCount)
				{
					var request = (HttpWebRequest)WebRequest.Create($"{uri}/{GET_MANAGED_SYSTEMS}?limit={totalCount ?? 100000}");

					this.SetRequestDefaultHeader(request);

					request.Method = "GET";
					request.CookieContainer = this.cookieContainer;
					request.UserAgent = this.userAgent;
					request.ContentType = "application/json; charset=UTF-8";

					Managers.LogManager.LogDebug($"{DEBUG_HEADER}RefreshManagedSystems: Getting response");
					using (var response = (HttpWebResponse)request.GetResponse())
					{
						Managers.LogManager.LogDebug($"{DEBUG_HEADER}RefreshManagedSystems: Status code is {response.StatusCode}");
						if (response.StatusCode != HttpStatusCode.OK)
						{
							Managers.UIManager.ShowErrorMessage(string.Format(MsgResources.GetManagedSystemsPlatformFailedX, response.StatusCode));
							return;
						}

						Managers.LogManager.LogDebug($"{DEBUG_HEADER}RefreshManagedSystems: Getting response stream");
						var responseStream = response.GetResponseStream();

						if (responseStream is null)
						{
							Managers.LogManager.LogDebug($"{DEBUG_HEADER}RefreshManagedSystems: Stream is null, returning");
							return;
						}

						using (var reader = new StreamReader(responseStream))
						{
							Managers.LogManager.LogDebug($"{DEBUG_HEADER}RefreshManagedSystems: Getting reader result");
							var serializedResponse = JObject.Parse(reader.ReadToEnd());

							// A missing or non-array Data keeps the previous data, which starts
							// empty.
							var serializedData = serializedResponse["Data"] as JArray;
							if (serializedData is object)
							{
								data = serializedData;
							}

							totalCount = serializedResponse["TotalCount"]?.Value<int>();
						}
					}
				}

				// The cache is cleared only after paging finishes, so a failed request leaves the
				// old cache. From here on it is refilled entry by entry.
				managedSystemsCache.Clear();

				Managers.LogManager.LogDebug($"{DEBUG_HEADER}RefreshManagedSystems: Adding managedsystems to cache");
				foreach (var serializedSystem in data)
				{
					var systemManaged = new BeyondTrustPasswordSafeConsoleManagedSystem();

					// An entry needs both ManagedSystemID and PlatformID to be cached, though
					// PlatformID itself is not stored. Port, names and addresses are optional and
					// become null when absent.
					if ((serializedSystem?["ManagedSystemID"] != null) && (serializedSystem?["PlatformID"] != null))
					{
						systemManaged.SystemID = serializedSystem?["ManagedSystemID"]?.Value<string>();
						systemManaged.Port = serializedSystem?["Port"]?.Value<string>();
						systemManaged.SystemName = serializedSystem?["SystemName"]?.Value<string>();
						systemManaged.IPAddress = serializedSystem?["IPAddress"]?.Value<string>();
						systemManaged.DNSName = serializedSystem?["DnsName"]?.Value<string>();
						managedSystemsCache.Add(systemManaged);
					}
				}
			}
			catch (Exception e)
			{
				Managers.LogManager.LogDebug($"{DEBUG_HEADER}RefreshManagedSystems: Exception caught");
				Managers.LogManager.LogDebug(e);
			}
		}

		/// <summary>
		/// Reloads the platforms cache from a plain JSON array. The cache is cleared before entries
		/// are read, so a failure partway leaves it partly filled.
		/// </summary>
		private void RefreshPlatforms()
		{
			if (this.credentials is null)
			{
				return;
			}

			var parameters = $"host:{this.credentials.Host}\r\n\tusername:{this.credentials.Username}\r\n\tdomain:{this.credentials.Domain}\r\n\t";
			Managers.LogManager.LogDebug($"{DEBUG_HEADER}RefreshPlatforms entered with parameters \r\n\t{parameters}");

			var uri = this.GetUri(this.BaseUrl(this.credentials.Host));
			if (uri is null)
			{
				return;
			}

			var request = (HttpWebRequest)WebRequest.Create($"{uri}/{GET_PLATFORMS}");

			this.SetRequestDefaultHeader(request);

			request.Method = "GET";
			request.CookieContainer = this.cookieContainer;
			request.UserAgent = this.userAgent;
			request.ContentType = "application/json; charset=UTF-8";

			try
			{
				Managers.LogManager.LogDebug($"{DEBUG_HEADER}RefreshPlatforms: Getting response");
				using (var response = (HttpWebResponse)request.GetResponse())
				{
					Managers.LogManager.LogDebug($"{DEBUG_HEADER}RefreshPlatforms: Status code is {response.StatusCode}");
					if (response.StatusCode != HttpStatusCode.OK)
					{
						Managers.UIManager.ShowErrorMessage(string.Format(MsgResources.RefreshPlatformsFailedX, response.StatusCode));
						return;
					}

					Managers.LogManager.LogDebug($"{DEBUG_HEADER}RefreshPlatforms: Getting response stream");
					var responseStream = response.GetResponseStream();

					if (responseStream is null)
					{
						Managers.LogManager.LogDebug($"{DEBUG_HEADER}RefreshPlatforms: Stream is null, returning");

						return;
					}

					using (var reader = new StreamReader(responseStream))
					{
						Managers.LogManager.LogDebug($"{DEBUG_HEADER}RefreshPlatforms: Getting reader result");
						var serializedResponse = JArray.Parse(reader.ReadToEnd());

						Managers.LogManager.LogDebug($"{DEBUG_HEADER}RefreshPlatforms: Clearing platforms cache");
						this.platformsCache.Clear();

						Managers.LogManager.LogDebug($"{DEBUG_HEADER}RefreshPlatforms: Filling platforms cache");

						foreach (var serializedPlatform in serializedResponse)
						{
							// Platforms without an ID or a name are skipped; DefaultSessionType is
							// optional and may stay null.
							if (serializedPlatform["PlatformID"] is null || serializedPlatform["Name"] is null)
							{
								continue;
							}

							var platform = new BeyondTrustPasswordSafeConsolePlatform
							{
								ID = serializedPlatform["PlatformID"].Value<string>(),
								Name = serializedPlatform["Name"].Value<string>(),
								DefaultSessionType = serializedPlatform["DefaultSessionType"]?.Value<string>()
							};

							this.platformsCache.Add(platform);
						}
					}
				}
			}
			catch (Exception e)
			{
				Managers.LogManager.LogDebug($"{DEBUG_HEADER}RefreshPlatforms: Exception caught");
				Managers.LogManager.LogDebug(e);
			}
		}

		/// <summary>
		/// Adds the PS-Auth Authorization header that every call carries: the API key, the run-as
		/// user, and the password and challenge only when present. With key K, domain D, user U,
		/// password P and no challenge the value is PS-Auth key=K; runas=D\U; pwd=[P];.
		/// </summary>
		private void SetRequestDefaultHeader(HttpWebRequest request, string challenge = null)
		{
			// With no credentials no header is added; every caller has already returned before
			// reaching here in that case.
			if (this.credentials is null)
			{
				return;
			}
			var user = this.credentials.Username;
			var password = string.Empty;

			if (!string.IsNullOrEmpty(this.credentials.Domain))
			{
				// An empty domain leaves the bare user name as the run-as value.
				user = $"{this.credentials.Domain}\\{this.credentials.Username}";
			}

			if (!string.IsNullOrEmpty(this.credentials.Password))
			{
				password = " pwd=[" + this.credentials.Password + "];";
			}

			string challengeString = string.Empty;
			if (challenge != null)
			{
				challengeString = $" challenge={challenge};";
			}

			request.Headers.Add("Authorization", $"PS-Auth key={this.credentials.ApplicationAPIKey}; runas={user};{password}{challengeString}");
		}
	}
}
