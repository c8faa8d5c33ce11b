/*
 * Builds the shop screen from the store list that the bank object delivers through events. Start
 * subscribes to three bank events and requests the store; onBankLoad then sorts the offers, picks
 * the single largest free offer, derives a reference price ratio and rebuilds the cells under
 * content1 through CreateCell. Free cells are wired by SetFreeItem, and a granted free reward
 * triggers another store request. The static isLoading flag links the request, the load handler
 * and the screen methods that decide whether to show a modal.
 */
using UnityEngine;
using System.Collections;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using SELSALIO.Models;

public class RVBank : MonoBehaviour
{
	/// <summary>
	/// Starting threshold for the free-offer search: a free type-1 offer is chosen only if its
	/// amount is greater than this.
	/// </summary>
	private const int FREE = 0;

    /// <summary>
    /// Set while a store request is outstanding and cleared in onBankLoad. GetStore ignores calls
    /// while it is set, and the ShowScreen methods show the modal while it is set. Being static, it
    /// is shared by every RVBank instance.
    /// </summary>
    public static bool isLoading = false;

	public GameObject buttonBuy;
	public Transform content1;
	public Transform content2;
	public GameObject pagePanel;
	public Font gold;
	public Font grey;
    public Sprite[] shopItems;
    public Transform panelTab1;
    public Transform panelTab2;

	private LGBank m_bank;
    private ArrayList m_buys;
    private List<LGMBuy> buys = new List<LGMBuy>();
    /// <summary>
    /// Amount per price unit of the reference product, written in onBankLoad before any paid cell
    /// is built, so CreateCell can use it as the baseline for discount percentages.
    /// </summary>
    private float fixedPrice;

    /// <summary>
    /// The cell built for the free offer and its product id. SetFreeItem reads both, so it works
    /// only after CreateCell has built a free cell.
    /// </summary>
    private GameObject freeItem;
    private string freeProduct;

    /// <summary>
    /// The handlers are registered before getStore is called so they are already in place when the
    /// load event comes back. OnDestroy removes the same three registrations.
    /// </summary>
    void Start()
	{
		m_bank = LGApplication.app().bank();

		LGApplication.app().manager().eventSign(this, "LGEventBankLoaded", onBankLoad);
		LGApplication.app().manager().eventSign(this, "LGEventBankGetPointsOk", onBankGetPointsOk);
		LGApplication.app().manager().eventSign(this, "LGBankPurchaseFinished", onBankBuyFinished);

        isLoading = true;
        m_bank.getStore();
    }

    /// <summary>
    /// Re-requests the store unless a request is already pending. The list of offers is emptied
    /// here, and onBankLoad refills it when the response arrives.
    /// </summary>
    public void GetStore()
    {
        if (isLoading)
            return;

        isLoading = true;

        m_bank.getStore();

        buys.Clear();

    }

	/// <summary>
	/// Clears the loading flag and modal first, so an error or empty response still unblocks
	/// GetStore. Any nonzero m_error, or null data, leaves the existing cells as they are.
	/// </summary>
	private void onBankLoad(LGEvent e)
	{
        isLoading = false;
        MenuOnline.instance.ShowModal(false);
		if (e.m_error != 0)
		{
			return;
		}
		if (e.m_data == null)
		{
			Debug.Log("e.m_data is NULL!!!!!!!!!");			
			return;
		}
        m_buys = e.m_data as ArrayList;
        for (int i = 0; i < m_buys.Count; i++)
        {
            buys.Add(m_buys[i] as LGMBuy);
        } 
        // Orders offers by ascending amount, so paid cells appear from smallest to largest and the
        // free-offer search meets larger amounts later.
        buys.Sort(delegate(LGMBuy x, LGMBuy y)
        {
            return x.m_amount.CompareTo(y.m_amount);
        });

        // Removes previously built cells before rebuilding, so a reload replaces the list rather
        // than appending to it.
        foreach (Transform child in content1)
			GameObject.Destroy(child.gameObject);

		// Among free offers, only type 1 competes for the single free cell, keeping the one with
		// the largest amount. Free type 7 offers are instead requested from the bank immediately.
		// If no free type-1 offer qualifies, maxFreeBuy stays a freshly constructed LGMBuy.
		int maxFreeVal = FREE;
		LGMBuy maxFreeBuy = new LGMBuy();
		foreach (LGMBuy buy in buys)
		{
            if (buy.m_price == 0)
            {
                if (buy.m_type == 1)
                {
                    if (buy.m_amount > maxFreeVal)
                    {
                        maxFreeVal = buy.m_amount;
                        maxFreeBuy = buy;
                    }
                }
                else if (buy.m_type == 7)
                {
                    Debug.LogWarning("RVBank onBankLoad 1");
                    m_bank.getFeature(buy.m_productId);
                    Debug.LogWarning("RVBank onBankLoad 2");
                }
            }
            else if (buy.m_productId == "com.raldeto.bura.pp2")
            {
                // Reference ratio of displayed amount to price. For example, amount 20000 and
                // price 2 give (20000 / 100) / 2 = 100 per price unit.
                fixedPrice = (buy.m_amount / 100) * 1f / (float)buy.m_price;
            }
		}

        // The free cell is created before the paid ones. CreateCell returns without building
        // anything for an entry whose amount is 0.
        CreateCell(maxFreeBuy);

        foreach (LGMBuy buy in buys)
        {
            if (buy.m_price > 0)
            {
                CreateCell(buy);
            }
        }

        MenuOnline.instance.ShowModal(false);
	}

