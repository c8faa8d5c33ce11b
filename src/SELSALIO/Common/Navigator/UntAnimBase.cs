using System;
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Common.Navigator;

namespace PCSG
{
	// transition of a navigator scene; the navigator calls UntUpdate each frame until it returns true
	public class UntAnimBase : MonoBehaviour
	{
		public float length;
		public Action<int> onAnimFin;

		protected float m_time;
		protected LGNavigatorScene m_scene;

		public void UntStart()
		{
			m_time = 0;
			m_scene = GetComponent<LGNavigatorScene>();
			onAnimStart();
		}

		public bool UntUpdate(float deltaTime)
		{
			float tt = Mathf.Min(deltaTime, length - m_time);
			m_time += tt;
			bool end = m_time >= length;
			onAnimUpdate(end ? 1 : tt / length);
			return end;
		}

		protected virtual void onAnimStart() {}

		// tt: part of the whole animation done since the last update (1 at the end)
		protected virtual void onAnimUpdate(float tt)
		{
			if (m_scene != null && m_scene.m_body != null)
			{
				m_scene.changePosition(tt);
			}
		}
	}

	public class NoAnim : UntAnimBase
	{
		protected override void onAnimUpdate(float tt) {}
	}

	public class FromRightToCenter : UntAnimBase
	{
		protected override void onAnimStart()
		{
			m_scene.initPosition = LGApplication.app().width();
			m_scene.transToX = 0;
		}
	}

	public class FromCenterToRight : UntAnimBase
	{
		protected override void onAnimStart()
		{
			m_scene.initPosition = 0;
			m_scene.transToX = LGApplication.app().width();
		}
	}
}
