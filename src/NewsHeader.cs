/*
 * Stores a news item id and its NewsReciever, set through either the constructor or Init.
 * ButtonTouch has an empty body.
 */
using UnityEngine;
using UnityEngine.UI;


public class NewsHeader : MonoBehaviour {

    private string hId;
    private NewsReciever news;
    private Image image;

    public NewsHeader(string id, string headerName, string headerTime, NewsReciever nr)
    {
        hId = id;
        news = nr;
    }

    public void Init(string id, string headerName, string headerTime, NewsReciever nr)
    {
        hId = id;
        news = nr;
    }

    public void ButtonTouch()
    {

    }
}
