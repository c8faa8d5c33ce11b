/*
 * Describes a game room identified by a handle and numeric id, whose canonical path is
 * "/handle/id". Paths can be parsed from slash or dotted forms, and the display name comes from
 * localized resources keyed by that path or handle. A per-handle table fixes the offered place
 * counts and the bet amounts. Tables received as LGData nodes are kept in m_tables keyed by table
 * id, each stamped with the room's handle and id.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using SELSALIO.Common;

namespace SELSALIO.Models
{
  public class LGMRoom : LGMObject
  {
    public LGMRoom()
    {
      m_id = 0;
      m_path = string.Empty;
      m_handle = string.Empty;
      m_name = string.Empty;
      m_userCount = 0;
      m_tables = new Dictionary<int, LGMTable>();
      m_places = null;
      m_bets = null;
      m_chcn = null;
      m_chpr = null;
    }

    /// <summary>
    /// Sets the path and convention parameters but leaves m_name empty, because updateName is not
    /// called here.
    /// </summary>
    public LGMRoom(int id, string handle)
    {
      m_id = id;
      m_handle = handle;
      m_name = string.Empty;
      updatePath();
      m_userCount = 0;
      m_tables = new Dictionary<int, LGMTable>();
    }

    /// <summary>
    /// If setPath rejects the path, handle, path, id, m_places, m_bets and the chip arrays stay at
    /// their unset field defaults.
    /// </summary>
    public LGMRoom(string path)
    {
      setPath(path);
      m_userCount = 0;
      m_tables = new Dictionary<int, LGMTable>();
    }

    public static LGMRoom lgRoom()
    {
      LGMRoom room = new LGMRoom();
      return room;
    }

    /// <summary>
    /// Accepts "/bridge/5", "bridge/5" or "bridge.5". A split into fewer than three parts is
    /// prefixed with "/" and has its dots turned into slashes, so both short forms become
    /// "/bridge/5". Any result other than exactly three parts, such as "a.b.5" giving four, leaves
    /// the room unchanged.
    /// </summary>
    public void setPath(string path)
    {
      string p = path;
      string[] pp = p.Split(new [] { '/' });
      if (pp.Length < 3)
      {
        p = "/" + p.Replace('.', '/');
        pp = p.Split(new[] { '/' });
      }
      if (pp.Length != 3) { return; }
      m_handle = pp[1];
      m_id = LGCommon.stringToInt(pp[2]);
      m_path = p;
      updateName();
      updateConventionParameters();
    }

    /// <summary>
    /// Tries "games." plus the path with slashes turned into underscores ("games._bridge_5"), then
    /// "games." plus the handle, and finally "games.UnknownGame". An empty lookup result moves on
    /// to the next key.
    /// </summary>
    public void updateName()
    {
      string tresource = m_path;
      tresource = tresource.Replace("/", "_");
      m_name = localizable("games." + tresource, string.Empty);
      if (m_name == string.Empty)
      {
        tresource = m_handle;
        tresource = tresource.Replace("/", "_");
        m_name = localizable("games." + tresource, string.Empty);
        if (m_name == string.Empty)
        {
          m_name = localizable("games.UnknownGame", "Unknown");
        }
      }
    }

    public void updatePath()
    {
      m_path = "/" + m_handle + "/" + m_id;
      updateConventionParameters();
    }

    /// <summary>
    /// Only "/" returns the stored path with its leading slash. Any other separator joins handle
    /// and id without one, so "." gives "bridge.5".
    /// </summary>
    public string path(string s)
    {
      if (s == "/") { return m_path; }
      return m_handle + s + m_id;
    }

    /// <summary>
    /// Handles are matched exactly and case-sensitively. "chat" and "contact" are listed here but
    /// get no place counts in updateConventionParameters.
    /// </summary>
    public bool isServer()
    {
      if (m_handle == "chat") { return true; }
      if (m_handle == "contact") { return true; }
      if (m_handle == "bridge") { return true; }
      if (m_handle == "bura") { return true; }
      if (m_handle == "bkozel2") { return true; }
      if (m_handle == "debertz") { return true; }
      if (m_handle == "devatka") { return true; }
      if (m_handle == "domino_kozel") { return true; }
      if (m_handle == "domino_osel") { return true; }
      if (m_handle == "durak2_podkidnoy") { return true; }
      if (m_handle == "durak2_teams") { return true; }
      if (m_handle == "durak2_perevodnoy") { return true; }
      if (m_handle == "durak2_teams_p") { return true; }
      if (m_handle == "durak2_dozavala") { return true; }
      if (m_handle == "joker") { return true; }
      if (m_handle == "nardik") { return true; }
      if (m_handle == "nardid") { return true; }
      if (m_handle == "pokers_texas") { return true; }
      if (m_handle == "preference") { return true; }
      if (m_handle == "thousand") { return true; }
      if (m_handle == "shahmati") { return true; }
      if (m_handle == "shashki") { return true; }
      if (m_handle == "poddavki") { return true; }
      if (m_handle == "ugolki") { return true; }
      return false;
    }

    /// <summary>
    /// Clears first, so tables absent from the new data are dropped and every entry is rebuilt from
    /// the nodes.
    /// </summary>
    public void updateTableModelsByData(LGData tables)
    {
      m_tables.Clear();
      for (int i = 0; i < tables.nodeCount(); i++)
      {
        updateTableModelByData(tables.node(i));
      }
    }

    /// <summary>
    /// Creates a table for an unseen id, stamped with this room's handle and id, or reuses an
    /// existing one. "desc2" takes precedence over "desc" when present.
    /// </summary>
    public LGMTable updateTableModelByData(LGData table)
    {
      int id = table.attrInt("id");
      string desc = table.attrStr("desc");
      string[] dd = desc.Split(new[] { ';' });
      LGMTable tab = null;
      if (!m_tables.TryGetValue(id, out tab))
      {
        tab = new LGMTable();
        tab.m_handle = m_handle;
        tab.m_room = m_id;
        tab.m_id = id;
        
        m_tables.Add(id, tab);
      }
      if (table.isAttr("desc2"))
      {
        tab.updateTableModelByStringData2(table.attrStr("desc2"));
      }
      else
      {
        tab.updateTableModelByStringData(table.attrStr("desc"));
      }
      return tab;
    }

    public void clean()
    {
      m_tables.Clear();
    }

    /// <summary>
    /// Every handle starts with m_chcn {1} and the default m_chpr list. Only pokers_texas,
    /// preference and thousand replace both, and unknown handles get an empty m_places.
    /// </summary>
    public void updateConventionParameters()
    {
      m_chcn = new int[]{ 1 };
      m_chpr = new int[]{ 1000, 2500, 10000, 20000, 50000, 100000, 500000, 2500000, 10000000, 25000000, 50000000 };
      if (m_handle == "bridge")
      {
        m_places = new int[] { 4 };
      }
      else if (m_handle == "bura")
      {
        m_places =new int[] { 2, 3, 4 };
      }
      else if (m_handle == "bkozel2")
      {
        m_places =new int[] { 2, 3, 4 };
      }
      else if (m_handle == "debertz")
      {
        m_places =new int[] { 2, 3 };
      }
      else if (m_handle == "devatka")
      {
        m_places =new int[] { 3, 4 };
      }
      else if (m_handle == "domino_kozel")
      {
        m_places =new int[] { 2, 3, 4 };
      }
      else if (m_handle == "domino_osel")
      {
        m_places =new int[] { 2, 3, 4 };
      }
      else if (m_handle == "durak2_podkidnoy")
      {
        m_places =new int[] { 2, 3, 4, 5, 6 };
      }
      else if (m_handle == "durak2_teams")
      {
        m_places =new int[] { 4 };
      }
      else if (m_handle == "durak2_perevodnoy")
      {
        m_places =new int[] { 2, 3, 4, 5, 6 };
      }
      else if (m_handle == "durak2_teams_p")
      {
        m_places =new int[] { 4 };
      }
      else if (m_handle == "durak2_dozavala")
      {
        m_places =new int[] { 2, 3, 4, 5, 6 };
      }
      else if (m_handle == "joker")
      {
        m_places =new int[] { 2, 3, 4 };
      }
      else if (m_handle == "nardik")
      {
        m_places =new int[] { 2 };
      }
      else if (m_handle == "nardid")
      {
        m_places =new int[] { 2 };
      }
      else if (m_handle == "pokers_texas")
      {
        m_places =new int[] { 4, 6, 10 };
        m_chcn = new[] { 50 };
        m_chpr = new[] { 100, 500, 2000, 10000, 20000, 50000, 100000, 200000, 500000, 1000000, 2000000 };
      }
      else if (m_handle == "preference")
      {
        m_places =new int[] { 3 };
        m_chcn = new[] { 500 };
        m_chpr = new[] { 2, 5, 10, 20, 200, 1000, 5000, 10000, 50000 };
      }
      else if (m_handle == "thousand")
      {
        m_places =new int[] { 3 };
        m_chcn = new[] { 2000 };
        m_chpr = new[] { 2, 5, 10, 20, 200, 1000, 5000, 10000, 50000 };
      }
      else if (m_handle == "shahmati")
      {
        m_places =new int[] { 2 };
      }
      else if (m_handle == "shashki")
      {
        m_places =new int[] { 2 };
      }
      else if (m_handle == "poddavki")
      {
        m_places =new int[] { 2 };
      }
      else if (m_handle == "ugolki")
      {
        m_places =new int[] { 2 };
      }
      else
      {
        m_places = new int[] { };
      }
      // Bets are every price times every coefficient, ordered by price and then by coefficient.
      // For pokers_texas, 100 × 50 gives 5000 first and 2000000 × 50 gives 100000000 last.
      m_bets = new int[m_chcn.Length * m_chpr.Length];
      for (int p = 0; p < m_chpr.Length; p++) { for (int c = 0; c < m_chcn.Length; c++) { m_bets[p * m_chcn.Length + c] = m_chpr[p] * m_chcn[c]; } } 
    }


    public string m_path;
    public string m_handle;
    public string m_name;
    public int m_userCount;
    /// <summary>
    /// Keyed by table id; filled by updateTableModelByData and emptied by clean or by a full
    /// update.
    /// </summary>
    public Dictionary<int, LGMTable> m_tables;
    public int[] m_places;
    public int[] m_bets;
    public int[] m_chcn;
    public int[] m_chpr;
  }
}
