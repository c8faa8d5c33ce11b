/*
 * setUser subscribes to the user's events and fills the view at once from valid minimal data, or
 * asks the server and fills when onUserMinimal arrives. Filling waits for Start through
 * m_needFill, and init finds the children once, lazily, so any public method may be called first.
 */
using UnityEngine;
using SELSALIO;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Models;

// A user's cell: avatar (with a button), nick, flag, and the rate in m_gameId (the level without a game)
public class LGVUser : LGVObject
{
	// events type
	public delegate void OnUserTouchDelegate(LGMUser user);

	/// <summary>
	/// Above 0 the label shows the rate for this game, otherwise the level; the value is read only
	/// when fill runs.
	/// </summary>
	public int                  m_gameId = 0;

	protected LGMUser           m_user;
	protected LGVAvatar         m_avatar;
	protected LGVFlag           m_flag;
	protected UILabel           m_nick;
	protected UILabel           m_level;
	protected bool              m_init = false;
	protected bool              m_needFill = false;
	protected OnUserTouchDelegate m_onUserTouch;

	protected LGVUser() { }

	protected void init()
	{
		if (m_init) return;
		m_init = true;

		m_nick  = find<UILabel>("Nick");
		m_level = find<UILabel>("Level");

		UIWidget avatar = find<UIWidget>("Avatar");
		if (avatar) m_avatar = LGVAvatar.avatar(avatar);

		UIWidget flag = find<UIWidget>("Flag");
		if (flag) m_flag = LGVFlag.flag(flag);
	}

	// query: ask the server again even when the user's data is still valid
	public void setUser(LGMUser user, bool query)
	{
		init();
		// Drops every subscription this view holds, so events of a previous user no longer refill
		// it.
		eventUnsignAll();
		m_user = user;
		if (m_user == null)
		{
			reset();
			return;
		}

		eventSign(m_user.eventMinimal, onUserMinimal);
		eventSign(m_user.eventAvatarDownloaded, onAvatarDownload);

		// Even with valid data, query true asks the server; the reply comes through onUserMinimal.
		if (!query && m_user.isValid(LGMUser.dataMinimal))
		{
			fill();
		}
		else
		{
			m_user.queryMinimal();
		}
	}

	public void reset()
	{
		init();
		eventUnsignAll();
		m_user = null;
		m_needFill = false;

		if (m_nick)   m_nick.text = string.Empty;
		if (m_level)  m_level.text = string.Empty;
		if (m_flag)   m_flag.hide();
		if (m_avatar) m_avatar.setImage(null);
	}

	public void setAvatarButtonSprites(string normal, string hover, string pressed, string disabled)
	{
		init();
		if (m_avatar) m_avatar.setButtonSprites(normal, hover, pressed, disabled);
	}

	public void turnOnButton(bool on)
	{
		init();
		if (m_avatar) m_avatar.showButton(on);
	}

	public void setAvatarButtonDelegate(LGVAvatar.OnButtonTouchDelegate onTouch)
	{
		init();
		if (m_avatar) m_avatar.onAvatarButtonTouch = onTouch;
	}

	public void setAvatarButtonDelegateUser(OnUserTouchDelegate onTouch)
	{
		m_onUserTouch = onTouch;
		// The wrapper passes m_user as it is at touch time, which is null after reset.
		setAvatarButtonDelegate(onAvatarTouch);
	}

	private void onAvatarTouch()
	{
		if (m_onUserTouch != null) m_onUserTouch(m_user);
	}

	// the rate needs m_gameId, which is set after setUser: fill once started
	protected void fill()
	{
		if (!m_started)
		{
			// Before Start the fill is postponed; onStart runs it, by which time m_gameId can be
			// set.
			m_needFill = true;
			return;
		}
		m_needFill = false;

		// Every '#' is removed from the nick, so "ab#c" shows "abc".
		if (m_nick)  m_nick.text = m_user.m_nick.Replace("#", string.Empty);
		if (m_level) m_level.text = (m_gameId > 0 ? m_user.rate(m_gameId) : m_user.level()).ToString();
		if (m_flag)  m_flag.setFlag(m_user.m_countryGeo);

		if (m_avatar)
		{
			if (m_user.m_avatarImage != null)
			{
				m_avatar.setImage(m_user.m_avatarImage.image());
			}
			else
			{
				m_avatar.showIndicator();
				// With no image yet, the indicator shows until onAvatarDownload sets the picture.
				m_user.avatarDownload();
			}
		}
	}

	private void onUserMinimal(LGEvent e)
	{
		if (e.m_error > 0) return;

		fill();
	}

	private void onAvatarDownload(LGEvent e)
	{
		if (m_avatar) m_avatar.setImage(m_user.m_avatarImage.image());
	}

	public override void onStart()
	{
		base.onStart();
		init();
		if (m_needFill) fill();
	}

	void OnDestroy()
	{
		// Unsubscribing here keeps the manager from calling a destroyed view.
		eventUnsignAll();
	}
}
