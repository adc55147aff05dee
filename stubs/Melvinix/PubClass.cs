/*
 * Stand-in for the suite's desktop session class melvinix.PubClass. There is no sign-in here, so
 * no login is held and the module falls back to the account name.
 */
namespace melvinix
{
    public static class PubClass
    {
        /// <summary>The login signed in to the suite's desktop; none without the suite.</summary>
        public static string PUserName { get; set; }
    }
}
