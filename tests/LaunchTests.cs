using Xunit;

namespace CarWeiboClient.Tests
{
	public class LaunchTests
	{
		[Fact]
		public void FirstLaunchShowsIntroThenLogIn ()
		{
			using (var phone = new Phone ()) {
				Assert.Contains ("FirstUsingViewController", phone.Launch ());
				Assert.Contains ("let's start!", phone.Do ("touch 10 10"));
				phone.Do ("alert 0");
				Assert.Contains ("LoginViewController", phone.Do ("tap 05_nav"));
				Assert.Contains ("LoginViewController", phone.Launch ());
			}
		}
	}
}
