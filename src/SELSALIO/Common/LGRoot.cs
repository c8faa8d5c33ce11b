/*
 * Hosts LGApplication in Unity: the clock is fed before creation and on every frame, pause and
 * resume reach sleep and wake, and quit or destroy tear it down.
 */
using UnityEngine;

namespace SELSALIO.Common
{
	public class LGRoot : MonoBehaviour
	{
		void Awake()
		{
			LGApplication.update(LGCommon.now());
			LGApplication.create(this);
		}

		void Update()
		{
			LGApplication.update(LGCommon.now());
		}

		void OnApplicationPause(bool pause)
		{
			if (LGApplication.app() == null)
			{
				return;
			}

			if (pause)
			{
				LGApplication.app().sleep();
			}
			else
			{
				LGApplication.app().wake();
			}
		}

		void OnApplicationQuit()
		{
			LGApplication.destroy(this);
		}

		void OnDestroy()
		{
			LGApplication.destroy(this);
		}
	}
}
