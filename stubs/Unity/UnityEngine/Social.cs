// Stand-in for UnityEngine's Social API (Social, SocialPlatforms.ISocialPlatform and ILocalUser): a desktop player has no social platform,
// so authentication and achievement reports answer false, on the frame loop.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public static class Social
	{
		private static readonly ILocalUser s_localUser = new NoLocalUser();
		private static readonly ISocialPlatform s_active = new NoPlatform();

		public static ISocialPlatform Active
		{
			get { return s_active; }
		}

		public static ILocalUser localUser
		{
			get { return s_localUser; }
		}

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			if (callback != null)
				UnityHost.Post(() => callback(false));
		}

		private sealed class NoPlatform : ISocialPlatform
		{
			public ILocalUser localUser
			{
				get { return s_localUser; }
			}
		}

		private sealed class NoLocalUser : ILocalUser
		{
			public bool authenticated
			{
				get { return false; }
			}

			public void Authenticate(Action<bool> callback)
			{
				// This always answers false, where Unity's default local platform authenticates
				// the user and calls back true at once.
				if (callback != null)
					UnityHost.Post(() => callback(false));
			}
		}
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
	}

	public interface ILocalUser
	{
		bool authenticated { get; }

		void Authenticate(Action<bool> callback);
	}
}
