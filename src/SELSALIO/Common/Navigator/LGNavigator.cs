/*
 * Keeps a stack of NGUI scene prefabs, shows the top one and runs the transitions between them.
 * The constructor points the shared skin atlases at app-specific ones through
 * `UIAtlas.replacement`, then `onCreate` loads and activates "LGSAppLoad" and forwards session and
 * application sleep/wake events to the current scene. Scenes sit in `m_scenes`, with the last
 * entry as the top. Activating a scene makes it `currentscene`, and the previous current scene
 * gets `leave`. Each transition adds an `UntAnimBase` component to the scene and records it in
 * `animations`; `onUpdate` advances these and calls their finish callbacks, which complete the
 * appear, disappear or destroy step.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SELSALIO.Common.Events;
using SELSALIO.Common.Navigator;
using PCSG;

using SELSALIO.Models;
using SELSALIO.Session;

namespace SELSALIO.Common.Navigator
{
    public class LGNavigator : LGObjectUpdate
    {
        /// <summary>
        /// Ordered scene stack: index 0 is the head and the last entry is the tail, which is the
        /// scene on top. Push methods call `init(this)` on entry, and pop methods call `destroy` on
        /// exit.
        /// </summary>
        private List<LGNavigatorScene> m_scenes = null;
        /// <summary>
        /// UIRoot object above the application root, used only to find the "Common" child in
        /// `onCreate`.
        /// </summary>
        private GameObject m_root = null;
        private long m_backTapTime = 0;
        /// <summary>
        /// Parent of every loaded scene prefab; its own panel depth is the base for
        /// `resetPanelsHeigth`.
        /// </summary>
        protected GameObject m_commonPanel = null;
        /// <summary>
        /// Target of the sleep/wake forwarding, assigned only by the `sceneActive*` methods; it is
        /// null until `onCreate` activates the first scene.
        /// </summary>
        private LGNavigatorScene currentscene;
        /// <summary>
        /// Running transitions. A callback receives an entry's position in this list, so entries
        /// must only be removed in the ways handled by the backward loop in `onUpdate`.
        /// </summary>
        protected List<UntAnimBase> animations;

        /// <summary>
        /// Set at the end of each `onUpdate` to whether the animation list is empty; `canDoBack`
        /// reads it.
        /// </summary>
        public bool noAnimPlaying = true;

        public LGNavigator()
        {
            m_uniqueName = "navigator";

            m_root = LGApplication.root().gameObject.GetComponentInParent<UIRoot>().gameObject;
            m_scenes = new List<LGNavigatorScene>();
            animations = new List<UntAnimBase>();

            // Each block loads a common atlas prefab and sets its replacement to the atlas at an
            // app-specific path, so widgets that reference the common atlas draw from that
            // replacement instead.
            GameObject go = Resources.Load<GameObject>("Skins/common_atlas");
            UIAtlas atlas = go.GetComponent<UIAtlas>();
            go = Resources.Load<GameObject>(LGApplication.getPathToAtlas());
            UIAtlas atlas2 = go.GetComponent<UIAtlas>();
            atlas.replacement = atlas2;

            GameObject go2 = Resources.Load<GameObject>("Skins/common2_atlas");
            UIAtlas atlas3 = go2.GetComponent<UIAtlas>();
            go2 = Resources.Load<GameObject>(LGApplication.getPathToAtlas2());
            UIAtlas atlas4 = go2.GetComponent<UIAtlas>();
            atlas3.replacement = atlas4;

            GameObject go3 = Resources.Load<GameObject>("Skins/common3_atlas");
            UIAtlas atlas5 = go3.GetComponent<UIAtlas>();
            go3 = Resources.Load<GameObject>(LGApplication.getPathToAtlas3());
            UIAtlas atlas6 = go3.GetComponent<UIAtlas>();
            atlas5.replacement = atlas6;

            GameObject go4 = Resources.Load<GameObject>("Skins/common_bg_atlas");
            UIAtlas atlas7 = go4.GetComponent<UIAtlas>();
            go4 = Resources.Load<GameObject>(LGApplication.getPathToBgAtlas());
            UIAtlas atlas8 = go4.GetComponent<UIAtlas>();
            atlas7.replacement = atlas8;

            GameObject go5 = Resources.Load<GameObject>("Skins/common_slice_atlas");
            UIAtlas atlas11 = go5.GetComponent<UIAtlas>();
            go5 = Resources.Load<GameObject>(LGApplication.getPathToSliceAtlas());
            UIAtlas atlas12 = go5.GetComponent<UIAtlas>();
            atlas11.replacement = atlas12;

            // Only apps whose name contains "nardi" get this extra redirection.
            if (LGApplication.app().name().Contains("nardi")) {
                GameObject go6 = Resources.Load<GameObject>("Skins/nardi_atlas");
                UIAtlas atlas9 = go6.GetComponent<UIAtlas>();
                go6 = Resources.Load<GameObject>(LGApplication.getPathToNardiAtlas());
                UIAtlas atlas10 = go6.GetComponent<UIAtlas>();
                atlas9.replacement = atlas10;
            }

            // Reuses the first block's variables for the game atlas.
            go = Resources.Load<GameObject>("Skins/game_atlas");
            atlas = go.GetComponent<UIAtlas>();
            go = Resources.Load<GameObject>(LGApplication.getPathToGameAtlas());
            atlas2 = go.GetComponent<UIAtlas>();
            atlas.replacement = atlas2;

            // Only apps whose name contains "durak" get the rus_deck redirection.
            if (LGApplication.app().name().Contains("durak"))
            {
                GameObject go6 = Resources.Load<GameObject>("Skins/rus_deck_atlas");
                UIAtlas atlas9 = go6.GetComponent<UIAtlas>();
                go6 = Resources.Load<GameObject>(LGApplication.getPathToRusDeckAtlas());
                UIAtlas atlas10 = go6.GetComponent<UIAtlas>();
                atlas9.replacement = atlas10;
            }
			
        }

        /// <summary>
        /// These six handlers pass the event straight to the current scene, so they rely on
        /// `onCreate` having set `currentscene` first.
        /// </summary>
        protected void onWake(LGEvent e)
        {
            this.currentscene.wake();
        }

        protected void onSleep(LGEvent e)
        {
            this.currentscene.sleep();
        }

        protected void onWakeTry(LGEvent e)
        {
            this.currentscene.wakeTry();
        }

        protected void onSleepTry(LGEvent e)
        {
            this.currentscene.sleepTry();
        }

        protected void onAppWake(LGEvent e)
        {
            this.currentscene.appWake();
        }

        protected void onAppSleep(LGEvent e)
        {
            this.currentscene.appSleep();
        }

        /// <summary>
        /// `m_commonPanel` must be found before `sceneLoad`, because `sceneLoad` adds the prefab
        /// under it and then renumbers its panels. The first scene is pushed and activated before
        /// ticking starts and before any event is signed, so the forwarding handlers always have a
        /// current scene.
        /// </summary>
        protected override Boolean onCreate()
        {
            m_commonPanel = m_root.transform.FindChild("Common").gameObject;

            LGNavigatorScene appLoad = sceneLoad("LGSAppLoad");

            scenePushTail(appLoad);
            sceneActiveTail();

            start(10, 10);
            eventSign(LGSession.eventSleep, onSleep);
            eventSign(LGSession.eventWake, onWake);
            eventSign(LGSession.eventSleepTry, onSleepTry);
            eventSign(LGSession.eventWakeTry, onWakeTry);

            eventSign(LGApplication.eventSleep, onAppSleep);
            eventSign(LGApplication.eventWake, onAppWake);
            return true;
        }

        protected override void onDestroy()
        {
            stop();
        }

        /// <summary>
        /// `i` is the entry's position in `animations`, as passed by `onUpdate`. After `didAppear`,
        /// the animation component is destroyed and its list entry removed, which leaves the
        /// scene's position in the stack unchanged.
        /// </summary>
        private void onAnimShowEnd(int i)
        {
            if(i >= 0)
            {
                LGNavigatorScene sc = animations[i].gameObject.GetComponent<LGNavigatorScene>();

                sc.didAppear ();

                UnityEngine.Object.Destroy(animations[i]);
                animations.RemoveAt(i);
            }
        }
        /// <summary>
        /// Like the show end, but once `didDisappear` has run the scene object is deactivated. The
        /// scene remains in `m_scenes`, so it can be shown again later by `sceneAnimateUnhide`.
        /// </summary>
        private void onAnimHideEnd(int i)
        {
            if(i >= 0)
            {
                LGNavigatorScene sc = animations[i].gameObject.GetComponent<LGNavigatorScene>();

                sc.didDisappear ();

                UnityEngine.Object.Destroy(animations[i]);
                animations.RemoveAt(i);

                sc.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Used for scenes already taken out of `m_scenes` (by `sceneBack`). After `didDisappear`,
        /// the scene's `destroy` runs and its GameObject is destroyed, ending its life.
        /// </summary>
        private void onAnimHideAndDestroyEnd(int i)
        {
            if(i >= 0)
            {
                LGNavigatorScene sc = animations[i].gameObject.GetComponent<LGNavigatorScene>();
                
                sc.didDisappear ();

                UnityEngine.Object.Destroy(animations[i]);
                animations.RemoveAt(i);


                sc.destroy();

                UnityEngine.Object.Destroy(sc.gameObject);
            }
        }

        /// <summary>
        /// Needs at least two scenes. The top is removed from the list first, so `sceneActiveTail`
        /// activates the one below it. The removed scene lives on only through its remove
        /// animation, which destroys it at the end. The new top is unhidden with `NoAnim` over 0.3
        /// seconds.
        /// </summary>
        public void sceneBack()
        {
            if (sceneCount() > 1)
            {
                LGNavigatorScene last = m_scenes[m_scenes.Count - 1];

                m_scenes.RemoveAt(m_scenes.Count - 1);

                sceneAnimateRemove(last, typeof(FromCenterToRight), 0.3f);
                
                sceneActiveTail();
                
                sceneAnimateUnhide(sceneTail(), typeof(NoAnim), 0.3f);
            }
        }

        /// <summary>
        /// Pops and destroys the top at once, with no animation and no
        /// `willDisappear`/`didDisappear` calls; no other scene is activated.
        /// </summary>
        public void sceneKillTail()
        {
            sceneDestroy(scenePopTail());
        }

        public void sceneHide( LGNavigatorScene scene )
        {
            // Unity's bool conversion is false for both null and destroyed objects, so either case
            // is logged instead of hidden.
            if (scene)
                scene.hide ();
            else 
                LGApplication.log("<color=red>LGNavigator", "sceneHide no scene</color>");
        }

        /// <summary>
        /// Gives every descendant panel of the common panel a distinct, increasing depth. Inactive
        /// ones are included, and the order is the order `GetComponentsInChildren` returns them.
        /// For example, if the common panel is at depth 5 and three child panels are found, they
        /// get depths 6, 7 and 8. `IsChildOf` is also true for the transform itself, which is why
        /// the common panel is excluded by a separate check.
        /// </summary>
        protected void resetPanelsHeigth()
        {
            UIPanel[] panels = m_commonPanel.GetComponentsInChildren<UIPanel>(true);

            int heigth = m_commonPanel.GetComponent<UIPanel>().depth + 1;

            for(int i = 0; i < panels.Length; i++)
            {
                if(panels[i].transform.IsChildOf(m_commonPanel.transform) && panels[i].gameObject != m_commonPanel)
                {
                    panels[i].depth = heigth++;
                }
            }
        }

        /// <summary>
        /// Hides the scene just below the top; does nothing with fewer than two scenes.
        /// </summary>
        public void sceneHidePrevious()
        {
            if (sceneCount() > 1)
                sceneAt(sceneCount() - 2).hide();
        }

        protected LGNavigatorScene sceneLoad( string name )
        {
            return sceneLoad (name, null);
        }

        /// <summary>
        /// Loads the prefab by name, instantiates it under the common panel and renames the new
        /// object to `name`. `location` and `scenePopToPart` later match on the scene component's
        /// name, which equals `name` only when that component is on the prefab's root object. The
        /// scene is returned but not pushed: callers must push it. The new panels are then
        /// renumbered.
        /// </summary>
        protected LGNavigatorScene sceneLoad( String name, System.Object context )
        {
            UnityEngine.Object prefab = Resources.Load( LGApplication.getPathToPrefab( name ) );

            GameObject sceneGo = NGUITools.AddChild (m_commonPanel, (GameObject)prefab);

            sceneGo.name = name;

            LGNavigatorScene scene = sceneGo.GetComponentInChildren<LGNavigatorScene> ();

            scene.m_context = context;

            resetPanelsHeigth();

            return scene;
        }

        /// <summary>
        /// Destroys only the GameObject; the list entry and the `destroy` lifecycle call are left
        /// to the caller (for example `scenePopAt`).
        /// </summary>
        protected void sceneDestroy( LGNavigatorScene scene )
        {
            NGUITools.Destroy(scene.gameObject);
        }

        // ANIM
        // ANIM
        // ANIM
        // ANIM
        // ANIM
        // ANIM

        protected void sceneAnimateHide( LGNavigatorScene sc, System.Type anim, float AnimLength = 0)
        {
            // A length of zero or less becomes `float.Epsilon`, so the animation still gets a
            // positive length.
            if ( AnimLength <= 0 )
                AnimLength = float.Epsilon;

            // Old animations are removed from the list and destroyed immediately rather than at
            // frame end, so the `GetComponent` below finds the newly added one. A removed
            // animation's finish callback never runs, so its pending `didAppear` or disappear step
            // is dropped.
            UntAnimBase[] ana = sc.GetComponents<UntAnimBase>();

            for(int i=ana.Length-1; i >= 0; i--){

                animations.Remove(ana[i]);
                UnityEngine.Object.DestroyImmediate(ana[i]);
            }

            sc.gameObject.AddComponent(anim);

            UntAnimBase a = sc.gameObject.GetComponent<UntAnimBase>();

            a.length = AnimLength;

            a.UntStart();
            
            sc.willDisappear ();

            // Finishing runs `onAnimHideEnd`, which deactivates the scene but leaves it on the
            // stack.
            a.onAnimFin = onAnimHideEnd;

            animations.Add(a);
        }

        protected void sceneAnimateShow( LGNavigatorScene sc, System.Type anim, float AnimLength = 0)
        {
            if ( AnimLength <= 0 )
                AnimLength = float.Epsilon;

            UntAnimBase[] ana = sc.GetComponents<UntAnimBase>();
            
            for(int i=ana.Length-1; i >= 0; i--){
                
                animations.Remove(ana[i]);
                UnityEngine.Object.DestroyImmediate(ana[i]);
            }
            
            // Unlike unhide, show first sets the subview height of an `LGVObject` on the scene to
            // 0, if one is present.
            LGVObject vo = sc.gameObject.GetComponent<LGVObject>();
            if(vo != null)
            {
                vo.setSubviewHeight( 0 );
            }
            
            sc.gameObject.AddComponent(anim);
            
            UntAnimBase a = sc.gameObject.GetComponent<UntAnimBase>();
            
            a.length = AnimLength;
            
            a.UntStart();

            sc.willAppear ();

            a.onAnimFin = onAnimShowEnd;

            animations.Add(a);
        }

        /// <summary>
        /// Same steps as show, minus the `LGVObject` reset; it is used to bring back a scene that
        /// is already on the stack.
        /// </summary>
        protected void sceneAnimateUnhide( LGNavigatorScene sc, System.Type anim, float AnimLength = 0)
        {
            if ( AnimLength <= 0 )
                AnimLength = float.Epsilon;

            UntAnimBase[] ana = sc.GetComponents<UntAnimBase>();
            
            for(int i=ana.Length-1; i >= 0; i--){
                
                animations.Remove(ana[i]);
                UnityEngine.Object.DestroyImmediate(ana[i]);
            }
            
            sc.gameObject.AddComponent(anim);
            
            UntAnimBase a = sc.gameObject.GetComponent<UntAnimBase>();
            
            a.length = AnimLength;
            
            a.UntStart();

            sc.willAppear ();

            a.onAnimFin = onAnimShowEnd;

            animations.Add(a);
        }

        /// <summary>
        /// Same steps as hide, but finishing runs `onAnimHideAndDestroyEnd`, so the scene is
        /// destroyed once it has disappeared.
        /// </summary>
        protected void sceneAnimateRemove( LGNavigatorScene sc, System.Type anim, float AnimLength = 0)
        {
            if ( AnimLength <= 0 )
                AnimLength = float.Epsilon;
            
            UntAnimBase[] ana = sc.GetComponents<UntAnimBase>();
            
            for(int i=ana.Length-1; i >= 0; i--){
                
                animations.Remove(ana[i]);
                UnityEngine.Object.DestroyImmediate(ana[i]);
            }
            
            sc.gameObject.AddComponent(anim);
            
            UntAnimBase a = sc.gameObject.GetComponent<UntAnimBase>();
            
            a.length = AnimLength;
            
            a.UntStart();
            
            sc.willDisappear ();

            a.onAnimFin = onAnimHideAndDestroyEnd;

            animations.Add(a);
        }

        // ANIM
        // ANIM
        // ANIM
        // ANIM
        // ANIM
        // ANIM

        public LGNavigatorScene sceneLoadWithoutAnim( string name )
        {
            return sceneLoadWithoutAnim (name, null);
        }

        /// <summary>
        /// Hides the current top with `NoAnim` (epsilon length), then loads, pushes and activates
        /// the new scene. It then shows the new tail, so the previous top is deactivated on the
        /// next update.
        /// </summary>
        public LGNavigatorScene sceneLoadWithoutAnim( String name, System.Object context )
        {
            if (sceneCount() > 0)
                sceneAnimateHide(sceneTail(), typeof(NoAnim));
                
            LGNavigatorScene sceneLoad = sceneLoadWithoutAnimInternal (name, context);
            
            sceneAnimateShow(sceneTail(), typeof(NoAnim));
            return sceneLoad;
        }

        /// <summary>
        /// Activating the new tail calls `leave` on the previous current scene and `enter` on the
        /// new one.
        /// </summary>
        protected LGNavigatorScene sceneLoadWithoutAnimInternal( String name, System.Object context )
        {
            LGNavigatorScene scene = sceneLoad(name, context);
            
            scenePushTail(scene);
            
            sceneActiveTail();
            
            return scene;
        }

        public LGNavigatorScene sceneLoadWithAnimForw( String name )
        {
            return sceneLoadWithAnimForw (name, null);
        }

        /// <summary>
        /// The old top is hidden over 0.3 seconds while the new scene slides in from the right over
        /// the same time.
        /// </summary>
        public LGNavigatorScene sceneLoadWithAnimForw( String name, System.Object context )
        {
            if (sceneCount() > 0)
                sceneAnimateHide(sceneTail(), typeof(NoAnim), 0.3f);
            
            LGNavigatorScene scene = sceneLoadWithoutAnimInternal (name, context);
            
            sceneAnimateShow(sceneTail(), typeof(FromRightToCenter), 0.3f);
            
            return scene;
        }

        public int IndexOfScene( LGNavigatorScene sc )
        {
            return m_scenes.IndexOf(sc);
        }

        /// <summary>
        /// Splits `path` on '/'. With one segment, that scene is pushed forward. With more, the
        /// lobby is brought to the top and then, depending on segment count, quick and game scenes
        /// are pushed. Example: for "x/abc/def/g" the lobby is shown, then "LGSQuick" with an
        /// `LGMRoom` built from "abc.def", then "LGSGame" with the whole path as its context;
        /// `temp[0]` is used only in the single-segment case.
        /// </summary>
        public void location( String path )
        {
            Debug.Log("<b>Location</b>");

            String[] temp = path.Split('/');
            if (temp.Length == 1)
            {
                sceneLoadWithAnimForw(temp[0]);
            }

            // Lobby matching is case-insensitive on "lgslobby". If the lobby is already on top,
            // this step is skipped.
            if (temp.Length > 1 && sceneAt(sceneCount() - 1).name.ToLower() != "lgslobby")
            {
                LGNavigatorScene prews = null;

                int index = -1;

                // Searches downward from just below the top for the nearest lobby. If one is
                // found, every scene above it is finished and destroyed without animation, and the
                // lobby is then activated and unhidden; otherwise a new lobby is loaded.
                for (int i = m_scenes.Count - 2; i >= 0; i--)
                {
                    prews = m_scenes[i];
                    if (prews.name.ToLower() == "lgslobby")
                    {
                        index = i;
                        break;
                    }
                }

                if (index >= 0)
                {
                    for (int i = m_scenes.Count - 1; i > index; i--)
                    {
                        LGNavigatorScene s = m_scenes[i];
                        s.willDisappear();
                        s.didDisappear();

                        sceneDestroy(scenePopAt(i));
                    }

                    sceneActiveTail();

                    sceneAnimateUnhide(sceneTail(), typeof(NoAnim));
                }
                else 
                {
                    sceneLoadWithoutAnim("LGSLobby");
                }
            }

            if (temp.Length > 2)
            {
                sceneLoadWithoutAnim("LGSQuick", new LGMRoom(temp[1] + "." + temp[2]));
            }

            if (temp.Length > 3)
            {
                sceneLoadWithoutAnim("LGSGame", path);
            }
        }

        public bool canDoBack()
        {
            // Back is allowed only when no transition was left after the last update and the
            // application has not locked the back button.
            return noAnimPlaying && LGApplication.app().isBackButtonLock() == false;
        }
        
        int ft;
        /// <summary>
        /// Iterates backward because a finish callback removes entry `i`; the lower indices still
        /// to be visited keep their positions. A finished animation with no callback is logged and
        /// stays in the list, which keeps `noAnimPlaying` false.
        /// </summary>
        protected override void onUpdate(long now)
        {
            noAnimPlaying = true;
            if (animations.Count != ft) {
                ft = animations.Count;
            }

            for(int i=animations.Count-1; i >= 0; i--)
            {
                if (animations[i].UntUpdate(UnityEngine.Time.deltaTime))
                {
                    if(animations[i].onAnimFin != null)
                    {
                        animations[i].onAnimFin(i);
                    }
                    else
                    {
                        Debug.LogError("NO OnAnimFin");
                    }
                }
                
            }

            noAnimPlaying = animations.Count == 0;
        }

        /// <summary>
        /// The push methods return -1 for a null or destroyed scene. Otherwise they return
        /// `IndexOf`, which gives the first position of that scene; this is earlier than the insert
        /// point if the same scene was already listed.
        /// </summary>
        public Int32 scenePushHead(LGNavigatorScene scene)
        {
            if(scene)
            {
                m_scenes.Insert(0, scene);
                scene.init(this);
                return m_scenes.IndexOf(scene);
            }
            else return -1;
        }

        public Int32 scenePushTail(LGNavigatorScene scene)
        {
            if(scene)
            {
                m_scenes.Add(scene);
                scene.init(this);
                return m_scenes.IndexOf(scene);
            }
            else return -1;
        }

        public Int32 scenePushAt(LGNavigatorScene scene, Int32 i)
        {
            if(scene)
            {
                m_scenes.Insert(i, scene);
                scene.init(this);
                return m_scenes.IndexOf(scene);
            }
            else return -1;
        }

        /// <summary>
        /// Removes the head before calling `destroy`; the tail and indexed pops call `destroy`
        /// before removing. None of the three destroys the GameObject.
        /// </summary>
        public LGNavigatorScene scenePopHead()
        {
            LGNavigatorScene scene = sceneHead();

            if(scene)
            {
                m_scenes.RemoveAt(0);
                scene.destroy();
                return scene;
            }
            else return null;
        }

        public LGNavigatorScene scenePopTail()
        {
            LGNavigatorScene scene = sceneTail();

            if(scene)
            {
                scene.destroy();
                m_scenes.RemoveAt(sceneCount()-1);
                return scene;
            }
            else return null;
        }

        /// <summary>
        /// An out-of-range index gives null through `sceneAt`, and nothing is changed.
        /// </summary>
        public LGNavigatorScene scenePopAt(Int32 i)
        {
            LGNavigatorScene scene = sceneAt(i);
            
            if(scene)
            {
                scene.destroy();
                m_scenes.RemoveAt(i);
                return scene;
            }
            else return null;
        }

        /// <summary>
        /// Finds the scene nearest the top whose name matches any entry, ignoring case. `prews` is
        /// reset after every non-match, so null means no match. The scenes strictly between the
        /// match and the top are finished and destroyed, but the top itself is kept. Example: for
        /// [A, Lobby, B, C] and "Lobby", B is removed, leaving [A, Lobby, C] for `scenePopTo` to
        /// handle.
        /// </summary>
        protected LGNavigatorScene scenePopToPart(String[] name)
        {
            Int32 index = -1;

            LGNavigatorScene prews = null;
            for(int i = m_scenes.Count-1; i >= 0; i--)
            {
                prews = m_scenes[i];

                bool loopbreak = false;

                for (int j = 0; j < name.Length; j++) 
                {
                    if(prews.name.ToLower() == name[j].ToLower())
                    {
                        index = i;

                        loopbreak = true;

                        break;
                    }
                }

                if (loopbreak)
                        break;
                
                prews = null;
            }

            if(prews == null)
            { 
                return null;
            }
            else
            {
                for(int i=m_scenes.Count-2; i > index; i--)
                {
                    LGNavigatorScene s = m_scenes[i];
                    s.willDisappear ();
                    s.didDisappear();
                    
                    sceneDestroy( scenePopAt(i) );
                }
                return prews;
            }   
        }

        /// <summary>
        /// Here `prews` is not reset inside the loop, so the `index &lt; 0` check is what detects a
        /// missing name.
        /// </summary>
        protected LGNavigatorScene scenePopToPart(String name)
        {
            Int32 index = -1;

            String _name = name.ToLower();
            
            LGNavigatorScene prews = null;
            for(Int32 i = m_scenes.Count-1; i >= 0; i--)
            {
                prews = m_scenes[i];
                if(prews.name.ToLower() == _name)
                {
                    index = i;
                    break;
                }
            }

            if(prews == null || index < 0)
            { 
                return null;
            }
            else
            {
                for(Int32 i=m_scenes.Count-2; i > index; i--)
                {
                    LGNavigatorScene s = m_scenes[i];
                    s.willDisappear ();
                    s.didDisappear();
                    
                    sceneDestroy( scenePopAt(i) );
                }
                return prews;
            }
        }

        //  Pop to scene
        public LGNavigatorScene scenePopTo(String[] name)
        {
            // If the match is not on top, `sceneBack` animates the remaining top scene out and
            // activates the match. If no scene matches, null is returned and the stack is left
            // alone.
            LGNavigatorScene pops = scenePopToPart(name);

            if (pops != null && pops != sceneTail())
                sceneBack();

            return pops;
        }

        //  Pop to scene
        public LGNavigatorScene scenePopTo(String name)
        {
            LGNavigatorScene pops = scenePopToPart(name);
            
            if (pops != null && pops != sceneTail())
                sceneBack();
            
            return pops;
        }

        public LGNavigatorScene scenePopToAndPush(String name, String name2)
        {
            // `name2` is pushed even when no scene matched. Its forward load hides the scene just
            // returned to, replacing the unhide animation that `sceneBack` gave it.
            scenePopTo(name);
            
            return sceneLoadWithAnimForw(name2);
        }

        public LGNavigatorScene scenePopToAndPush(String name, String name2, System.Object context)
        {
            scenePopTo(name);
            
            return sceneLoadWithAnimForw(name2, context);
        }

        public LGNavigatorScene scenePopToAndPush(String[] name, String name2)
        {
            scenePopTo(name);
            
            return sceneLoadWithAnimForw(name2);
        }

        public LGNavigatorScene scenePopToAndPush(String[] name, String name2, System.Object context)
        {
            scenePopTo(name);
            
            return sceneLoadWithAnimForw(name2, context);
        }

        public Int32 sceneCount()
        {
            return m_scenes.Count;
        }

        public LGNavigatorScene sceneAt(Int32 i)
        {
            // Returns null rather than throwing for an out-of-range index.
            if(i >= 0 && i < sceneCount())
            {
                return m_scenes[i];
            }
            return null;
        }

        public LGNavigatorScene sceneHead()
        {
            if(sceneCount() > 0)
            {
                return m_scenes[0];
            }
            return null;
        }

        public LGNavigatorScene sceneTail()
        {
            if(sceneCount() > 0)
            {
                return m_scenes[sceneCount()-1];
            }
            return null;
        }

        /// <summary>
        /// The three activate methods unhide the scene, then call `leave` on the previous current
        /// scene, even when that is the same scene. `enter` runs only while the scene's
        /// `m_wasEnter` is false. Each returns null for an empty stack or an invalid index, with no
        /// state changed.
        /// </summary>
        public LGNavigatorScene sceneActiveHead()
        {
            LGNavigatorScene scene = sceneHead();

            if(scene)
            {
                scene.unHide();

                if(currentscene != null)
                {
                    currentscene.leave();
                }
                
                currentscene = scene;
                
                if(scene.m_wasEnter == false)
                {
                    scene.enter();
                }

                return scene;
            }
            else return null;
        }

        public LGNavigatorScene sceneActiveTail()
        {
            LGNavigatorScene scene = sceneTail();
            
            if(scene)
            {
                scene.unHide();
                
                if(currentscene != null)
                {
                    currentscene.leave();
                }
                
                currentscene = scene;
                
                if(scene.m_wasEnter == false)
                {
                    scene.enter();
                }
                
                return scene;
            }
            else return null;
        }

        public LGNavigatorScene sceneActiveAt(Int32 i)
        {
            LGNavigatorScene scene = sceneAt(i);
            
            if(scene)
            {
                scene.unHide();
                
                if(currentscene != null)
                {
                    currentscene.leave();
                }
                
                currentscene = scene;
                
                if(scene.m_wasEnter == false)
                {
                    scene.enter();
                }
                
                return scene;
            }
            else return null;
        }
    }
}
