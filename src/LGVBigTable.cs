/*
 * Shows one game table as a widget that switches between three child layouts: a placeholder while
 * no table data is available, a destroyed state, and a places layout with seats, bet, time, info
 * labels and play/watch buttons. Callers create it with table(), which places the prefab inside a
 * parent and stores the scene used for navigation. onStart then finds the layouts, labels and
 * buttons by name and applies the current table_type. setTableModel fills the places layout from
 * an LGMTable and needs those lookups done first. The click handlers record whether the player
 * wants to watch and hand the table to the scene.
 */
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Models;

public class LGVBigTable : LGVObject {

    /// <summary>
    /// Selects which of the three child layouts setTableType leaves visible; the other two are
    /// hidden.
    /// </summary>
    public enum tableType {
        Empty,      // Столик ещё не создался, должен показываться при невозможности получения данных о столике
        Destroyed,  // Столик разрушен
        Places,     // Обычный столик
    }

    protected LGVObject m_empty = null; // Создаётся, если нет возможности получить данные о столиках
    protected LGVObject m_destroyed = null; // Создаётся, если столик уже создан, но ещё не играется
    protected LGVObject m_places = null; // Создаётся, если столик создан и играется

    /// <summary>
    /// Model last passed to setTableModel, including null; placeButtonType, resetUserView and every
    /// click handler read it without a null check.
    /// </summary>
    public LGMTable m_table;

    /// <summary>
    /// Labels and button sprites below are all found under the Places layout in onStart, so they
    /// stay null until onStart has run.
    /// </summary>
    protected UILabel m_betLabel;
    protected UILabel m_timeLabel;
    protected UILabel m_infoL;
    protected UILabel m_infoM;
    protected UILabel m_infoR;

    /// <summary>
    /// After setTableModel passes its early checks, exactly one of the three play sprites and one
    /// of the three watch sprites is active.
    /// </summary>
    protected UISprite m_buttonPlay;
    protected UISprite m_buttonPlayPass;
    protected UISprite m_buttonPlayLock;
    protected UISprite m_buttonWatch;
    protected UISprite m_buttonWatchPass;
    protected UISprite m_buttonWatchLock;

    // SceneSegue
    private ILGNavbarSegue m_scene = null;
    /// <summary>
    /// Kept separately so a type assigned before onStart can still be applied by onStart;
    /// setTableType skips any layout that has not been found yet.
    /// </summary>
    protected tableType m_table_type = tableType.Empty;

    /// <summary>
    /// Instantiates the prefab as a child of parent, keeps the scene for the click handlers and
    /// sizes the root widget to the parent's width and height; the child lookups are left to
    /// onStart.
    /// </summary>
    static public new LGVBigTable table(UIWidget parent, SELSALIO.Common.ILGNavbarSegue scene) {
        Object prefab = Resources.Load(LGApplication.getPathToPrefab("LGVBigTable"));
        GameObject object_go = NGUITools.AddChild(parent.gameObject, prefab as GameObject);
        LGVBigTable view = object_go.GetComponent<LGVBigTable>();
        view.m_scene = scene;

        UIWidget widget = object_go.GetComponent<UIWidget>();
        widget.width = parent.width;
        widget.height = parent.height;

        return view;
    }

    /// <summary>
    /// Maps a seat index to the corner suffix of the user-view prefab for a table with placeCount
    /// seats; for example 6 seats and nom 4 give "BR", which loads "User/LGVUserInTableBR". A count
    /// outside 2..10 or an index past the count falls through to "TL".
    /// </summary>
    protected string getPlaceNameEnd(int placeCount, int nom) {
        switch (placeCount) {
            case 2:
                switch (nom) {
                    case 0: return "TL";
                    case 1: return "BR";
                }
                break;

            case 3:
                switch (nom) {
                    case 0: return "TL";
                    case 1: return "BR";
                    case 2: return "BL";
                }
                break;

            case 4:
                switch (nom) {
                    case 0: return "TL";
                    case 1: return "TR";
                    case 2: return "BR";
                    case 3: return "BL";
                }
                break;

            case 5:
                switch (nom) {
                    case 0: return "TL";
                    case 1: return "TL";
                    case 2: return "TR";
                    case 3: return "BR";
                    case 4: return "BL";
                }
                break;

            case 6:
                switch (nom) {
                    case 0: return "TL";
                    case 1: return "TL";
                    case 2: return "TR";
                    case 3: return "BR";
                    case 4: return "BR";
                    case 5: return "BL";
                }
                break;

            case 7:
                switch (nom) {
                    case 0: return "TL";
                    case 1: return "TL";
                    case 2: return "TR";
                    case 3: return "TR";
                    case 4: return "BR";
                    case 5: return "BR";
                    case 6: return "BL";
                }
                break;

            case 8:
                switch (nom) {
                    case 0: return "TL";
                    case 1: return "TL";
                    case 2: return "TR";
                    case 3: return "TR";
                    case 4: return "BR";
                    case 5: return "BR";
                    case 6: return "BL";
                    case 7: return "BL";
                }
                break;

            case 9:
                switch (nom) {
                    case 0: return "TL";
                    case 1: return "TL";
                    case 2: return "TL";
                    case 3: return "TR";
                    case 4: return "TR";
                    case 5: return "BR";
                    case 6: return "BR";
                    case 7: return "BL";
                    case 8: return "BL";
                }
                break;

            case 10:
                switch (nom) {
                    case 0: return "TL";
                    case 1: return "TL";
                    case 2: return "TL";
                    case 3: return "TR";
                    case 4: return "TR";
                    case 5: return "BR";
                    case 6: return "BR";
                    case 7: return "BR";
                    case 8: return "BL";
                    case 9: return "BL";
                }
                break;
        }

        return "TL";    // это ошибка
    }

