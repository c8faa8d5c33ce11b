/*
 * Holds a table's game options as string pairs in m_data and turns them into localized info rows
 * for the table's game type. The pairs come either from an LGData node's attributes through the
 * m_xml setter or from a "key=value:key=value" string through fromString, and both start by
 * clearing m_data. toDictionaryFromHandle picks the durak or nardid filter by m_table.m_handle.
 * Each filter mixes table fields (bet, place count, turn and game time) with option values.
 * expandCustomField and expandCustomField2 format a table's custom field for the same handles.
 */
using System;
using System.Collections.Generic;
using SELSALIO.Models;
using SELSALIO.Common;

namespace SELSALIO.Models
{
	public class LGMConvention : LGMObject
	{	
		public LGMTable m_table;
		
		private LGData _m_xml;
		private Dictionary<string,string> m_data;
		
		#region Lifecycle
				
		public LGMConvention() 
		{
			m_table = null;
			_m_xml = null;
			m_data = new Dictionary<string, string> ();
		}
		
		public LGMConvention(LGMTable table)
		{
			m_table = table;
			_m_xml = null;
			m_data = new Dictionary<string, string> ();
		}
		
		public LGMConvention(LGData convention)
		{
			m_table = null;
			m_data = new Dictionary<string, string> ();
			// m_data must exist before this assignment, because the m_xml setter clears and fills
			// it.
			m_xml = convention;
		}
		
		
		public void clean()
		{
			m_xml = null;	
			m_data.Clear();
		}
		#endregion
		
		public LGData m_xml {
			get { return _m_xml; }
			set {
				m_data.Clear();
				
				_m_xml = value;
				if(_m_xml == null)
					return;
				
				// Each attribute name becomes a key and its string value the value; a repeated
				// name makes Dictionary.Add throw.
				for(int i = 0; i < _m_xml.attrCount(); ++i) {
					m_data.Add(_m_xml.attr(i), _m_xml.attrStr(_m_xml.attr(i)));
				}
			}
		}
		
		/// <summary>
		/// For "custom=36:teamplay=1" this gives custom mapped to 36 and teamplay to 1. Items
		/// without '=' are skipped, text after a second '=' is dropped, and a repeated key makes
		/// Add throw.
		/// </summary>
		public void fromString(string convention)
		{
			m_data.Clear();
			string[] data = convention.Split (':');
			foreach (string item in data) {
				string[] vals = item.Split ('=');
				if(vals.Length < 2)
					continue;
				
				m_data.Add(vals [0], vals [1]);
			}
		}
		
		public Dictionary<string, string> toDictionaryFromHandle (string handle)
		{
			// Returns null without a table or with no parsed options; a handle with no matching
			// filter yields an empty dictionary.
			if (m_table == null)
				return null;
			
			if (m_data.Count == 0)
				return null;
			
			Dictionary<string,string> convention = new Dictionary<string, string> ();
			
			if (m_table.m_handle == "durak2_teams") {
				durakFilter(convention);
			} else if (m_table.m_handle == "durak2_teams_p")
			{
				durakFilter(convention);
			} else if (m_table.m_handle == "durak2_podkidnoy")
			{
				durakFilter(convention);
			} else if (m_table.m_handle == "durak2_perevodnoy")
			{
				durakFilter(convention);
			} else if (m_table.m_handle == "durak2_dozavala")
			{
				durakFilter(convention);
			}	
			else if (m_table.m_handle == "durak2_teams_offline") {
				durakFilter(convention);
			} else if (m_table.m_handle == "durak2_teams_p_offline")
			{
				durakFilter(convention);
			} else if (m_table.m_handle == "durak2_offline")
			{
				durakFilter(convention);
			} else if (m_table.m_handle == "durak2_perevodnoy_offline")
			{
				durakFilter(convention);
			} else if (m_table.m_handle == "durak2_dozavala_offline")
			{
				durakFilter(convention);
			}else if (m_table.m_handle == "nardid")
			{
				nardidFilter(convention);
			}
			
			return convention;
		}
		
		private void durakFilter(Dictionary<string, string> convention)
		{
			string bet = LGCommon.moneyFormatted(m_table.m_bet / 100);
			convention ["durak.durak_full_info_bet"] = bet;
			
			string players = m_table.m_places.Count.ToString();
			convention ["durak.durak_full_info_places"] = players;
			
			string turnTime = LGCommon.timeFormatted(m_table.m_turnTime);
			convention ["durak.durak_full_info_turn_time"] = turnTime;
			
			string gameTime = LGCommon.timeFormatted(m_table.m_gameTime);
			convention ["durak.durak_full_info_game_time"] = gameTime;
			
			string deck = m_data.ContainsKey ("custom") ? m_data ["custom"] : string.Empty;
			convention ["durak.durak_full_info_deck"] = deck;
			
			string team;
			// A missing teamplay stores "0" in m_data for later calls, but team stays null here,
			// so this call shows no.
			if (!m_data.TryGetValue ("teamplay", out team)) {
				m_data ["teamplay"] = "0";
			}
			if (team == "1") {
				convention ["durak.durak_full_info_team"] = localizable("durak.durak_info_yes");
			} else {
				convention ["durak.durak_full_info_team"] = localizable("durak.durak_info_no");
			}
			
			// Throw-in, first beat and no pass on the first turn are shown with fixed values,
			// whatever m_data holds.
			convention ["durak.durak_full_info_throwin"] = localizable("durak.durak_info_yes");
			
			string pass;
			// Only gametype "2" shows yes; a missing value is stored as "0", and this call shows
			// no.
			if (!m_data.TryGetValue ("gametype", out pass)) {
				m_data ["gametype"] = "0";
			}
			if (pass == "2") {
				convention ["durak.durak_full_info_pass"] = localizable("durak.durak_info_yes");
			} else {
				convention ["durak.durak_full_info_pass"] = localizable("durak.durak_info_no");
			}
			convention ["durak.durak_full_info_first_beat"] = localizable("durak.durak_full_info_first_beat_card");
			convention ["durak.durak_full_info_no_pass_on_first_turn"] = localizable("durak.durak_info_yes");
		}
		
