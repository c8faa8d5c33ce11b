/*
 * Runs one navigator screen's lifecycle on top of LGVObject. Unity's Start calls create, which
 * finds the Content, Toolbar and NavBar widgets, sizes them to the app width and places Content at
 * initPosition. The first onUpdate after create or hide then calls enter. Paired need/is/was flags
 * for create and enter let calls arrive out of order: an enter before create is stored in
 * m_needEnter and replayed at the end of create. Slides are driven by setting transToX and calling
 * changePosition repeatedly. Public lifecycle methods forward to protected virtual hooks, and
 * lobby navbar and toolbar events go to handlers that log or open other scenes.
 */
using UnityEngine;
using System.Xml.Serialization;
using System.Text.RegularExpressions;
using SELSALIO.Common.Events;
using SELSALIO.Common.Threads;
using SELSALIO.Models;

namespace SELSALIO.Common.Navigator
{
	public class LGNavigatorScene : LGVObject
	{
		protected bool m_moveBackground = true;
		protected LGNavigator m_navigator;
	  
		// Container's scene
		public UIWidget m_body;  // pegar UIWidget de um GameObject dentro do prefab
		public UIWidget m_toolbarPlace;
		public UIWidget m_navbarPlace;

		public LGVBackground m_BG;
		
		public LGVNavBar m_navbar;
		
		public LGVToolBar m_toolbar;
		
		
		// use with transition animations
		protected float m_transtox;
		/// <summary>
		/// Interpolation progress from 0 to 1 used by changePosition; it goes back to 0 whenever
		/// transToX is assigned.
		/// </summary>
		protected float m_transTime;
		
		/// <summary>
		/// lvlstart and lvlleave pick the end test in changePosition: lvlstart waits for the body
		/// to reach the target moving left (returns 1), lvlleave moving right (returns 2).
		/// </summary>
		public bool lvlstart;
		public bool lvlleave;
		public bool lvlactive;
		/// <summary>
		/// Set by create and hide, and consumed by the next onUpdate, which calls enter once.
		/// </summary>
		protected bool firstframe;
		
		/// <summary>
		/// m_needCreate marks a create that found no Content widget. m_isCreate is set before
		/// onCreate runs and m_wasCreate after it, and destroy clears all three.
		/// </summary>
		public bool m_needCreate;
		public bool m_isCreate;
		public bool m_wasCreate;
		
		/// <summary>
		/// m_needEnter records an enter that could not run yet. m_isEnter is set before onEnter and
		/// m_wasEnter after it, and leave clears all three.
		/// </summary>
		public bool m_needEnter;
		public bool m_isEnter;
		public bool m_wasEnter;
		
		public bool m_isPath;
		
		/// <summary>
		/// When true, leave skips onLeave; a first create resets it to false.
		/// </summary>
		public bool m_needsPop;
		
		protected bool m_needBringFront;
	
		/// <summary>
		/// Local x of the body after create, and the start point of every changePosition
		/// interpolation.
		/// </summary>
		public float initPosition;
	
		public object m_context;
	  
		public bool moveBackground
		{
		  set { m_moveBackground = value; }
		}
	  
		public float transToX
		{
		  get { return m_transtox;}
		  // Setting a new target restarts the slide, so the next changePosition starts again from
		  // initPosition instead of continuing from the old progress.
		  set 
		  { 
			m_transTime = 0;
			m_transtox = value; 
		  }
		}
	  
		public LGNavigatorScene() 
		{
		  m_needCreate = false;
		  m_isCreate = false;
		  m_wasCreate = false;
		  
		  m_needEnter = false;
		  m_isEnter = false;
		  m_wasEnter = false;
		  
		  m_isPath = false;
		  
		  m_needBringFront = false;
		}
		
		public void init(LGNavigator navigator) 
		{
		  m_navigator = navigator;
		}
		
