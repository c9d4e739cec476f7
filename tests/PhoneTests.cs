/*
 * Covers binding a mobile number with an SMS code, unbinding it, and matching the address book.
 * Codes are taken from the service's output by LastCode. Contacts reach the app through
 * contacts.txt in the device folder, one entry per line with the number last.
 */
using Xunit;

namespace CarWeiboClient.Tests
{
	public class PhoneTests
	{
		[Fact]
		public void BindingSendsACodeChecksItAndSavesTheMobileThenUnbindAsksFirst ()
		{
			using (var phone = Phone.SignedIn ()) {
				phone.Do ("tap 手机通讯录匹配", "tap 开始查找", "type txtNumber 13800000001", "tap btn_next");
				phone.Shows ("VarifyNumberView", "验证码已发送至13800000001");
				Assert.Contains ("SMS to 13800000001", phone.ServiceOut.ToString ());
				// LastCode takes the six digits at the end of the service output, which is the
				// code just sent.
				phone.Do ("type txtCode " + phone.LastCode (), "tap btn_next");
				phone.Shows ("手机通讯录匹配成功", "VarifySuccessController", "你的手机号为：13800000001");
				Assert.Equal ("13800000001", phone.Saved ("mobile"));
				phone.Launch ();
				phone.Do ("tap 手机通讯录匹配", "tap btnComplerte");
				phone.Shows ("VarifyLoginViewController", "停用手机通讯录匹配", "(1) 否");
				// alert 1 is 否, so the mobile must stay saved. Only alert 0 on the second try
				// unbinds it, leaving mobile as an empty string.
				phone.Do ("alert 1");
				Assert.Equal ("13800000001", phone.Saved ("mobile"));
				phone.Do ("tap btnComplerte", "alert 0");
				phone.Shows ("已停用手机通讯录匹配。", "MainScreenViewController");
				Assert.Equal ("", phone.Saved ("mobile"));
			}
		}

		[Fact]
		public void BindingRefusesABadNumberAnEmptyCodeAndAWrongCode ()
		{
			using (var phone = Phone.SignedIn ()) {
				phone.Do ("tap 手机通讯录匹配", "tap 开始查找", "type txtNumber 12345", "tap btn_next");
				phone.Shows ("手机号码格式不正确", "SendUserPhoneNumber");
				// The second btn_next tap happens on the code screen, with the code left empty.
				phone.Do ("alert 0", "type txtNumber 13800000001", "tap btn_next", "tap btn_next");
				phone.Shows ("请输入验证码.");
				// 1234567 has seven digits, so it cannot equal the six-digit code sent.
				phone.Do ("alert 0", "type txtCode 1234567", "tap btn_next");
				phone.Shows ("验证码错误", "VarifyNumberView");
				Assert.Empty (phone.Saved ("mobile"));
			}
		}

		[Fact]
		public void MatchingUploadsTheAddressBookAndListsTheUsersFoundOrSkipsToTheTabs ()
		{
			using (var phone = Phone.With ("alice", "bob")) {
				phone.LogIn ("bob");
				phone.Bind ("13800000002");
				phone.Become ("alice");
				phone.Bind ("13800000001");
				// The second contact's number, (138) 0000-0002, is bob's 13800000002 written with
				// brackets, a space and a dash. Matching must drop these, and it finds only that
				// one user.
				phone.Write ("contacts.txt", "Zhang;;San;139 1111 2222\nWang;;Fang;(138) 0000-0002\n");
				phone.Do ("tap 查找通讯录好友", "tap btnSearch");
				phone.Shows ("PhoneUsersViewController", "通讯录中有1位车主", "bob  13800000002");
				phone.Do ("tap back", "tap skip_nav");
				phone.Shows ("MainScreenViewController", "tab 找朋友");
				phone.Do ("tap 找朋友", "tap 通讯录");
				// From the tab, the match is listed under the contact's name from the file,
				// WangFang.
				phone.Shows ("PhoneUsersViewController", "bob  WangFang");
				// A +86 prefix must still match bob's number.
				phone.Write ("contacts.txt", "Wang;;Fang;+86 138 0000 0002\n");
				phone.Do ("tap back", "tap 通讯录");
				phone.Shows ("PhoneUsersViewController", "bob  WangFang");
			}
		}

		[Fact]
		public void AnEmptyAddressBookIsReported ()
		{
			using (var phone = Phone.SignedIn ()) {
				phone.Bind ("13800000001");
				phone.Do ("tap 查找通讯录好友", "tap btnSearch");
				phone.Shows ("您的通讯录为空!", "StartSearchNumbers");
				phone.Launch ();
				phone.Do ("tap 找朋友", "tap 通讯录");
				phone.Shows ("您的通讯录为空!", "FriendController");
			}
		}

		[Fact]
		public void AddressBookWithoutAMobileOpensTheBindingScreens ()
		{
			using (var phone = Phone.SignedIn ()) {
				// alice has no bound mobile, so the address book leads to the binding prompt, and
				// alert 1 accepts it.
				phone.Do ("tap 找朋友", "tap 通讯录", "tap btn_send");
				phone.Shows ("StartPersonNumber", "启用手机通讯录匹配");
				phone.Do ("alert 1");
				phone.Shows ("SendUserPhoneNumber", "bar: 验证手机号");
			}
		}
	}
}