		private void nardidFilter(Dictionary<string, string> convention)
		{
			string bet = LGCommon.moneyFormatted(m_table.m_bet/100);
			convention ["nardi.nardi_full_info_bet"] = bet;
			
			string players = m_table.m_places.Count.ToString();
			convention ["nardi.nardi_full_info_places"] = players;
			
			string turnTime = LGCommon.timeFormatted(m_table.m_turnTime);
			convention ["nardi.nardi_full_info_turn_time"] = turnTime;
			
			string gameTime = LGCommon.timeFormatted(m_table.m_gameTime);
			convention ["nardi.nardi_full_info_game_time"] = gameTime;
			
			string color;
			// Without a color option only the four table rows are added, and the swap and mars
			// rows are left out.
			if (!m_data.TryGetValue ("color", out color)) {
				return; //нет цвета
			}
			if(color == "1"){
				convention ["nardi.nardi_full_info_color"] = localizable("nardi.nardi_convention_color_white");
			} else {
				convention ["nardi.nardi_full_info_color"] = localizable("nardi.nardi_convention_color_black");
			}
			
			string swap;
			// A missing swapsides stores "0" and returns before the swap and mars rows, so neither
			// appears.
			if (!m_data.TryGetValue ("swapsides", out swap)) {
				m_data["swapsides"] = "0";
				return;
			}
			if (swap == "1") {
				convention ["nardi.nardi_full_info_swap"] = localizable("nardi.nardi_info_yes");
			} else {
				convention ["nardi.nardi_full_info_swap"] = localizable("nardi.nardi_info_no");
			}
			
			string mars;
			// Only "1" shows yes; a missing mars shows no, under the nardid_full_info_mars key.
			if(m_data.TryGetValue ("mars", out mars) && mars == "1"){
				convention ["nardi.nardid_full_info_mars"] = localizable("nardi.nardi_info_yes");
			}else{
				convention ["nardi.nardid_full_info_mars"] = localizable("nardi.nardi_info_no");
			}
			
		}
		
		public string expandCustomField(string custom)
		{
			// Only for nardid, the first comma field becomes "M" if it parses to nonzero and "-"
			// if zero, so "1,0" gives "M"; a non-numeric field makes int.Parse throw. Other
			// handles return the text unchanged.
			if(m_table.m_handle == "nardid") {
				custom = custom.Split(',')[0];
				if(int.Parse(custom) != 0)
					custom = "M";
				else
					custom = "-";
			}
			
			return custom;
		}
		
		public string[] expandCustomField2(string custom)
		{
			List<string> customs = new List<string>();
			
			// Each of the five online durak handles yields one line, the durak_info label followed
			// by the custom text. The offline durak handles and any other handle fall through to
			// an empty array.
			if(m_table.m_handle == "durak2_podkidnoy") {
				custom = LGApplication.app().localizable("durak.durak_info", "CARDS IN DECK: ") + custom;
				customs.Add(custom);
			}
			else if(m_table.m_handle == "durak2_teams") {
				custom = LGApplication.app().localizable("durak.durak_info", "CARDS IN DECK: ") + custom;
				customs.Add(custom);
			}
			else if(m_table.m_handle == "durak2_perevodnoy") {
				custom = LGApplication.app().localizable("durak.durak_info", "CARDS IN DECK: ") + custom;
				customs.Add(custom);
			}
			else if(m_table.m_handle == "durak2_teams_p") {
				custom = LGApplication.app().localizable("durak.durak_info", "CARDS IN DECK: ") + custom;
				customs.Add(custom);
			}
			else if(m_table.m_handle == "durak2_dozavala") {
				custom = LGApplication.app().localizable("durak.durak_info", "CARDS IN DECK: ") + custom;
				customs.Add(custom);
			} else if(m_table.m_handle == "nardid") {
				// For "1,0", the first field 1 gives yes under the nardid_info_right label and the
				// second field 0 gives black under the nardi_info_left label. With two fields the
				// second field's line comes first, so the result is the left-label black line,
				// then the right-label yes line. With one field, only the right-label line is
				// returned.
				string[] sls = custom.Split(',');
				string color = sls[0];
				string swap = string.Empty;
				if(sls.Length == 2)
					swap = sls[1];
				
				if(int.Parse(color) == 1)
					color = LGApplication.app().localizable("nardi.nardi_info_yes", "yes");
				else
					color = LGApplication.app().localizable("nardi.nardi_info_no", "no");
				
				color = LGApplication.app().localizable("nardi.nardid_info_right", "MARS: ") + color;
				if(sls.Length == 2) {	
					if(int.Parse(swap) == 1)
						swap = LGApplication.app().localizable("nardi.nardi_info_white", "white");
					else
						swap = LGApplication.app().localizable("nardi.nardi_info_black", "black");
					
					swap = LGApplication.app().localizable("nardi.nardi_info_left", "COLOR: ") + swap;
				}
				
				if(sls.Length == 2) {	
					customs.Add(swap);
					customs.Add(color);
				} else
					customs.Add(color);
			}
			
			return customs.ToArray();
		}
	}
}
