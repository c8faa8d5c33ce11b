/*
 * Holds one tournament ticket as parsed from the server's ticket list. Every field is public, and
 * other code fills these fields and changes them in place.
 */
using UnityEngine;
using System;

public class TicketInfo
{
	public string id;
	public string  tournament_id;
	public string  game_id;
	public string  user_id;
	public DateTime  date;
	public string  ps_order_id;
	public string  ps_order_fun_id;
	public string  ticket_type;
	public string  status;
	public DateTime  date_last_change;
	public DateTime  date_expire;
	public string  amount;
	public string  amount_points;
	public string  prize_ticket;
	public string  handle;
}