		private bool create()
		{
		  LGApplication.log("<color=green>Create " + GetType() + "</color>");
		  firstframe = true;     // porque o hide faz isso
		  // A repeat create still sets firstframe, but it returns false without touching widgets
		  // or calling onCreate.
		  if (m_wasCreate)
		  {
			return false;
		  }
		
		  m_needsPop = false;

		  m_body = find<UIWidget>("Content");
		  m_toolbarPlace = find<UIWidget>("Toolbar");
		  m_navbarPlace = find<UIWidget>("NavBar");
		
		  // Without a Content widget, nothing is sized. firstframe still triggers an enter, which
		  // only sets m_needEnter because m_wasCreate is false, so a later successful create
		  // replays it.
		  if (m_body == null)
		  {
			m_needCreate = true;
			return false; // in some platforms happen drag and down in the first frame.
		  }
		  
		  m_needCreate = false;
		  m_isCreate = true;
		  
		  // Wipe screen in function of device width.
		  m_body.width = LGApplication.app().width();
		  
		  // The Toolbar and NavBar placeholders are optional; when present, they take the body's
		  // width.
		  if (m_toolbarPlace)
		  {
			m_toolbarPlace.width = m_body.width;
		  }
		
		  if (m_navbarPlace)
		  {
			m_navbarPlace.width = m_body.width;
		  }
		
		  // Clears the slide target and puts Content at initPosition, keeping its y and forcing z
		  // to 0.
		  m_transtox = 0;
		  lvlstart = false;
		  m_body.transform.localPosition = new Vector3(initPosition, m_body.transform.localPosition.y, 0);
	  
		  onCreate();
		  m_wasCreate = true;
		  
		  // Replays an enter that was requested before the scene was created.
		  if (m_needEnter)
			enter();
	  
		  return m_wasCreate;
		}
	  
		// used in create time
		protected virtual void onCreate() {}
	  
		/// <summary>
		/// onDestroy runs only for a scene whose create finished. The flags are cleared either way,
		/// but m_needsPop is left as it was.
		/// </summary>
		public void destroy()
		{
		  if (m_wasCreate) onDestroy();
	  
		  m_needCreate = false;
		  m_isCreate = false;
		  m_wasCreate = false;
		  
		  m_needEnter = false;
		  m_isEnter = false;
		  m_wasEnter = false;
		  
		  m_isPath = false;
		}
	  
		// used in destroy time
		protected virtual void onDestroy() {}
	  
		// methods to enter & leave
		public void enter()
		{
		  // if is from path then must to wait until leave is done
		  if (m_isPath) return;
	  
		  // The enter sequence runs once per create or leave cycle. A call before create, or while
		  // already entered, only sets m_needEnter.
		  if (m_wasCreate == true && m_isEnter == false && m_wasEnter == false)
		  {
			m_needEnter = false;
			m_isEnter = true;
			
			unHide();
		
			// must to wait all scenes are created without errors before execute this code
			onEnter();
			m_wasEnter = true;
			
			// reforca pq quando abre a toolbar na enterGame chamada antes do create o que faz
			// toda a viewToolbar esconder no mobile
			LGVObject o = gameObject.GetComponent<LGVObject> ();
			if (o != null)
				o.setSubviewHeight (0);

			if (m_toolbar != null)
			{
				m_toolbar.enter();
			}
			afterEnter();
		}
		else
		{
			m_needEnter = true;
		}		
		}
		
		protected virtual void onEnter() {}
		
		// this method is executed after onEnter
		protected virtual void afterEnter() {}
		
		public void leave()
		{
			// The toolbar is told to leave even when this scene never entered.
			if (m_toolbar != null)
			{
				m_toolbar.leave();
			}
		  
		  if (m_isEnter == false)
			return;
			
		  // onLeave fires only for a fully entered scene that is not flagged for pop.
		  if (m_needsPop == false && m_wasEnter == true)
			onLeave();
		  
		  m_needEnter = false;
		  m_isEnter = false;
		  m_wasEnter = false;
		  
		  m_isPath = false;
		}
		
		// used in leave time
		protected virtual void onLeave() {}
	  
	  
		// methods to transition between scenes
		public void willAppear()
		{
		  onWillAppear();
		}
	  
		protected virtual void onWillAppear() {}
	  
		public void willDisappear()
		{
		  onWillDisappear();
		}
	  
		protected virtual void onWillDisappear() {}
	  
		public void didAppear()
		{
		  onDidAppear();
		}
	  
		protected virtual void onDidAppear() {}
	  
		public void didDisappear()
		{
		  onDidDisappear();
		}
	  
		protected virtual void onDidDisappear() {}

		protected virtual void onWake() { }
		protected virtual void onSleep() { }
		
		protected virtual void onWakeTry() { }
		protected virtual void onSleepTry() { }

		protected virtual void onAppWake() { }
		protected virtual void onAppSleep() { }

		/// <summary>
		/// wake, sleep and their Try and app variants only log and call the matching hook.
		/// </summary>
		public void wake()
		{
			LGApplication.log("<color=#ffff00>NavigatorScene", "Wake</color>");
			onWake();
		}
		
		public void sleep()
		{
			LGApplication.log("<color=#ffff00>NavigatorScene", "Sleep</color>");
			onSleep();
		}
		
		public void wakeTry()
		{
			LGApplication.log("<color=#ffff00>NavigatorScene", "WakeTry</color>");
			onWakeTry();
		}
		
		public void sleepTry()
		{
			LGApplication.log("<color=#ffff00>NavigatorScene", "SleepTry</color>");
			onSleepTry();
		}
		
