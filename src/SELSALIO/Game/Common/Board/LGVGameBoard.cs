/*
 * Builds and tears down the view side of a board game on Unity and NGUI: a board, its cells, its
 * pieces and its dice, each instantiated from a prefab by a static factory. Board, cell and piece
 * views bind to models through m_model setters that tear down the old state, link the model's
 * m_view back and call create. destroy undoes those links and calls the onDestroy hook. Cells and
 * pieces register with the board, which captures a touch on the registered object that was hit and
 * forwards the rest of that touch to it. Dice show faces through named states and play a roll
 * animation.
 */
using System;
using System.Collections;
using System.Reflection;
using UnityEngine;
using SELSALIO.Common;

namespace SELSALIO.Game.Common.Board
{
	public class LGVBoard : LGVGameObject
	{
		//===================
		public LGMBoard m_model
		{
			get
			{
				return _m_model;
			}
			set
			{
				// Assigning the same model again is a no-op, so the view is not rebuilt.
				if(_m_model == value)
					return;
				
				LGMBoard oldValue = _m_model;
				// The field is nulled before destroy runs, so destroy sees no model and skips its
				// own unlink step, which would otherwise reassign m_model from inside this setter.
				_m_model = null;
				
				if(oldValue != null)
				{
					// Teardown happens only while the board is attached to a game. destroy
					// detaches it, so an already destroyed board is not torn down again.
					if(m_game != null)
					{
						destroy();
					}
				}
				_m_model = value;
				
				if(_m_model != null)
				{
					// Back-link so the model can reach its view; create then builds a fresh cell
					// list for the new model.
					_m_model.m_view = this;
					
					create();
				}
			}
		}
		
		//===================
		public LGVGame m_game
		{
			get
			{
				return _m_game;
			}
			set
			{
				// Setting null unregisters the board from the current game's active objects; a
				// non-null value registers it with that game.
				if(value == null)
				{
					if(m_game != null)
					{
						_m_game.m_activeObjects.Remove(this);
					}
				}
				
				_m_game = value;
				
				if(_m_game != null)
				{
					_m_game.m_activeObjects.Add(this);
				}
			}
		}
		
		//=========================================
		private LGMBoard _m_model;
		private LGVGame _m_game;
		
		//=========================================
		public ArrayList m_cells;
		//=========================================	
		public bool m_rotate;
		
		public LGVBoard()
		{
		}
		
		/// <summary>
		/// Instantiates the board prefab under the game and attaches it to that game, which
		/// registers it as an active object. It then places the board at the local position of the
		/// named template widget, so the layout comes from the scene. The prefab must carry an
		/// LGVBoard component and the template widget must exist.
		/// </summary>
		public static LGVBoard board(string prefabName, LGVGame parent, string templateName)
		{		
			//-----------------------
			UnityEngine.Object obj = Resources.Load(LGApplication.getPathToPrefab(prefabName));
			GameObject gameObject = parent.addSubview(obj);				
			//-----------------------
			LGVBoard component = gameObject.GetComponent<LGVBoard>();
			component.m_game = parent;
			
			UIWidget widget = parent.find<UIWidget>(templateName);
			component.gameObject.transform.localPosition = widget.transform.localPosition;
			return component;
		}
		
		#region 状態を更新
		//
		public void update()
		{
			// Cells exist only between create and destroy, so onUpdate runs only on a built board.
			if(m_cells != null)
			{			
				onUpdate();
			}
		}	
		public override void onUpdate()
		{
		}
		#endregion
		
		#region 生成
		//
		public void create()
		{			
			//-----------------------
			m_cells = new ArrayList();			
			//-----------------------
			hideRazmetka();
			showRazmetka();
			//-----------------------
			onCreate();
			//-----------------------
			update();
		}
		
		protected virtual void onCreate()
		{
		}
		#endregion
		
		#region 削除
		//
		public void destroy()
		{
			//-----------------------
			clear();
			//-----------------------
			onDestroy();
			//-----------------------
			LGVGame game = m_game;			
			// Detaches from the game before the model is cleared. The later m_model = null goes
			// through the setter, which calls destroy only while m_game is set, so clearing it
			// here keeps destroy from running again. The game is kept in a local for the final
			// removeChild.
			m_game = null;
			//-----------------------
			if(m_rotate)
			{
				// A rotated board is turned back to 0 and the flag cleared, so a later create
				// starts unrotated.
				rotateTo(0);
				m_rotate = false;
			}
			//-----------------------
			for(int i = 0; i < m_cells.Count; i++)
			{
				LGVBoardCell cell = m_cells[i] as LGVBoardCell;
				// Each cell's destroy also takes it off the board's active list and removes it
				// from the board, looking the board up through its owner.
				cell.destroy();
			}
			//-----------------------
			m_cells.Clear();
			// With m_cells null, update stops calling onUpdate.
			m_cells = null;
			//-----------------------
			if(m_model != null)
			{
				// The model is unlinked only if it still points at this view.
				if(m_model.m_view == this)
				{
					m_model.m_view = null;
				}
				m_model = null;
			}
			//-----------------------
			game.removeChild(this);
			//-----------------------
		}
		
