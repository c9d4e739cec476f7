/*
 * Covers the 找朋友 tab: nickname search with paging, nearby people, users of the same series,
 * visitors, suggested follows, the own profile, messages and the badge labels. Most tests register
 * users with With or Register, log in as one, and switch users with Become, which clears isLogin
 * in defaults and relaunches. Lists are checked by quoted names in the screen dump, and rows are
 * tapped by the number Item finds.
 */
using System.Linq;
using MonoTouch.UIKit;
using Xunit;

namespace CarWeiboClient.Tests
{
	public class FriendTests
	{
		[Fact]
		public void SearchByNicknamePagesAndOpensTheProfileAndTheConversation ()
		{
			using (var phone = new Phone ()) {
				phone.Start ();
				// Eleven users, bob1 to bob11, plus alice make a bob search longer than one page:
				// the first page must show bob10, lack bob11, and offer 查看更多.
				foreach (var n in Enumerable.Range (1, 11))
					phone.Register ("bob" + n);
				phone.Register ("alice");
				phone.LogIn ("alice");
				phone.Do ("tap 找朋友", "type search bob");
				phone.Shows ("\"bob10\"", "查看更多");
				Assert.DoesNotContain ("\"bob11\"", phone.Screen);
				phone.Do ("tap 查看更多");
				phone.Shows ("\"bob11\"");
				Assert.DoesNotContain ("查看更多", phone.Screen);
				// Item gives the number of the row holding the name, and tapping that row opens
				// the profile.
				phone.Do ("tap " + phone.Item ("\"bob11\""));
				phone.Shows ("UserViewController", "bar: bob11", "label \"bob11\"");
				phone.Do ("tap back_nav");
				// With 1, Item counts one item past bob2's row, and the test expects that item to
				// open the conversation.
				phone.Do ("tap " + phone.Item ("\"bob2\"", 1));
				phone.Shows ("MessageContentController", "bar: bob2");
			}
		}

		[Fact]
		public void MailToOneselfIsRefused ()
		{
			using (var phone = Phone.SignedIn ()) {
				// alice searches for herself, so 私信 targets her own uid and must be refused
				// without leaving FriendController.
				phone.Do ("tap 找朋友", "type search alice", "tap 私信");
				phone.Shows ("您不能自言自语!", "FriendController");
			}
		}

		[Fact]
		public void NearbyPeopleWithAPositionAreListedNearestFirst ()
		{
			using (var phone = Phone.With ("alice", "bob", "carl")) {
				phone.LogIn ("carl");
				phone.Do ("tap 找朋友", "tap 附近的人");
				phone.Shows ("定位服务尚未开启!");
				// Dismissing the location alert must not leave the working indicator on the
				// screen.
				Assert.DoesNotContain ("(working...)", phone.Do ("alert 0"));
				phone.Write ("location.txt", "31.0,121.0");
				phone.Do ("tap 找朋友", "tap 附近的人");
				phone.Shows ("ArroundViewController", "bar: 附近的人");
				// Each user visits 附近的人 once with a position so the service holds it. carl is at
				// 31.0,121.0, bob at 39.91,116.41, and alice at 39.90,116.40. From alice, bob
				// differs by 0.01 in each coordinate and carl by 8.9 and 4.6, so bob must be
				// listed first.
				phone.Become ("bob");
				phone.Write ("location.txt", "39.91,116.41");
				phone.Do ("tap 找朋友", "tap 附近的人");
				phone.Become ("alice");
				phone.Write ("location.txt", "39.90,116.40");
				phone.Do ("tap 找朋友", "tap 附近的人");
				phone.Shows ("\"bob\"", "\"carl\"");
				Assert.True (phone.Screen.IndexOf ("\"bob\"") < phone.Screen.IndexOf ("\"carl\""), phone.Screen);
			}
		}

		[Fact]
		public void SameCarListsTheUsersOfTheSameSeries ()
		{
			using (var phone = new Phone ()) {
				phone.Start ();
				phone.Register ("alice", "速腾");
				phone.Register ("bob", "速腾");
				phone.Register ("carl", "宝来");
				phone.LogIn ("alice");
				phone.Do ("tap 找朋友", "tap 同车型的人");
				// The bar shows alice's own series, which only bob shares, while carl drives 宝来.
				phone.Shows ("bar: 速腾", "\"bob\"");
				Assert.DoesNotContain ("\"carl\"", phone.Screen);
			}
		}

