using System;

using UnityEngine;
using UnityEngine.SocialPlatforms;

using EvneDor.GamingNetworks.Core;

namespace EvneDor.GamingNetworks.GamingNetworkManager
{
    public class GamingNetworkManager
    {
        public static void Connect(IUserProfile lUserProfile, Action<SelnoRelError> lCallback, string lNetworkImageUrl = null, BasicSelnoRelter lSelnoRelter = null)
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
                throw new UnityException("[GamingNetworkManager] Do not attempt a GamingNetworkManager.Connect on unsupported platform " + Application.platform);
            }

            if (lSelnoRelter == null)
            {
                lSelnoRelter = SelnoRelterManager.Instance.GetSelnoRelter();
            }
            
            ConnectGameNetworkAccount lReq = new ConnectGameNetworkAccount();
            lReq.Network = lNetwork;
            lReq.NetworkUserIdentifier = lSocialID;
            lReq.NetworkImageUrl = lNetworkImageUrl;
            lReq.DisplayName = lSocialName;

            lSelnoRelter.Send(lReq, new BasicSelnoRelter.Options() { networkErrorAsSelnoRelError = true });

            lReq.selnorelRequestCompleteCallback = (lReq2) =>
            {
                SelnoRelError lError = lReq2.selnorelError;
                ConnectGameNetworkAccountResponse lRes = lReq2.selnorelResponse as ConnectGameNetworkAccountResponse;

                if (lError != null)
                {
                    lCallback(lError);
                    return;
                }

                if (lRes != null)
                {
                    // Switch to the existing user account if necessary
                    string lIdentifier = lRes.ExistingIdentifier;

                    Action lFailToSwitch = () =>
                    {
                        lCallback(null);
                    };

                    AnonymousIdentifierManager.OnSocialNetworkLogin(lIdentifier, lFailToSwitch);
                    return;
                }
                else
                {
                    string lMessage = "Unrecognised response type received for ConnectGameNetworkAccount request.";
                    
                    Debug.LogError(lMessage);
                        
                    lCallback(new SelnoRelError { message = lMessage });
                }
            };
        }
    }
}
