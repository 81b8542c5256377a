/*
 * MRGSManager keeps one copy of itself, made by Init with Object.Instantiate. InitMRGS starts
 * MRGService with a data delegate and game keys, then registers and authorizes the Game Center
 * user: at once if an id is stored, otherwise when GameCenterSDK reports a connect. While enabled,
 * the copy forwards application active and inactive events to MRGService as onStart and onStop.
 * SendPaymentInfo fills product and transaction objects, turns them into JSON with Newtonsoft and
 * passes both strings to MRGSBank. ServerDataDelegate drops any server data it receives.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using MRGS;
using Newtonsoft.Json;
using TORVATIA;
using TORVATIA.SDK;
using TORVATIA.UI;


public class MRGSManager:BaseSDKManager
{
	
	// PRIVATE MEMBERS
	private ServerDataDelegate serverDataDelegate=new ServerDataDelegate();

	/// <summary>
	/// Null until the first Init call, so Instance returns null before then.
	/// </summary>
	private static MRGSManager instanceCache = null;


	/// <summary>
	/// Private, so no code outside the class can write new MRGSManager(); the working copy comes
	/// from Init.
	/// </summary>
	private MRGSManager()
	{
	}

	public static MRGSManager Instance { get { return instanceCache; } }

	/// <summary>
	/// InitWasSuccess is set only as the last step of InitMRGS, so an exception earlier in it
	/// leaves this false.
	/// </summary>
	public static bool WasInit
	{
		get
		{
			if (Instance != null && Instance.InitWasSuccess)
				return true;

			return false;
		}
	}

	/// <summary>
	/// A second call does nothing, even with a different manager. Instance is set before InitMRGS
	/// runs, so the setup runs on the copy and not on the object passed in.
	/// </summary>
	public static void Init(MRGSManager manager)
	{
		if (instanceCache == null)
		{

			instanceCache = UnityEngine.Object.Instantiate(manager);

			Instance.InitMRGS();
		}

	}


	public void InitMRGS()
	{
		if (SplashDevMenu.isLogDebugInfo)			
			Debug.Log("MRGSManager.InitMRGS");

		Debug.Log("MRGSManager Game.Instance events");

		
		// The service is started before any user is registered, since registerUser relies on
		// MRGSUsers.
		MRGService.getInstance().init(serverDataDelegate, "YOUR_MRGS_GAME_ID", "YOUR_MRGS_SECRET_KEY");
		
		string gameUserId=CoreDataSync.service_GCUserID;
		// If no Game Center user id exists yet, registration waits for the connect event; the
		// handler is never removed, so each later successful connect registers the id when no
		// stored user has it, and authorizes it.
		if (!gameUserId.Equals(String.Empty))
			registerUser(gameUserId);
		else
			TORVATIA.SDK.GameCenterSDK.ConnectWasSuccess += connectWasSuccess;


		// Keeps the copy through scene loads, so the static Instance stays valid and the
		// active-event handler stays attached.
		DontDestroyOnLoad(this.gameObject);
		InitWasSuccess = true;
		
	}

    private void connectWasSuccess()
    {
		string gameUserId = CoreDataSync.service_GCUserID;
		registerUser(gameUserId);
    }

    /// <summary>
    /// Paired with OnDisable so that each enable adds exactly one handler and no handler outlives a
    /// disabled object.
    /// </summary>
    private void OnEnable()
	{
		GlobalTimeCounter.OnApplicationActive += onApplicationActive;
	}

	private void OnDisable()
	{
		GlobalTimeCounter.OnApplicationActive -= onApplicationActive;
	}


	/// <summary>
	/// Only the value 1 counts as active; any other value, such as 0, calls onStop.
	/// </summary>
	private void onApplicationActive(int isActive)
	{
		if (isActive == 1)
			MRGService.getInstance().onStart();
		else
			MRGService.getInstance().onStop();


	}



	private void registerUser(string gameUserId)
	{
		List<MRGSUsers.MRGSUser> users = MRGSUsers.getInstance().getAllUsers();
		// Registration runs once, and only when no stored user has this id, so a first start
		// with no stored users registers the player.
		if (!users.Exists(user => user.UserId.Equals(gameUserId)))
		{
			try
			{
				string result = MRGSUsers.getInstance().registerUserWithId(gameUserId);
				Debug.Log("MRGSManager register user: [" + gameUserId + "] [" + result + "]");
			}
			catch (Exception e)
			{
				Debug.LogError("MRGS failed authorize user with id: " + gameUserId + (" ex: " + e.Message));
			}

		}

		// Authorization runs whether registration was skipped, succeeded or threw; a false result
		// is only logged.
		bool authSuccess = MRGSUsers.getInstance().authorizeUserWithId(gameUserId);
		if (!authSuccess)
			Debug.LogWarning("MRGS failed authorize user with id: " + gameUserId);

	}


	/// <summary>
	/// The receipt fills both requestData and transactionReceipt, and quantity is always 1.
	/// transactionDate is the number of seconds since the Unix epoch as a double, so a time one day
	/// after the epoch gives 86400.
	/// </summary>
	public void SendPaymentInfo(string productID, string transactionID, string receipt, string localizedTitle, string localizedDescription, double localizedPrice, string isoCurrencyCode)
	{
		IOSSKProduct sKProduct = new IOSSKProduct();
		sKProduct.localizedDescription = localizedDescription;
		sKProduct.price = localizedPrice;
		sKProduct.localizedTitle = localizedTitle;
		sKProduct.priceLocale = isoCurrencyCode;
		sKProduct.productIdentifier = productID;

		IOSSKTransactionPayment sKTransactionPayment = new IOSSKTransactionPayment();
		sKTransactionPayment.productIdentifier = productID;
		sKTransactionPayment.requestData = receipt;
		sKTransactionPayment.quantity = 1;
		sKTransactionPayment.applicationUsername = string.Empty;

		IOSSKTransaction sKPaymentTransaction = new IOSSKTransaction();
		sKPaymentTransaction.payment = sKTransactionPayment;
		sKPaymentTransaction.transactionIdentifier = transactionID;
		sKPaymentTransaction.transactionDate = (System.DateTime.UtcNow - new System.DateTime(1970, 1, 1)).TotalSeconds;
		sKPaymentTransaction.transactionReceipt = receipt;

		// By default Newtonsoft uses the public field names as JSON keys, so renaming a field
		// changes the JSON sent.
		string jsonIOSSKProduct = JsonConvert.SerializeObject(sKProduct);
		string jsonIOSSKPaymentTransaction = JsonConvert.SerializeObject(sKPaymentTransaction);


		SendPaymentInfo(jsonIOSSKProduct, jsonIOSSKPaymentTransaction);
	}




	/// <summary>
	/// Passes both strings on unchanged, so callers that already hold JSON can skip building the
	/// objects.
	/// </summary>
	public void SendPaymentInfo(string jsonSKProduct, string jsonSKPaymentTransaction)
	{
		MRGSBank.getInstance().sendPaymentInfo(jsonSKProduct, jsonSKPaymentTransaction);
	}
}


/// <summary>
/// The callback body is empty, so data loaded from the server is ignored.
/// </summary>
public class ServerDataDelegate : IMRGSServerDataDelegate
{
	public void loadServerDataDidFinished(string jsonString)
	{
	}
}


/// <summary>
/// These classes only carry data for serialization; each public field becomes one JSON key.
/// </summary>
[Serializable]
public class IOSSKProduct
{	public string localizedDescription;
	public double price;
	public string localizedTitle;
	public string priceLocale;
	public string productIdentifier;

}

[Serializable]
public class IOSSKTransaction
{	public IOSSKTransactionPayment payment;
	public string transactionIdentifier;
	public double transactionDate;
	public string transactionReceipt;
}

[Serializable]
public class IOSSKTransactionPayment
{	public string productIdentifier;
	public string requestData;
	public int quantity;
	public string applicationUsername;
}
