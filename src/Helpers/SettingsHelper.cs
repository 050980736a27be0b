/*
 * Holds a single Secret string, and the empty constructor allows an instance to be created with no
 * arguments.
 */
namespace CustomerSubscriptionDashBoard.Helpers
{
    public class SettingsHelper
    {
        public string Secret { get; set; }
       public SettingsHelper() { }
    }
}
