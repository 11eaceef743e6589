// Stand-in for Xamarin.CommunityToolkit (Helpers): XCT.Init.
namespace Xamarin.CommunityToolkit.Helpers
{
    public static class XCT
    {
        /// <summary>
        /// The real call only keeps the toolkit's assembly from being trimmed away; nothing here
        /// needs starting.
        /// </summary>
        public static void Init()
        {
        }
    }
}
