/*
 * Shows one lobby table: its bet, a points text, a lock icon, and player toggles rotated according
 * to the seat count. Init stores the shared highlight marker and draws the table. A click moves
 * the highlight here and asks GameLobby for the table's info, and a second click within 0.3 s also
 * calls ButtonJoin. update redraws the table unless DrumBlur is rotating. It also sets isRunning
 * for half a second, so rapid updates don't restart the shine animation.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using SELSALIO.Models;

public class OnlineTable : MonoBehaviour {

    public Text tCash;
    public Text tPoints;
    public GameObject deleteIcon;
    public GameObject iLock;
    public Animator shine;
    public Toggle[] players;
    public bool deleted = false;


    private LGMTable lgmTable;
    private float[] rotations;
    private Transform highlight;
    private bool isRunning = false;
    private Animator dissapear;
    private bool isClicked = false;


    void Awake() {
        dissapear = GetComponent<Animator>();
    }

    public void Init(LGMTable table, GameObject h)
    {
        highlight = h.transform;
        lgmTable = table;
        setTableParam(table);
    }

    private void GetRotations(int num)
    {
        // Index 0 is never assigned and stays 0. Seat counts other than 2 to 4 leave every angle
        // at 0.
        rotations = new float[num];
        switch (num) {
            case 2:
                rotations[1] = 90;
                break;
            case 3:
                rotations[1] = 150;
                rotations[2] = 30;
                break;
            case 4:
                rotations[1] = 180;
                rotations[2] = 90;
                rotations[3] = 0;
                break;
            default:break;
        }
    }

    public void ButtonClick()
    {
        if (deleted)
            return;

        if (isClicked)
        {
            // isClicked is still true if the previous click came less than 0.3 s ago, so this
            // click counts as a double click.
            GameLobby.instance.ButtonJoin();
        }

        StartCoroutine(WaitForDoubleClick());

        // When this table is already highlighted, the info request is not repeated.
        if (highlight.position == this.transform.position)
            return;

        highlight.position = this.transform.position;
        GameLobby.instance.GetTableInfo(lgmTable);
    }

    IEnumerator WaitForDoubleClick()
    {
        isClicked = true;
        yield return new WaitForSeconds(.3f);
        isClicked = false;
    }

    void OnDisable() 
    {
        if (highlight == null)
            return;
        if(highlight.position == this.transform.position){
            // Moves the highlight off-screen so a disabled table leaves no marker behind.
            highlight.position = new Vector3(12000, 10000, 0);
        }
    }

    public void update(LGMTable table)
    {
        if (DrumBlur.instance.isRotate)
            return;
        setTableParam(table);
        isRunning = true;
        Invoke("Reset", .5f);
    }
    
    private void setTableParam(LGMTable table)
    {
        if (table == null)
            return;
        
        if (!isRunning) shine.Play("TableShine");
        
        // Setup player info.
        if (highlight.position == this.transform.position)
        {
            AnimationController.instance.UpdateUsersInfo(table.m_players);
        }
        
        // m_bet is divided by 100, then by 1000 for the K form. For example, 250000 gives 2500 and
        // shows "2K". A result of exactly 1000 shows "1000".
        int bet = table.m_bet / 100;
        
        if (bet > 1000) {
            tCash.text = (bet / 1000).ToString() + "K";
        }
        else {
            tCash.text = bet.ToString();
        }
        
        if (table.m_private)
        {
            // The lock is only ever switched on here, never off.
            iLock.SetActive(true);
        }
        
        tPoints.text = table.m_expandCustom;
        GetRotations(table.m_places.Count);
        
        // Seat 0 is skipped. Toggle i is on when i is less than the player count, so 4 places with
        // 2 players turns toggle 1 on and toggles 2 and 3 off.
        for (int i = 1; i < table.m_places.Count; i++)
        {
            players[i].isOn = false;
            players[i].gameObject.SetActive(true);
            players[i].transform.localEulerAngles = new Vector3(0, 0 ,rotations[i]);
            
            if (i < table.m_players.Count) {
                players[i].isOn = true;
            }
        }
    }

    public void Destroy()
    {
        dissapear.Play("TableDisappear");
        // The delay of 1 s lets the disappear animation play before the object is removed.
        Destroy(gameObject, 1);
    }

    private void Reset()
    {
        isRunning = false;
    }
}
