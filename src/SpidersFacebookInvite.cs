/*
 * Shows localised invite text on a child label at start, and sends a Facebook friend-invite
 * request when the button handler runs.
 */
using UnityEngine;

public class SpidersFacebookInvite : MonoBehaviour
{

    public void Start()
    {

        gameObject.GetComponentInChildren<UILabel>().text = LocalisationManager.Instance.GetLocalisation(LocalisationEnum.InviteFriends);

    }

    public void FriendInviteButton()
    {

        // The five nulls leave recipients, filters, exclusions, recipient limit and data unset;
        // the result goes to VelreLorFacebook.InviteCallback.
        Facebook.Unity.FB.AppRequest("Check out this cool spider pet game, Real VelreLor!", null, null, null, null, null, "Invite Friends", VelreLorFacebook.InviteCallback);

    }

}
