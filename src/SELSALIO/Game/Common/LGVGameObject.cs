/*
 * Base for game views: holds touch hooks, a list of touch candidates, and a system of skins and
 * states. Skins are named sprites or textures on this object, and states are named sets of skins.
 * stateChange hides every skin, then shows only the set bound to the chosen state. A skin must
 * exist before skinAdd(name, state) can bind it, and deleting a skin unbinds it from every state
 * and destroys its object. hitTest checks a point against the widget's rectangle in local space.
 */
using System.Collections;
using UnityEngine;
using SELSALIO.Common;

namespace SELSALIO.Game.Common
{
	public class LGVGameObject : LGVObject
	{
		public string m_name;
		private string         m_state;
		/// <summary>
		/// Maps each state name to a Hashtable of the skin names and sprites shown in that state.
		/// </summary>
		private Hashtable      m_states;
		/// <summary>
		/// Maps each skin name to its UIBasicSprite; hideAllSkins hides every sprite held here.
		/// </summary>
		private Hashtable      m_skins;
		
		/// <summary>
		/// Object receiving the touch sequence in progress, or null when no touch is captured.
		/// </summary>
		protected  LGVGameObject    m_currentActiveObject;
		/// <summary>
		/// Objects registered through activeAdd as touch candidates; null until the first
		/// registration.
		/// </summary>
		protected  ArrayList bfd;
		
		public UIWidget m_widget = null;

		public LGVGameObject()
		{
		}
		
		#region touches
		
		public virtual void touchesBegan(Vector2 touch)
		{
		}
		
		public virtual void touchesMoved(Vector2 touch)
		{
		}
		
		public virtual void touchesEnded(Vector2 touch)
		{
		}
		
		public virtual void touchesCancelled(Vector2 touch)
		{
		}
		
		public virtual void touchesBegan(LGVActiveObject obj,   Vector2 coords)
		{
		}
		
		public virtual void touchesMoved(LGVActiveObject obj,   Vector2 coords)
		{	
		}
		
		public virtual void touchesEnded(LGVActiveObject obj,  Vector2 coords)
		{
		}
		
		public virtual void touchesCancelled(LGVActiveObject obj, Vector2 coords)
		{
		}
		#endregion
		
		public void activeAdd(LGVActiveObject active)
		{
			if(bfd == null)
			{
				bfd = new ArrayList();
			}
			
			// There is no duplicate check, and activeDel removes only one occurrence per call.
			bfd.Add(active);
		}
		
		public void activeDel(LGVActiveObject active)
		{
			if(bfd == null)
			{
				return;
			}
			bfd.Remove(active);
		}
		
		#region state
		
		public virtual void clear()
		{
			// Destroys every skin's game object and drops all states, leaving m_state empty.
			m_state = string.Empty;
			
			if(m_states!=null)
			{
				m_states.Clear();
			}
			
			if(m_skins!=null)
			{
				foreach(UIBasicSprite skin in m_skins.Values)
				{
					NGUITools.Destroy(skin.gameObject);
				}
				
				m_skins.Clear();
			}
			
		}
		
		public void stateAdd(string name)
		{
			if(m_states == null)
			{
				m_states = new Hashtable();
			}
			if(!m_states.ContainsKey(name))
			{
				m_states.Add(name,new Hashtable());
			}
			
		}
		
		public void stateDel(string name)
		{
			if(m_states == null)
			{
				m_states = new Hashtable();
				return;
			}
			
			if(m_states.ContainsKey(name))
			{
				m_states.Remove(name);
			}
		}
		
		public virtual void stateChange(string name)
		{
			// The name is recorded even when no such state exists; in that case visibility stays
			// as it was.
			m_state = name;
			
			if(m_states == null)
			{
				m_states = new Hashtable();
				return;
			}
			
			if(m_skins == null)
			{
				m_skins = new Hashtable();
			}
			
			if(!m_states.ContainsKey(name))
			{
				return;
			}
			
			hideAllSkins();
			
			Hashtable skins = m_states[name] as Hashtable;
			
			foreach(UIBasicSprite obj in skins.Values)
			{
				obj.alpha = 1;
			}
		}
		
		public string stateCurrent()
		{
			return m_state;
		}
		
		public void hideAllSkins()
		{
			if(m_skins == null)
			{
				return;
			}
			
			foreach(UIBasicSprite obj in m_skins.Values)
			{
				obj.alpha = 0;
			}
		}
		
		#endregion
		
		#region skins
		
