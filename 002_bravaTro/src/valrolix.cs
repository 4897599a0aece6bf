/*
 * Talks to a purchase backend through one persistent MonoBehaviour. Initialize stores the listener
 * and config, wires the result delegates, registers with GCM and starts a catalogue fetch. Each
 * public call checks initialization, fetches a credential (showing the credential dialog if there
 * is none) and starts a coroutine. That coroutine polls a WWW request once per frame against a
 * timer, parses the reply with ResultParser and passes it to the matching delegate. A purchase
 * runs OpenPurchaseDialog, PurchaseInvoker, Purchase and PurchaseCoroutine in turn, and after a
 * 200 reply it waits for the GCM message callback to fill gcm and set hasMsg.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using RegularSDK;

using UnityEngine;

using UnityEngine.Purchasing;

namespace bravaTro
{
	public class valrolix : MonoBehaviour
	{
		/// <summary>
		/// Measured in seconds, because the loops add Time.deltaTime each frame and compare the
		/// running sum with this value.
		/// </summary>
		private static readonly float TIMEOUT = 60f;
		/// <summary>
		/// With a value of 1, each retry loop makes one attempt: the first timeout raises
		/// retryCount to 1, the loop ends and a timeout result is built.
		/// </summary>
		private static readonly int MAX_RETRY = 1;
		
		private Iw00tListener _listener;
		private valrolixConfigBuilder _config;
		/// <summary>
		/// Shared by HasProducts and FindProductBySku; every product fetch overwrites it, failed
		/// ones included.
		/// </summary>
		private static ProductDataResult _productData;
		private static valrolix s_instance = null;
		/// <summary>
		/// Holds the product chosen in OpenPurchaseDialog until PurchaseInvoker reads its SKU after
		/// the dialog answers.
		/// </summary>
		private static ProductData s_productDataCache = null;

		/// <summary>
		/// Set by the GCM message callback and cleared by PurchaseCoroutine before it sends a
		/// purchase and after it parses the message held in gcm.
		/// </summary>
		private bool hasMsg = false;
		/// <summary>
		/// Set only when LoginGCMCoroutine gets a 200 reply; while false, resuming the app or
		/// starting a purchase calls LoginGCM again.
		/// </summary>
		private bool gcmDone = false;
		/// <summary>
		/// Set on resume and cleared on pause, so each resume triggers at most one product fetch.
		/// </summary>
		private bool attemptProductData = false;
		private bool gettingProductData = false;

		private string registrationId = null;
		private Dictionary<string, object> gcm;

		private delegate void LoginGCMResultDelegate(LoginGCMResult result, HttpStatus status);
		private delegate void NotifyFulfillmentResultDelegate(NotifyFulfillmentResult result, HttpStatus status);
		private delegate void ProductDataResultDelegate(ProductDataResult result, HttpStatus status);
		internal delegate void PurchaseResultDelegate(PurchaseResult pResult, HttpStatus status, GCMResponse gcmMsg);
		private delegate void PurchasesResultDelegate(PurchasesResult result, HttpStatus status);
		private delegate void UserDataResultDelegate(UserDataResult result, HttpStatus status);
		private NotifyFulfillmentResultDelegate OnNotifyFulfillmentFinished;
		private ProductDataResultDelegate OnGetProductDataFinished;
		internal PurchaseResultDelegate OnPurchaseFinished;
		private PurchasesResultDelegate OnGetPurchasesFinished;
		private UserDataResultDelegate OnUserDataFinished;

		/// <summary>
		/// Reuses any valrolix already in the scene; otherwise it creates a GameObject that
		/// survives scene loads, so coroutines keep running across scenes.
		/// </summary>
		internal static valrolix Instance
		{
			get
			{
				s_instance = s_instance ?? FindObjectOfType(typeof(valrolix)) as valrolix;
				if (s_instance == null) {
					GameObject singleton = new GameObject (typeof(valrolix).ToString (),typeof(valrolix));
					DontDestroyOnLoad (singleton);
					s_instance = singleton.GetComponent<valrolix>();
				}
				return s_instance;
			}
		}

		/// <summary>
		/// Must run before the other public calls, which throw NotInitializedException until both
		/// listener and config are set. Each call adds the handlers again with +=, so calling it
		/// twice makes every listener callback fire twice.
		/// </summary>
		public static void Initialize(Iw00tListener listener, valrolixConfigBuilder config)
		{
			Instance._listener = listener;
			Instance._config = config;
			
			Instance.OnNotifyFulfillmentFinished += Instance._listener.OnNotifyFulfillmentFinished;
			Instance.OnGetProductDataFinished += Instance._listener.OnProductDataFinished;
			// Multicast delegates run in the order they were added, so PurchaseFinished shows its
			// dialog before the listener's handler runs.
			Instance.OnPurchaseFinished += PurchaseFinished;
			Instance.OnPurchaseFinished += Instance._listener.OnPurchaseFinished;
			Instance.OnGetPurchasesFinished += Instance._listener.OnPurchasesFinished;
			Instance.OnUserDataFinished += Instance._listener.OnUserDataFinished;

			Instance.hasMsg = false;
			Instance.gcmDone = false;
			Instance.attemptProductData = false;
			Instance.gettingProductData = false;
			Instance.registrationId = null;

			GCM.Initialize();
			GCM.SetErrorCallback((string errorId) => { });
			// Each message replaces the previous payload with a copy of its entries and raises
			// hasMsg for PurchaseCoroutine to pick up.
			GCM.SetMessageCallback((Dictionary<string, object> table) => {
				Instance.gcm = new Dictionary<string, object>(table);
				Instance.hasMsg = true;
			});
			GCM.SetRegisteredCallback((string registrationId) => {
				Instance.registrationId = registrationId;
				Debug.Log("valrolix.cs registration complete, calling LoginGCM");
				// Registration leads straight to the backend login, which sends the registration
				// ID together with the device's Android ID.
				LoginGCM (registrationId);
			});
			GCM.SetUnregisteredCallback((string registrationId) => {
				return;
			});
			GCM.SetDeleteMessagesCallback((int total) => {
				return;
			});

			string[] senderIds = { "YOUR_GCM_SENDER_ID" };
			GCM.Register(senderIds);

			// Starts the first catalogue fetch; with no stored credential it shows the credential
			// dialog instead and HasProducts stays false.
			GetProductData ();
		}

		void OnApplicationPause (bool pauseStatus){
			// On resume, refetches the catalogue and retries the GCM login if registration
			// succeeded but the login has not yet returned 200.
			if (!pauseStatus && !Instance.attemptProductData && IsInitialized()) { //if resuming
				Instance.attemptProductData = true;
				GetProductData ();
				if (!gcmDone && Instance.registrationId != null) LoginGCM(registrationId);
			} else if (pauseStatus) { //if pausing
				Instance.attemptProductData = false;
			}
		}

		public static bool IsInitialized()
		{
			return Instance._config != null && Instance._listener != null;
		}

		/// <summary>
		/// Any status other than FULFILLED is reported to the backend as Unavailable.
		/// </summary>
		public static void NotifyFulfillment(FulfillmentStatus fStatus, int orderId)
		{
			if(!IsInitialized())
			{
				throw new NotInitializedException();
			}
			CredentialFetcher.Credential cr;
			try {
				cr = CredentialFetcher.TryFetchCredential();
			} catch (CredentialNotFoundException) {
				RegularSDKHelper.ShowCredentialDialog ();
				return;
			}
			
			if (fStatus == FulfillmentStatus.FULFILLED) {
				Instance.StartCoroutine(Instance.NotifyFulfillmentCoroutine(orderId, PostNotifyFulfillment.Fulfilled(), cr.token));
			} else Instance.StartCoroutine(Instance.NotifyFulfillmentCoroutine(orderId, PostNotifyFulfillment.Unavailable(), cr.token));
		}

		private IEnumerator NotifyFulfillmentCoroutine(int orderId, PostNotifyFulfillment postNotifyFulfillment, string accessToken){
			float timer = 0f;
			int retryCount = 0;
			bool timeOut = false;
			
			timer = 0f;
			WWW request = NotifyFulfillmentOperation.WWWBuilder(orderId, postNotifyFulfillment, accessToken);
			while (!request.isDone)
			{
				if (timer > TIMEOUT)
				{
					timeOut = true;
					++retryCount;
					break;
				}
				
				timer += Time.deltaTime;
				yield return null;
			}
			
			NotifyFulfillmentResult result = new NotifyFulfillmentResult();
			// A single attempt: a timeout raises retryCount to 1, which meets MAX_RETRY, so a
			// timeout result replaces the parsed reply.
			if (retryCount >= MAX_RETRY)
			{
				result = ResultParser.TimeoutResult<NotifyFulfillmentResult, InvoiceId>();
			}
			else
			{
				result = ResultParser.ParseResult<NotifyFulfillmentResult, InvoiceId>(request);
			}
			
			if (OnNotifyFulfillmentFinished != null)
			{
				OnNotifyFulfillmentFinished(result, result.httpStatus);
			}
		}

		public static void GetProductData()
		{
			if(!IsInitialized())
			{
				throw new NotInitializedException();
			}
			
			CredentialFetcher.Credential cr;
			try {
				cr = CredentialFetcher.TryFetchCredential();
			} catch (CredentialNotFoundException) {
				RegularSDKHelper.ShowCredentialDialog ();
				return;
			}

			Instance.StartCoroutine(Instance.GetProductDataCoroutine(cr.token));
		}

		public static bool HasProducts() {
			return (_productData != null && _productData.response != null);
		}

		public static bool isGettingProductData(){
			return Instance.gettingProductData;
		}

		private IEnumerator GetProductDataCoroutine(string accessToken)
		{
			// Lets callers poll isGettingProductData while the request runs; it is cleared once
			// the result is stored.
			Instance.gettingProductData = true;
			PostProductData postProductData = new PostProductData(_config.skus);
			WWW request = ProductDataOperation.WWWBuilder(_config.publisherId, _config.productId, postProductData, accessToken);
			float timer = 0f;
			bool timeOut = false;
			int retryCount = 0;
			
			while (retryCount < MAX_RETRY)
			{
				timeOut = false;
				timer = 0f;
				
				request = ProductDataOperation.WWWBuilder(_config.publisherId, _config.productId, postProductData, accessToken);
				while (!request.isDone)
				{
					if (timer > TIMEOUT)
					{
						timeOut = true;
						break;
					}
					
					timer += Time.deltaTime;
					yield return null;
				}
				if(timeOut)
				{
					request.Dispose();
					++retryCount;
				}
				else
				{
					break;
				}
			}
			
			ProductDataResult result = new ProductDataResult();
			if (retryCount >= MAX_RETRY)
			{
				result = ResultParser.TimeoutResultForList<ProductDataResult, ProductData>();
			}
			else
			{
				result = ResultParser.ParseListResult<ProductDataResult, ProductData>(request);
			}
			// This exact status text is taken to mean an expired login, so the credential dialog
			// is shown again.
			if (result.httpStatus!=null){
				if (result.httpStatus.statusDescription == "You must be logged in to use this service.") {
					RegularSDKHelper.ShowCredentialDialog ();
				}
			}
			// Stored even on failure or timeout, replacing any earlier catalogue.
			_productData = result;
			Instance.gettingProductData = false;
			if (OnGetProductDataFinished != null)
			{
				OnGetProductDataFinished(result, result.httpStatus);
			}
		}

		/// <summary>
		/// Dereferences _productData, so it needs a finished fetch first. It returns a new
		/// ProductData with six fields copied, so callers cannot change the cached catalogue, and
		/// returns null when no SKU matches.
		/// </summary>
		public static ProductData FindProductBySku(string sku){
			if (_productData.response != null) {
				foreach (ProductData pd in _productData.response) {
					if (pd.sku == sku) {
						ProductData pdc = new ProductData();
						pdc.id = pd.id;
						pdc.name = pd.name;
						pdc.type = pd.type;
						pdc.description = pd.description;
						pdc.sku = pd.sku;
						pdc.amount = pd.amount;
						return pdc;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Serializes only the name and amount into JSON for the dialog. The dialog's callback
		/// string is passed on as the second argument of Purchase, and a null product throws when
		/// its name is read.
		/// </summary>
		public static void OpenPurchaseDialog(ProductData product) {

			if(!IsInitialized())
			{
				throw new NotInitializedException();
			}

			CredentialFetcher.Credential cr;
			try {
				cr = CredentialFetcher.TryFetchCredential();
			} catch (CredentialNotFoundException) {
				RegularSDKHelper.ShowCredentialDialog ();
				return;
			}

			Dictionary<string, object> dict = new Dictionary<string, object>();
			dict.Add("name", product.name);
			dict.Add("amount", product.amount);
			s_productDataCache = product;
			RegularSDKHelper.ShowPurchaseDialog (MiniJSON.Json.Serialize (dict), PurchaseInvoker);
		}

		/// <summary>
		/// Runs as a coroutine. With no catalogue it starts a fetch and polls HasProducts under its
		/// own 30-second limit; at 60 frames per second that is about 1800 frames before the info
		/// dialog appears.
		/// </summary>
		public static IEnumerator PrePurchaseCoroutine(string sku){
			if (HasProducts ()) {
				OpenPurchaseDialog (FindProductBySku (sku));
			} else {

				float TIMEOUT = 30f;
				float timer = 0f;
				bool timeOut = false;
				RegularSDKHelper.ShowLoadingDialog ("Please wait", "Getting product data...");
				GetProductData ();
				while (!HasProducts ()) {
					if (timer > TIMEOUT) {
						break;
					}
					timer += Time.deltaTime;
					yield return null;
				}
				RegularSDKHelper.DismissLoadingDialog ();
				if (HasProducts ()) {
					OpenPurchaseDialog (FindProductBySku (sku));
				} else {
					RegularSDKHelper.ShowInfoDialog("Unable to get product data please try again.");
				}
			}
		}

		/// <summary>
		/// Depends on OpenPurchaseDialog having set s_productDataCache first.
		/// </summary>
		private static void PurchaseInvoker(string str1) {
			Purchase(s_productDataCache.sku, str1);
		}

		/// <summary>
		/// The first argument is the SKU and the second is the dialog's callback string. Before
		/// posting, it logs in to GCM when a registration ID exists; otherwise it registers again,
		/// and the registered callback then starts the login.
		/// </summary>
		private static void Purchase(string str1, string str2)
		{
			if (string.IsNullOrEmpty(str1))
			{
				throw new ArgumentException("SKU must not be null or empty!");
			}
			CredentialFetcher.Credential cr;
			try {
				cr = CredentialFetcher.TryFetchCredential();
			} catch (CredentialNotFoundException) {
				RegularSDKHelper.ShowCredentialDialog ();
				return;
			}

			if (Instance.registrationId != null && !Instance.gcmDone) LoginGCM(Instance.registrationId);
			else{
				string[] senderIds = { "YOUR_GCM_SENDER_ID" };
				GCM.Register(senderIds);
				Debug.Log("valrolix.cs GCM.Register before purchase");
			}

			Instance.StartCoroutine(Instance.PurchaseCoroutine(str1, str2, cr.user_id, cr.mobile_number, cr.token));
		}
	
		/// <summary>
		/// The arguments are, in order: SKU, dialog string, user ID, mobile number and access
		/// token, taken from the credential in Purchase.
		/// </summary>
		private IEnumerator PurchaseCoroutine(string str1, string str2, int int1, string str3, string str4)
		{
			PostPurchase postPurchase = new PostPurchase(int1, str1, str2, str3);
			float timer = 0f;
			int retryCount = 0;
			bool timeOut = false;

			timer = 0f;

			RegularSDKHelper.ShowLoadingDialog("Purchase", "Processing purchase...");
			yield return new WaitForSeconds(5);
			// The request is built only after the 5-second wait, while the loading dialog stays on
			// screen. A message that came before it belongs to an earlier purchase.
			Instance.hasMsg = false;
			WWW request = PurchaseOperation.WWWBuilder(_config.publisherId, postPurchase, str4);

			while (!request.isDone)
			{
				if (timer > TIMEOUT)
				{
					timeOut = true;
					request.Dispose ();
					break;
				}
				timer += Time.deltaTime;
				yield return null;
			}
			
			PurchaseResult result = new PurchaseResult();
			ReceiveMessageResult msgResult = new ReceiveMessageResult();
			Debug.Log ("Timeout is " + timeOut);
			// A timed-out request was disposed above, so its text can no longer be read.
			if (!timeOut) Debug.Log("valrolix.cs Request Text: " + request.text + "; Request Error: " + request.error);
			if (timeOut)
			{
				result = ResultParser.TimeoutResult<PurchaseResult, OrderId>();
			}
			else
			{
				result = ResultParser.ParseResult<PurchaseResult, OrderId>(request);
			}
			//If the backend status code is not 200, call OnPurchaseFinished with the status code and description
			timer = 0f;
			timeOut = false;
			// After a 200 reply the coroutine waits up to another TIMEOUT seconds for the push
			// message. The longest total is 5 + 60 + 60 seconds.
			if ((int)result.httpStatus.statusCode == 200) {
				while (!Instance.hasMsg)
				{
					if (timer > TIMEOUT)
					{
						timeOut = true;
						break;
					}
					if (Instance.hasMsg){
						Instance.hasMsg = true;
					}
					timer += Time.deltaTime;
					yield return null;
				}

				msgResult = new ReceiveMessageResult();
				
				if(timeOut)
				{
					result = ResultParser.TimeoutResult<PurchaseResult,OrderId>();
				}
				else
				{
					// Clearing the flag makes the next purchase wait for a new message rather than
					// reuse this one.
					Instance.hasMsg = false;
					msgResult = ResultParser.ParseResult<ReceiveMessageResult, GCMResponse>(Instance.gcm);
				}
				if (OnPurchaseFinished != null)
				{
					OnPurchaseFinished(result, result.httpStatus, msgResult.response);
					Instance.gcm = null;
				}
			} else {
				Dictionary<string, object> failed = new Dictionary<string, object>();
				// The status value -1 tells PurchaseFinished to show the HTTP status description
				// instead of a push message.
				failed.Add ("status", -1); //indicates failed
				msgResult = ResultParser.ParseResult<ReceiveMessageResult, GCMResponse>(failed);
				OnPurchaseFinished(result, result.httpStatus, msgResult.response);
			}
			Instance.gcm = null;
		}

		/// <summary>
		/// Closes the loading dialog opened in PurchaseCoroutine, then shows a modal with one OK
		/// button whose action is null. No push message or status -1 shows the HTTP description;
		/// any other status shows the push message's title and message.
		/// </summary>
		private static void PurchaseFinished(PurchaseResult pResult, HttpStatus status, GCMResponse gcmMsg)
		{
			Debug.Log("valrolix.cs start of PurchaseFinished");
			RegularSDKHelper.DismissLoadingDialog();
			GenericModalContent gmc = new GenericModalContent();
			gmc.positiveButton = new GenericModalButtonContent();
			gmc.positiveButton.label = "Ok!";
			gmc.positiveButton.action = null;
			gmc.negativeButton = null;
			gmc.title = "Purchase";
			Debug.Log("valrolix.cs status description: " + status.statusDescription + "; " + status.statusCode);
			if (gcmMsg == null || gcmMsg.status == -1) {
				gmc.message = status.statusDescription;
			} else {
				gmc.title = gcmMsg.title;
				gmc.message = gcmMsg.message;
			}
			RegularSDKHelper.ShowModalDialog(gmc);
			gcmMsg = null;
			Debug.Log("valrolix.cs end of PurchaseFinished");
		}

		public static void GetPurchases()
		{
			if(!IsInitialized())
			{
				throw new NotInitializedException();
			}
			
			CredentialFetcher.Credential cr;
			try {
				cr = CredentialFetcher.TryFetchCredential();
			} catch (CredentialNotFoundException) {
				RegularSDKHelper.ShowCredentialDialog ();
				return;
			}
			
			Instance.StartCoroutine(Instance.GetPurchasesCoroutine(cr.user_id, cr.token));
		}

		private IEnumerator GetPurchasesCoroutine(int userId, string accessToken)
		{
			WWW request = PurchasesOperation.WWWBuilder(_config.publisherId, _config.productId, userId, accessToken);
			float timer = 0f;
			bool timeOut = false;
			int retryCount = 0;
			
			while (retryCount < MAX_RETRY)
			{
				timeOut = false;
				timer = 0f;
				
				request = PurchasesOperation.WWWBuilder(_config.publisherId, _config.productId, userId, accessToken);
				while (!request.isDone)
				{
					if (timer > TIMEOUT)
					{
						timeOut = true;
						break;
					}
					
					timer += Time.deltaTime;
					yield return null;
				}
				if(timeOut)
				{
					request.Dispose();
					++retryCount;
				}
				else
				{
					break;
				}
			}
			
			PurchasesResult result = new PurchasesResult();
			if (retryCount >= MAX_RETRY)
			{
				result = ResultParser.TimeoutResultForList<PurchasesResult, PurchaseInfo>();
			}
			else
			{
				result = ResultParser.ParseListResult<PurchasesResult, PurchaseInfo>(request);
			}
			
			if (OnGetPurchasesFinished != null)
			{
				OnGetPurchasesFinished(result, result.httpStatus);
			}

		}



		/// <summary>
		/// Unlike the other calls, it returns silently when no credential is stored, since it also
		/// runs from the GCM callbacks.
		/// </summary>
		public static void LoginGCM(string registrationId)
		{
			if(!IsInitialized())
			{
				throw new NotInitializedException();
			}
			
			CredentialFetcher.Credential cr;
			try {
				cr = CredentialFetcher.TryFetchCredential();
			} catch (CredentialNotFoundException) {
				return;
			}
			
			Instance.StartCoroutine(Instance.LoginGCMCoroutine(registrationId, cr.token));
		}
		
		private IEnumerator LoginGCMCoroutine(string registrationId, string accessToken)
		{
			
			float timer = 0f;
			int retryCount = 0;
			bool timeOut = false;
			
			timer = 0f;
			
			// Reads the device's Settings.Secure "android_id" through JNI via the current Unity
			// activity, to send it alongside the registration ID.
			AndroidJavaClass up = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
			AndroidJavaObject currentActivity = up.GetStatic<AndroidJavaObject> ("currentActivity");
			AndroidJavaObject contentResolver = currentActivity.Call<AndroidJavaObject> ("getContentResolver");
			AndroidJavaClass secure = new AndroidJavaClass ("android.provider.Settings$Secure");
			string androidId = secure.CallStatic<string> ("getString", contentResolver, "android_id");
			PostLoginGCM loginGCM = new PostLoginGCM (registrationId, androidId);
			WWW request = LoginGCMOperation.WWWBuilder(loginGCM, accessToken);
			Debug.Log("valrolix.cs starting LoginGCM");
			while (!request.isDone)
			{
				if (timer > TIMEOUT)
				{
					timeOut = true;
					++retryCount;
					break;
				}
				
				timer += Time.deltaTime;
				yield return null;
			}
			
			LoginGCMResult result = new LoginGCMResult();
			if (retryCount >= MAX_RETRY)
			{
				result = ResultParser.TimeoutResult<LoginGCMResult, GCMInfo>();
			}
			else
			{
				result = ResultParser.ParseResult<LoginGCMResult, GCMInfo>(request);
				// Only a 200 reply marks the login done. The result reaches no delegate, so a
				// failure shows only as gcmDone staying false.
				if (result.httpStatus.statusCode == HttpStatusCode.OK) {
					Instance.gcmDone = true;
					Debug.Log("valrolix.cs Instance.gcmDone true");

				}
			}
			Debug.Log("valrolix.cs end LoginGCM routine");
		}

		public static void GetUserData()
		{
			if(!IsInitialized())
			{
				throw new NotInitializedException();
			}
			
			CredentialFetcher.Credential cr;
			try {
				cr = CredentialFetcher.TryFetchCredential();
			} catch (CredentialNotFoundException) {
				RegularSDKHelper.ShowCredentialDialog ();
				return;
			}
			
			Instance.StartCoroutine(Instance.GetUserDataCoroutine(cr.user_id, cr.token));
		}
		
		/// <summary>
		/// Follows the same timeout loop as GetPurchasesCoroutine, but returns a single UserData
		/// instead of a list.
		/// </summary>
		private IEnumerator GetUserDataCoroutine(int userId, string accessToken)
		{
			WWW request = UserDataOperation.WWWBuilder(_config.publisherId, userId, accessToken);
			float timer = 0f;
			bool timeOut = false;
			int retryCount = 0;
			
			while (retryCount < MAX_RETRY)
			{
				timeOut = false; 
				timer = 0f;
				
				request = UserDataOperation.WWWBuilder(_config.publisherId, userId, accessToken);
				while (!request.isDone)
				{
					if (timer > TIMEOUT)
					{
						timeOut = true;
						break;
					}
					
					timer += Time.deltaTime;
					yield return null;
				}
				if(timeOut)
				{
					request.Dispose();
					++retryCount;
				}
				else
				{
					break;
				}

			}

			UserDataResult result = new UserDataResult();
			if (retryCount >= MAX_RETRY)
			{
				result = ResultParser.TimeoutResult<UserDataResult, UserData>();
			}
			else
			{
				result = ResultParser.ParseResult<UserDataResult, UserData>(request);
			}
			
			if (OnUserDataFinished != null)
			{
				OnUserDataFinished(result, result.httpStatus);
			}
		}
	}
}
