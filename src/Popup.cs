/*
 * Makes any active popup block the game UI through Messenger events, whether it is opened by
 * OpenPopup or activated in another way.
 */
using UnityEngine;

public class Popup : MonoBehaviour
{
    void OnEnable()
    {
        Messenger.Broadcast(Constants.Events.UIBlocked, MessengerMode.DONT_REQUIRE_LISTENER);
    }

    void OnDisable()
    {
        Messenger.Broadcast(Constants.Events.UIUnblocked, MessengerMode.DONT_REQUIRE_LISTENER);
    }

    public void OpenPopup()
    {
        gameObject.SetActive(true);
    }

    public void ClosePopup()
    {
        gameObject.SetActive(false);
    }
}
