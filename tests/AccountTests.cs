/*
 * Drives the account screens through Phone against the in-process service: log in, registration
 * and each rule of its form, password recovery by mail, and completing the profile. Every test
 * builds its own Phone, so a fresh device folder and service are used and users exist only once
 * that test registers them. Screen text is matched with Shows, and stored settings are read back
 * from defaults with Saved.
 */
using System.Linq;
using Xunit;

namespace CarWeiboClient.Tests
{
	public class AccountTests
	{
		[Fact]
		public void LogInSavesTheUserSendsTheTokenAndOpensTheTabs ()
		{
			using (var phone = Phone.SignedIn ()) {
				phone.Shows ("MainScreenViewController", "tab 找朋友");
				Assert.Equal ("1", phone.Saved ("isLogin"));
				Assert.Equal ("alice", phone.Saved ("userName"));
				// The token the app saved at launch must be the one the service now holds for the
				// logged-in uid, so logging in has to pass the push token on.
				Assert.Equal (phone.Saved ("PushDeviceToken"), phone.Service.Token (phone.Saved ("uid")));
			}
		}

		[Fact]
		public void LogInRefusesEmptyFieldsAndAWrongPassword ()
		{
			using (var phone = Phone.With ("alice")) {
				phone.Do ("tap 登录");
				phone.Shows ("请输入用户名");
				// Each alert is dismissed with alert 0 before the next field is filled, and the
				// fields are checked in order, user name first.
				phone.Do ("alert 0", "type txtUserName alice", "tap 登录");
				phone.Shows ("请输入密码");
				// wrong99 differs from secret1, the password Register gives alice, so the service
				// refuses and the app stays on the log in screen.
				phone.Do ("alert 0", "type txtPwd wrong99", "tap 登录");
				phone.Shows ("用户名或密码错误", "LoginViewController");
			}
		}

		[Fact]
		public void RegisterSavesTheUserAndOpensTheProfileForm ()
		{
			using (var phone = new Phone ()) {
				phone.Start ();
				phone.Do ("tap 注册", "type 邮箱地址 bob@car.cn", "type 用户名 bob", "type 密码 secret1", "type 确认密码 secret1", "tap next_nav");
				phone.Shows ("注册成功!", "CompleateProfileViewController");
				Assert.Equal ("bob", phone.Saved ("userName"));
				// The fresh service has no other users, and the test expects the first one to get
				// uid 1.
				Assert.Equal ("1", phone.Saved ("uid"));
			}
		}

		[Fact]
		public void RegisterChecksEachRuleOfTheFormAndATakenName ()
		{
			using (var phone = Phone.With ("bob")) {
				phone.Do ("tap 注册");
				// Each pair is an edit and the alert it must produce. Edits accumulate, so every
				// row satisfies the rule before it and trips the next one, and the last row hits
				// the name bob, which With already registered.
				var steps = new [] {
					new [] { "tap next_nav", "请输入常用邮箱" },
					new [] { "type 邮箱地址 not-mail", "请输入正确的邮箱地址" },
					new [] { "type 邮箱地址 carl@car.cn", "用户名不能为空" },
					new [] { "type 用户名 bob", "密码不能为空" },
					new [] { "type 密码 abc", "密码不能少于6位" },
					new [] { "type 密码 secret1", "请再次输入密码" },
					new [] { "type 确认密码 secret2", "两次输入的密码不一致" },
					new [] { "type 确认密码 secret1", "用户名已被使用" },
				};
				foreach (var step in steps) {
					phone.Do (step [0], "tap next_nav");
					phone.Shows (step [1], "NewRegViewController");
					phone.Do ("alert 0");
				}
			}
		}

		[Fact]
		public void RecoverAPasswordMailsANewOneOrRefusesAnUnknownAddress ()
		{
			using (var phone = Phone.With ("alice")) {
				phone.Do ("tap 忘记密码?", "type 邮箱地址 nobody@car.cn", "tap 下一步");
				phone.Shows ("该邮箱尚未注册");
				phone.Do ("alert 0", "type 邮箱地址 alice@car.cn", "tap 下一步");
				phone.Shows ("新密码已发送到您的邮箱");
				// The new password is not checked, only that the service wrote a mail line for
				// that address to ServiceOut.
				Assert.Contains ("MAIL to alice@car.cn", phone.ServiceOut.ToString ());
			}
		}

		[Fact]
		public void CompletingTheProfileStoresGenderAndSeriesThenGoesBackToLogIn ()
		{
			using (var phone = new Phone ()) {
				phone.Start ();
				phone.Do ("tap 注册", "type 邮箱地址 bea@car.cn", "type 用户名 bea", "type 密码 secret1", "type 确认密码 secret1", "tap next_nav", "alert 0");
				// Segment 1 of the gender control is expected to be stored as gender 0, as the
				// assertion below checks after logging in.
				phone.Do ("seg 女 1", "type 车型 宝来", "tap 完成");
				phone.Shows ("保存成功", "LoginViewController");
				phone.Do ("alert 0");
				phone.LogIn ("bea");
				Assert.Equal ("0", phone.Saved ("gender"));
				Assert.Equal ("宝来", phone.Saved ("series"));
			}
		}
	}
}
