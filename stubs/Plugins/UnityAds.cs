// Stand-in for Unity Ads and the GameCenter namespace csStart imports (it uses nothing from it):
// no ad is ever ready and showing does nothing.
namespace UnityEngine.Advertisements
{
	public static class Advertisement
	{
		public static void Initialize(string appId, bool testMode) { }
		public static bool isReady() { return false; }
		public static void Show() { }
	}
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
	public class GameCenterPlatform { }
}
