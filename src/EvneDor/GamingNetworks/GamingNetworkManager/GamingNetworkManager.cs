/*
 * Links the device's signed-in social profile to the player's backend account by sending a
 * ConnectGameNetworkAccount request. The network name comes from the running platform, and any
 * platform other than Android or iPhone throws before anything is sent. The completion handler
 * sends an error to the caller, or passes the returned ExistingIdentifier to
 * AnonymousIdentifierManager. On that path the caller hears back only through the action handed
 * over there.
 */
using System;

using UnityEngine;
using UnityEngine.SocialPlatforms;

using EvneDor.GamingNetworks.Core;

namespace EvneDor.GamingNetworks.GamingNetworkManager
{
    public class GamingNetworkManager
    {
        /// <summary>
        /// lCallback receives a FuzzNetError on failure, or null when the account switch step gives
        /// up.
        /// </summary>
        public static void Connect(IUserProfile lUserProfile, Action<FuzzNetError> lCallback, string lNetworkImageUrl = null, BasicFuzzNetter lFuzzNetter = null)
        {
            string lSocialID = lUserProfile.id;
            string lSocialName = lUserProfile.userName;

            string lNetwork = null;
            
            if (Application.platform == RuntimePlatform.Android)
            {
                lNetwork = "GooglePlayGames";
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                lNetwork = "GameCenter";
            }
            else
            {
                // This also covers running inside the Unity editor, because Application.platform
                // then reports an editor value.
                throw new UnityException("[GamingNetworkManager] Do not attempt a GamingNetworkManager.Connect on unsupported platform " + Application.platform);
            }

            if (lFuzzNetter == null)
            {
                // When no sender is supplied, the default one from FuzzNetterManager is used.
                lFuzzNetter = FuzzNetterManager.Instance.GetFuzzNetter();
            }
            
            ConnectGameNetworkAccount lReq = new ConnectGameNetworkAccount();
            lReq.Network = lNetwork;
            lReq.NetworkUserIdentifier = lSocialID;
            lReq.NetworkImageUrl = lNetworkImageUrl;
            lReq.DisplayName = lSocialName;

            lFuzzNetter.Send(lReq, new BasicFuzzNetter.Options() { networkErrorAsFuzzNetError = true });

            lReq.fuzznetRequestCompleteCallback = (lReq2) =>
            {
                FuzzNetError lError = lReq2.fuzznetError;
                ConnectGameNetworkAccountResponse lRes = lReq2.fuzznetResponse as ConnectGameNetworkAccountResponse;

                // An error takes priority, so the response is not examined.
                if (lError != null)
                {
                    lCallback(lError);
                    return;
                }

                if (lRes != null)
                {
                    // Switch to the existing user account if necessary
                    string lIdentifier = lRes.ExistingIdentifier;

                    // A null error tells the caller the connection is finished without any switch
                    // of account.
                    Action lFailToSwitch = () =>
                    {
                        lCallback(null);
                    };

                    AnonymousIdentifierManager.OnSocialNetworkLogin(lIdentifier, lFailToSwitch);
                    return;
                }
                else
                {
                    // This is reached when there is no error but the response is missing or of
                    // another type.
                    string lMessage = "Unrecognised response type received for ConnectGameNetworkAccount request.";
                    
                    Debug.LogError(lMessage);
                        
                    lCallback(new FuzzNetError { message = lMessage });
                }
            };
        }
    }
}
