/*
 * Models a category tree in which each node keeps its rooms keyed by room path and its child
 * categories in a Hashtable. Rooms enter through roomAdd or roomAddFixed. These keep m_rooms, the
 * insertion-ordered m_order list and, for fixed rooms, m_fixedRooms in step. allRooms and
 * roomDeepFind walk the tree recursively.
 */
using System;
using System.Collections;
using SELSALIO;
using SELSALIO.Common; 

namespace SELSALIO.Models
{
	public class LGMCategory: LGMObject
	{
		#region Properties
		
		public string m_name;
		
		public int m_userCount;
		
		public Hashtable m_subcategories;
		public Hashtable m_rooms;
		public ArrayList m_order;
		public ArrayList m_fixedRooms;
		
		#endregion


		#region Lifecycle
		
		public LGMCategory()
	    {
			m_id = 0;
			m_name = string.Empty;
			m_userCount = 0;
			
			m_subcategories = new Hashtable();
			m_rooms = new Hashtable();
			m_order = new ArrayList();
			m_fixedRooms = new ArrayList();
		}

		public LGMCategory(string name)
		{
			m_id = 0;
			m_name = name;
			m_userCount = 0;
			
			m_subcategories = new Hashtable();
			m_rooms = new Hashtable();
			m_order = new ArrayList();
			m_fixedRooms = new ArrayList();
		}
		
		public LGMCategory(string name, int id)
		{
			m_id = id;
			m_name = name;
			m_userCount = 0;
			
			m_subcategories = new Hashtable();
			m_rooms = new Hashtable();
			m_order = new ArrayList();
			m_fixedRooms = new ArrayList();
		}
		#endregion


		#region Public
		
		/// <summary>
		/// Works depth first: this node's rooms, then each subcategory's full list. Hashtable order
		/// is unspecified, so m_order is the stable order at one level.
		/// </summary>
		public ArrayList allRooms()
		{
	 		ArrayList rooms = new ArrayList();
			
			rooms.AddRange(m_rooms.Values);
			foreach(LGMCategory subcategory in m_subcategories.Values) {
				rooms.AddRange(subcategory.allRooms());
			}
			
			return rooms;
		}
		
		/// <summary>
		/// Looks only at this level, and the key must be the room's m_path.
		/// </summary>
		public LGMRoom roomFind(string name)
		{
			return m_rooms[name] as LGMRoom;
		}
		
		public LGMRoom roomDeepFind(string name)
		{
			LGMRoom room = m_rooms[name] as LGMRoom;
			if(room != null) {
				return room;
			}
			
			foreach(LGMCategory category in m_subcategories.Values) {
				room = category.roomDeepFind(name);
				if(room != null) {
					return room;
				}
			}
			
			return null;
		}
		
		public bool roomAdd(LGMRoom room)
		{
			// A path already present returns false and leaves m_rooms and m_order unchanged.
			if(m_rooms.Contains(room.m_path)) {
				return false;
			}
			
			m_rooms.Add(room.m_path, room);
			m_order.Add(room);
			return true;
		}
		
		public bool roomAddFixed(LGMRoom room)
		{
			if(!roomAdd(room)) {
				return false;
			}
			
			m_fixedRooms.Add(room);
			return true;
		}

		#endregion
	}
}
