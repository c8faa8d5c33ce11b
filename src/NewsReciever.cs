/*
 * Each time the object is enabled, it clears its caches, fetches an XML news index over HTTP, and
 * records one id and one header per item. ButtonNext and ButtonPrev move through the pages with
 * wraparound. ReadNews shows the current page, downloading an item's body only once and serving it
 * from listContent after that. The loader object stays visible while a body download is pending.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Common.Http;


public class NewsReciever : MonoBehaviour {

    public GameObject newMessage;
    public GameObject loader;
    public SmartText smartText;
    public Text newsHeader;
    public Text newsTitle;

    private List<string> listIds;
    private Dictionary<string, string> listNews;
    private Dictionary<string, string> listContent;

    private int page = 0;
    private int pageCount = 0;

    void OnEnable()
    {
        listIds = new List<string>();
        listNews = new Dictionary<string, string>();
        listContent = new Dictionary<string, string>();
        loader.SetActive(false);
        GetNews();
    }

    private void GetNews()
    {
        // Appending the current time makes each request URL distinct.
        LGApplication.app().session().urlSend("http://img.news.example/xml/news/89/ru.xml?time=" + System.DateTime.Now.ToString("HH:mm:ss"), onGetNews); 
    }

    private void onGetNews(LGEvent e)
    {
        LGHttpData data = e.m_data as LGHttpData;
        LGData jsonData = data.responseData();
        XMLParser p = new XMLParser();
        XMLNode node = p.Parse(data.responseString());
        XMLNodeList list = node.GetNodeList("item");
        for (int i = 0; i < list.Count; i++)
        {

            string _id = node.GetValue("item>" + i + ">@id");
            string _time = node.GetValue("item>" + i + ">@time");
            string _title = node.GetValue("item>" + i + ">@name");
            // Only the part of the time attribute before the first space goes into the header, so
            // "a b" yields "a".
            string[] arr = _time.Split(' ');

            // listNews is a Dictionary, so a repeated item id throws here.
            listNews.Add(_id, _title + " ("+ arr[0] + ")");
            listIds.Add(_id);
        }
        pageCount = list.Count;
        newsHeader.text = "Новости 1/" + pageCount.ToString();
        SetFirstNews();
    }

    public void ButtonNext()
    {
        page ++;
        // With 5 items, moving forward from page 4 wraps to page 0.
        if (page >= pageCount)
            page = 0;
        StartCoroutine(ReadNews());
    }

    public void ButtonPrev()
    {
        page--;
        if (page < 0)
            page = pageCount > 0 ? pageCount - 1 : 0;
        StartCoroutine(ReadNews());
    }

    IEnumerator ReadNews()
    {

        newsHeader.text = "Новости " + (page + 1) + "/" + pageCount.ToString();

        // If the index had no items, listIds is empty and this lookup throws.
        var id = listIds[page];
        if (listContent.ContainsKey(id))
        {
            SetText(listNews[id], listContent[id]);
            yield break;
        }

        loader.SetActive(true);

        var www = new WWW("http://img.news.example/xml/news/89/" + id + ".xml");

        yield return www;

        // The body is cached, so returning to this page skips the download.
        listContent.Add(id, www.text);
        SetText(listNews[id], www.text);

        loader.SetActive(false);

    }

    public void SetFirstNews()
    {
        page = 0;
        StartCoroutine(ReadNews());
    }

    private void SetText(string header, string content)
    {
        newsTitle.text = header;
        smartText.SetText(content);
    }

}
