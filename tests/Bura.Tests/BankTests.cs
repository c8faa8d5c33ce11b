/*
 * Bank screen tests: Screen builds an RVBank shaped as the scene holds it, Cells waits through
 * Host.Run for the store list to appear as four cells under content1, and each test reads the
 * cells' texts, fonts and sprites. They cover the discounted packs, the free-points cell with its
 * waiting period, and a purchase that fails until InAppBilling.paid is set.
 */
using System.Net.Http;

using InAppHelper;
using SELSALIO.Session;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BankTests
{
	// the bank screen as the scene holds it: RVBank, its two tabs and the cell prefab (amount, price with the
	// counter, title, discount)
	static RVBank Screen()
	{
		GameObject screen = new GameObject("Bank");
		RVBank bank = screen.AddComponent<RVBank>();
		bank.content1 = Child(screen, "Content1");
		bank.content2 = Child(screen, "Content2");
		bank.panelTab1 = Child(screen, "Tab1");
		bank.panelTab2 = Child(screen, "Tab2");
		bank.panelTab1.gameObject.AddComponent<RectTransform>();
		bank.panelTab2.gameObject.AddComponent<RectTransform>();
		bank.buttonBuy = new GameObject("ButtonBuy");
		bank.buttonBuy.AddComponent<Button>();
		bank.buttonBuy.AddComponent<Image>();
		foreach (string name in new[] { "Amount", "Price", "Title", "Discount" })
		{
			Child(bank.buttonBuy, name).gameObject.AddComponent<Text>();
		}
		// Index 1 is the Price child, because the children are added in the order Amount, Price,
		// Title, Discount; the counter's text is the one Text(cell, 1) reads.
		bank.buttonBuy.transform.GetChild(1).gameObject.AddComponent<BuyItemCounter>();
		bank.gold = new Font();
		bank.grey = new Font();
		bank.shopItems = new[] { new Sprite(), new Sprite(), new Sprite(), new Sprite(), new Sprite() };
		GameGUI.instance.bank = bank;
		MenuOnline.instance.modal = new GameObject("Modal");
		return bank;
	}

	static Transform Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent.transform);
		return go.transform;
	}

	static string Text(Transform cell, int child)
	{
		return cell.GetChild(child).GetComponent<Text>().text;
	}

	// the cells of a store list that has come, after the cells of the one before are gone
	static Transform[] Cells(RVBank bank, Transform before = null)
	{
		// When before is null, !before is true at once; otherwise it turns true only after Unity
		// destroys the old cell, so a second call reads the new list, not the old one.
		Assert.True(Host.Run(() => !RVBank.isLoading && !before && bank.content1.childCount == 4), "store list");
		Transform[] cells = new Transform[4];
		for (int i = 0; i < 4; i++)
		{
			cells[i] = bank.content1.GetChild(i);
		}
		return cells;
	}

	[Fact]
	public void StoreListArrivesAsCellsWithDiscounts()
	{
		Host.Start("bank-store");
		RVBank bank = Screen();
		// The test waits until the load has started, so ShowScreen finds it running and shows the
		// modal.
		Assert.True(Host.Run(() => RVBank.isLoading));
		bank.ShowScreen();
		Assert.True(MenuOnline.instance.modal.activeSelf);

		Transform[] cells = Cells(bank);
		Assert.False(MenuOnline.instance.modal.activeSelf);
		Assert.Equal("25E", Text(cells[0], 0));
		Assert.Equal("<color=grey>Баланс > 50 очков</color>", Text(cells[0], 1));
		// The first cell is the free-points cell, drawn in the grey font.
		Assert.Same(bank.grey, cells[0].GetChild(0).GetComponent<Text>().font);
		string[][] packs = { new[] { "1 000", "2 USD", null }, new[] { "3 000", "5 USD", "СКИДКА 20%" }, new[] { "10 000", "15 USD", "СКИДКА 30%" } };
		for (int i = 0; i < 3; i++)
		{
			// Index 3 is Discount; the first pack expects null there because it has no discount.
			Assert.Equal(packs[i], new[] { Text(cells[i + 1], 0), Text(cells[i + 1], 1), Text(cells[i + 1], 3) });
			Assert.Same(bank.shopItems[i + 1], cells[i + 1].GetComponent<Image>().overrideSprite);
		}
	}

	[Fact]
	public void FreePointsRaiseTheBalanceOnceThenWaitTheirPeriod()
	{
		Host.Start("bank-free");
		LGSession session = Host.app.session();
		using (HttpClient http = new HttpClient())
		{
			// The balance is set to 1000 through the local server's HTTP endpoint, and Host.Run
			// waits until the session reports it.
			string url = "http://127.0.0.1:" + Host.port + "/stand-in/balance?user=" + session.id() + "&balance=1000";
			Assert.True(http.Send(new HttpRequestMessage(HttpMethod.Get, url)).IsSuccessStatusCode);
		}
		Assert.True(Host.Run(() => session.balance() == 1000));
		RVBank bank = Screen();
		Transform free = Cells(bank)[0];
		Assert.Equal("Получить бесплатно!", Text(free, 1));

		free.GetComponent<Button>().onClick.Invoke();
		free = Cells(bank, free)[0];
		// The single claim added 2500 points: 1000 + 2500 = 3500.
		Assert.Equal(3500, session.balance());
		Assert.False(bank.gameObject.activeSelf);
		// The counter reads either 03:00:00 or a few seconds less, depending on how long the
		// reload took.
		Assert.Matches("^<color=grey>(02:59:5.|03:00:00)</color>$", Text(free, 1));

		// the counter runs out on the screen: the server still waits the period
		bank.ShowScreen();
		// With a one-second timer the cell offers free points again, but the server still refuses:
		// the balance stays 3500 and GetStore reloads the list with the server's countdown.
		free.GetChild(1).GetComponent<BuyItemCounter>().StartTimer(1);
		Assert.True(Host.Run(() => Text(free, 1) == "Получить бесплатно!"));
		free.GetComponent<Button>().onClick.Invoke();
		bank.GetStore();
		free = Cells(bank, free)[0];
		Assert.Equal(3500, session.balance());
		Assert.Matches("^<color=grey>02:59:..</color>$", Text(free, 1));
	}

	[Fact]
	public void PurchaseEndsUnpaidAndAddsNothing()
	{
		long error = -1;
		Host.Start("bank-buy");
		// error starts at -1, so Host.Run waits for the event; any nonzero value means the
		// purchase failed.
		Host.app.manager().eventSign(this, "LGBankPurchaseFinished", e => error = e.m_error);
		Button pp5 = Cells(Screen())[2].GetComponent<Button>();

		pp5.onClick.Invoke();
		Assert.True(Host.Run(() => error >= 0));
		Assert.NotEqual(0, error);

		InAppBilling.paid = true;
		try
		{
			error = -1;
			pp5.onClick.Invoke();
			Assert.True(Host.Run(() => error >= 0));
			Assert.Equal(0, error);
			Assert.True(Host.Run(() => Host.app.session().balance() == 400000));
		}
		finally
		{
			// Resetting the flag in finally stops it from carrying over to the other tests.
			InAppBilling.paid = false;
		}
	}
}