    public void ShowScreen()
    {
        GameGUI.instance.ButtonBank();
        ButtonTab1();
        if (isLoading)
            MenuOnline.instance.ShowModal(true);
    }

    public void ShowScreenTicket()
    {
        GameGUI.instance.ButtonBank();
        ButtonTab2();
        if (isLoading)
            MenuOnline.instance.ShowModal(true);
    }

	/// <summary>
	/// Instantiates one shop button under content1. The prefab's children are used by index: 0 for
	/// the amount, 1 for price or status, 2 for the title and 3 for the discount label. Entries
	/// with price above 0 become purchase buttons; the rest become the free cell.
	/// </summary>
	private void CreateCell(LGMBuy info)
	{
        if (info.m_amount == 0) return;

        GameObject item = Instantiate(buttonBuy);

		Button btn = item.GetComponent<Button>();
        Image itemImage = item.GetComponent<Image>();

        item.transform.SetParent(content1);
		item.transform.localScale = Vector3.one;
		item.transform.GetChild(2).GetComponent<Text>().text = info.m_title;

        // Divides by 100 and adds a space before the last 3 digits, and another before the last 6
        // once the string exceeds 7 characters. For example, 123456700 becomes "1234567", then
        // "1234 567", then "1 234 567".
        string amount = (info.m_amount / 100).ToString();
        if (amount.Length > 3) amount = amount.Insert(amount.Length - 3, " ");
        if (amount.Length > 7) amount = amount.Insert(amount.Length - 7, " ");

        if (info.m_price > 0)
		{
            item.transform.GetChild(1).GetComponent<Text>().text = info.m_price + " " + info.m_currency;
            
			switch (info.m_productId)
            {
                case "com.raldeto.bura.pp2":
                    itemImage.overrideSprite = shopItems[1];
                    break;

                case "com.raldeto.bura.pp5":
                    itemImage.overrideSprite = shopItems[2];
                    // Compares this product's amount per price unit with fixedPrice and rounds the
                    // excess down to tens. For example, amount 60000 at price 5 gives 600 / 5 =
                    // 120, coef 1.2, (120 - 100) / 10 = 2, so per5 = 20.
                    float coef5 = (info.m_amount/100) * 1f / (float)info.m_price / fixedPrice;
                    int per5 = (int)((coef5 * 100f - 100f)/10);
                    per5 = per5 * 10;
                    // Because per5 is a multiple of ten, the label appears only for a discount of
                    // 10% or more.
                    if (per5 > 4)
                    {
                        item.transform.GetChild(3).GetComponent<Text>().text = "СКИДКА " + per5.ToString() + "%";
                    }
                    break;

                case "com.raldeto.bura.pp15":
                    itemImage.overrideSprite = shopItems[3];
                    float coef15 = (info.m_amount / 100) * 1f / (float)info.m_price / fixedPrice;
                    int per15 = (int)((coef15 * 100f - 100f) / 10);
                    per15 = per15 * 10;
                    if (per15 > 4)
                    {
                        item.transform.GetChild(3).GetComponent<Text>().text = "СКИДКА " + per15.ToString() + "%";
                    }
                    break;

                default:
                    itemImage.overrideSprite = shopItems[1];
                    break;
            }

            item.transform.GetChild(0).GetComponent<Text>().text = amount;

            // The closure captures this offer, so each button buys its own product id.
            btn.onClick.AddListener(() =>
            {
                m_bank.buyFeature(info.m_productId);
            });

		}
		else // Бесплатные билеты
		{
            // The free cell is recorded before the branches below, because SetFreeItem in the
            // available branch reads freeItem and freeProduct.
            freeItem = item;
            freeProduct = info.m_productId;

            // An unavailable free offer is greyed out. A balance of at least 5000 shows a fixed
            // status text; otherwise the counter on child 1 starts from the "next_buy" attribute.
            if (!info.m_available)
			{
                itemImage.overrideSprite = shopItems[4];
				item.transform.GetChild(0).GetComponent<Text>().font = grey;

                if (LGApplication.app().session().balance() >= 5000)
                    item.transform.GetChild(1).GetComponent<Text>().text = "<color=grey>Баланс > 50 очков</color>";
                else
                {
                    int timer = info.m_info.attrInt("next_buy");
                    Debug.Log(timer);
                    item.transform.GetChild(1).GetComponent<BuyItemCounter>().StartTimer(timer);
                }
            }
			else
			{
                SetFreeItem();
            }
            item.transform.GetChild(0).GetComponent<Text>().text = amount + "E";

            freeItem = item;
            freeProduct = info.m_productId;

        }

	}

