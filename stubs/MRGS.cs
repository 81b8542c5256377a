// Stand-in for the MRGS SDK (an analytics, user and payment service): the service starts and
// stops, keeps the users registered with it, authorizes a registered one and records the payment
// info it is sent. All state lives in memory and can be read; MRGService.Reset clears it for tests.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MRGS
{
    public interface IMRGSServerDataDelegate
    {
        void loadServerDataDidFinished(string jsonString);
    }

    public class MRGService
    {
        private static MRGService instance = new MRGService();

        public static MRGService getInstance()
        {
            return instance;
        }

        /// <summary>
        /// Drops the service, its users and its payments.
        /// </summary>
        public static void Reset()
        {
            instance = new MRGService();
            MRGSUsers.Reset();
            MRGSBank.Reset();
        }

        public bool IsInitialized { get; private set; }
        public bool IsStarted { get; private set; }
        public string AppId { get; private set; }
        public string Secret { get; private set; }
        public IMRGSServerDataDelegate ServerDataDelegate { get; private set; }

        /// <summary>
        /// Initialising also starts the session.
        /// </summary>
        public void init(IMRGSServerDataDelegate serverDataDelegate, string appId, string secret)
        {
            if (IsInitialized)
            {
                Debug.LogWarning("MRGService.init : already initialised");
                return;
            }
            ServerDataDelegate = serverDataDelegate;
            AppId = appId;
            Secret = secret;
            IsInitialized = true;
            IsStarted = true;
            Debug.Log("MRGService.init : app " + appId);
        }

        public void onStart()
        {
            if (CheckInit("onStart"))
            {
                IsStarted = true;
            }
        }

        public void onStop()
        {
            if (CheckInit("onStop"))
            {
                IsStarted = false;
            }
        }

        internal static bool CheckInit(string call)
        {
            if (!instance.IsInitialized)
            {
                Debug.LogError("MRGS." + call + " : service is not initialised");
            }
            return instance.IsInitialized;
        }
    }

    public class MRGSUsers
    {
        private static MRGSUsers instance = new MRGSUsers();

        private readonly List<MRGSUser> users = new List<MRGSUser>();

        public class MRGSUser
        {
            public MRGSUser(string userId)
            {
                UserId = userId;
            }

            public string UserId { get; private set; }
        }

        public static MRGSUsers getInstance()
        {
            return instance;
        }

        internal static void Reset()
        {
            instance = new MRGSUsers();
        }

        public string AuthorizedUserId { get; private set; }

        /// <summary>
        /// A copy, so callers may register while walking it.
        /// </summary>
        public List<MRGSUser> getAllUsers()
        {
            return new List<MRGSUser>(users);
        }

        /// <summary>
        /// Returns the registered user's id. An id that is already registered is not added twice.
        /// </summary>
        public string registerUserWithId(string userId)
        {
            if (!MRGService.CheckInit("registerUserWithId"))
            {
                return null;
            }
            if (string.IsNullOrEmpty(userId))
            {
                throw new ArgumentException("MRGSUsers.registerUserWithId : empty user id");
            }
            if (!users.Exists(u => u.UserId == userId))
            {
                users.Add(new MRGSUser(userId));
            }
            return userId;
        }

        public bool authorizeUserWithId(string userId)
        {
            if (!MRGService.CheckInit("authorizeUserWithId") || !users.Exists(u => u.UserId == userId))
            {
                return false;
            }
            AuthorizedUserId = userId;
            return true;
        }
    }

    public class MRGSBank
    {
        private static MRGSBank instance = new MRGSBank();

        private readonly List<KeyValuePair<string, string>> payments = new List<KeyValuePair<string, string>>();

        public static MRGSBank getInstance()
        {
            return instance;
        }

        internal static void Reset()
        {
            instance = new MRGSBank();
        }

        /// <summary>
        /// Every payment sent: product JSON as the key, transaction JSON as the value.
        /// </summary>
        public IReadOnlyList<KeyValuePair<string, string>> Payments
        {
            get { return payments; }
        }

        public void sendPaymentInfo(string jsonProduct, string jsonTransaction)
        {
            if (MRGService.CheckInit("sendPaymentInfo"))
            {
                payments.Add(new KeyValuePair<string, string>(jsonProduct, jsonTransaction));
            }
        }
    }
}
