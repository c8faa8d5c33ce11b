// Stand-in for UnityEngine's Social API (Social, SocialPlatforms.ILocalUser): a desktop player has no social platform,
// so authentication and achievement reports answer false, on the frame loop.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public static class Social
	{
		private static readonly ILocalUser s_localUser = new NoLocalUser();

		public static ILocalUser localUser
		{
			get { return s_localUser; }
		}

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			if (callback != null)
				UnityHost.Post(() => callback(false));
		}

		private sealed class NoLocalUser : ILocalUser
		{
			public void Authenticate(Action<bool> callback)
			{
				if (callback != null)
					UnityHost.Post(() => callback(false));
			}
		}
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		void Authenticate(Action<bool> callback);
	}
}