    /// <summary>
    /// Gives the free cell its gold look and a click that requests the free product. Each call adds
    /// one more click listener to the same button.
    /// </summary>
    public void SetFreeItem()
    {
        Button btn = freeItem.GetComponent<Button>();
        Image itemImage = freeItem.GetComponent<Image>();

        itemImage.overrideSprite = shopItems[0];
        freeItem.transform.GetChild(0).GetComponent<Text>().font = gold;
        freeItem.transform.GetChild(1).GetComponent<Text>().text = "Получить бесплатно!";
        
        btn.onClick.AddListener(() =>
        {
            m_bank.getFeature(freeProduct);
        });
    }

	/// <summary>
	/// After free points are granted, requests the store again so the free cell is rebuilt with its
	/// new state, then returns to the lobby.
	/// </summary>
	private void onBankGetPointsOk(LGEvent e)
	{
		Debug.Log("onBankGetPointsOk");
        GetStore();
        MenuOnline.instance.ShowModal(false);
        GameGUI.instance.ButtonLobbyBack();
    }

	private void onBankBuyFinished(LGEvent e)
	{
		Debug.Log("onBankBuyFinished");
	}

    /// <summary>
    /// The selected tab moves to y 0 with sibling index 2 so it is drawn in front. The other tab
    /// drops to y -10 with index 0, and only the matching content panel stays active.
    /// </summary>
    public void ButtonTab1()
    {
        panelTab1.GetComponent<RectTransform>().anchoredPosition = new Vector2(panelTab1.GetComponent<RectTransform>().anchoredPosition.x, 0);
        panelTab1.SetSiblingIndex(2);

        panelTab2.GetComponent<RectTransform>().anchoredPosition = new Vector2(panelTab2.GetComponent<RectTransform>().anchoredPosition.x, -10);
        panelTab2.SetSiblingIndex(0);

        content1.gameObject.SetActive(true);
        content2.gameObject.SetActive(false);
    }

    public void ButtonTab2()
    {
        panelTab1.GetComponent<RectTransform>().anchoredPosition = new Vector2(panelTab1.GetComponent<RectTransform>().anchoredPosition.x, -10);
        panelTab1.SetSiblingIndex(0);

        panelTab2.GetComponent<RectTransform>().anchoredPosition = new Vector2(panelTab2.GetComponent<RectTransform>().anchoredPosition.x, 0);
        panelTab2.SetSiblingIndex(2);

        content1.gameObject.SetActive(false);
        content2.gameObject.SetActive(true);
    }

    private void PrepareADS(string id)
    {
    }

    private void OnDestroy()
    {
        LGApplication.app().manager().eventUnsign(this, "LGEventBankLoaded", onBankLoad);
        LGApplication.app().manager().eventUnsign(this, "LGEventBankGetPointsOk", onBankGetPointsOk);
        LGApplication.app().manager().eventUnsign(this, "LGBankPurchaseFinished", onBankBuyFinished);
    }
}