		protected virtual void onDestroy()
		{
		}
		#endregion
		
		#region 罫線
		public virtual void showRazmetka()
		{
		}
		
		public virtual void hideRazmetka()
		{
		}
		#endregion
		
		#region touches
		//===============================
		public override void touchesBegan(Vector2 touch)
		{
			// A captured touch keeps its target until it ends or is cancelled; a second
			// touchesBegan meanwhile is ignored.
			if(m_currentActiveObject != null)
			{
				return;
			}
			
			// No cell or piece has been registered through activeAdd, so there is nothing to
			// capture.
			if(bfd == null)
			{				
				return;
			}
			
			LGVGameObject obj = m_game.hitTest(touch);
			// Only registered objects can be captured; a hit on anything else, or on nothing, is
			// ignored. For example, a touch on a piece created by LGVShashka.shashka captures that
			// piece, and the touch's later moves go to it.
			if(obj != null && bfd.Contains(obj))
			{
				m_currentActiveObject = obj;			
			}
			else
			{				
				return;
			}
			
			logMsg("Game object " + obj.ToString() + " was selected");
			
			m_currentActiveObject.touchesBegan(touch);
		}
		
		public override void touchesMoved(Vector2 touch)
		{
			if(m_currentActiveObject == null)
			{
				return;
			}
			
			m_currentActiveObject.touchesMoved(touch);
		}
		
		public override void touchesEnded(Vector2 touch)
		{
			if(m_currentActiveObject == null)
			{
				return;
			}
			
			m_currentActiveObject.touchesEnded(touch);
			// Releasing the capture lets the next touchesBegan hit-test again.
			m_currentActiveObject = null;			
		}
		
		public override void touchesCancelled(Vector2 touch)
		{
			if(m_currentActiveObject == null)
			{
				return;
			}
			
			m_currentActiveObject.touchesCancelled(touch);
			m_currentActiveObject = null;						
		}
		#endregion
	}
	
	/// <summary>
	/// View of one board cell bound to an LGMBoardCell; on update its m_active mirrors the model.
	/// </summary>
	public class LGVBoardCell : LGVActiveObject
	{
		//=====================================
		public ArrayList m_shashkas;
		public LGMBoardCell m_model
		{
			get
			{
				return _m_model;
			}
			set
			{
				if(_m_model == value)
					return;
				
				LGMBoardCell oldValue = _m_model;
				_m_model = null;
				
				// Unlike the board's setter, replacing the model always tears the cell down, with
				// no check for an owner.
				if(oldValue != null)
				{
					destroy();
				}
				_m_model = value;
				
				if(_m_model != null)
				{
					_m_model.m_view = this;					
					create();
				}
			}
		}	
		//=====================================	
		public LGMBoardCell _m_model;
		//=====================================
		
		public LGVBoardCell()
		{
		}
		
		
		public static LGVBoardCell cell(string prefabName, LGVGame parent)
		{
			// The cell becomes a child of the board found under the game, while m_owner stays the
			// game; destroy finds the board again the same way.
			LGVBoard board = parent.GetComponentInChildren<LGVBoard>();
			
			//-----------------------
			UnityEngine.Object obj = Resources.Load(LGApplication.getPathToPrefab(prefabName));			
			GameObject gameObject = NGUITools.AddChild(board.gameObject, (GameObject) obj);			
			//-----------------------
			LGVBoardCell component = gameObject.GetComponent<LGVBoardCell>();
			component.m_owner = parent;
			//-----------------------
			board.activeAdd(component);
			return component;
			
		}
		
		#region 状態を更新
		public void update()
		{
			if(m_model == null)
			{
				return;
			}
			
			// The view's active flag follows the model's flag.
			m_active = m_model.m_active;			
			
			onUpdate();
		}	
		
		public override void onUpdate()
		{
		}
		#endregion
		
		#region 生成
		public void create()
		{
			//-----------------------
			onCreate();
			//-----------------------
			m_active = true;
		}
		
		protected virtual void onCreate()
		{
		}
		#endregion
		