		[Fact]
		public void WhoViewedMeListsTheVisitorWithTheTimeOfTheVisit ()
		{
			using (var phone = Phone.With ("alice", "bob")) {
				phone.LogIn ("alice");
				phone.Do ("tap 找朋友", "type search bob");
				// alice opens bob's profile by tapping the row with his name label, and this is
				// the visit bob must then see.
				phone.Do ("tap " + phone.Item ("label \"bob\""));
				phone.Become ("bob");
				phone.Do ("tap 找朋友", "tap 谁看过我");
				// The visit time is expected as month-day followed by a space, so the check uses
				// today's MM-dd.
				phone.Shows ("bar: 谁看过我", "\"alice\"", "\"" + System.DateTime.Now.ToString ("MM-dd") + " ");
			}
		}

		[Fact]
		public void MayInterestCountsIndirectFollowsAndKeepsFollowedUsersAsFollowed ()
		{
			using (var phone = Phone.With ("alice", "bob", "carl")) {
				phone.LogIn ("bob");
				phone.Do ("tap 找朋友", "tap 可能感兴趣的人");
				// bob follows carl by tapping the item just after carl's row, which the test
				// treats as the follow button.
				phone.Do ("tap " + phone.Item ("/ carl", 1));
				phone.Become ("alice");
				phone.Do ("tap 找朋友", "tap 可能感兴趣的人");
				// alice follows bob, so that item must read 已关注. After the list reloads, carl is
				// suggested through bob as one indirect follow, and bob must still show as
				// followed.
				phone.Do ("tap " + phone.Item ("/ bob", 1));
				Assert.Equal (phone.Item ("/ bob", 1), phone.Item ("已关注"));
				phone.Do ("tap back_nav", "tap 可能感兴趣的人");
				phone.Shows ("carl / 1个间接关注人");
				Assert.Equal (phone.Item ("/ bob", 1), phone.Item ("已关注"));
			}
		}

		[Fact]
		public void MyProfileShowsTheUsersFieldsInTheProfileLayout ()
		{
			using (var phone = Phone.SignedIn ()) {
				phone.Do ("tap 找朋友");
				// The row with / alice is the logged-in user's own entry. It must open her profile
				// with the 速腾 series that Register set and a gender label of male.
				phone.Do ("tap " + phone.Item ("/ alice"));
				phone.Shows ("UserViewController", "label \"alice\"", "label \"male\"", "label \"速腾\"", "image picture of");
			}
		}

		[Fact]
		public void MessagesShowTheConversationAndASentMessage ()
		{
			using (var phone = Phone.With ("alice", "bob")) {
				phone.LogIn ("alice");
				phone.Do ("tap 找朋友", "type search bob", "tap 私信", "type 私信 你好", "tap 发送");
				// The sender sees their own message under 我, while bob, on the other side, sees it
				// under alice's name.
				phone.Shows ("我 ", ": 你好");
				phone.Become ("bob");
				phone.Do ("tap 找朋友", "type search alice", "tap 私信");
				phone.Shows ("bar: alice", "alice ", ": 你好");
			}
		}

		[Fact]
		public void BadgeNumbersShowTheCountsAndNoneForZero ()
		{
			using (var phone = Phone.SignedIn ()) {
				User alice = new User { uid = phone.Saved ("uid"), username = "alice", face = phone.Saved ("face") };
				// FriendController is built directly from alice's saved uid and face, outside the
				// touch shell. SetBadgeValue turns its two counts into labels on the view, and a
				// zero count must add no label.
				FriendController friends = new FriendController (ref alice);
				friends.SetBadgeValue ("3", "0");
				var labels = friends.View.Subviews.OfType<UILabel> ().Select (l => l.Text).ToList ();
				Assert.Contains ("3", labels);
				Assert.DoesNotContain ("0", labels);
			}
		}
	}
}
