/*
 * Maps each SubscriptionType value to a fixed topic name string.
 */
using System;

namespace PANRServ.Subscription
{
    public static class SubscriptionTopic
    {
        private static string ActivityTopic => "access-points-activity";
        private static string AlertTopic => "access-points-alert";
        private static string ConnectedTopic => "access-points-connected";
        private static string OpenStatusTopic => "access-points-status";

        /// <summary>
        /// The four handled cases map one-to-one onto the four private topic names.
        /// </summary>
        public static string GetSubscriptionTopic(SubscriptionType subscriptionType)
        {
            switch (subscriptionType)
            {
                case SubscriptionType.ACTIVITY:
                    return ActivityTopic;
                case SubscriptionType.CONNECTED:
                    return ConnectedTopic;
                case SubscriptionType.ALERT:
                    return AlertTopic;
                case SubscriptionType.OPEN_STATUS:
                    return OpenStatusTopic;
                default:
                    // Any other value, such as an integer cast to SubscriptionType, throws instead
                    // of falling back to a default topic.
                    throw new ArgumentOutOfRangeException(nameof(subscriptionType), subscriptionType, null);
            }
        }
    }
}
