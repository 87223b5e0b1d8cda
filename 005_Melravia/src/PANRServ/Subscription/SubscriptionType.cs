/*
 * Lists the four subscription types the server distinguishes.
 */
namespace PANRServ.Subscription
{
    public enum SubscriptionType
    {
        ACTIVITY,
        CONNECTED,
        ALERT,
        OPEN_STATUS
    }
}
