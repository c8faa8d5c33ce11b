using System;
using UnityEngine;
using SELSALIO.Common;

// Frame animation: the sprites m_prefix + 1 .. m_prefix + m_count, all of them in m_duration seconds
public class LGVSpriteAnim : LGVObject
{
	public string   m_prefix;
	public float    m_duration;
	public int      m_count;
	public bool     m_playing = true;

	protected int       m_repeat = 0;     // runs to play, 0 = without end
	protected float     m_time = 0;
	protected UISprite  m_sprite;

	// called when the last run is finished
	public Action<LGVSpriteAnim> onFinish;

	public int Repeat
	{
		set { m_repeat = value; }
	}

	public bool isPlaying
	{
		get { return m_playing; }
	}

	public void open(string prefix, float duration, int count)
	{
		m_prefix = prefix;
		m_duration = duration;
		m_count = count;
	}

	public void Play()
	{
		m_time = 0;
		m_playing = true;
	}

	public void Stop()
	{
		m_playing = false;
	}

	public override void onUpdate()
	{
		if (!m_playing || m_count <= 0 || m_duration <= 0) return;
		if (m_sprite == null) m_sprite = find<UISprite>();
		if (m_sprite == null) return;

		m_time += Time.deltaTime;
		if (m_repeat > 0 && m_time >= m_duration * m_repeat)
		{
			m_playing = false;
			m_sprite.spriteName = m_prefix + m_count;
			if (onFinish != null) onFinish(this);
			return;
		}
		m_sprite.spriteName = m_prefix + ((int)(m_time / m_duration * m_count) % m_count + 1);
	}
}
