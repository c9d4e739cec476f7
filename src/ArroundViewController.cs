namespace CarWeiboClient
{
	/// <summary>
	/// 附近的人: the users that api gives, listed as UserPresentViewController lists visitors, with
	/// the time each position was given.
	/// </summary>
	public class ArroundViewController : UserPresentViewController
	{
		public ArroundViewController (string api, User self) : base (api, self, 1)
		{
		}
	}
}