		#region 削除
		public void destroy()
		{
			
			//-----------------------
			clear();
			onDestroy();
			
			//-----------------------
			
			if(m_model != null)
			{
				if(m_model.m_view == this)
				{
					m_model.m_view = null;
				}
				m_model = null;
			}
			
			if(m_owner != null)
			{
				// The owner is the game, so the board is looked up among its children to undo the
				// registration and parenting done by cell.
				LGVBoard board = m_owner.GetComponentInChildren<LGVBoard>();
				
				board.activeDel(this);				
				board.removeChild(this);
				
				m_owner = null;
			}
		}
		
		protected virtual void onDestroy()
		{
		}
		#endregion
		
		public virtual LGVShashka shashka()
		{
			// Returns the view of the piece the cell model reports, or null when the cell holds
			// none.
			LGMShashka pShashka = m_model.shashka();
			if(pShashka == null)
			{
				return null;
			}
			return pShashka.m_view;
		}
		
		public virtual Vector3 shashkaRect()
		{
			// The default offset for a piece on this cell is the zero vector; the method is
			// virtual so it can be overridden.
			return new Vector3();
		}
	}
	
	/// <summary>
	/// Die view driven by named states: 'empty' shows the roll-animation sprite, and each of
	/// 'dice_1' to 'dice_6' shows one face.
	/// </summary>
	public class LGVBoardDice : LGVGameObject
	{
		//------------------------
		public int m_id;
		//------------------------
		protected int m_value;
		//------------------------
		private LGVSpriteAnim m_anim;
		protected LGVGameObject m_owner;
		//------------------------
		private UIWidget m_field;
		
		public LGVBoardDice()
		{
		}
		
		public static LGVBoardDice dice(string prefabName, LGVGameObject parent, string templateName, int id)
		{
			//-----------------------
			UnityEngine.Object obj = Resources.Load(LGApplication.getPathToPrefab(prefabName));
			
			GameObject gameObject = null;
			
			// The type check is exact. Only a parent whose type is LGVGame itself goes through
			// addSubview; any other parent, including a subclass of LGVGame, gets a plain NGUI
			// child.
			if(parent.GetType() == typeof(LGVGame))
			{
				gameObject = (parent as LGVGame).addSubview(obj);
			}
			else
			{
				gameObject = NGUITools.AddChild(parent.gameObject, (GameObject) obj);
			}
			
			//-----------------------
			LGVBoardDice component = gameObject.GetComponent<LGVBoardDice>();			
			component.m_anim = component.find<LGVSpriteAnim>();	
			component.m_anim.Stop();		
			// The finish callback is what shows the stored face after an animated roll.
			component.m_anim.onFinish = component.animationDidFinish;	
			component.m_anim.open("dice_anim_" , 0.4f , 3);
			
			component.m_field = parent.find<UIWidget>(templateName);
			component.gameObject.transform.localPosition = component.m_field.transform.localPosition;
			
			//-----------------------
			component.create();
			//-----------------------
			component.m_owner = parent;
			//-----------------------
			component.m_id = id;
			
			return component;
		}
		
		/// <summary>
		/// Runs before dice sets m_owner and m_id, so an onCreate override cannot rely on them.
		/// </summary>
		public void create()
		{
			stateAdd("empty");
			stateAdd("dice_1");
			stateAdd("dice_2");
			stateAdd("dice_3");
			stateAdd("dice_4");
			stateAdd("dice_5");
			stateAdd("dice_6");
			
			// Adopts the existing child sprites of the same names as skins, all hidden.
			skinFind("dice_1","dice_1");
			skinFind("dice_2","dice_2");
			skinFind("dice_3","dice_3");
			skinFind("dice_4","dice_4");
			skinFind("dice_5","dice_5");
			skinFind("dice_6","dice_6");
			skinFind("dice_anim","dice_anim");
			
			// Each face sprite is bound to its own state and the animation sprite to 'empty', so
			// stateChange("dice_3") shows only the dice_3 sprite.
			skinAdd("dice_1","dice_1");
			skinAdd("dice_2","dice_2");
			skinAdd("dice_3","dice_3");
			skinAdd("dice_4","dice_4");
			skinAdd("dice_5","dice_5");
			skinAdd("dice_6","dice_6");
			skinAdd("dice_anim","empty");
			
			// The die starts in 'empty', which shows the animation sprite.
			stateChange("empty");
			
			//-----------------------
			onCreate();
			//-----------------------
		}
		
		protected virtual void onCreate()
		{
		}
		
		public void destroy()
		{
			//-----------------------
			onDestroy();
			//-----------------------
			m_owner.removeChild(this);
			//-----------------------
			m_owner = null;
			//-----------------------
		}
		
		protected virtual void onDestroy()
		{
		}
		