		public void appWake()
		{
			LGApplication.log("<color=#ffff00>NavigatorScene", "AppWake</color>");
			onAppWake();
		}

		public void appSleep()
		{
			LGApplication.log("<color=#ffff00>NavigatorScene", "AppSleep</color>");
			onAppSleep();
		}

		// change position animation
		public virtual void onChangePosition(float tt) {}
		
		/// <summary>
		/// Adds tt to m_transTime, capped at 1, and lerps the body x from initPosition to
		/// m_transtox. With initPosition 0, a target of -640 and tt of 0.25, four calls give -160,
		/// -320, -480 and -640. When both flags are set, lvlstart is tested first.
		/// </summary>
		public int changePosition(float tt) // animation callback
		{
		  // Suffix .0 pq esta trabalhando com variavel flutuante
		  m_transTime = Mathf.Min(1.0f, m_transTime + tt); // posicao atual
		  float x = Mathf.Lerp(initPosition, m_transtox, m_transTime);
		  m_body.transform.localPosition = new Vector3(x, m_body.transform.localPosition.y, 0);
		
		  if (m_navbar != null)
		  {
			if (m_navbar.moveWithParent)
			{
				// Navbar and toolbar follow only on x; their local y is set to 0.
				m_navbar.transform.localPosition = new Vector3(x, 0, 0);
			}
		  }
		
		  if (m_toolbar != null)
		  {
			if (m_toolbar.moveWithParent)
			{
				m_toolbar.transform.localPosition = new Vector3(x, 0, 0);
			}
		  }

		  onChangePosition(tt);
		  
		  // is the first scene
		  if (lvlstart)
		  {
			// Arredonda posicao atual da scene para comparar com o destino
			if (Mathf.Round(m_body.transform.localPosition.x) <= m_transtox) // confirma se o fundo foi deslocado
			{
				return 1;
			}
		  }
		  
		  // is the last scene
		  if (lvlleave)
		  {
			// Arredonda posicao atual da scene para comparar com o destino
			if (Mathf.Round(m_body.transform.localPosition.x) >= m_transtox) // confirma se o fundo foi deslocado
			{
				return 2;
			}
		  }
		
		  return 0;
		}
	  
		public override void hide()
		{
		  // Deactivating the object and setting firstframe makes the next onUpdate run enter
		  // again.
		  gameObject.SetActive(false);
		  firstframe = true;// unity nao executa na primeira frame / scene view loop
		}
	  
		public override void unHide()
		{
		  gameObject.SetActive(true);
		}
	  
		protected bool checkEmail(string email)
		{
		  Regex r = new Regex ("^[\\w!#$%&'*+\\-/=?\\^_`{|}~]+(\\.[\\w!#$%&'*+\\-/=?\\^_`{|}~]+)*" + "@" + "((([\\-\\w]+\\.)+[a-zA-Z]{2,4})|(([0-9]{1,3}\\.){3}[0-9]{1,3}))$", RegexOptions.IgnoreCase);
		  Match m = r.Match (email);
		
		  if (m.Success)
			return true;
	  
		  return false;
		}
	  
		public void loadNavbar(string name, bool mwp)
		{
		  // The placeholder's world position is read first and applied again after AddChild
		  // parents the prefab instance under it. This needs the NavBar widget from create, a
		  // prefab with an LGVNavBar component, and a navigator set by init.
		  Vector3 pos = m_navbarPlace.transform.position;
		  
		  GameObject prefabNavBar = Resources.Load(LGApplication.getPathToPrefab(name)) as GameObject;
		  GameObject objNavBar = NGUITools.AddChild(m_navbarPlace.gameObject, prefabNavBar);

		  m_navbar = objNavBar.GetComponent<LGVNavBar>();
		  objNavBar.transform.position = pos;
		
		  m_navbar.moveWithParent = mwp;
		  m_navbar.create(m_navigator);
		}
	
		//o usuario apertou o botao soft back 2 vezes seguidas
		public virtual void onDoubleHardBackButtonPress()
		{
		}

		public virtual void onHardBackButtonPress()
		{
			// Default back handling goes back through the navigator given to init.
			m_navigator.sceneBack();
		}
	
		// lg proprietary toolbar loading system ;D
		public void loadToolbar(string name, bool mwp)
		{
		  Vector3 pos = m_toolbarPlace.transform.position;
		  
		  GameObject prefabToolbar = Resources.Load(LGApplication.getPathToPrefab(name)) as GameObject;
		  GameObject objToolbar = NGUITools.AddChild(m_toolbarPlace.gameObject, prefabToolbar);

		  m_toolbar = objToolbar.GetComponent<LGVToolBar>();
		  objToolbar.transform.position = pos;
		  
		  m_toolbar.moveWithParent = mwp;
		  m_toolbar.create(m_navigator);
		}
		
