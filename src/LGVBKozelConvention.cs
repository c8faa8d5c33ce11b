/*
 * Collects table settings from UI dropdowns into a Kozel convention model and passes it to the
 * game adapter. Start creates the model with defaults, fills the bet list and preselects a bet
 * near 0.2% of the session balance. ButtonCreate reads the dropdown captions, scales the bet by
 * 100 and applies the model. ButtonCancel hides the lobby table and destroys the object.
 */
using UnityEngine;
using UnityEngine.UI;

using SELSALIO.Game;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Convention;

using SELSALIO.Common;

using System.Security.Cryptography;

public class LGVBKozelConvention : SELSALIO.Game.Common.Convention.LGVGameConvention
{
    public Dropdown playersNum;
    public Dropdown penalty;
    public Dropdown bet;
    public Button bCreate;

    int[] bets = new int[]{10, 25, 100, 200, 500, 1000, 5000, 25000, 50000, 100000, 250000, 500000};

    void Awake()
    {
        // The object survives scene loads, so it is removed only by the Destroy in ButtonCancel.
        DontDestroyOnLoad(this);
    }

    void Start()
    {
        MenuScript.buttonCancel = ButtonCancel;

   		m_model = new LGMBKozelConvention();
        m_model.m_adapter = m_adapter;
        m_model.loadDefault();

        InitBet();
		m_model.m_timeTurn = 20;
		m_model.m_timeGame = 60;
   }

   public void InitBet()
   {
       for(int i = 0; i < bets.Length; i++)
       {
           bet.options.Add(new Dropdown.OptionData(bets[i].ToString()));
       }

       bet.captionText.text = bets[0].ToString();

       // Example: a balance of 150000 gives 300, which lies between 200 and 500. The midpoint is
       // 350, so index 3 (200) is chosen. A value equal to a bet or outside 10 to 500000 leaves
       // the selection unchanged.
       float userBalance = LGApplication.app().session().balance()*0.002f;
       for (int i = 0; i < bets.Length - 1; i++)
       {
           if (userBalance > bets[i] && userBalance < bets[i + 1])
           {
               int halfSum = (bets[i] + bets[i + 1]) / 2;
               if (userBalance > halfSum)
               {
                   bet.value = i + 1;
               }
               else
               {
                   bet.value = i;
               }
               break;
           }
       }
   }

   public void OnBetChange()
   {
       int ba = int.Parse(bet.captionText.text);
       // The bet is multiplied by 100 here, the same scaling ButtonCreate stores in m_bet.
       if (LGApplication.app().session().balance() < ba * 100)
           bCreate.interactable = false;
       else
           bCreate.interactable = true;
   }

   public void ButtonCreate()
   {
	    // number players
       int pn = int.Parse(playersNum.captionText.text);
		m_model.m_placeCount = pn;
		
		// bet
       int ba = int.Parse(bet.captionText.text);
       m_model.m_bet = ba * 100;
       m_model.m_chipPrice = m_model.m_bet;
		
		// convention
		int con = int.Parse(penalty.captionText.text);
		m_model.m_winsNumber= con;
		
      m_adapter.gameApplyConvention(m_model);
   }

   public void ButtonCancel()
   {
       if(GameLobby.instance != null)
       GameLobby.instance.tableRoom.SetActive(false);
       MenuScript.instance.ButtonExit();
	
       Destroy(this.gameObject);
   }
}