		public void skinAdd(string name, Texture2D image)
		{
			if(m_skins == null)
			{
				m_skins = new Hashtable();
			}
			
			// A skin of the same name is replaced: skinDel first unbinds it from every state and
			// destroys its object.
			if(m_skins.ContainsKey(name))
			{
				skinDel(name);
			}

			// Texture skins are new widgets on this object, and they start hidden until a state
			// shows them.
			UITexture uitexture = NGUITools.AddWidget<UITexture>(gameObject);
			uitexture.mainTexture = image;
			m_skins.Add(name,uitexture);
			
			uitexture.alpha = 0;
		}
		
		public void skinFind(string name, string image)
		{
			if(m_skins == null)
			{
				m_skins = new Hashtable();
			}
			
			if(m_skins.ContainsKey(name))
			{
				skinDel(name);
			}
			
			// Unlike skinAdd, this adopts an existing sprite found under this object instead of
			// creating one.
			UISprite sprite = find<UISprite>(image);
			m_skins.Add(name,sprite);
			sprite.alpha = 0;
		}
		
		public void skinCreate(string name, string image)
		{
			LGImage atom_image = new LGImage();
			atom_image.fromResource(image);
			skinAdd(name,atom_image.image());
		}
		
		public void skinDel(string name)
		{
			if(m_skins == null)
			{
				m_skins = new Hashtable();
				return;				
			}
			
			// The skin is unbound from every state before it is destroyed, so no state keeps a
			// destroyed sprite.
			if(m_states != null)
			foreach(string obj in m_states.Keys)
			{
				skinDel(name, obj);
			}
			if(m_skins.ContainsKey(name))
			{
				NGUITools.Destroy((m_skins[name] as UIBasicSprite).gameObject);
				
				m_skins.Remove(name);
			}
		}
		
		public void skinAdd(string name, string state)
		{
			if(m_skins == null || m_states == null)
			{
				return;
			}
			
			if(!m_states.ContainsKey(state))
			{
				return;
			}
			
			if(!m_skins.ContainsKey(name))
			{
				return;
			}
			
			UIBasicSprite sprite = m_skins[name] as UIBasicSprite;
			
			Hashtable skins = m_states[state] as Hashtable;
			// Hashtable.Add throws if this skin is already bound to the state.
			skins.Add(name,sprite);
			
			// A skin bound to the current state shows at once; otherwise it stays hidden.
			if(m_state == state)
			{
				sprite.alpha = 1;
			}
			else
			{
				sprite.alpha = 0;
			}
		}
		
		public void skinDel(string name, string state)
		{
			if(m_skins == null || m_states == null)
			{
				return;
			}
			
			if(!m_states.ContainsKey(state))
			{
				return;
			}
			
			if(!m_skins.ContainsKey(name))
			{
				return;
			}
			
			UIBasicSprite sprite = m_skins[name] as UIBasicSprite;
			
			Hashtable skins = m_states[state] as Hashtable;
			skins.Remove(name);
			// Only the current state's visibility changes; the skin itself stays in m_skins.
			if(m_state == state)
			{
				sprite.alpha = 0;
			}
		}
		
		public bool isSkin(string name)
		{
			return m_skins.ContainsKey(name);
		}
		
		public bool isSkinShow(string name)
		{
			// A skin counts as shown when its alpha is above 0.
			return (m_skins.ContainsKey(name) && (m_skins[name] as UIBasicSprite).alpha > 0);
		}
		
		public void fitSkin(string name, Vector3 rect)
		{
			if(m_skins == null || m_states == null)
			{
				return;
			}
			
			if(!m_skins.ContainsKey(name))
			{
				return;
			}
			
			UIBasicSprite sprite = m_skins[name] as UIBasicSprite;
			
			// The vector is used as a local position, not as a size.
			sprite.transform.localPosition = rect;
		}
		#endregion
		
		public virtual bool hitTest(Vector3 pos)
		{
			UIWidget widget = this.GetComponent<UIWidget>();
			if(widget == null)
			{
				return false;
			}
			
			Matrix4x4 inv = transform.worldToLocalMatrix;
			
	        // Converts the world point into this object's local space, where the check treats the
	        // widget as centred on the origin.
	        Vector3 local = inv.MultiplyPoint(pos);
			
			// Integer division happens before the conversion to float, so width 101 gives hw 50.
			// With width 100 and height 60, local (40, -25) hits and (55, 0) misses.
			float hw = widget.width/2;
			float hh = widget.height/2;
			
			if(local.x >= -hw && local.x <= hw && local.y >= -hh && local.y <= hh)
			{
				return true;
			}
			return false;
		}
		
		private void Update()
		{
		}
	}
}