    /// <summary>
    /// Loads the user-view prefab whose name ends with the suffix o, adds it under parent and
    /// stretches its widget to the parent's size.
    /// </summary>
    protected LGVUser addUserView(UIWidget parent, string o) {
        Object prefab = Resources.Load(LGApplication.getPathToPrefab("User/LGVUserInTable"+o));
        GameObject object_go = NGUITools.AddChild(parent.gameObject, prefab as GameObject);
        LGVUser view = object_go.GetComponent<LGVUser>();

        UIWidget widget = object_go.GetComponent<UIWidget>();
        widget.width = parent.width;
        widget.height = parent.height;

        return view;
    }

    // Тип кнопки
    protected int placeButtonType() {
        // Если у игрока не хватает денег, то он не может сюда сесть - при любом pass'е
        long moneyNow = LGApplication.app().session().balance();

        // Текущий баланс
        if (!m_table.m_private) {
            // Это не игровой стол "за пазарами"
            if (m_table.m_placeFree == 0 || m_table.m_bet > moneyNow) {
                // Return codes are 1 for an open public seat, 2 for an open private seat and 3 for
                // a locked seat; resetUserView uses the same codes to pick sprites and the click
                // handler. The lock test is the same in both branches, so privacy only matters for
                // open seats: with balance 500 and bet 1000 the result is 3 either way.
                return 3;   // Если стол уже полон или у меня мало денег, то отображается кнопка закрыта/замок
            }

            return 1;   // Обычная игра
        } else {
            // Это игровой стол "за пазарами" с введением пароля
            if (m_table.m_placeFree == 0 || m_table.m_bet > moneyNow) {
                return 3;   // Если стол уже полон или у меня мало денег, то отображается кнопка закрыта/замок
            }

            return 2;   // Игра с паролем
        }
    }
                                               
    // Спрайт кнопки в обычном режиме
    protected string buttonSpriteNormal(int type) {
        // Unknown codes yield "noimg", the same name resetUserView gives occupied seats.
        switch (type) {
            case 1: return "main_table_place_up";
            case 2: return "main_table_place_yellow_up";
            case 3: return "main_table_place_close";
        }
        
        return "noimg";
    }

    // Спрайт кнопки в нажатом режиме
    protected string buttonSpritePresed(int type) {
        // Code 3 returns the same closed sprite as the normal state, so a locked seat looks
        // unchanged when pressed.
        switch (type) {
            case 1: return "main_table_place_down";
            case 2: return "main_table_place_yellow_down";
            case 3: return "main_table_place_close";
        }
        
        return "noimg";
    }

