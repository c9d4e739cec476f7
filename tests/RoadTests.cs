/*
 * Tests road reports, both as text with a position and as a photo, by checking the status the
 * in-process service received. The position comes from location.txt. Pictures are copies of
 * face.jpg placed in the device folder where the camera or the photo library reads them.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace CarWeiboClient.Tests
{
	public class RoadTests
	{

		/// <summary>
		/// Copies face.jpg from the test output into the device folder under the given path,
		/// creating its folder first. It returns the bytes so the upload can be compared with them.
		/// </summary>
		static byte [] Picture (Phone phone, string file)
		{
			Directory.CreateDirectory (Path.GetDirectoryName (Path.Combine (phone.Home, file)));
			var bytes = File.ReadAllBytes (Path.Combine (AppContext.BaseDirectory, "face.jpg"));
			File.WriteAllBytes (Path.Combine (phone.Home, file), bytes);
			return bytes;
		}

		[Fact]
		public void ReportSendsTheChosenStateWithThePosition ()
		{
			using (var phone = Phone.SignedIn ()) {
				phone.Write ("location.txt", "39.9,116.4");
				phone.Do ("tap 报告路况");
				phone.Shows ("RoadStateViewController", "<多车缓行>", "<不清楚方向>");
				// Segment 1, row 1 of the first picker column and row 2 of the second together
				// give the state, reason and direction text asserted below.
				phone.Do ("seg segState 1", "pick pickerDeriction 0 1", "pick pickerDeriction 1 2", "tap send_nav");
				phone.Shows ("报告成功", "MainScreenViewController");
				var status = phone.Service.Statuses.Single ();
				Assert.Equal ("#实时路况#我在[road],由于交通事故原因，东-->西  非常拥堵！", status.Content);
				Assert.Equal ("39.9", status.Lat);
				Assert.Equal ("116.4", status.Long);
			}
		}

		[Fact]
		public void ReportWithLocationOffOrTheServiceDownIsRefused ()
		{
			using (var phone = Phone.SignedIn ()) {
				phone.Do ("tap 报告路况", "seg segState 2", "tap send_nav");
				phone.Shows ("定位服务尚未开启!", "RoadStateViewController");
				Assert.Empty (phone.Service.Statuses);
				phone.Write ("location.txt", "39.9,116.4");
				// The service is stopped after the position is set, so this send fails on the
				// network rather than on location.
				phone.Service.Stop ();
				phone.Do ("alert 0", "tap send_nav");
				phone.Shows ("发布失败", "RoadStateViewController");
				Assert.DoesNotContain ("(working...)", phone.Do ("alert 0"));
			}
		}

		[Fact]
		public void PhotoReportUploadsTheTextAndTheCameraOrLibraryPicture ()
		{
			using (var phone = Phone.SignedIn ()) {
				phone.Write ("location.txt", "39.9,116.4");
				var jpeg = Picture (phone, "camera/road.jpg");
				// Segment 2 with no picker choice gives 畅通 and 不清楚方向 in the text asserted below.
				phone.Do ("tap 报告路况", "seg segState 2", "tap btnCamera");
				phone.Shows ("camera", "PC_nav_a.png");
				phone.Do ("tap PC_nav_a");
				phone.Shows ("RoadSendViewController", "image road.jpg");
				phone.Do ("tap PF_nav_a");
				phone.Shows ("发布成功", "MainScreenViewController");
				var status = phone.Service.Statuses.Single ();
				Assert.Equal ("#实时路况#我在[road],不清楚方向  畅通！", status.Content);
				Assert.Equal (jpeg, status.Picture);
				Picture (phone, "photos/library.jpg");
				// The second report takes its picture from the library through btn_pic and choose,
				// and must upload the same bytes.
				phone.Do ("alert 0", "tap 报告路况", "tap btnCamera", "tap PC_nav_a", "tap btn_pic");
				phone.Shows ("photos", "library.jpg");
				phone.Do ("choose library.jpg", "tap PF_nav_a");
				phone.Shows ("发布成功");
				Assert.Equal (jpeg, phone.Service.Statuses [1].Picture);
			}
		}

		[Fact]
		public void PhotoReportWithoutAPictureIsRefused ()
		{
			using (var phone = Phone.SignedIn ()) {
				phone.Write ("location.txt", "39.9,116.4");
				phone.Do ("tap 报告路况", "tap btnCamera", "tap PF_nav_a");
				// Without a picture the send is refused, and nothing reaches the service.
				phone.Shows ("请拍摄照片", "RoadSendViewController");
				Assert.Empty (phone.Service.Statuses);
			}
		}
	}
}