		// uses to receive events of toolbar
		public virtual void onEventNavbarBackTouch(object o) 
		{ 
		  LGEvent evt = (LGEvent) o;
	  
		  // Every navbar handler casts m_navbar to LGVNavBarLobby, so any other navbar type makes
		  // the cast throw. Each acts only when the event name matches that navbar's event.
		  if (evt.m_name == ((LGVNavBarLobby)m_navbar).eventBackTouch)
			LGApplication.log("From NavBar Event", evt.m_sender + evt.m_name);
		}
		
		public virtual void onEventNavbarBankTouch(object o) 
		{ 
		  LGEvent evt = (LGEvent) o;
	  
		  if (evt.m_name == ((LGVNavBarLobby)m_navbar).eventBankTouch)
		  {
			LGApplication.log(name + " Event", evt.m_sender + evt.m_name);
			
			// Opens the bank scene with a forward animation. The award and gift handlers below
			// pass the current user as context, and the mail handler passes the event data.
			LGApplication.app().navigator().sceneLoadWithAnimForw("LGSBank");
		  }
		}
	
		public virtual void onEventNavbarHeaderTouch(object o) 
		{ 
		  LGEvent evt = (LGEvent) o;
	  
		  if (evt.m_name == ((LGVNavBarLobby)m_navbar).eventHeaderTouch)
			LGApplication.log("From NavBar Event", evt.m_sender + evt.m_name);
		}
		
		public virtual void onEventNavbarNotificationAwardTouch(object o) 
		{ 
		  LGEvent evt = (LGEvent) o;
	  
		  if (evt.m_name == ((LGVNavBarLobby)m_navbar).eventNotificationAwardTouch)
		  {
			LGApplication.log("From NavBar Event", evt.m_sender + evt.m_name);
			LGApplication.app().navigator().sceneLoadWithAnimForw("LGSUserAward", LGMUser.lgMe());
		  }
		}

	  // Open UserGift menu
		public virtual void onEventNavbarNotificationGiftTouch(object o) 
		{ 
		  LGEvent evt = (LGEvent) o;
	  
		  if (evt.m_name == ((LGVNavBarLobby)m_navbar).eventNotificationGiftTouch)
		  {
			LGApplication.log("From NavBar Event", evt.m_sender + evt.m_name);
			LGApplication.app().navigator().sceneLoadWithAnimForw("LGSUserGift", LGMUser.lgMe());
		  }
		}
		
		public virtual void onEventNavbarNotificationMailTouch(object o) 
		{ 
		  LGEvent evt = (LGEvent) o;
	  
		  if (evt.m_name == ((LGVNavBarLobby)m_navbar).eventNotificationMailTouch)
		  {
			LGApplication.log("From NavBar Event", evt.m_sender + evt.m_name);
			LGApplication.app().navigator().sceneLoadWithAnimForw("LGSContacts", evt.m_data);
		  }
		}
	
		public virtual void onEventNavbarOptionsTouch(object o) 
		{ 
		  LGEvent evt = (LGEvent) o;
	  
		  if (evt.m_name == ((LGVNavBarLobby)m_navbar).eventOptionsTouch)
			LGApplication.log("From NavBar Event", evt.m_sender + evt.m_name);
		}
	  
		public virtual void onEventHelpTouch(object o) 
		{ 
		  LGEvent evt = (LGEvent) o;
	  
		  // The toolbar handlers likewise require an LGVToolBarLobby toolbar and only log matching
		  // events.
		  if (evt.m_name == ((LGVToolBarLobby)m_toolbar).eventHelpTouch)
			LGApplication.log("LGSLobby Event", evt.m_sender + evt.m_name);
		}

		public virtual void onEventProfileTouch(object o) 
		{ 
		  LGEvent evt = (LGEvent) o;
	  
		  if (evt.m_name == ((LGVToolBarLobby)m_toolbar).eventProfileTouch)
			LGApplication.log("LGSLobby Event", evt.m_sender + evt.m_name);
		}
		
		public virtual void onEventBankTouch(object o) 
		{ 
		  LGEvent evt = (LGEvent) o;
	  
		  if (evt.m_name == ((LGVToolBarLobby)m_toolbar).eventBankTouch)
			LGApplication.log("LGSLobby Event", evt.m_sender + evt.m_name);
		}
		
		private void Start()
		{
		  create();  
		  
		  // create clears lvlstart, so the scene is marked as starting only after create returns.
		  lvlstart = true;
		  lvlleave = false;
		}
	  
		public override void onUpdate()
		{
		  base.onUpdate();
		
		  if (firstframe)
		  {
			enter();
			firstframe = false;
		  }
		  
		}
	}

}