    // Пересоздание места для игрока
    protected void resetUserView(int placeCount, int nom) {
        // Seat containers are named "Place N" for the layout and "PlaceK" with K = nom + 1 and no
        // space; for placeCount 4 and nom 2 the path is "Place 4" then "Place3".
        LGVObject parentPlace = m_places.find<LGVObject>("Place "+placeCount).find<LGVObject>("Place"+(nom+1));

        // Нужно стащить и удалить старый LGVUser
        LGVObject usromOld = parentPlace.find<LGVUser>();
        // Removing the previous view keeps repeated setTableModel calls from stacking several user
        // views in one seat.
        if (usromOld != null) parentPlace.removeChild(usromOld);
        
        // Теперь пересделение LGVUser
        LGVUser usrom = addUserView(parentPlace.GetComponent<UIWidget>(), getPlaceNameEnd(placeCount, nom));
        // The new view receives the seat widget's depth.
        usrom.setSubviewHeight(parentPlace.GetComponent<UIWidget>().depth);

        // Indexes the model's place list by nom, so the list must hold at least placeCount
        // entries; setTableModel passes its own Count as placeCount.
        if (m_table.m_places[nom].m_user != null) {
            // Есть игрок
            usrom.setUser(m_table.m_places[nom].m_user, false);
            usrom.m_gameId = m_table.gameId();
            // An occupied seat gets no button sprites but keeps its button on, so tapping the
            // avatar opens that user's info.
            usrom.setAvatarButtonSprites("noimg", "noimg", "noimg", "noimg");
            usrom.turnOnButton(true);
            usrom.setAvatarButtonDelegateUser(onUserInfo);
        } else {
            // Нет игрока
            usrom.reset();
            // An empty seat's sprites and handler follow the current balance, free places and
            // privacy, so they are only refreshed when setTableModel runs again.
            int buttType = placeButtonType();
            usrom.setAvatarButtonSprites(buttonSpriteNormal(buttType), buttonSpriteNormal(buttType), buttonSpritePresed(buttType), buttonSpriteNormal(buttType));
            usrom.turnOnButton(true);
            switch (buttType) {
                case 1:     // Обычный
                    usrom.setAvatarButtonDelegate(onTablePlay); break;
                case 2:     // С паролем
                    usrom.setAvatarButtonDelegate(onTablePlayPass); break;
                case 3:     // Закрытый с замком
                    usrom.setAvatarButtonDelegate(onTablePlayLock); break;
                default:    // Непонятно
                    usrom.setAvatarButtonDelegate(null); break;
            }
        }
    }

    private void onUserInfo(LGMUser user) {
        // Navigates forward to the user info scene and passes the tapped user to it.
        LGApplication.app().navigator().sceneLoadWithAnimForw("LGSUserInfo", user);
    }

