/*
 * Exercises the main screen entries after alice signs in: editing groups, viewing and saving the
 * avatar, a missing picture, the web page and the about screen. Results are read from the screen
 * dump and from files in the device folder, such as the saved photo.
 */
using System.IO;
using Xunit;

namespace CarWeiboClient.Tests
{
	public class MainTests
	{

		[Fact]
		public void GroupsAreAddedAndDeletedOnTheServiceAndTheMainScreenRedraws ()
		{
			using (var phone = Phone.SignedIn ()) {
				phone.Do ("tap 编辑分组");
				phone.Shows ("EditGroupViewController", "(请输入组名)", "(edit: insert)");
				// Two inserts add two 未命名 rows and one delete removes one. After the next insert
				// there must be exactly two named fields, which shows that the inserts and the
				// delete all reach the list.
				phone.Do ("edit " + phone.Item ("(edit: insert)"));
				phone.Do ("edit " + phone.Item ("(edit: insert)"));
				phone.Shows ("\"未命名\"");
				phone.Do ("edit " + phone.Item ("(edit: delete)"));
				phone.Do ("edit " + phone.Item ("(edit: insert)"));
				Assert.Equal (2, phone.Screen.Split ("field \"未命名\"").Length - 1);
				phone.Do ("edit " + phone.Item ("(edit: delete)"), "tap 完成");
				phone.Shows ("MainScreenViewController", "row 未命名");
				// After a relaunch the group list must hold the one remaining group, placed before
				// the 编辑分组 row.
				phone.Launch ();
				phone.Shows ("-- 我的分组\n  [1] row 未命名\n  [2] row 编辑分组");
			}
		}

		[Fact]
		public void PictureIsLoadedSavedToThePhotosAndZoomedByADoubleTap ()
		{
			using (var phone = Phone.SignedIn ()) {
				phone.Do ("tap 查看头像");
				phone.Shows ("DoubleZoom", "bar: 查看原图", "image picture of");
				phone.Do ("tap 保存");
				phone.Shows ("保存成功");
				Assert.Single (Directory.GetFiles (Path.Combine (phone.Home, "photos")));
				// twice scrollView is a double tap: the first one zooms to 2x and the second one
				// removes the zoom.
				phone.Do ("alert 0", "twice scrollView");
				phone.Shows ("zoomed 2x");
				phone.Do ("twice scrollView");
				Assert.DoesNotContain ("zoomed", phone.Screen);
				phone.Do ("tap 返回");
				phone.Shows ("MainScreenViewController");
			}
		}

		[Fact]
		public void AMissingPictureIsReportedAndLeavesNothingToSaveOrBreak ()
		{
			using (var phone = Phone.SignedIn ()) {
				var face = phone.Saved ("face");
				// Points the saved face at 9.jpg instead of 1.jpg, a picture the service is
				// expected not to have, then relaunches so the app reads the changed defaults.
				phone.Write ("defaults", File.ReadAllText (Path.Combine (phone.Home, "defaults")).Replace (face, face.Replace ("/1.jpg", "/9.jpg")));
				phone.Launch ();
				phone.Do ("tap 查看头像");
				phone.Shows ("网络不稳定或图片不存在。", "DoubleZoom");
				phone.Do ("alert 0", "tap 保存");
				// Saving with no picture must not even create the photos folder.
				Assert.False (Directory.Exists (Path.Combine (phone.Home, "photos")));
				phone.Do ("tap 返回", "tap 找朋友");
				phone.Shows ("FriendController", "row alice");
			}
		}

		[Fact]
		public void MyPageIsLoadedAndBackDismissesIt ()
		{
			using (var phone = Phone.SignedIn ()) {
				phone.Do ("tap 我的主页");
				phone.Shows ("WebViewController", "web page " + phone.Saved ("domain") + " (loaded, ");
				Assert.DoesNotContain ("working", phone.Screen);
				Assert.DoesNotContain ("network activity", phone.Screen);
				phone.Do ("tap back_nav");
				phone.Shows ("MainScreenViewController");
			}
		}

		[Fact]
		public void AboutOpensAndBackPops ()
		{
			using (var phone = Phone.SignedIn ()) {
				phone.Do ("tap 关于");
				phone.Shows ("AboutViewController", "bar: 关于");
				phone.Do ("tap back_nav");
				phone.Shows ("MainScreenViewController");
			}
		}
	}
}
