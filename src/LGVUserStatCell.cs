/*
 * A row of one user's game statistics: a game icon plus win, draw, loss and rate labels. Two
 * factories add the prefab under a parent; the second also points its UIDragScrollView at a scroll
 * view, so drags on the cell move the list. setStat stores the model and writes only to widgets
 * already found, and Start looks them up and replays a stored stat.
 */
using System;

using UnityEngine;
using SELSALIO.Models;
using SELSALIO.Common;

public class LGVUserStatCell : LGVObject {
	
	protected LGMUserStat m_stat;
	
	protected UISprite m_game;
	protected UILabel m_win;
	protected UILabel m_draw;
	protected UILabel m_lose;
	protected UILabel m_rate;
	
	public LGVUserStatCell(){}
	
	public static LGVUserStatCell cell(UIWidget parent) 
    {
		UnityEngine.Object obj = Resources.Load(LGApplication.getPathToPrefab("LGVUserStatCell"));
        GameObject g = NGUITools.AddChild(parent.gameObject, obj as GameObject);
        LGVUserStatCell   w = g.GetComponent<LGVUserStatCell>();
        return w;
    }
	
	public static LGVUserStatCell cell(UIWidget parent, UIScrollView scroll) 
    {
		UnityEngine.Object obj = Resources.Load(LGApplication.getPathToPrefab("LGVUserStatCell"));
        GameObject g = NGUITools.AddChild(parent.gameObject, obj as GameObject);
        LGVUserStatCell   w = g.GetComponent<LGVUserStatCell>();
		g.GetComponent<UIDragScrollView>().scrollView = scroll;
        return w;
    }
	
	public void setStat(LGMUserStat stat){
		m_stat = stat;
		
		if(m_stat!=null){
			if( m_game != null ){
				// Fixed table from game id to icon sprite; for example, an id of 104 gives
				// stat_icon_1. An id not listed gets an empty sprite name.
				if(m_stat.m_gameId == 80) m_game.spriteName = "stat_icon_18";
				else if(m_stat.m_gameId == 104) m_game.spriteName = "stat_icon_1";
				else if(m_stat.m_gameId == 103) m_game.spriteName = "stat_icon_2";
				else if(m_stat.m_gameId == 1) m_game.spriteName = "stat_icon_11";
				else if(m_stat.m_gameId == 3) m_game.spriteName = "stat_icon_7";
				else if(m_stat.m_gameId == 19) m_game.spriteName = "stat_icon_16";
				else if(m_stat.m_gameId == 22) m_game.spriteName = "stat_icon_17";
				else if(m_stat.m_gameId == 98) m_game.spriteName = "stat_icon_3";
				else if(m_stat.m_gameId == 97) m_game.spriteName = "stat_icon_6";
				else if(m_stat.m_gameId == 99) m_game.spriteName = "stat_icon_4";
				else if(m_stat.m_gameId == 107) m_game.spriteName = "stat_icon_10";
				else if(m_stat.m_gameId == 100) m_game.spriteName = "stat_icon_5";
				else if(m_stat.m_gameId == 16) m_game.spriteName = "stat_icon_12";
				else if(m_stat.m_gameId == 7) m_game.spriteName = "stat_icon_21";
				else if(m_stat.m_gameId == 6) m_game.spriteName = "stat_icon_22";
				else if(m_stat.m_gameId == 67) m_game.spriteName = "stat_icon_20";
				else if(m_stat.m_gameId == 5) m_game.spriteName = "stat_icon_8";
				else if(m_stat.m_gameId == 4) m_game.spriteName = "stat_icon_9";
				else if(m_stat.m_gameId == 8) m_game.spriteName = "stat_icon_13";
				else if(m_stat.m_gameId == 9) m_game.spriteName = "stat_icon_19";
				else if(m_stat.m_gameId == 13) m_game.spriteName = "stat_icon_14";
				else if(m_stat.m_gameId == 39) m_game.spriteName = "stat_icon_15";
				else m_game.spriteName = string.Empty;
			}
			
			if(m_win){
				m_win.text = m_stat.m_win.ToString();
			}
			if(m_draw){
				m_draw.text = m_stat.m_draw.ToString();
			}
			if(m_lose){
				m_lose.text = m_stat.m_lose.ToString();
			}
			if(m_rate){
				m_rate.text = m_stat.m_rate.ToString();
			}
		}else{
			// A null stat blanks the icon and shows a dash in every label.
			if(m_game){
				m_game.spriteName = string.Empty;
			}
			if(m_win){
				m_win.text = "-";
			}
			if(m_draw){
				m_draw.text = "-";
			}
			if(m_lose){
				m_lose.text = "-";
			}
			if(m_rate){
				m_rate.text = "-";
			}
		}
	}
	
	// Use this for initialization
	void Start () {
		// Widgets stay null until this runs, so an earlier setStat call only stores the model,
		// which is applied below.
		m_game = find<UISprite>("GameSprite");
		m_win = find<UILabel>("WinLabel");
		m_draw = find<UILabel>("DrawLabel");
		m_lose = find<UILabel>("LossLabel");
		m_rate = find<UILabel>("RateLabel");
		
		if(m_stat!=null){
			setStat(m_stat);
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