    // Задаётся модель
    public void setTableModel(LGMTable table) {
        // Stored before the null check, so passing null also clears the model the handlers read.
        m_table = table;
        // Отображение таблицы
        if (table == null) {
            // Assigning the property immediately switches the visible layout.
            table_type = tableType.Empty;
            return;
        }

        table_type = tableType.Places;

        // Поставлен туда ещё не будет
        m_table.m_wantToPlayOnPlace = -1;

        int placeConuntNow = m_table.m_places.Count;    // Сколько столов есть сейчас
        int placeConuntMax = 10;    // Сколько столов вообще может быть

        // With 0 seats or more than 10 the Places layout is already shown, but its labels, seats
        // and buttons keep whatever the previous model left there.
        if ((placeConuntNow == 0) || (placeConuntNow > placeConuntMax)) return;
        
        // The bet is divided by 100 with integer division before formatting, so 12345 is shown as
        // 123.
        m_betLabel.text = LGCommon.moneyFormatted(m_table.m_bet/100);
        int gameTimeNow = m_table.m_gameTime;
        // A zero game time falls back to the turn time.
        if (gameTimeNow == 0) gameTimeNow = m_table.m_turnTime;
        m_timeLabel.text = LGCommon.timeFormatted(gameTimeNow);

        // Two extra strings go to the left and right labels and one goes to the middle; any other
        // length, including three or more, clears all three labels.
        if (m_table.m_expandCustoms2.Length == 2) {
            m_infoL.text = m_table.m_expandCustoms2[0];
            m_infoM.text = string.Empty;
            m_infoR.text = m_table.m_expandCustoms2[1];
        } else if (m_table.m_expandCustoms2.Length == 1) {
            m_infoL.text = string.Empty;
            m_infoM.text = m_table.m_expandCustoms2[0];
            m_infoR.text = string.Empty;
        } else {
            m_infoL.text = string.Empty;
            m_infoM.text = string.Empty;
            m_infoR.text = string.Empty;
        }

        // Every seat layout from 2 to 10 is hidden and then the one matching the seat count is
        // shown; "Place 1" is never hidden here, and a count of 1 activates it without rebuilding
        // any seat.
        m_places.find<LGVObject>("Place 2").gameObject.SetActive(false);
        m_places.find<LGVObject>("Place 3").gameObject.SetActive(false);
        m_places.find<LGVObject>("Place 4").gameObject.SetActive(false);
        m_places.find<LGVObject>("Place 5").gameObject.SetActive(false);
        m_places.find<LGVObject>("Place 6").gameObject.SetActive(false);
        m_places.find<LGVObject>("Place 7").gameObject.SetActive(false);
        m_places.find<LGVObject>("Place 8").gameObject.SetActive(false);
        m_places.find<LGVObject>("Place 9").gameObject.SetActive(false);
        m_places.find<LGVObject>("Place 10").gameObject.SetActive(false);

        m_places.find<LGVObject>("Place "+placeConuntNow).gameObject.SetActive(true);

        // Each branch rebuilds seats 0 to count - 1 of the active layout in order.
        if (placeConuntNow == 2) {
            resetUserView(2, 0);
            resetUserView(2, 1);
        } else if (placeConuntNow == 3) {
            resetUserView(3, 0);
            resetUserView(3, 1);
            resetUserView(3, 2);
        } else if (placeConuntNow == 4) {
            resetUserView(4, 0);
            resetUserView(4, 1);
            resetUserView(4, 2);
            resetUserView(4, 3);
        } else if (placeConuntNow == 5) {
            resetUserView(5, 0);
            resetUserView(5, 1);
            resetUserView(5, 2);
            resetUserView(5, 3);
            resetUserView(5, 4);
        } else if (placeConuntNow == 6) {
            resetUserView(6, 0);
            resetUserView(6, 1);
            resetUserView(6, 2);
            resetUserView(6, 3);
            resetUserView(6, 4);
            resetUserView(6, 5);
        } else if (placeConuntNow == 7) {
            resetUserView(7, 0);
            resetUserView(7, 1);
            resetUserView(7, 2);
            resetUserView(7, 3);
            resetUserView(7, 4);
            resetUserView(7, 5);
            resetUserView(7, 6);
        } else if (placeConuntNow == 8) {
            resetUserView(8, 0);
            resetUserView(8, 1);
            resetUserView(8, 2);
            resetUserView(8, 3);
            resetUserView(8, 4);
            resetUserView(8, 5);
            resetUserView(8, 6);
            resetUserView(8, 7);
        } else if (placeConuntNow == 9) {
            resetUserView(9, 0);
            resetUserView(9, 1);
            resetUserView(9, 2);
            resetUserView(9, 3);
            resetUserView(9, 4);
            resetUserView(9, 5);
            resetUserView(9, 6);
            resetUserView(9, 7);
            resetUserView(9, 8);
        } else if (placeConuntNow == 10) {
            resetUserView(10, 0);
            resetUserView(10, 1);
            resetUserView(10, 2);
            resetUserView(10, 3);
            resetUserView(10, 4);
            resetUserView(10, 5);
            resetUserView(10, 6);
            resetUserView(10, 7);
            resetUserView(10, 8);
            resetUserView(10, 9);
        }

        // Выключим кнопки игры/наблюдения
        m_buttonPlay.gameObject.SetActive(false);
        m_buttonPlayPass.gameObject.SetActive(false);
        m_buttonPlayLock.gameObject.SetActive(false);
        m_buttonWatch.gameObject.SetActive(false);
        m_buttonWatchPass.gameObject.SetActive(false);
        m_buttonWatchLock.gameObject.SetActive(false);

        // Uses the same full-table and balance test as placeButtonType, so the big play button and
        // the seat buttons agree on whether play is locked.
        long moneyNow = LGApplication.app().session().balance();    // Текущий баланс
        if (!m_table.m_private) {
            // Это не игровой стол "за пазарами"
            m_buttonPlay.gameObject.SetActive(true);
            if (m_table.m_placeFree == 0 || m_table.m_bet > moneyNow) {
                m_buttonPlay.gameObject.SetActive(false);   // Если стол уже полон или у меня мало денег, то отображается кнопка закрыта/замок
                m_buttonPlayLock.gameObject.SetActive(true);
            }
            
            // Watch availability depends only on the table's observe flag, not on the balance or
            // free places.
            m_buttonWatch.gameObject.SetActive(m_table.m_observe);
            m_buttonWatchLock.gameObject.SetActive(!m_table.m_observe);
        } else {
            // Это игровой стол "за пазарами" с введением пароля
            m_buttonPlayPass.gameObject.SetActive(true);
            if (m_table.m_placeFree == 0 || m_table.m_bet > moneyNow) {
                m_buttonPlayPass.gameObject.SetActive(false);   // Если стол уже полон или у меня мало денег, то отображается кнопка закрыта/замок
                m_buttonPlayLock.gameObject.SetActive(true);
            }
            
            m_buttonWatchPass.gameObject.SetActive(m_table.m_observe);
            m_buttonWatchLock.gameObject.SetActive(!m_table.m_observe);
        }
    }