		public void Hide()
		{
			// 'empty' makes the animation sprite visible, so its alpha is then forced to 0 to
			// leave the die blank.
			stateChange("empty");
			UIWidget anim = find<UIWidget>("dice_anim");
			anim.alpha = 0;
		}
		
		public void rollTo(int number)
		{
			m_value = number;
			// Shows the face at once: rollTo(4) switches to state 'dice_4'. A number outside 1 to
			// 6 names no state, so stateChange records it but leaves the visible sprite unchanged.
			stateChange("dice_" + m_value);
		}
		
		public void animationRollTo(int number)
		{	
			logMsg(MethodBase.GetCurrentMethod().Name + " " + GetType().ToString() + "  m_id = " + m_id + " number = " + number);
			
			// The value is stored now and shown only when the animation finishes.
			m_value = number;
			stateChange("empty");
			
			m_anim.Repeat = 3;
			m_anim.Play();
			eventSend("LG_EVENT_ROLL_DICE_START",m_id);
		}
		
		private void animationDidFinish(LGVSpriteAnim anim)
		{
			logMsg(MethodBase.GetCurrentMethod().Name + " " + GetType().ToString() + "  m_id = " + m_id + " number = " + m_value);
			
			// Shows the face stored by animationRollTo and reports the end of the roll with this
			// die's id.
			stateChange("dice_" + m_value);
			eventSend("LG_EVENT_ROLL_DICE_STOP",m_id);
		}
		
		public bool isRoll()
		{
			// False until dice has set up the animation.
			if(m_anim == null)
			{
				return false;
			}
			return m_anim.isPlaying;
		}
	}
	
	/// <summary>
	/// Piece view bound to an LGMShashka. Its lifecycle matches LGVBoardCell, except that create
	/// also runs update.
	/// </summary>
	public class LGVShashka : LGVActiveObject
	{
		//-----------------------
		public LGMShashka m_model
		{
			get
			{
				return _m_model;
			}
			set
			{
				if(_m_model == value)
					return;
				
				LGMShashka oldValue = _m_model;
				_m_model = null;
				
				if(oldValue != null)
				{
					destroy();
				}
				_m_model = value;
				
				if(_m_model != null)
				{
					_m_model.m_view = this;
					
					create();
				}
			}
		}
		
		//-----------------------
		public LGMShashka _m_model;
		
		public LGVShashka()
		{
		}
		
		public static LGVShashka shashka(string prefabName, LGVGame parent)
		{
			
			LGVBoard board = parent.GetComponentInChildren<LGVBoard>();
			
			//-----------------------
			UnityEngine.Object obj = Resources.Load(LGApplication.getPathToPrefab(prefabName));			
			GameObject gameObject = NGUITools.AddChild(board.gameObject, (GameObject) obj);			
			//-----------------------
			LGVShashka component = gameObject.GetComponent<LGVShashka>();
			component.m_owner = parent;
			//-----------------------
			board.activeAdd(component);
			//-----------------------
			return component;
		}
		
		#region 状態を更新
		public void update()
		{
			if(m_model != null)
			{
				// Without a model the flag keeps its current value; onUpdate runs either way.
				m_active = m_model.m_active;
			}
			
			onUpdate();
		}
		
		public override void onUpdate()
		{
		}
		#endregion
		
		#region 生成
		/// <summary>
		/// m_active is set true, then update overwrites it with the model's flag when a model is
		/// bound, as one is when create is called from the setter.
		/// </summary>
		public void create()
		{
			//-----------------------
			onCreate();
			//-----------------------
			m_active = true;
			//-----------------------
			update();
		}
		
		protected virtual void onCreate()
		{
		}
		#endregion
		
		#region 削除
		public void destroy()
		{
			//-----------------------
			clear();
			//-----------------------
			onDestroy();
			//-----------------------
			if(m_model != null)
			{
				if(m_model.m_view == this)
				{
					m_model.m_view = null;
				}
				m_model = null;
			}
			//-----------------------
			if(m_owner != null)
			{
				LGVBoard board = m_owner.GetComponentInChildren<LGVBoard>();
				
				// Undoes the registration made by shashka, so the board no longer captures touches
				// for this piece.
				board.activeDel(this);				
				board.removeChild(this);
			}
			//-----------------------
			m_owner = null;
			//-----------------------
		}
		
		protected virtual void onDestroy()
		{
		}
		#endregion
		
		#region movements
		/// <summary>
		/// Empty virtual hooks around a piece's step.
		/// </summary>
		public virtual void onStepBegin()
		{
		}
		
		public virtual void onStepEnd()
		{
		}
		#endregion
	}
}
