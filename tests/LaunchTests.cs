/*
 * Checks what launching does: the intro appears only on the first launch, a logged-in user goes
 * straight to the tabs, and push notifications raise a badge that the next launch clears.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace CarWeiboClient.Tests
{
	public class LaunchTests
	{
		[Fact]
		public void FirstLaunchShowsTheIntroOnceThenLogInThenTheSavedUsersTabs ()
		{
			using (var phone = new Phone ()) {
				phone.Launch ();
				phone.Shows ("FirstUsingViewController", "01.png", "05.png");
				phone.Do ("touch 10 10");
				phone.Shows ("let's start!");
				phone.Do ("alert 0", "tap 05_nav");
				phone.Shows ("LoginViewController");
				phone.Launch ();
				phone.Shows ("LoginViewController");
				phone.Register ("alice");
				phone.LogIn ("alice");
				phone.Launch ();
				phone.Shows ("MainScreenViewController", "tab 找朋友");
			}
		}

		[Fact]
		public void PushTokenIsSavedAndNotificationsRaiseTheBadgeUntilTheNextLaunch ()
		{
			using (var phone = new Phone ()) {
				phone.Launch ();
				// The token is already saved at the first launch, before anyone logs in.
				Assert.Matches (new Regex ("^[0-9A-F]{64}$"), phone.Saved ("PushDeviceToken"));
				phone.Do ("notify");
				phone.Do ("notify");
				phone.Shows ("badge: 2");
				phone.Launch ();
				Assert.DoesNotContain ("badge", phone.Screen);
			}
		}
	}
}