    //Properties
    protected void setTableType(tableType t) {
        // Включить все три разметки, и на каждый раз выключать/включать наиболее подходящую
        if (t == tableType.Destroyed) {
            // The checks use Unity's object-to-bool conversion, so a layout that was not found or
            // was destroyed is skipped.
            if (m_destroyed) m_destroyed.unHide();
            if (m_places) m_places.hide();
            if (m_empty) m_empty.hide();
        } else if (t == tableType.Places) {
            if (m_destroyed) m_destroyed.hide();
            if (m_places) m_places.unHide();
            if (m_empty) m_empty.hide();
        } else {
            if (m_destroyed) m_destroyed.hide();
            if (m_places) m_places.hide();
            if (m_empty) m_empty.unHide();
        }
    }

    /// <summary>
    /// Write-only; assigning stores the type and applies it at once.
    /// </summary>
    public tableType table_type {
        set {
            m_table_type = value;
            setTableType(m_table_type);
        }
    }

    public void onTablePlay() {
        // Logs the handler's method name, the view's type and the table id.
        logMsg(string.Format("<color=green><b>{0} {1}</b></color> m_table.m_id = {2}", System.Reflection.MethodInfo.GetCurrentMethod().Name, this.GetType().ToString(), m_table.m_id));

        // Cleared before open so the scene can tell a play request from a watch request on the
        // same model.
        m_table.m_wantToWatch = false;
        m_scene.open(m_table);
    }

    public void onTablePlayPass() {
        logMsg(string.Format("<color=green><b>{0} {1}</b></color> m_table.m_id = {2}", System.Reflection.MethodInfo.GetCurrentMethod().Name, this.GetType().ToString(), m_table.m_id));

        // The scene is updated before the table is opened.
        m_scene.updateLocationPlayPass();
        m_table.m_wantToWatch = false;
        m_scene.open(m_table);
    }

    /// <summary>
    /// The locked handler only logs and does not open the table.
    /// </summary>
    public void onTablePlayLock() {
        logMsg(string.Format("<color=green><b>{0} {1}</b></color> m_table.m_id = {2}", System.Reflection.MethodInfo.GetCurrentMethod().Name, this.GetType().ToString(), m_table.m_id));
    }

    public void onTableWatch() {
        logMsg(string.Format("<color=green><b>{0} {1}</b></color> m_table.m_id = {2}", System.Reflection.MethodInfo.GetCurrentMethod().Name, this.GetType().ToString(), m_table.m_id));

        m_scene.updateLocationWatch();
        // Set to true before open, the opposite of the play handlers.
        m_table.m_wantToWatch = true;
        m_scene.open(m_table);
    }

    public void onTableWatchPass() {
        logMsg(string.Format("<color=green><b>{0} {1}</b></color> m_table.m_id = {2}", System.Reflection.MethodInfo.GetCurrentMethod().Name, this.GetType().ToString(), m_table.m_id));

        m_scene.updateLocationWatchPass();
        m_table.m_wantToWatch = true;
        m_scene.open(m_table);
    }

    public void onTableWatchLock() {
        logMsg(string.Format("<color=green><b>{0} {1}</b></color> m_table.m_id = {2}", System.Reflection.MethodInfo.GetCurrentMethod().Name, this.GetType().ToString(), m_table.m_id));
    }

    #region LGVObject Рисование таблиц

    //---------------------------------------------------

    public override void onStart() {
        // The base start runs before the child lookups below.
        base.onStart();

        // All three layouts are looked up by name on this object; the labels and buttons below are
        // searched only under Places.
        m_destroyed = this.find<LGVObject>("Destroyed");
        m_empty = this.find<LGVObject>("Empty");
        m_places = this.find<LGVObject>("Places");

        m_betLabel = m_places.find<UILabel>("Bet");
        m_timeLabel = m_places.find<UILabel>("Time");
        m_infoL = m_places.find<UILabel>("InfoLeft");
        m_infoM = m_places.find<UILabel>("InfoMiddle");
        m_infoR = m_places.find<UILabel>("InfoRight");

        m_buttonPlay = m_places.find<UISprite>("Play");
        m_buttonPlayPass = m_places.find<UISprite>("PlayPassword");
        m_buttonPlayLock = m_places.find<UISprite>("PlayLock");
        m_buttonWatch = m_places.find<UISprite>("Watch");
        m_buttonWatchPass = m_places.find<UISprite>("WatchPassword");
        m_buttonWatchLock = m_places.find<UISprite>("WatchLock");

        // Обновляем отображение для столика
        setTableType(m_table_type);
    }

    #endregion
}
